/*
 * Holds one food item's values, such as id, type, ranchs and credits prices, morale, energy, owned
 * count and a sale flag, and shows its thumbnail. SetThumb stores a cleaned image address and a
 * placeholder texture. The first GetThumb then hands that texture field, the address and a
 * descriptor to the server manager, and later calls only return whatever the field holds.
 * SetTexture lets a finished download replace the placeholder when the object type matches.
 */
using System;

public class CFood
{
	//Summary:
	//Constructor.
	public CFood ( ref CServerListenerManager a_rServerManager )
	{
        _serverManager = a_rServerManager;
	}

	//Summary:
	//Destructor.
	~CFood()
	{
	}
	
	//Summary:
	//Returns the id.
    //Returns:
    //iiId    |int    |Id
	public int GetId()
	{
		
		return this._iId;
	}

	//Summary:
	//Sets the id.
    //Returns:
    //true - If the string holds a valid number.
	public bool SetId(ref string a_strId)
	{
        // Int32.TryParse writes 0 into the id when the text is not a whole number, so a failed
        // call also clears the old id; for example "12" gives 12 and true, and "abc" gives 0 and
        // false, as in the other string setters.
        return Int32.TryParse ( a_strId, out this._iId );
	}

	//Summary:
	//Returns the name.
    //Returns:
    //strName    |string    |Name
	public string GetName()
	{
		return _strName;
	}

	//Summary:
	//Sets the name.
    //Parameters:
    //a_rstrName   |ref string    |Name.
	public void SetName(ref string a_rstrName)
	{
		_strName = a_rstrName;
	}
	
	
	public int GetOType()
	{
		return this._iType;
	}
	

	public bool SetType(ref string a_rstrType)
	{
        return Int32.TryParse( a_rstrType, out this._iType );
	}
	

	public int GetRanchs()
	{
		return this._iRanchs;
	}
	

	public bool SetRanchs(ref string a_rstrRanchs)
	{
        return Int32.TryParse( a_rstrRanchs, out this._iRanchs);
	}
	
	//Summary:
	//Sets the Ranchs value.
	//Parameters:
	// a_iRanchs   |int   | new value to set.
	public void SetRanchs(int a_iRanchs)
	{
		this._iRanchs = a_iRanchs;
	}
	
	
	public int GetCredits()
	{
		return this._iCredits;
	}
	
	
	public bool SetCredits(ref string a_rstrCredits)
	{
		return Int32.TryParse( a_rstrCredits, out this._iCredits );
	}
	
	public void SetCredits(int a_iCredits)
	{
		this._iCredits = a_iCredits;
	}
	
	
	public UnityEngine.Texture2D GetThumb()
	{
		// The flag makes the download request happen at most once per object, whether or not it
		// succeeds.
		if(this._bStartedLoadingThumb == true)
		{
			return this._txt2Thumb;
		}
		else
		{
			// The flag is set before the manager is called, so repeated calls during a download
			// never start a second one; SetThumb must already have run, since the address is read
			// only here.
			this._bStartedLoadingThumb = true;
			
			CDownloadDescriptor ldDownloadDescriptor = new CDownloadDescriptor(this, enumObjectType.FoodThumb);
			
			// Both outcomes return the same field; the texture and address are passed by
			// reference, so the manager may write a texture into the field directly.
			if(this._serverManager.LoadImage(ref this._txt2Thumb, ref this._strThumbURL, ref ldDownloadDescriptor))
			{
				return this._txt2Thumb;
			}
			else
			{
				return this._txt2Thumb;
			}
				
		}
	}
	

	public void SetThumb(string a_strPath)
	{
		// Backslashes are removed from the address before FixCharacters adjusts it further.
		GlobalMethods.ReplaceOnString(ref a_strPath, @"\", string.Empty);
		GlobalMethods.FixCharacters(ref a_strPath, true);
		this._strThumbURL = a_strPath;
		// Resources.Load gives null if the placeholder is missing or is not a Texture2D, so
		// GetThumb may return null until a download arrives.
		this._txt2Thumb = UnityEngine.Resources.Load("Textures/GUI/loading") as UnityEngine.Texture2D;
	}
	
	
	public void SetTexture(ref UnityEngine.Texture2D a_rTexture2D, enumObjectType a_eObjectType)
	{
		// Textures sent for any other object type are ignored.
		if(a_eObjectType == enumObjectType.FoodThumb)
		{
			this._txt2Thumb = a_rTexture2D;
		}
	}
		
	
	public int GetMoral()
	{
		return this._iMorals;
	}
	
	
	public bool SetMoral(ref string a_rstrMoral)
	{
        return Int32.TryParse( a_rstrMoral, out this._iMorals );
	}
	
	
	public int GetEnergy()
	{
		return this._iEnergy;
	}
	
	
	public bool SetEnergy(ref string a_rstrEnergy)
	{
		return Int32.TryParse( a_rstrEnergy, out this._iEnergy );
	}
	
	
	public int GetNb()
	{
		return this._iNb;
	}
	
	
	public bool SetNb(ref string a_rstrNb)
	{
	
		return Int32.TryParse ( a_rstrNb, out this._iNb );
	}

	public void SetNb(int a_iNewNb)
	{
		this._iNb = a_iNewNb;
	}

	public void SetPromotion( int a_iPromotion )
	{
		// Only exactly 1 marks the item as on sale; 0, 2 or -1 all clear the flag.
		if ( a_iPromotion == 1 )
		{
            this._bIsPromotion = true;
		}
		else
		{
			this._bIsPromotion = false;
		}
	}
	
	public bool IsPromotion()
	{
		return this._bIsPromotion;
	}

    
	[UnityEngine.SerializeField]
	private int		_iId			; //( Serialized )
	[UnityEngine.SerializeField]
    private int 	_iType;           // (int)							( Serialized )
	[UnityEngine.SerializeField]
    private string  _strName;   // (string)   					( Serialized )
	[UnityEngine.SerializeField]
    private int     _iRanchs;   // (int)							( Serialized )
	[UnityEngine.SerializeField]
    private int     _iCredits;        // (int) 						( Serialized )
    
	[UnityEngine.SerializeField]
    private UnityEngine.Texture2D _txt2Thumb;
	
	
	//All this atributes are object specific
	[UnityEngine.SerializeField]
	private int		_iNb			; //( Serialized ) //Number of food owned by the user.
	[UnityEngine.SerializeField]
	private int		_iMorals         ; //( Serialized )
	[UnityEngine.SerializeField]
	private int		_iEnergy        ; //( Serialized )
	[UnityEngine.SerializeField]
	private bool    _bIsPromotion   ; //( Serialized )
	private CServerListenerManager  _serverManager;
	private bool            _bStartedLoadingThumb;
	private string      _strThumbURL; // (String)
}

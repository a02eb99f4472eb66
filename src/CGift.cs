/*
 * Holds a gift's id, name and image, loaded the same way as a food thumbnail: SetImage with a path
 * stores a cleaned address and a placeholder, the first GetImage asks the server manager once with
 * a Gift descriptor, and SetImage with a texture replaces the placeholder.
 */
using System;

public class CGift
{
	//Summary:
	//Constructor.
	public CGift ( ref CServerListenerManager a_rServerManager )
	{
        _serverManager = a_rServerManager;
	}

	//Summary:
	//Destructor.
	~CGift()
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
		// As with the food id, text that is not a whole number leaves the id at 0 and returns
		// false.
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
	
	public void SetImage(ref string a_strPath)
	{
		GlobalMethods.ReplaceOnString(ref a_strPath, @"\", string.Empty);
		GlobalMethods.FixCharacters(ref a_strPath, true);
		this._strImageURL = a_strPath;
		// The placeholder is shown until a texture arrives; it is null if the resource cannot be
		// loaded as a Texture2D.
		this._txt2Image = UnityEngine.Resources.Load("Textures/GUI/loading") as UnityEngine.Texture2D;
	}
	
	public void SetImage(ref UnityEngine.Texture2D a_rTexture2D)
	{
		// Unlike the food version, this overload takes any texture without checking an object
		// type.
		this._txt2Image = a_rTexture2D;
	}
		
	// This function, as the name implies, returns a gift's image by
	// returning _txt2Image atribute which is the one that keeps the image.
	// If loading the image has not started yet then the function will call
	// the LoadImage() from the ServerManager to give the texture to the atribute.
	// And at the end, the function will return _txt2Image anyway.
	// If loading has already started it will only return _txt2Image.
	public UnityEngine.Texture2D GetImage()
	{
		if(this._bStartedLoadingImage == true)
		{
			return this._txt2Image;
		}
		else
		{
			// The flag is set before the request, so a failed load is never retried, and SetImage
			// with a path must come first.
			this._bStartedLoadingImage = true;
			
			CDownloadDescriptor ldDownloadDescriptor = new CDownloadDescriptor(this, enumObjectType.Gift);
			
			if(this._serverManager.LoadImage(ref this._txt2Image, ref this._strImageURL, ref ldDownloadDescriptor))
			{
				return this._txt2Image;
			}
			else
			{
				return this._txt2Image;
			}
				
		}
	}
	
	
	[UnityEngine.SerializeField]
    private int 	_iId			; //( Serialized )
	[UnityEngine.SerializeField]
    private string  _strName;   // (string)   					( Serialized )
    
	[UnityEngine.SerializeField]
    private UnityEngine.Texture2D _txt2Image;
	
	[UnityEngine.SerializeField]
	private string      _strImageURL; // ( Serialized )
	private CServerListenerManager  _serverManager;
	private bool 		_bStartedLoadingImage ;
}

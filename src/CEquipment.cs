/*
 * Stores one shop equipment item, where each setter either takes an int or parses a string with
 * int.TryParse and reports whether the parse worked. Image paths have their backslashes stripped
 * and go through GlobalMethods.FixCharacters before being kept. SetThumb should run before
 * GetThumb: it records the thumbnail address and installs the loading texture. The first GetThumb
 * then asks the server manager to load the image, passing this item in a download descriptor.
 * SetTexture accepts a texture tagged EquipmentThumbs and swaps it in, while later GetThumb calls
 * just return whatever texture is current.
 */
using UnityEngine;

public class CEquipment
{
	[SerializeField]
	private int _iId;
	[SerializeField]
	private int _iType;
	[SerializeField]
	private int _iLabelId;
	[SerializeField]
	private string _strLabel;
	[SerializeField]
	private string _strName;
	[SerializeField]
	private int _iRanchs;
	[SerializeField]
	private int _iCredits;
	[SerializeField]
	private int _iNb;
	[SerializeField]
	private bool _bIsPromotion;
	[SerializeField]
	private int _iNumberOfAvailables;
	[SerializeField]
	private Texture2D _txt2Thumb;
	[SerializeField]
	private string _strImageURL;
	[SerializeField]
	private string _strHDImageURL;
	[SerializeField]
	private string _strThumbURL;

	/// <summary>
	/// Set by the first GetThumb call and never reset, so the load request goes out once per item
	/// even if that load fails.
	/// </summary>
	private bool _bStartedLoadingThumb;
	/// <summary>
	/// Assigned only by the constructor; GetThumb depends on it to request the thumbnail.
	/// </summary>
	private	CServerListenerManager	_serverManager;

	/// <summary>
	/// Initializes a new instance of the <see cref="CEquipment"/> class.
	/// </summary>	
	public CEquipment(ref CServerListenerManager a_rServerManager)
	{
		_serverManager = a_rServerManager;
	}
	
	/// <summary>
	/// Finalizes an instance of the <see cref="CEquipment"/> class.
	/// </summary>
	~CEquipment ()
	{
	}

	/// <summary>
	/// Gets the id.
	/// </summary>
	/// <returns>
	/// The id.
	/// </returns>
	public int GetId ()
	{
		return _iId;
	}

	/// <summary>
	/// Sets the id.
	/// </summary>
	/// <returns>
	/// <c>true</c> if a_strId could be parsed; otherwise, <c>false</c>.
	/// </returns>
	/// <param name='a_strId'>
	/// The id as a string.
	/// </param>
	public bool	SetId (ref string a_strId)
	{
		// TryParse assigns the field even when parsing fails, so a bad string leaves the id at 0
		// rather than keeping its previous value.
		if (int.TryParse (a_strId, out _iId) == true)
			return true;
		else
			return false;
	}

	/// <summary>
	/// Gets the name.
	/// </summary>
	/// <returns>
	/// The name.
	/// </returns>
	public string GetName ()
	{
		return _strName;
	}
	
	/// <summary>
	/// Sets the name.
	/// </summary>
	/// <param name='a_rstrName'>
	/// The name.
	/// </param>
	public void	SetName (ref string a_rstrName)
	{
		// Because the name is passed by ref at both levels, whatever FixCharacters changes also
		// reaches the caller's variable. Here it is called with false, while the image paths use
		// true.
		GlobalMethods.FixCharacters(ref a_rstrName, false);
		_strName = a_rstrName;
	}

	/// <summary>
	/// Gets the label.
	/// </summary>
	/// <returns>
	/// The label.
	/// </returns>
	public string GetLabel ()
	{
		return _strLabel;
	}

	/// <summary>
	/// Gets the French label matching the label id.
	/// </summary>
	/// <returns>
	/// The French label, or an empty string for an unknown label id.
	/// </returns>
	public string GetFrenchLabel ()
	{
		// Maps the numeric label id to a slot name; for example, id 3 returns "criniere". Any id
		// outside 1 to 6, including the default 0, logs a warning and returns an empty string.
		switch (_iLabelId)
		{
		case 1:
			return "selle";
		case 2:
			return "tapis";
		case 3:
			return "criniere";
		case 4:
			return "jambes";
		case 5:
			return "tete";
		case 6:
			return "bridon";
		default:
			Debug.LogWarning ("Unrecognized type Id :" + _iLabelId);
			return string.Empty;
		}
	}

	/// <summary>
	/// Sets the label.
	/// </summary>
	/// <param name='a_rstrLabel'>
	/// The label.
	/// </param>
	public void		SetLabel (ref string a_rstrLabel)
	{
		_strLabel = a_rstrLabel;
	}

	/// <summary>
	/// Sets the label identifier.
	/// </summary>
	/// <returns>
	/// <c>true</c> if a_strId could be parsed; otherwise, <c>false</c>.
	/// </returns>
	/// <param name='a_strId'>
	/// The label identifier as a string.
	/// </param>
	public bool		SetLabelId (ref string a_strId)
	{
		// As with SetId, a failed parse resets the label id to 0, which GetFrenchLabel then treats
		// as unknown.
		if (int.TryParse (a_strId, out _iLabelId) == true)
			return true;
		else
			return false;
	}

	/// <summary>
	/// Gets the label identifier.
	/// </summary>
	/// <returns>
	/// The label identifier.
	/// </returns>
	public int		GetLabelId ()
	{
		return _iLabelId;
	}
	
	/// <summary>
	/// Gets the type.
	/// </summary>
	/// <returns>
	/// The type.
	/// </returns>
	public int		GetOType ()
	{
		return _iType;
	}

	/// <summary>
	/// Sets the type.
	/// </summary>
	/// <returns>
	/// <c>true</c> if a_rstrType could be parsed; otherwise, <c>false</c>.
	/// </returns>
	/// <param name='a_rstrType'>
	/// The type as a string.
	/// </param>
	public bool		SetType (ref string a_rstrType)
	{
		// A failed parse sets the type to 0, not its previous value.
		if (int.TryParse (a_rstrType, out _iType) == true)
			return true;
		else
			return false;
	}

	/// <summary>
	/// Gets the ranchs.
	/// </summary>
	/// <returns>
	/// The ranchs.
	/// </returns>
	public int	GetRanchs ()
	{
		return _iRanchs;
	}

	/// <summary>
	/// Sets the ranchs.
	/// </summary>
	/// <param name='a_iRanchs'>
	/// The ranchs.
	/// </param>
	public void		SetRanchs (int a_iRanchs)
	{
		_iRanchs = a_iRanchs;
	}

	/// <summary>
	/// Sets the ranchs.
	/// </summary>
	/// <returns>
	/// <c>true</c> if a_rstrRanchs could be parsed; otherwise, <c>false</c>.
	/// </returns>
	/// <param name='a_rstrRanchs'>
	/// The ranchs as a string.
	/// </param>
	public bool		SetRanchs (ref string a_rstrRanchs)
	{
		// Same parsing rule as the other string setters: on failure the ranch price becomes 0.
		return int.TryParse (a_rstrRanchs, out _iRanchs);
	}

	/// <summary>
	/// Gets the credits.
	/// </summary>
	/// <returns>
	/// The credits.
	/// </returns>
	public int	GetCredits ()
	{
		return _iCredits;
	}

	/// <summary>
	/// Sets the credits.
	/// </summary>
	/// <param name='a_iCredits'>
	/// The credits.
	/// </param>
	public void	SetCredits (int a_iCredits)
	{
		_iCredits = a_iCredits;
	}
	
	/// <summary>
	/// Sets the credits.
	/// </summary>
	/// <returns>
	/// <c>true</c> if a_rstrCredits could be parsed; otherwise, <c>false</c>.
	/// </returns>
	/// <param name='a_rstrCredits'>
	/// The credits as a string.
	/// </param>
	public bool	SetCredits (ref string a_rstrCredits)
	{		
		// On failure the credit price becomes 0, so an unparsable price reads as free unless the
		// caller checks the result.
		return int.TryParse(a_rstrCredits, out _iCredits);
	}

	/// <summary>
	/// Sets the image.
	/// </summary>
	/// <param name='a_strPath'>
	/// The image path.
	/// </param>
	public void		SetImage (string a_strPath)
	{
		// A null or empty path is ignored and any URL stored earlier is kept.
		if (string.IsNullOrEmpty (a_strPath))
			return ;

		// Backslashes are removed before FixCharacters runs, and the cleaned string is also
		// written back to the local parameter.
		GlobalMethods.ReplaceOnString (ref a_strPath, "\\", string.Empty);
		GlobalMethods.FixCharacters(ref a_strPath, true);
		_strImageURL = a_strPath;
	}

	/// <summary>
	/// Sets the image HD.
	/// </summary>
	/// <param name='a_strPath'>
	/// The HD image path.
	/// </param>
	public void		SetImageHD (string a_strPath)
	{
		if (string.IsNullOrEmpty (a_strPath))
			return ;
		
		// Same cleaning as SetImage, and likewise an empty path keeps the old HD URL.
		GlobalMethods.ReplaceOnString (ref a_strPath, "\\", string.Empty);
		GlobalMethods.FixCharacters(ref a_strPath, true);
		_strHDImageURL = a_strPath;
	}

	/// <summary>
	/// Gets the image URL, preferring the HD one.
	/// </summary>
	/// <returns>
	/// The image URL.
	/// </returns>
	public string		GetURLImage ()
	{
		// The HD address wins whenever it is non-empty; otherwise the standard image URL is
		// returned, which may itself never have been set.
		if (!string.IsNullOrEmpty (_strHDImageURL))
			return _strHDImageURL;
		return _strImageURL;
	}

	/// <summary>
	/// Gets the thumb.
	/// </summary>
	/// <returns>
	/// The thumb.
	/// </returns>
	public Texture2D	GetThumb ()
	{
		// After the first call this only hands back the current texture: the loading placeholder
		// from SetThumb until SetTexture replaces it.
		if (_bStartedLoadingThumb)
			return _txt2Thumb;
		_bStartedLoadingThumb = true;
		CDownloadDescriptor		cDescriptor;
		// The descriptor carries this item and the EquipmentThumbs type, the same type that
		// SetTexture checks before accepting a texture.
		cDescriptor	= new CDownloadDescriptor (this, enumObjectType.EquipmentThumbs);
		
		// The texture and URL are passed by ref, so LoadImage can replace _txt2Thumb directly.
		// Either way, the texture held after the call is returned.
		if (_serverManager.LoadImage (ref _txt2Thumb, ref _strThumbURL, ref cDescriptor) == true)
			return _txt2Thumb;
		else 
			return _txt2Thumb;
	}

	/// <summary>
	/// Sets the thumb.
	/// </summary>
	/// <param name='a_strPath'>
	/// The thumb path.
	/// </param>
	public void		SetThumb (string a_strPath)
	{
		// Unlike SetImage, there is no empty check here, so every call overwrites the stored
		// thumbnail address.
		GlobalMethods.ReplaceOnString (ref a_strPath, "\\", string.Empty);
		GlobalMethods.FixCharacters(ref a_strPath, true);
		_strThumbURL = a_strPath;
		// Installs the placeholder that GetThumb returns while loading. The as cast yields null if
		// the resource is missing or is not a Texture2D.
		_txt2Thumb = Resources.Load ("Textures/GUI/loading") as Texture2D;
	}
	
	/// <summary>
	/// Sets the texture.
	/// </summary>
	/// <param name='a_rTexture2D'>
	/// The loaded texture.
	/// </param>
	/// <param name='a_eObjectType'>
	/// The object type the texture belongs to.
	/// </param>
	public void	SetTexture (ref Texture2D a_rTexture2D,enumObjectType a_eObjectType)
	{
		// Textures tagged with any other object type are ignored, so only thumbnail loads can
		// change _txt2Thumb.
		if (a_eObjectType == enumObjectType.EquipmentThumbs)
			_txt2Thumb = a_rTexture2D;
	}

	/// <summary>
	/// Gets the nb.
	/// </summary>
	/// <returns>
	/// The nb.
	/// </returns>
	public int		GetNb ()
	{
		return _iNb;
	}

	/// <summary>
	/// Sets the nb.
	/// </summary>
	/// <returns>
	/// <c>true</c> if a_rstrNb could be parsed; otherwise, <c>false</c>.
	/// </returns>
	/// <param name='a_rstrNb'>
	/// The nb as a string.
	/// </param>
	public bool		SetNb (ref string a_rstrNb)
	{
		// A failed parse sets the owned count to 0.
		if (int.TryParse (a_rstrNb, out _iNb) == true)
			return true;
		return false;
	}

	/// <summary>
	/// Sets the nb.
	/// </summary>
	/// <param name='a_iNewNb'>
	/// The new nb.
	/// </param>
	public void SetNb (int a_iNewNb)
	{
		_iNb = a_iNewNb;
	}

	/// <summary>
	/// Gets the availables.
	/// </summary>
	/// <returns>
	/// The availables.
	/// </returns>
	public int GetAvailables ()
	{
		return _iNumberOfAvailables;
	}

	/// <summary>
	/// Sets the availables.
	/// </summary>
	/// <param name='a_iAvailables'>
	/// The availables.
	/// </param>
	public void SetAvailables (int a_iAvailables)
	{
		_iNumberOfAvailables = a_iAvailables;
	}

	/// <summary>
	/// Sets the promotion.
	/// </summary>
	/// <param name='a_iPromotion'>
	/// 1 if the item is on promotion.
	/// </param>
	public void SetPromotion (int a_iPromotion)
	{
		// Only exactly 1 marks a promotion; 0, 2 or any negative value all clear the flag.
		if (a_iPromotion == 1)
			_bIsPromotion = true;
		else
			_bIsPromotion = false;
	}

	/// <summary>
	/// Determines whether this instance is promotion.
	/// </summary>
	/// <returns>
	/// <c>true</c> if this instance is promotion; otherwise, <c>false</c>.
	/// </returns>
	public bool	IsPromotion ()
	{
		return _bIsPromotion;
	}
}

/*
 * Holds one blason's server-supplied id, name, availability flag and image URL, and fetches its
 * image lazily through the shared server manager. SetImage cleans the path, installs the loading
 * placeholder and then calls GetImage. GetImage requests the download at most once, and the
 * finished texture is handed back later through SetTexture, which accepts it only when it is
 * tagged as a blason.
 */
using UnityEngine;

public class CBlason
{
	// attributes
	private int						_iId;								// id of the blason
	private string					_strName;							// name of the blason
	private bool					_bIsAvailable;						// a blason available or not
	private string					_strImageURL;						// URL for the image
	[SerializeField]
	private Texture2D				_txt2Image;							// image of the blason
	// aux. variables
	private CServerListenerManager	_serverManager;					// reference to the object manager
	/// <summary>
	/// Set by the first GetImage call and not cleared by any code here, so a blason requests its
	/// image only once.
	/// </summary>
	private bool					_bStartedLoadingImage;				// whether the image is currently being downloaded or not
	
	public CBlason(ref CServerListenerManager a_rServerManager)
	{
		_serverManager = a_rServerManager;
	}
	
	~CBlason()
	{
	}
	
	public int GetId()
	{
		return _iId;
	}

	public void SetId(ref string a_rstrId)
	{
		int.TryParse (a_rstrId, out _iId);
	}
	
	public string GetName()
	{
		return _strName;
	}
	
	public void SetName(ref string a_rstrName)
	{
		_strName = a_rstrName;
	}
	
	public Texture2D GetImage()
	{
		// Once a request has been made, later calls only return the texture currently held, which
		// stays the placeholder until SetTexture replaces it.
		if (_bStartedLoadingImage)	// already loading or loaded
			return _txt2Image;
		
		_bStartedLoadingImage = true;

		CDownloadDescriptor downloadDescriptor = new CDownloadDescriptor(this, enumObjectType.Blasons);
		if (_serverManager.LoadImage(ref _txt2Image, ref _strImageURL, ref downloadDescriptor))	// image already loaded
		{
		}
		return _txt2Image;
	}
	
	public void SetImage(ref string a_rstrPath)
	{
		GlobalMethods.ReplaceOnString(ref a_rstrPath, "\\", string.Empty);
		GlobalMethods.FixCharacters(ref a_rstrPath, true);
		
		// The placeholder is installed before GetImage runs, so a caller always receives a texture
		// even when the download has not finished.
		_txt2Image = Resources.Load("Textures/GUI/loading") as Texture2D;
		_strImageURL = a_rstrPath;
		
		_txt2Image = GetImage();
	}

	public string GetURL()
	{
		return _strImageURL;
	}
	
	public void SetTexture(ref Texture2D a_rTexture2D, enumObjectType a_eObjectType)
	{
		if (a_eObjectType == enumObjectType.Blasons)
			_txt2Image = a_rTexture2D;
	}
	
	public bool IsAvailable()
	{
		return _bIsAvailable;
	}
	
	public void SetAvailable(ref string a_rstrAvailable)
	{
		int iAvailable = 1;
		// A failed parse makes TryParse write 0 over the initial 1, so an unparsable string counts
		// as unavailable; only exactly 1 means available.
		int.TryParse (a_rstrAvailable, out iAvailable);
		
		if (iAvailable == 1)
			_bIsAvailable = true;
		else
			_bIsAvailable = false;
	}
}

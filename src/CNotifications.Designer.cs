using UnityEngine;


public class CNotifications
{
	
	// ------- All Variables of these notifications ------- //	
	[SerializeField] private int 		_iId;
	[SerializeField] private string 	_strMsg;
	[SerializeField] private string 	_strType;
	[SerializeField] private Texture2D 	_txt2Image;
	[SerializeField] private int 		_iFrom;
	[SerializeField] private string		_strFromName;
	[SerializeField] private int		_iHorse1Id;
	[SerializeField] private int		_iHorse2Id;
	// ------- End of variables ------- //
	
	
	private CServerListenerManager		_serverManager;			// A link towards the server manager for getting the image from the server
	private string						_strImageURL;			// A string of the image's url on your website
	private bool 						_bStartedLoadingImage;	// A boolean which will be true once the texture2D has started loading
	
	public CNotifications(ref CServerListenerManager a_rServerManager)
	{
		_serverManager		= a_rServerManager;
	}
	
	 ~CNotifications()
	{
		
	}
	
	
	public int GetId()
	{
		return _iId;
	}
	
	public bool SetId(ref string a_strId)
	{
		return int.TryParse(a_strId, out _iId);
	}
	
	public void GetMessage(ref string a_rstrMsg)
	{
		a_rstrMsg = _strMsg;
	}
	
	public void  SetMessage(ref string a_rstrMsg)
	{
		_strMsg = a_rstrMsg;
	}
	
	public string GetOType()
	{
		return _strType;
	}
	public void  SetOType(ref string a_rstrType)
	{
		_strType = a_rstrType;
	}
	
	public int GetFrom()
	{
		return _iFrom;
	}
	public bool SetFrom(ref string a_strFrom)
	{
		return int.TryParse(a_strFrom, out _iFrom);
	}
	
	public string GetFromName()
	{
		return _strFromName;
	}
	
	public void SetFromName(ref string a_strFromName)
	{
		_strFromName = a_strFromName;
	}
	
	public Texture2D GetImage()
	{
		
		if(_bStartedLoadingImage == true)
		{
			return _txt2Image;
		}
		else
		{
			_bStartedLoadingImage	= true;
			CDownloadDescriptor	rDownloadDescriptor	= new CDownloadDescriptor(this, enumObjectType.Notification);
			if(_serverManager.LoadImage(ref _txt2Image, ref _strImageURL, ref rDownloadDescriptor) == true)
				return _txt2Image;
		}
		
		return _txt2Image;
	}
	
	public void SetImage(ref string a_strPath)
	{
		GlobalMethods.ReplaceOnString(ref a_strPath, "\\", string.Empty);
		GlobalMethods.FixCharacters(ref a_strPath, true);
		_strImageURL 	= a_strPath;
		_bStartedLoadingImage	= false;
		_txt2Image		= Resources.Load("Textures/GUI/loading") as Texture2D;
	}
	
	public void SetImage(ref Texture2D a_rTexture2D)
	{
		_txt2Image		= a_rTexture2D;
	}
	
	public void SetHorse1(ref string a_rHorse1)
	{
		int.TryParse(a_rHorse1, out _iHorse1Id);
	}
	
	public void SetHorse2(ref string a_rHorse2)
	{
		int.TryParse(a_rHorse2, out _iHorse2Id);
	}
	
	public int GetHorse1()
	{
		return _iHorse1Id;
	}
	
	public int GetHorse2()
	{
		return _iHorse2Id;
	}
}

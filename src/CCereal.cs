/*
 * Holds one cereal crop's server data (id, type, name, costs, balls, end, view, time) and lazily
 * downloads its images: a plain image for view 0 and one HD image for each view 1 to 3. SetImage
 * and SetImageHD store a cleaned URL, clear the request flag and install the placeholder. GetImage
 * then picks the slot for the current view and asks the server manager for it once. CBuilding also
 * calls the public slot-based GetImage with its own textures and a prepared descriptor, so the
 * same request logic serves both classes.
 */
using UnityEngine;
using System;

public class CCereal
{
	#region Attributes
	[SerializeField]
	private int						_iID;
	[SerializeField]
	private int						_iType;
	[SerializeField]
	private string					_strName;
	[SerializeField]
	private int				        _iRanchs;
	[SerializeField]
	private int				        _iCredits;
    [SerializeField]
	private string					_strTime;
    [SerializeField]
	private int						_iBalls;
    [SerializeField]
	private int						_iEnd;
    /// <summary>
    /// Selects the image slot GetImage uses: 0 is the plain image and 1 to 3 are HD views; any
    /// other value gets the placeholder.
    /// </summary>
    [SerializeField]
	private int						_iView;
	// complementary element
	private CServerListenerManager	_serverManager;
	#endregion

	#region FullImages
	/// <summary>
	/// The view-0 image slot.
	/// </summary>
	[SerializeField]
	private Texture2D				_txt2ImageHD;
    private string					_strUrlImageHD;
	private bool					_bStartLoadingImageHD;

    [SerializeField]
	private Texture2D				_txt2ImageHD1;
    private string					_strUrlImageHD1;
	private bool					_bStartLoadingImageHD1;
    
    [SerializeField]
	private Texture2D				_txt2ImageHD2;
    private string					_strUrlImageHD2;
	private bool					_bStartLoadingImageHD2;
    
    [SerializeField]
	private Texture2D				_txt2ImageHD3;
    private string					_strUrlImageHD3;
	private bool					_bStartLoadingImageHD3;
	#endregion
	
	// constructors -----------------------------------------------------------
	/// <summary>
	/// Initializes a new instance of the <see cref="CCereal"/> class.
	/// </summary>
	/// <param name="a_rServerManager">A_r server manager.</param>
	public CCereal(ref CServerListenerManager a_rServerManager)
	{
		_serverManager = a_rServerManager;
	}
	
	/// <summary>
	/// Finalizes an instance of the <see cref="CCereal"/> class.
	/// </summary>
	~CCereal()
	{
	}
	
	/// <summary>
	/// Gets the I.
	/// </summary>
	/// <returns>The I.</returns>
	public int GetID()
	{
		return _iID;
	}
	
	/// <summary>
	/// Sets the I.
	/// </summary>
	/// <returns><c>true</c>, if I was set, <c>false</c> otherwise.</returns>
	/// <param name="a_strID">A string I.</param>
	public bool SetID(ref string a_strID)
	{
		return int.TryParse(a_strID, out _iID);
	}

	/// <summary>
	/// Gets the type of the O.
	/// </summary>
	/// <returns>The O type.</returns>
	public int GetOType()
	{
		return _iType;
	}
	
	/// <summary>
	/// Sets the type of the O.
	/// </summary>
	/// <returns><c>true</c>, if O type was set, <c>false</c> otherwise.</returns>
	/// <param name="a_strType">A_str type.</param>
	public bool SetOType(ref string a_strType)
	{
		return int.TryParse(a_strType, out _iType);
	}
	
	/// <summary>
	/// Gets the name.
	/// </summary>
	/// <returns>The name.</returns>
	public string GetName()
	{
		return _strName;
	}
	
	/// <summary>
	/// Sets the name.
	/// </summary>
	/// <param name="a_rstrName">A_rstr name.</param>
	public void SetName(ref string a_rstrName)
	{
		_strName = a_rstrName;
	}
	
	/// <summary>
	/// Gets the image.
	/// </summary>
	/// <returns>The image.</returns>
	/// <param name="a_rTexture2D">A_r texture2 d.</param>
	/// <param name="a_bLoadingStatus">If set to <c>true</c> a_b loading status.</param>
	/// <param name="a_eObjectType">A_e object type.</param>
	/// <param name="a_strURL">A_str UR.</param>
	/// <param name="a_rDownloadDescriptor">A_r download descriptor.</param>
	public bool GetImage(ref Texture2D a_rTexture2D, ref bool a_bLoadingStatus, enumObjectType a_eObjectType, ref string a_strURL, CDownloadDescriptor a_rDownloadDescriptor = null)
	{
		// The flag is passed by ref, so the caller's per-slot flag is set here. Once it is set,
		// the method reports true without asking again, and the caller returns the texture
		// currently in the slot.
		if (a_bLoadingStatus)	// already loading or loaded
			return true;
		
		a_bLoadingStatus = true;

		CDownloadDescriptor downloadDescriptor;
		// CBuilding passes a descriptor already marked with cereals and a view; otherwise a
		// descriptor owned by this cereal is created with the given object type.
		if (a_rDownloadDescriptor == null)
			downloadDescriptor = new CDownloadDescriptor(this, a_eObjectType);
		else
			downloadDescriptor = a_rDownloadDescriptor;

		// A true result is taken to mean the texture is available now. Otherwise the slot gets the
		// placeholder and false is returned.
		if (_serverManager.LoadImage(ref a_rTexture2D, ref a_strURL, ref downloadDescriptor))	// image already loaded
			return true;
		
		a_rTexture2D = Resources.Load("Textures/GUI/loading") as Texture2D;
		return false;
	}

	/// <summary>
	/// Gets the image.
	/// </summary>
	/// <returns>The image.</returns>
	public Texture2D GetImage()
	{
		// Each call requests at most the current view's image, and only once until that view's
		// setter clears the flag again.
		if (_iView == 1)
		{
			if (GetImage(ref _txt2ImageHD1, ref _bStartLoadingImageHD1, enumObjectType.Cereals, ref _strUrlImageHD1))
				return _txt2ImageHD1;
		}
		else if (_iView == 2)
		{
			if (GetImage(ref _txt2ImageHD2, ref _bStartLoadingImageHD2, enumObjectType.Cereals, ref _strUrlImageHD2))
				return _txt2ImageHD2;
		}
		else if (_iView == 3)
		{
			if (GetImage(ref _txt2ImageHD3, ref _bStartLoadingImageHD3, enumObjectType.Cereals, ref _strUrlImageHD3))
				return _txt2ImageHD3;
		}
		else if (_iView == 0)
		{
			if (GetImage(ref _txt2ImageHD, ref _bStartLoadingImageHD, enumObjectType.Cereals, ref _strUrlImageHD))
				return _txt2ImageHD;
		}

		// Reached right after a request has been made, or for a view outside 0 to 3.
		return Resources.Load("Textures/GUI/loading") as Texture2D;
	}
	
	/// <summary>
	/// Sets the image.
	/// </summary>
	/// <param name="a_strPath">A_str path.</param>
	public void SetImage(ref string a_strPath)
	{
		GlobalMethods.ReplaceOnString(ref a_strPath, "\\", string.Empty);
		GlobalMethods.FixCharacters(ref a_strPath, true);

		// Storing a new URL clears the flag, so the next GetImage with view 0 requests this image.
		_strUrlImageHD = a_strPath;
		_bStartLoadingImageHD = false;
		_txt2ImageHD = Resources.Load("Textures/GUI/loading") as Texture2D;
	}
	
	/// <summary>
	/// Sets the image H.
	/// </summary>
	/// <param name="a_rstrPath">A_rstr path.</param>
	/// <param name="a_iView">A_i view.</param>
	public void SetImageHD(ref string a_rstrPath, int a_iView)
	{
		GlobalMethods.ReplaceOnString(ref a_rstrPath, "\\", string.Empty);
		GlobalMethods.FixCharacters(ref a_rstrPath, true);

		// Views outside 1 to 3 are ignored, although the path passed by ref has already been
		// cleaned.
		if (a_iView == 1)
		{
			_strUrlImageHD1 = a_rstrPath;
			_bStartLoadingImageHD1 = false;
			_txt2ImageHD1 = Resources.Load("Textures/GUI/loading") as Texture2D;
		}
		else if (a_iView == 2)
		{
			_strUrlImageHD2 = a_rstrPath;
			_bStartLoadingImageHD2 = false;
			_txt2ImageHD2 = Resources.Load("Textures/GUI/loading") as Texture2D;
		}
		else if (a_iView == 3)
		{
			_strUrlImageHD3 = a_rstrPath;
			_bStartLoadingImageHD3 = false;
			_txt2ImageHD3 = Resources.Load("Textures/GUI/loading") as Texture2D;
		}
    }
	
	/// <summary>
	/// Sets the texture.
	/// </summary>
	/// <param name="a_rTexture2D">A_r texture2 d.</param>
	public void SetTexture(ref Texture2D a_rTexture2D)
	{
		// Writes the slot of the current view, whose image GetImage requested.
		if (_iView == 1)
			_txt2ImageHD1 = a_rTexture2D;
		else if (_iView == 2)
			_txt2ImageHD2 = a_rTexture2D;
		else if (_iView == 3)
			_txt2ImageHD3 = a_rTexture2D;
		else
			_txt2ImageHD = a_rTexture2D;
    }
   
   	/// <summary>
    /// Gets the URLHD.
    /// </summary>
    /// <returns>The URLHD.</returns>
    /// <param name="a_iValue">A_i value.</param>
	public string GetURLHD(int a_iValue)
    {
        // View 0 and any value outside 1 to 3 give an empty string; the plain-image URL is not
        // returned here.
        if (a_iValue == 1)
            return _strUrlImageHD1;
        else if (a_iValue == 2)
            return _strUrlImageHD2;
        else if (a_iValue == 3)
            return _strUrlImageHD3;
    
        return string.Empty;
    }
    
	/// <summary>
	/// Gets the ranchs.
	/// </summary>
	/// <returns>The ranchs.</returns>
	public int GetRanchs()
	{
		return _iRanchs;
	}
	
	/// <summary>
	/// Sets the ranchs.
	/// </summary>
	/// <returns><c>true</c>, if ranchs was set, <c>false</c> otherwise.</returns>
	/// <param name="a_rstrRanchs">A_rstr ranchs.</param>
	public bool SetRanchs(ref string a_rstrRanchs)
	{
		// On a parse failure _iRanchs becomes 0 and false is returned; the credit and ball setters
		// below behave the same way.
		return int.TryParse(a_rstrRanchs, out _iRanchs);
	}
    
    /// <summary>
    /// Sets the ranchs.
    /// </summary>
    /// <param name="a_iRanchs">A_i ranchs.</param>
    public void SetRanchs(int a_iRanchs)
    {
        _iRanchs = a_iRanchs;
    }
    
    /// <summary>
    /// Gets the credits.
    /// </summary>
    /// <returns>The credits.</returns>
    public int GetCredits()
    {
        return _iCredits;
    }
    
    /// <summary>
    /// Sets the credits.
    /// </summary>
    /// <returns><c>true</c>, if credits was set, <c>false</c> otherwise.</returns>
    /// <param name="a_rstrCredits">A_rstr credits.</param>
    public bool SetCredits(ref string a_rstrCredits)
	{
		return int.TryParse(a_rstrCredits, out _iCredits);
	}

    /// <summary>
    /// Sets the credits.
    /// </summary>
    /// <param name="a_iCredits">A_i credits.</param>
    public void SetCredits(int a_iCredits)
    {
        _iCredits = a_iCredits;
    }
    
    /// <summary>
    /// Gets the balls.
    /// </summary>
    /// <returns>The balls.</returns>
    public int GetBalls()
    {
        return _iBalls;
    }
    
    /// <summary>
    /// Sets the balls.
    /// </summary>
    /// <returns><c>true</c>, if balls was set, <c>false</c> otherwise.</returns>
	/// <param name="a_rstrBalls">A_rstr balls.</param>
    public bool SetBalls(ref string a_rstrBalls)
    {
        return int.TryParse(a_rstrBalls, out _iBalls);
    }

    /// <summary>
    /// Sets the balls.
    /// </summary>
    /// <param name="a_iBalls">A_i balls.</param>
    public void SetBalls(int a_iBalls)
    {
        _iBalls = a_iBalls;
    }

    /// <summary>
    /// Gets the end.
    /// </summary>
    /// <returns>The end.</returns>
    public int GetEnd()
    {
        return _iEnd;
    }
    
    /// <summary>
    /// Sets the end.
    /// </summary>
    /// <param name="a_iEnd">A_i end.</param>
    public void SetEnd(int a_iEnd)
    {
        _iEnd = a_iEnd;
    }
    
    /// <summary>
    /// Gets the view.
    /// </summary>
    /// <returns>The view.</returns>
    public int GetView()
    {
        return _iView;
    }
    
    /// <summary>
    /// Sets the view.
    /// </summary>
    /// <param name="a_iView">A_i view.</param>
    public void SetView(int a_iView)
    {
        _iView = a_iView;
    }
    
    /// <summary>
    /// Gets the time.
    /// </summary>
    /// <returns>The time.</returns>
    public string GetTime()
    {
        return _strTime;
    }
   
    /// <summary>
    /// Sets the time.
    /// </summary>
    /// <param name="a_rstrTime">A_rstr time.</param>
    public void SetTime(ref string a_rstrTime)
    {
        // Keeps only the text before the first space and appends H; for example, "12 hours" gives
        // 12H, and an empty string gives just H.
        string[] rgstrParts = a_rstrTime.Split(' ');
        _strTime = rgstrParts[0] + "H";
    }
}

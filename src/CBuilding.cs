/*
 * Models one building or decoration placed on the farm: identity, tile location and footprint,
 * orientation, construction timer, costs and info fields parsed from server strings, and
 * per-orientation image URLs and textures. Images are fetched lazily. GetImage asks the server
 * manager for the texture of the current direction, or of the cereal view when a cereal is
 * attached, and returns the loading placeholder until SetTexture delivers the download described
 * by a CDownloadDescriptor. CalculatePositionInMap turns location, size, direction and proportion
 * into screen rectangles for the sprite and its overlays, and CalculateCollision marks or clears
 * the building's tiles in a grid. Directions are 1-based; the image arrays are 0-based.
 */
using UnityEngine;
using System;
using System.Text.RegularExpressions;



public class CBuilding
{
	// atributes
		// building identification and name
	private	int							m_iID;								// ID of the constructed building
	private int							m_iIDBuilding;						// ID of the building of origin
	private string						m_strName = string.Empty;			// name
		// building location, size and orientation
	private	int							m_iLocationX;						// x coordinate in map
	private int							m_iLocationY;						// y coordinate in map
	private int							m_iLevel = 1;						// level of the building
	/// <summary>
	/// 1-based orientation index; GetImage reads image slot m_iDirection - 1, and
	/// CalculatePositionInMap and CalculateCollision swap the footprint axes when it is 2.
	/// </summary>
	private int							m_iDirection = 1;					// direction of building
	/// <summary>
	/// Remaining construction time in seconds as set by SetAvailable; IsAvailable treats zero or
	/// less as available.
	/// </summary>
	private int							m_iAvailable;						// whether the building is available or not (constructing)
	/// <summary>
	/// Footprint in tiles, filled by SetSize from the server's size string; both default to 1 so an
	/// unsized building still covers one tile.
	/// </summary>
	private int							m_iSizeX = 1;						// size of the building in map tiles (x axis)
	private int							m_iSizeY = 1;						// size of the building in map tiles (y axis)
	/// <summary>
	/// Zero means the building is not placed; IsInMap checks this before CalculatePositionInMap
	/// computes the map rectangles.
	/// </summary>
	private int							m_iMap;								// whether the building is on the map or not
		// building type and whether it is a decoration or not
	private string						m_strType = string.Empty;			// type of the building (e.g., livestock)
	private bool						_bIsDecoration;						// decoration or not
		// ranch and credits (building value)
	private string						m_strRanchs = string.Empty;			// resources needed to construct the building. Id needed as a name to make use of generic functions
	private string						m_strCredits = string.Empty;			// resources needed to construct the building. Id needed as a name to make use of generic functions
		// in-game information (label data value current)
	private string						m_strInfoLabel = string.Empty;			// label for data field
	private string						m_strInfoValue = string.Empty;			// actual value of the data field
	private string						m_strInfoCurrent = string.Empty;			// property that depends on the building
		// building images
	private	int							_iHalfButtonSize = 40;				// half the size of the information button that appears over the buildings
	/// <summary>
	/// Scales the 50-unit-per-tile base in CalculatePositionInMap; SetProportion may override it
	/// with a fixed value for some building ids.
	/// </summary>
	private float						_fProportion = 1.0f;				// proportion height / width of the building
	/// <summary>
	/// Upper bound for m_iDirection: ChangeDirection cycles through 1 to this value, and GetImage
	/// and SetImageHD clamp the direction to it.
	/// </summary>
	private int							_iNbOfOrientations = 1;				// number of orientations for the building
	/// <summary>
	/// Ten fixed slots, so orientation indexes must stay within 0 to 9; the constructor fills each
	/// slot with the loading placeholder.
	/// </summary>
	private Texture2D[]					_txt2ImagesHD = new Texture2D[10];		// one texture for each orientation
	private string[]					_strURLImagesHD = new string[10]; 		// one URL for each orientation
	/// <summary>
	/// Set when a slot's download is requested so each orientation is requested only once;
	/// SetImageHD clears it when a new URL is stored.
	/// </summary>
	private bool[]						_bStartLoadingImage= new bool[10];		// whether it has started loading the image or not
	
	// complementary elements
	private CServerListenerManager		_serverManager;				// reference to the object manager
	private CBuildingUpdate				m_Update;					// update for the building
	private	CCereal						m_Cereal;					// cereal for the building
	/// <summary>
	/// Sprite rectangle relative to the building's own anchor, without map offset, used for
	/// collision mapping.
	/// </summary>
	private Rect						_rRelativePosition;			// location in velocity and situation equations
	private Rect						_rMapPosition;				// it contains the position within the map rectangle (this is information for the main window)
	private Rect						_rInfoButton;				// information that appears when the building is not being moved and has been clicked
	private Rect						_rCheckButton;				// check mark pressed to accept the movement of a building in a certain place
	private Rect						_rClockPosition;			// clock that tells how much time is needed for an operation to end (buying a building, upgrading it, etc.)
	private bool						_bRecentlyPurchased;		// whether the building has just been purchased
	
	[SerializeField]
	private bool				_bIsPromotion;		// whether this building or decoration is just a promo
#region	HDImages
	/// <summary>
	/// The three cereal views have their own texture, URL and request flag. SetImageHD builds the
	/// URLs, and SetTexture fills the textures when a download descriptor is marked as with
	/// cereals.
	/// </summary>
	private Texture2D					_txt2ImageHDCereal1;			// HD version of the building with cereals in the first view
	private string						_strURLImageHDCereal1;			// URL for the HD version of the building with cereals in the first view
	private bool						_bStartLoadingImageHDCereal1;	// indicates whether the image for the  HD version of the building with cereals in the first view is being loaded
	
	private Texture2D					_txt2ImageHDCereal2;			// HD version of the building with cereals in the second view
	private string						_strURLImageHDCereal2;			// URL for the HD version of the building with cereals in the second view
	private bool						_bStartLoadingImageHDCereal2;	// indicates whether the image for the  HD version of the building with cereals in the second view is being loaded
	
	private Texture2D					_txt2ImageHDCereal3;			// HD version of the building with cereals in the third view
	private string						_strURLImageHDCereal3;			// URL for the HD version of the building with cereals in the third view
	private bool						_bStartLoadingImageHDCereal3;	// indicates whether the image for the  HD version of the building with cereals in the third view is being loaded
#endregion	

	public CBuilding(ref CServerListenerManager a_rServerManager)
	{
		_serverManager = a_rServerManager;

		// Every orientation starts with the placeholder, an empty URL and no pending request, so
		// GetImage always has a texture to return for any valid slot.
		for (int i = 0; i < 10; i++)
		{
			_txt2ImagesHD[i] = Resources.Load("Textures/GUI/loading") as Texture2D;
			_strURLImagesHD[i] = string.Empty;
			_bStartLoadingImage[i] = false;
		}
	}
	
	~CBuilding()
	{
	}
	
	public bool HasRecentlyBeenPurchased()
	{
		return _bRecentlyPurchased;
	}
	
	public void SetRecentlyPurchased(bool a_bRecentlyPurchased)
	{
		_bRecentlyPurchased = a_bRecentlyPurchased;
	}
	
	// data fields -----------------------------------------------------------
/// <summary>
/// Gets the I.
/// </summary>
/// <returns>The I.</returns>
	public int GetID()
	{
		return m_iID;
	}
	
/// <summary>
/// Sets the I.
/// </summary>
/// <param name="a_Id">A identifier.</param>
	public void SetID(int a_Id)
	{
		m_iID = a_Id;
	}

	/// <summary>
	/// Sets the ID.
	/// </summary>
	/// <returns><c>true</c>, if I was set, <c>false</c> otherwise.</returns>
	/// <param name="a_strId">A string identifier.</param>
	public bool SetID(ref string a_strId)
	{
		// On a parse failure TryParse stores 0 in m_iID and returns false, so callers can detect a
		// malformed id.
		return int.TryParse(a_strId, out m_iID);
	}
	
	/// <summary>
	/// Gets the I D building.
	/// </summary>
	/// <returns>The I D building.</returns>
	public int GetIDBuilding()
	{
		return m_iIDBuilding;
	}
	
	/// <summary>
	/// Sets the I D building.
	/// </summary>
	/// <param name="a_rstrIdBuilding">A_rstr identifier building.</param>
	public void SetIDBuilding(ref string a_rstrIdBuilding)
	{
		int.TryParse(a_rstrIdBuilding, out m_iIDBuilding);
	}
	
	/// <summary>
	/// Gets the name.
	/// </summary>
	/// <returns>The name.</returns>
	public string		GetName()
	{
		return m_strName;
	}
	
	/// <summary>
	/// Sets the name.
	/// </summary>
	/// <param name="a_rstrName">A_rstr name.</param>

	public void		SetName(ref string a_rstrName)
	{
		m_strName = a_rstrName;
	}
	
	
	/// <summary>
	/// Gets the level.
	/// </summary>
	/// <returns>The level.</returns>
	public int GetLevel()
	{
		return m_iLevel;
	}
	
	/// <summary>
	/// Sets the level.
	/// </summary>
	/// <returns><c>true</c>, if level was set, <c>false</c> otherwise.</returns>
	/// <param name="a_rstrLevel">A_rstr level.</param>
	public bool SetLevel(ref string a_rstrLevel)
	{
		// An unparsable level becomes 0 rather than the default 1, and false is returned.
		return int.TryParse(a_rstrLevel, out m_iLevel);
	}
	
	/// <summary>
	/// Gets the direction.
	/// </summary>
	/// <returns>The direction.</returns>
	public int GetDirection()
	{
		return m_iDirection;
	}
	
	/// <summary>
	/// Sets the direction.
	/// </summary>
	/// <param name="a_iDirection">A_i direction.</param>
	public void SetDirection(int a_iDirection)
	{
		m_iDirection = a_iDirection;
	}

	/// <summary>
	/// Sets the direction.
	/// </summary>
	/// <returns><c>true</c>, if direction was set, <c>false</c> otherwise.</returns>
	/// <param name="a_rstrDirection">A_rstr direction.</param>
	public bool SetDirection(ref string a_rstrDirection)
	{
		// An unparsable direction becomes 0 rather than the default 1, and false is returned.
		return int.TryParse(a_rstrDirection, out m_iDirection);
	}
	
	/// <summary>
	/// Changes the direction.
	/// </summary>
	public void ChangeDirection()
	{
		// Cycles 1 to N and wraps: with 2 orientations, direction 1 becomes 2 and 2 becomes 1;
		// with a single orientation it stays 1.
		if (m_iDirection < _iNbOfOrientations)
			m_iDirection ++;
		else
			m_iDirection = 1;
	}
	
	/// <summary>
	/// Gets the available.
	/// </summary>
	/// <returns>The available.</returns>
	public int GetAvailable()
	{
		return m_iAvailable;
	}
	
	/// <summary>
	/// Determines if it is available.
	/// </summary>
	/// <returns><c>true</c> if is available; otherwise, <c>false</c>.</returns>
	public bool IsAvailable()
	{
		// Available once the remaining time has reached zero or gone negative, so any positive
		// value means still under construction.
		return (m_iAvailable <= 0);
	}
	
	/// <summary>
	/// Sets the available.
	/// </summary>
	/// <param name="a_iSeconds">A_i seconds.</param>
	public void SetAvailable(int a_iSeconds)
	{
		m_iAvailable = a_iSeconds;
	}
	
	/// <summary>
	/// Gets the proportion.
	/// </summary>
	/// <returns>The proportion.</returns>
	public float GetProportion()
	{
		return _fProportion;
	}
	
	/// <summary>
	/// Sets the proportion.
	/// </summary>
	/// <param name="a_fProportion">A_f proportion.</param>
	public void SetProportion(float a_fProportion)
	{
		// The given ratio is stored first, then the switch replaces it with a fixed ratio for
		// listed building-of-origin ids; ids not listed keep the given value. m_iIDBuilding must
		// therefore be set before this call for the replacement to apply.
		_fProportion = a_fProportion;
		
		switch(m_iIDBuilding)
		{
		case 132:
			_fProportion = 1.67f;
			break;
		case 133:
			_fProportion = 1.45f;
			break;
		case 134:
			_fProportion = 1.61f;
			break;
		case 138:
			_fProportion = 1.16f;
			break;
		case 381:
			_fProportion = 3.44f;
			break;
		case 382:
		case 387:
			_fProportion = 3.00f;
			break;
		case 383:
		case 384:
		case 385:
		case 386:
		case 388:
			_fProportion = 2.84f;
			break;
		case 389:
			_fProportion = 2.79f;
			break;
		case 403:
		case 404:
			_fProportion = 1.30f;
			break;
		case 413:
			_fProportion = 1.23f;
			break;
		case 419:
			_fProportion = 1.07f;
			break;
		default:
			break;			
		}
	}
	
	// operations ------------------------------------------------------------
	/// <summary>
	/// Copies the field.
	/// </summary>
	/// <param name="a_rBuilding">A_r building.</param>
	public void CopyField(ref CBuilding a_rBuilding)
	{
		// Copies the other building's data fields, then registers its per-orientation URLs again
		// through SetImageHD, so this copy gets its own placeholders and request flags instead of
		// sharing the other building's textures.
		m_strName		= a_rBuilding.GetName();
		SetID (a_rBuilding.GetID());
		m_iIDBuilding	= a_rBuilding.GetIDBuilding();
		m_iLevel		= a_rBuilding.GetLevel();		
		SetLocationX (a_rBuilding.GetLocationX());
		SetLocationY (a_rBuilding.GetLocationY());		
		// Direction and orientation count are copied before the SetImageHD loop below, which
		// clamps the direction against that count.
		SetDirection (a_rBuilding.GetDirection());
		SetAvailable(a_rBuilding.GetAvailable());
		SetMap (a_rBuilding.GetMap());
		m_iSizeX		= a_rBuilding.GetSizeX();
		m_iSizeY		= a_rBuilding.GetSizeY();
		SetNbOfOrientations(a_rBuilding.GetNbOfOrientations());
		// Runs after m_iIDBuilding is assigned above, so the per-id override in SetProportion uses
		// that value.
		SetProportion (a_rBuilding.GetProportion());
		m_strType		= a_rBuilding.GetOType();
		m_strRanchs		= a_rBuilding.GetRanchs ();
		m_strCredits	= a_rBuilding.GetCredits ();
		_bIsDecoration	= a_rBuilding.IsDecoration();
		
		m_strInfoLabel = a_rBuilding.GetInfoLabel();
		m_strInfoValue = a_rBuilding.GetInfoValue();
		m_strInfoCurrent = a_rBuilding.GetInfoCurrent();
		
		// Only the first GetNbOfOrientations slots are copied; SetImageHD logs and skips any slot
		// whose URL is empty.
		for (int i = 0; i < a_rBuilding.GetNbOfOrientations (); i++)
		{
        	SetImageHD (a_rBuilding.GetURLHD(i), i);			
		}
	}
	
	
	/// <summary>
	/// Sets the nb of orientations.
	/// </summary>
	/// <param name="a_iOrientations">A_i orientations.</param>
	public void SetNbOfOrientations(int a_iOrientations)
	{
		_iNbOfOrientations = a_iOrientations;
	}
	
	/// <summary>
	/// Gets the nb of orientations.
	/// </summary>
	/// <returns>The nb of orientations.</returns>
	public int GetNbOfOrientations()
	{
		return _iNbOfOrientations;
	}
	
	/// <summary>
	/// Gets the image.
	/// </summary>
	/// <returns>The image.</returns>
	/// <param name="a_rTexture2D">A_r texture2 d.</param>
	/// <param name="a_bLoadingStatus">If set to <c>true</c> a_b loading status.</param>
	/// <param name="a_eObjectType">A_e object type.</param>
	/// <param name="a_strURL">A_str UR.</param>
	private bool GetImage(ref Texture2D a_rTexture2D, ref bool a_bLoadingStatus, enumObjectType a_eObjectType, ref string a_strURL)
	{
		// The flag is passed by ref, so this call sets the caller's per-slot flag. Once the flag
		// is set the method reports true without asking again, and the caller returns whatever the
		// slot holds at that moment.
		if (a_bLoadingStatus)	// already loading or loaded
			return true;
		
		a_bLoadingStatus = true;

		CDownloadDescriptor downloadDescriptor = new CDownloadDescriptor(this, a_eObjectType);
		// The descriptor carries the 0-based slot index so that SetTexture can write the finished
		// download into the right array entry.
		downloadDescriptor.SetBuildingOrientation(m_iDirection - 1);

		// Update images get a name suffix chosen by direction: direction 1 gets _1, and any other
		// direction gets _2.
		if (a_eObjectType == enumObjectType.BuildingUpdate)
		{
			if (m_iDirection == 1)
				downloadDescriptor.SetTextureNameSuffix("_1");
			else
				downloadDescriptor.SetTextureNameSuffix("_2");
		}

		// A true result from the server manager is taken to mean the texture is available now.
		// Otherwise the slot is set to the placeholder and false is returned, leaving the real
		// texture to SetTexture.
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
		// Without a cereal, the current direction's orientation slot is used. With a cereal, its
		// view (1 to 3) selects an HD cereal texture, flag and URL, and the cereal's GetImage
		// sends the request with a descriptor flagged as with cereals, so SetTexture routes the
		// result back to this building.
		if (m_Cereal == null)
		{
			// A direction above the orientation count is logged and clamped; for example,
			// direction 3 with 2 orientations becomes 2 and reads slot 1.
			if (m_iDirection > _iNbOfOrientations)
			{
				Debug.LogError("ERROR IN SERVER FOR BUILDINGS: Number of directions are larger than number of orientations. In building " + GetName());
				m_iDirection = _iNbOfOrientations;
			}
			
			int iDirecLessOne = m_iDirection - 1;
			if (GetImage(ref _txt2ImagesHD[iDirecLessOne], ref _bStartLoadingImage[iDirecLessOne], enumObjectType.Building, ref _strURLImagesHD[iDirecLessOne]))
				return _txt2ImagesHD[iDirecLessOne];
		}
		else if (m_Cereal != null)	// with cereals
		{
			int iView = m_Cereal.GetView();
			if (iView == 1)
			{
				CDownloadDescriptor downloadDescriptor = new CDownloadDescriptor(this, enumObjectType.BuildingHDWithCerealsView1);
				downloadDescriptor.SetWithCereals(true);
				downloadDescriptor.SetView(1);
				if (m_Cereal.GetImage(ref _txt2ImageHDCereal1, ref _bStartLoadingImageHDCereal1, enumObjectType.BuildingHDWithCerealsView1, ref _strURLImageHDCereal1, downloadDescriptor))
					return _txt2ImageHDCereal1;
			}
			else if (iView == 2)
			{
				CDownloadDescriptor downloadDescriptor = new CDownloadDescriptor(this, enumObjectType.BuildingHDWithCerealsView2);
				downloadDescriptor.SetWithCereals(true);
				downloadDescriptor.SetView(2);
				if (m_Cereal.GetImage(ref _txt2ImageHDCereal2, ref _bStartLoadingImageHDCereal2, enumObjectType.BuildingHDWithCerealsView2, ref _strURLImageHDCereal2, downloadDescriptor))
					return _txt2ImageHDCereal2;
			}
			else if (iView == 3)
			{
				CDownloadDescriptor downloadDescriptor = new CDownloadDescriptor(this, enumObjectType.BuildingHDWithCerealsView3);
				downloadDescriptor.SetWithCereals(true);
				downloadDescriptor.SetView(1);
				if (m_Cereal.GetImage(ref _txt2ImageHDCereal3, ref _bStartLoadingImageHDCereal3, enumObjectType.BuildingHDWithCerealsView3, ref _strURLImageHDCereal3, downloadDescriptor))
					return _txt2ImageHDCereal3;
			}
		}
		
		// Reached when a download has just been requested, or when the cereal view is outside 1 to
		// 3.
		return Resources.Load("Textures/GUI/loading") as Texture2D;
	}
	
	/// <summary>
	/// Gets the URLHD.
	/// </summary>
	/// <returns>The URLHD.</returns>
	/// <param name="a_iOrientation">A_i orientation.</param>
	public string GetURLHD(int a_iOrientation)
	{
		return _strURLImagesHD[a_iOrientation];
	}
	
	/// <summary>
	/// Sets the image H.
	/// </summary>
	/// <param name="a_strPath">A_str path.</param>
	/// <param name="a_iOrientation">A_i orientation.</param>
	public void SetImageHD(string a_strPath, int a_iOrientation)
	{
		// Backslashes are stripped and characters are fixed before the empty check, so a path that
		// ends up empty is rejected and the slot keeps its previous URL and texture.
		GlobalMethods.ReplaceOnString(ref a_strPath, "\\", string.Empty);
		GlobalMethods.FixCharacters(ref a_strPath, true);
		
		if (a_strPath == null || a_strPath == string.Empty)
		{
			Debug.LogError("CBUILDING::SetImageHD " + m_strName + " recovers url null from server");
			return;
		}
		
		// if there are no cereals
		if (m_Cereal == null)
		{
			if (m_iDirection > _iNbOfOrientations)
			{
				Debug.LogError("ERROR IN SERVER in setting ImageHD: number of direction > iNbOfOrientations for building " + GetName());
				m_iDirection = _iNbOfOrientations;
			}
			// A new URL resets the slot to the placeholder and clears the flag, so the next
			// GetImage for this orientation requests the new image.
			_txt2ImagesHD[a_iOrientation] = Resources.Load("Textures/GUI/loading") as Texture2D;
			_strURLImagesHD[a_iOrientation] = a_strPath;
			_bStartLoadingImage[a_iOrientation] = false;
		}
		else	// if there are cereals
		{
			// With a cereal attached, the orientation is ignored. The text after the last slash is
			// removed and a file name is built from the cereal type and current view; for example,
			// type 4 in view 2 appends champ_4_2.png to the trimmed path.
			int iView = m_Cereal.GetView();
			if (iView == 1)
			{
				GlobalMethods.RemoveSubstringAfterLastSlash(ref a_strPath);
				_strURLImageHDCereal1 = a_strPath + @"champ_" + m_Cereal.GetOType() + @"_1.png";
			}
			else if (iView == 2)
			{
				GlobalMethods.RemoveSubstringAfterLastSlash(ref a_strPath);
				_strURLImageHDCereal2 = a_strPath + @"champ_" + m_Cereal.GetOType() + @"_2.png";
			}
			else if (iView == 3)
			{
				GlobalMethods.RemoveSubstringAfterLastSlash(ref a_strPath);
				_strURLImageHDCereal3 = a_strPath + @"champ_" + m_Cereal.GetOType() + @"_3.png";
			}
		}
	}
	
	/// <summary>
	/// Sets the texture.
	/// </summary>
	/// <param name="a_rTexture2D">A_r texture2 d.</param>
	/// <param name="a_rDownloadDescriptor">A_r download descriptor.</param>
	public void SetTexture(ref Texture2D a_rTexture2D, ref CDownloadDescriptor a_rDownloadDescriptor)
	{
		// Routes a finished download by its descriptor. Cereal downloads go by object type to a
		// view texture, update downloads go to m_Update's slot, and all others go to this
		// building's slot at the 0-based orientation stored when the request was built.
		int iBuildingOrientation = a_rDownloadDescriptor.GetBuildingOrientation();

		if (a_rDownloadDescriptor.HasCereals())
		{
			switch(a_rDownloadDescriptor.GetObjectType())
			{
			case enumObjectType.BuildingHDWithCerealsView1:
				_txt2ImageHDCereal1 = a_rTexture2D;
				break;
			case enumObjectType.BuildingHDWithCerealsView2:
				_txt2ImageHDCereal2 = a_rTexture2D;
				break;
			case enumObjectType.BuildingHDWithCerealsView3:
				_txt2ImageHDCereal3 = a_rTexture2D;
				break;
			default:
				break;
			}
		}
		else if (a_rDownloadDescriptor.IsUpdateBuilding())
		{
			// Writes into m_Update's array, so an update descriptor requires SetUpdate to have
			// been called on this building.
			m_Update._txt2ImagesHD[iBuildingOrientation] = a_rTexture2D;
		}
		else	// normal building
		{
			_txt2ImagesHD[iBuildingOrientation] = a_rTexture2D;
		}
	}
	
	/// <summary>
	/// Determines whether this building is a decoration.
	/// </summary>
	/// <returns><c>true</c> if this instance is decoration; otherwise, <c>false</c>.</returns>
	public bool IsDecoration()
	{
		return _bIsDecoration;
	}

	/// <summary>
	/// Marks as decoration.
	/// </summary>
	/// <param name="a_bValue">If set to <c>true</c> a_b value.</param>
	public void MarkAsDecoration(bool a_bValue)
	{
		_bIsDecoration = a_bValue;
	}
	
	/// <summary>
	/// Gets the O type as int.
	/// </summary>
	/// <returns>The O type as int.</returns>
	public int GetOTypeAsInt()
	{
		int iType = 0;
		// A non-numeric type string yields 0, because TryParse writes 0 on failure.
		int.TryParse(m_strType, out iType);
		
		return iType;
	}
	
	/// <summary>
	/// Gets the type of the O.
	/// </summary>
	/// <returns>The O type.</returns>
	public string GetOType()
	{
		return m_strType;
	}
	
	/// <summary>
	/// Sets the type of the O.
	/// </summary>
	/// <param name="a_rstrType">A_rstr type.</param>
	public void SetOType(ref string a_rstrType)
	{
		m_strType = a_rstrType;
	}
	
	/// <summary>
	/// Gets the ranchs.
	/// </summary>
	/// <returns>The ranchs.</returns>
	public string GetRanchs()
	{
		return m_strRanchs;
	}
	
	/// <summary>
	/// Gets the ranchs as int.
	/// </summary>
	/// <returns>The ranchs as int.</returns>
	public int GetRanchsAsInt()
	{
		int iRanchs = 0;
		// An empty or non-numeric ranch value gives 0.
		int.TryParse(m_strRanchs, out iRanchs);
		
		return iRanchs;
	}

	/// <summary>
	/// Sets the ranchs.
	/// </summary>
	/// <param name="a_rstrRanchs">A_rstr ranchs.</param>
	public void SetRanchs(ref string a_rstrRanchs)
	{
		m_strRanchs = a_rstrRanchs;
	}
	
	/// <summary>
	/// Gets the credits.
	/// </summary>
	/// <returns>The credits.</returns>
	public string GetCredits()
	{
		return m_strCredits;
	}
	
	/// <summary>
	/// Gets the credits as int.
	/// </summary>
	/// <returns>The credits as int.</returns>
	public int GetCreditsAsInt()
	{
		int iCredits = 0;
		// An empty or non-numeric credit value gives 0.
		int.TryParse(m_strCredits, out iCredits);
		
		return iCredits;
	}

	/// <summary>
	/// Gets the credits.
	/// </summary>
	/// <param name="a_rstrCredits">A_rstr credits.</param>
	public void SetCredits(ref string a_rstrCredits)
	{
		m_strCredits = a_rstrCredits;
	}
	
	/// <summary>
	/// Gets the location X.
	/// </summary>
	/// <returns>The location X.</returns>
	public int GetLocationX()
	{
		return m_iLocationX;
	}
	
	/// <summary>
	/// Sets the location X.
	/// </summary>
	/// <param name="a_iLocationX">A_i location x.</param>
	public void	SetLocationX(int a_iLocationX)
	{
		m_iLocationX = a_iLocationX;
	}
	
	/// <summary>
	/// Gets the location Y.
	/// </summary>
	/// <returns>The location Y.</returns>
	public int GetLocationY()
	{
		return m_iLocationY;
	}
	
	/// <summary>
	/// Sets the location Y.
	/// </summary>
	/// <param name="a_iLocationY">A_i location y.</param>
	public void SetLocationY(int a_iLocationY)
	{
		m_iLocationY = a_iLocationY;
	}
	
	/// <summary>
	/// Gets the size X.
	/// </summary>
	/// <returns>The size X.</returns>
	public int GetSizeX()
	{
		return m_iSizeX;
	}
	
	/// <summary>
	/// Gets the size Y.
	/// </summary>
	/// <returns>The size Y.</returns>
	public int GetSizeY()
	{
		return m_iSizeY;
	}
	
	/// <summary>
	/// Sets the size.
	/// </summary>
	/// <param name="a_rstrSize">A_rstr size.</param>
	public void SetSize(ref string a_rstrSize)
	{
		// Splits on any run of non-digits, so 2x3 or 2,3 gives sizes 2 and 3. The string must
		// contain at least two numbers, because index 1 is read without a length check. A leading
		// non-digit produces an empty first element that parses as 0.
		string[] rgstrSizes = Regex.Split(a_rstrSize, @"\D+");
		int.TryParse(rgstrSizes[0], out m_iSizeX);
		int.TryParse(rgstrSizes[1], out m_iSizeY);		
	}
	
	/// <summary>
	/// Determines whether this instance is in map.
	/// </summary>
	/// <returns><c>true</c> if this instance is in map; otherwise, <c>false</c>.</returns>
	public bool IsInMap()
	{
		if (m_iMap == 0)
			return false;
		return true;
	}
	
	/// <summary>
	/// Gets the map.
	/// </summary>
	/// <returns>The map.</returns>
	public int GetMap()
	{
		return m_iMap;
	}
	
	/// <summary>
	/// Sets the map.
	/// </summary>
	/// <param name="a_iMap">A_i map.</param>
	public void SetMap(int a_iMap)
	{
		m_iMap = a_iMap;
	}
	
	/// <summary>
	/// Gets the info label.
	/// </summary>
	/// <returns>The info label.</returns>
	public string GetInfoLabel()
	{
		return m_strInfoLabel;
	}

	/// <summary>
	/// Sets the info label.
	/// </summary>
	/// <param name="a_strLabel">A_str label.</param>
	public void SetInfoLabel(ref string a_strLabel)
	{
		m_strInfoLabel = a_strLabel;
	}
	
	/// <summary>
	/// Gets the info value.
	/// </summary>
	/// <returns>The info value.</returns>
	public string GetInfoValue()
	{
		return m_strInfoValue;
	}

	/// <summary>
	/// Gets the info value int.
	/// </summary>
	/// <returns>The info value int.</returns>
	public int GetInfoValueInt()
	{
		int iValue;
		// An unparsable value returns 0, because TryParse always assigns its out argument.
		int.TryParse(m_strInfoValue, out iValue);
		
		return iValue;
	}
	
	/// <summary>
	/// Sets the info value.
	/// </summary>
	/// <param name="a_strValue">A_str value.</param>
	public void SetInfoValue(ref string a_strValue)
	{
		m_strInfoValue = a_strValue;
	}
	
	/// <summary>
	/// Gets the info current.
	/// </summary>
	/// <returns>The info current.</returns>
	public string GetInfoCurrent()
	{
		return m_strInfoCurrent;
	}

	/// <summary>
	/// Gets the info current int.
	/// </summary>
	/// <returns>The info current int.</returns>
	public int GetInfoCurrentInt()
	{
		int iCurrent;
		// An unparsable value returns 0, the same as GetInfoValueInt.
		int.TryParse(m_strInfoCurrent, out iCurrent);
		
		return iCurrent;
	}
	
	/// <summary>
	/// Sets the info current.
	/// </summary>
	/// <param name="a_strCurrent">A_str current.</param>
	public void SetInfoCurrent(ref string a_strCurrent)
	{
		m_strInfoCurrent = a_strCurrent;
	}

	/// <summary>
	/// Sets the info current.
	/// </summary>
	/// <param name="a_iCurrent">A_i current.</param>
	public void SetInfoCurrent(int a_iCurrent)
	{
		// Stored as a string, so GetInfoCurrentInt parses it back.
		m_strInfoCurrent = a_iCurrent.ToString();
	}
	
	/// <summary>
	/// Gets the update.
	/// </summary>
	/// <returns>The update.</returns>
	public CBuildingUpdate GetUpdate()
	{
		return m_Update;
	}
	
	/// <summary>
	/// Sets the update.
	/// </summary>
	/// <param name="a_rUpdate">A_r update.</param>
	public void SetUpdate(ref CBuildingUpdate a_rUpdate)
	{
		m_Update = a_rUpdate;
	}

	/// <summary>
	/// Sets the update image H.
	/// </summary>
	/// <param name="a_strURL">A_str UR.</param>
	/// <param name="a_iOrientation">A_i orientation.</param>
	public void SetUpdateImageHD(ref string a_strURL, int a_iOrientation)
	{
		// Writes directly into m_Update's arrays, so SetUpdate must come first. Clearing the flag
		// makes the next update-image request download this URL.
		m_Update._txt2ImagesHD[a_iOrientation] = Resources.Load("Textures/GUI/loading") as Texture2D;
		m_Update._strURLImagesHD[a_iOrientation] = a_strURL;
		m_Update._bStartLoadingImage[a_iOrientation] = false;
	}

	/// <summary>
	/// Sets the promotion.
	/// </summary>
	/// <param name="a_iPromotion">A_i promotion.</param>
	public void SetPromotion(int a_iPromotion)
	{
		if (a_iPromotion == 1)
			_bIsPromotion = true;
		else
			_bIsPromotion = false;
	}
	
	/// <summary>
	/// Determines whether this instance is promotion.
	/// </summary>
	/// <returns><c>true</c> if this instance is promotion; otherwise, <c>false</c>.</returns>
	public bool IsPromotion()
	{
		return _bIsPromotion;
	}

    /// <summary>
    /// Gets the cereal.
    /// </summary>
    /// <returns>The cereal.</returns>
    public CCereal GetCereal()
    {
        return m_Cereal;
    }

    /// <summary>
    /// Sets the cereal.
    /// </summary>
    /// <param name="a_rCereal">A_r cereal.</param>
    public void SetCereal(ref CCereal a_rCereal)
    {
        m_Cereal = a_rCereal;
    }

    /// <summary>
    /// Gets the type of the cereal.
    /// </summary>
    /// <returns>The cereal type.</returns>
    public int GetCerealType()
    {
        // This and the following cereal accessors forward to m_Cereal and require SetCereal to
        // have been called first.
        return m_Cereal.GetOType();
    }

    /// <summary>
    /// Sets the type of the cereal.
    /// </summary>
    /// <param name="a_rType">A_r type.</param>
    public void SetCerealType(ref string a_rType)
    {
        m_Cereal.SetOType(ref a_rType);
    }

    /// <summary>
    /// Gets the name of the cereal.
    /// </summary>
    /// <returns>The cereal name.</returns>
    public string GetCerealName()
    {
        return m_Cereal.GetName();
    }

    /// <summary>
    /// Sets the name of the cereal.
    /// </summary>
    /// <param name="a_rName">A_r name.</param>
    public void SetCerealName(ref string a_rName)
    {
        m_Cereal.SetName(ref a_rName);
    }

    /// <summary>
    /// Gets the cereal balls.
    /// </summary>
    /// <returns>The cereal balls.</returns>
    public int GetCerealBalls()
    {
        return m_Cereal.GetBalls();
    }

    /// <summary>
    /// Sets the cereal balls.
    /// </summary>
    /// <param name="a_rBalls">A_r balls.</param>
    public void SetCerealBalls(ref string a_rBalls)
    {
        m_Cereal.SetBalls(ref a_rBalls);
    }

    /// <summary>
    /// Gets the cereal end.
    /// </summary>
    /// <returns>The cereal end.</returns>
    public int GetCerealEnd()
    {
        return m_Cereal.GetEnd();
    }

    /// <summary>
    /// Sets the cereal end.
    /// </summary>
    /// <param name="a_iEnd">A_i end.</param>
    public void SetCerealEnd(int a_iEnd)
    {
        m_Cereal.SetEnd(a_iEnd);
    }

    /// <summary>
    /// Gets the cereal view.
    /// </summary>
    /// <returns>The cereal view.</returns>
    public int GetCerealView()
    {
        return m_Cereal.GetView();
    }

    /// <summary>
    /// Sets the cereal view.
    /// </summary>
    /// <param name="a_iView">A_i view.</param>
    public void SetCerealView(int a_iView)
    {
        m_Cereal.SetView(a_iView);
    }
    
    /// <summary>
    /// Gets the map position.
    /// </summary>
    /// <returns>The map position.</returns>
    public Rect GetMapPosition()
    {
		return _rMapPosition;
	}
	
	/// <summary>
	/// Sets the map position.
	/// </summary>
	/// <param name="a_rect">A_rect.</param>
	public void SetMapPosition(Rect a_rect)
    {
		_rMapPosition = a_rect;
	}

    /// <summary>
    /// Gets the relative position.
    /// </summary>
    /// <returns>The relative position.</returns>
    public Rect GetRelativePosition()
    {
        return _rRelativePosition;
    }

    /// <summary>
    /// Gets the button position.
    /// </summary>
    /// <returns>The button position.</returns>
    public Rect GetButtonPosition()
    {
        return _rInfoButton;
    }

    /// <summary>
    /// Gets the check position.
    /// </summary>
    /// <returns>The check position.</returns>
    public Rect GetCheckPosition()
    {
        return _rCheckButton;
    }

    /// <summary>
    /// Gets the clock position.
    /// </summary>
    /// <returns>The clock position.</returns>
    public Rect GetClockPosition()
    {
        return _rClockPosition;
    }

    /// <summary>
    /// Calculates the position in map.
    /// </summary>
    public void CalculatePositionInMap()
    {
        // Each footprint tile adds 50 units of width, scaled by the proportion, and the height
        // equals the width. For example, a 2x3 building with proportion 1.0 is 250 by 250, with fX
        // 100 in direction 2 and 150 otherwise.
        float fWidth = 50 * (GetSizeX() + GetSizeY()) * _fProportion;
        float fX,
		      fY = fWidth;
        if (m_iDirection == 2)
            fX = 50 * GetSizeX() * _fProportion;
        else
            fX = 50 * GetSizeY() * _fProportion;

        // Relative position is the position within the situation and velocity equations
        // It does not include the movement of the street and the camera
        // It is use for the collision mapping
        _rRelativePosition.Set(-fX, -fY, fWidth, fY);
        
        // Map-space rectangles are only recomputed for placed buildings; otherwise they keep their
        // previous values.
        if (IsInMap())
        {
            // Projects tile coordinates isometrically: each step of y minus x moves 50 units
            // across and each step of x plus y moves 25 down, from fixed offsets, then shifts left
            // by fX and up by the height. For location (10,12) with the 2x3 example in direction
            // 1, this gives x 2110 and y 52.
            _rMapPosition.Set(2160 + 50 * (GetLocationY() - GetLocationX()) - fX, -248 + 25 * (GetLocationX() + GetLocationY()) - fY, fWidth, fY);
            // Info button is centred horizontally and placed at three quarters of the sprite's
            // height.
            _rInfoButton.Set(_rMapPosition.x + 0.5f * _rMapPosition.width - _iHalfButtonSize,
			                 _rMapPosition.y + 0.75f * _rMapPosition.height - _iHalfButtonSize,
			                 2 * _iHalfButtonSize,
                             2 * _iHalfButtonSize);

            // Check button is 60 by 60, half a sprite width to the right of the info button and 30
            // units above it.
            _rCheckButton.Set(
                _rInfoButton.x + 0.5f * _rMapPosition.width - 30,
                _rInfoButton.y - 30,
                60,
                60);

            // The 117-by-169 clock sits with its bottom on the sprite's bottom, starting 58 units
            // left of the fX offset from the sprite's left edge.
            _rClockPosition.Set(
                _rMapPosition.x + fX - 58,
                _rMapPosition.yMax - 169,
                117,
                169);
        }
    }

    /// <summary>
    /// Calculates the collision.
    /// </summary>
    /// <param name="a_abCollisionMap">A_ab collision map.</param>
    /// <param name="a_bValue">If set to <c>true</c> a_b value.</param>
    public void CalculateCollision(ref bool[,] a_abCollisionMap, bool a_bValue)
    {
        // Marks tiles from the location back toward lower indices, treating the location as the
        // footprint's highest corner, and the grid is indexed 1-based through i-1 and j-1.
        // Direction 2 swaps the axes. For example, location (5,5) with size 2x3 in direction 1
        // sets cells [4..3, 4..2]. Passing false clears the same cells.
        if (GetDirection() == 2)
        {
            for (int i = GetLocationX(); i > GetLocationX() - GetSizeY(); i--)
                for (int j = GetLocationY(); j > GetLocationY() - GetSizeX(); j--)
                {
                    a_abCollisionMap[i-1, j-1] = a_bValue;
                }
        }
        else
        {
            for (int i = GetLocationX(); i > GetLocationX() - GetSizeX(); i--)
                for (int j = GetLocationY(); j > GetLocationY() - GetSizeY(); j--)
                {
                    a_abCollisionMap[i-1, j-1] = a_bValue;
                }
        }
    }

}

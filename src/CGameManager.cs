/*
 * Keeps one game-wide controller that owns the user account, screen-state flags and the map
 * collision grid, and draws the splash, generic message and mission windows over every scene.
 * Start looks up sibling and named manager objects, registers server callbacks and starts a timed
 * splash that loads the first scene. The callbacks form a chain: each of the initialization,
 * inventory and stable replies starts the next request. Other scripts share state through the
 * getters and setters here, such as the building being placed or the non-friend ranch being
 * visited. Downloaded textures arrive through OnGetImage, which routes each one by type to its
 * owning object before handing it to the asset loading manager.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class CGameManager : MonoBehaviour
{

	private CGUIManager _guiManager;
	private CSoundManager _soundManager;
	private CLanguageManager _languageManager;
    private CUserAccount _userAccount;
	private CCompetitions _competitions;

	[SerializeField] private GUISkin m_guiSkin;
	[SerializeField] private Texture2D m_2txtOccluder;
	[SerializeField] private Texture2D m_2txtConfirmationWindow;
	/// <summary>
	/// Indexed by the language manager's language index in GUIMissionWindow, so it needs one
	/// texture for each index that call can return.
	/// </summary>
	[SerializeField] private Texture2D[] m_2txtMissionDetails;
    [SerializeField] private Texture2D m_2txtFrame;

	[SerializeField] private Texture2D m_2txtSplashScreen;
	/// <summary>
	/// While true, OnGUI draws the splash image and loading label on every pass; ShowSplashScreen
	/// clears it once the first scene has been requested.
	/// </summary>
	private bool _bShowSplashScreen = true;
	/// <summary>
	/// Seconds the splash stays up before the first scene loads.
	/// </summary>
	[SerializeField] private int _iSeconds;

	private bool _bPaused;
	[SerializeField] private Texture2D m_2txtPause_background;

	/// <summary>
	/// Scene name loaded when the splash delay ends.
	/// </summary>
	[SerializeField] private string m_strFirstScene;
	private int _iWidth;
	private int _iHeight;
	/// <summary>
	/// The rectangles below are computed only in Start, from the GUI size reported by the GUI
	/// manager, and are not recomputed later.
	/// </summary>
	private Rect _rHelper01;
	private Rect _rHelper02;
	private Rect _rHelper03;
	private Rect _rHelper04;
	private Rect _rHelper05;
	private Rect _rHelper06;
    private Rect _rHelper13;
    private Rect _rHelper14;
    private Rect _rHelper15;
    private Rect _rHelper16;
    private Rect _rHelper18;
    private Rect _rHelper20;

	private int _iScreenLevel;
	private CBuilding _rPurchasedBuilding;
	/// <summary>
	/// -1 means no building id is pending placement; NoBuildingToPlace restores it.
	/// </summary>
	private int _iBuildingID = -1;

	/// <summary>
	/// Built by ReadMapCollisions: true marks a free cell and false a blocked one. Indexing is
	/// zero-based, while the public lookups take one-based coordinates.
	/// </summary>
	private bool[,] _abMapCollision;
	/// <summary>
	/// Snapshot that lets ResetMapCollision discard any changes callers make through the array
	/// returned by GetMapCollision.
	/// </summary>
	private bool[,] _abMapCollisionBackup;
	private bool _bShowNews;
	private bool _bShowTutorial;
    private CAssetLoadingManager _assetLoadingManager;
	private bool _bIsFromAFriendRequest;
	/// <summary>
	/// -1 and an empty name mean no non-friend is stored. StoreNonFriendInfo sets both together and
	/// ResetNonFriendInfo clears both together.
	/// </summary>
	private int _iNonFriendId = -1;
	private string _strNonFriendRanchName = String.Empty;
	private bool _bEditingMap;
	private CServerListenerManager _serverListenerManager;

	private bool _bShowNoInternetConnection;
	/// <summary>
	/// Time.time of the last connectivity probe; Update probes again once more than 30 seconds have
	/// passed.
	/// </summary>
	private float _fLastNetConnectionCheck;
	private string _strGenericMessage = String.Empty;
	private bool _bCanQuitApplication;
	private bool _bQuitRanch;
	private bool _bShowGenericWindow;
	private bool _bLogOut;
	/// <summary>
	/// A non-empty value means the generic window's OK button also switches scene.
	/// </summary>
	private string _strLoadScene = String.Empty;

	/// <summary>
	/// Missions waiting to be shown, keyed by mission id; the mission window stays open until this
	/// is empty.
	/// </summary>
	private Dictionary<int,object> _ShowMissions = new Dictionary<int, object>();
	private bool _bShowMission = false;
	private bool _bMissionRewards = true;	// false: a mission only looked at (club house), not completed
	private CMission _Mission;
    private Dictionary<string,object> _Rewards = new Dictionary<string, object>();

	[SerializeField] private Texture2D[] _rgtxtHelpTextures;
	private bool _bIsFromFriendToVisit;
	/// <summary>
	/// Value that ResumeGame restores to Time.timeScale; nothing in this class changes it from 1.
	/// </summary>
	private float m_fTimeScale = 1;
	/// <summary>
	/// Wall-clock moment of the last pause, used to compute the sleep time on resume.
	/// </summary>
	private DateTime _dtPause;

	/// <summary>
	/// True whenever an account object exists, from InitializeUserAccount until DestroyUserSession
	/// clears it; it does not reflect network reachability.
	/// </summary>
	public bool IsConnected {
		get {
			return(_userAccount != null);
		}
	}

    /// <summary>
    /// Replaces any previous account. Start must have run first, or _languageManager is still null
    /// when it is handed to the account.
    /// </summary>
    public void InitializeUserAccount(CServerListenerManager serverListenerManager)
    {
        _userAccount = new CUserAccount(ref serverListenerManager);
		_userAccount.SetGameManager(this);
		_userAccount.SetLanguageManager(_languageManager);
        _userAccount.ResetSession();
    }

	public bool IsEditingMap()
	{
		return _bEditingMap;
	}

	public void SetEditingMapStatus( bool a_bStatus)
	{
		_bEditingMap = a_bStatus;
	}

	/// <summary>
	/// Hands out the serialized array itself rather than a copy, so any change to its elements is
	/// seen here too.
	/// </summary>
	public void GetHelpTexture(ref Texture2D[] a_rgtxt2Help)
	{
		a_rgtxt2Help = _rgtxtHelpTextures;
	}

	// News
	public bool ShowNews()
	{
		return _bShowNews;
	}

	public void ShowNews(bool a_bValue)
	{
		_bShowNews = a_bValue;
	}

	// Tutorial
	public bool ShowTutorial()
	{
		return _bShowTutorial;
	}

	public void ShowTutorial(bool a_bValue)
	{
		_bShowTutorial = a_bValue;
	}


	// Generic window
	public void ShowDialog(string a_strMessage, bool a_logout, string a_strLoadScene= "", bool a_bQuitRanch=false)
	{
		_bShowGenericWindow = true;
		_bLogOut = a_logout;
		_bQuitRanch = a_bQuitRanch;
		_strLoadScene = a_strLoadScene;

		String strMessage = a_strMessage;
		GlobalMethods.FixCharacters(ref strMessage);
		_strGenericMessage = strMessage;
	}

	// Mission window
	public void ShowMission(ref CMission a_rMission, bool a_bCompleted = true)
	{
		_bShowMission = true;
		_bMissionRewards = a_bCompleted;
		_Mission = a_rMission;
		_Mission.ReloadRewardsImages();
		_ShowMissions.Add(_Mission.GetId(), a_rMission);
	}

	// Building
	public int GetBuildingToPlace()
	{
		return _iBuildingID;
	}

	public void SetBuildingToPlace(int a_iID)
	{
		_iBuildingID = a_iID;
	}

	/// <summary>
	/// The id overload and this object overload store into separate fields; NoBuildingToPlace
	/// clears both.
	/// </summary>
	public void SetBuildingToPlace(ref CBuilding a_rBuilding)
	{
		_rPurchasedBuilding = a_rBuilding;
	}

	public void GetBuildingToPlace(ref CBuilding a_rBuilding)
	{
		a_rBuilding = _rPurchasedBuilding;
	}

	public void NoBuildingToPlace()
	{
		_iBuildingID = -1;
		_rPurchasedBuilding = null;
	}


	// Not-friend info
	public void StoreNonFriendInfo(int a_iUserId, string a_strRanchName)
	{
		_bIsFromAFriendRequest = true;
		_iNonFriendId = a_iUserId;
		_strNonFriendRanchName = a_strRanchName;
	}

	public bool IsFromAFriendRequest()
	{
		return _bIsFromAFriendRequest;
	}

	public void ResetNonFriendInfo()
	{
		_bIsFromAFriendRequest = false;
		_iNonFriendId = -1;
		_strNonFriendRanchName = String.Empty;
	}

	public void SetVisitToRanch(bool a_bVisitToRanch)
	{
		_bIsFromFriendToVisit = a_bVisitToRanch;
	}

	public bool IsFromFriendToVisit()
	{
		return _bIsFromFriendToVisit;
	}

	public string GetNonFriendRanchName()
	{
		return _strNonFriendRanchName;
	}

	public int GetNonFriendId()
	{
		return _iNonFriendId;
	}

	public int GetScreenLevel()
	{
		return _iScreenLevel ;
	}

	public void SetScreenLevel( int a_iLevel)
	{
		_iScreenLevel = a_iLevel;
	}


	// Paused Gui
	public GUISkin GetGUISkin()
	{
		return m_guiSkin;
	}

	// Paused Gui
	public Texture2D GetPauseTexture()
	{
		return m_2txtPause_background;
	}

	// User Account
	public CUserAccount UserAccount
	{
		get { return _userAccount; }
	}

	// GUI Manager
	public CGUIManager GetGUIManager()
	{
		return _guiManager;
	}

	// Sound Manager
	public CSoundManager GetSoundManager()
	{
		return _soundManager;
	}

	// Competitions
	public CCompetitions GetCompetitions()
	{
		return _competitions;
	}

	/// <summary>
	/// Returns the live grid, not a copy, so writes to it last until ResetMapCollision. It is null
	/// before ReadMapCollisions runs.
	/// </summary>
	public bool[,] GetMapCollision()
	{
		return _abMapCollision;
	}

	/// <summary>
	/// Takes one-based coordinates, so (1,1) reads cell [0,0]. A coordinate of zero or less returns
	/// false, the same answer as a blocked cell. There is no upper-bound check here, so values
	/// beyond the grid throw IndexOutOfRangeException.
	/// </summary>
	public bool GetMapCollision( int a_iX, int a_iY)
	{

		if (a_iX > 0 && a_iY > 0)
			return _abMapCollision[a_iX-1 , a_iY-1];
		else
		return false;
	}

	/// <summary>
	/// The GUI manager must be fetched before its width and height are read. The named objects must
	/// exist, or Find returns null and the GetComponent call on it throws.
	/// </summary>
	void Start()
	{
		_guiManager = GetComponent<CGUIManager>();
		_soundManager = GetComponent<CSoundManager>();
        _assetLoadingManager = GameObject.Find("_assetLoading_manager").GetComponent<CAssetLoadingManager>();
		_languageManager = GameObject.Find("_language_manager").GetComponent<CLanguageManager>();
        _serverListenerManager = GameObject.Find("_serverListener_manager").GetComponent<CServerListenerManager>();
		// Each registration routes a server reply to a handler in this class.
		_serverListenerManager.AddToDownloadImageNotifier2(OnGetImage);
		_serverListenerManager.AddToLogoutNotifier(OnLogout);
		_serverListenerManager.AddToUpdatePwdNotifer(OnUpdatePassword);
		_serverListenerManager.AddToGetInventory2(OnGetInventory2);
		_serverListenerManager.AddToInitializationNotifier2(OnInitialization2);
		_serverListenerManager.AddToGetStableNotifier2(OnGetEquipment);

		_iWidth = _guiManager.GetGUIWidth();
		_iHeight = _guiManager.GetGUIHeight();
		// Full-screen rect used as the window area and as the occluder background.
		_rHelper01 = new Rect(0,0,_iWidth, _iHeight);

		// These rects are centred. With a 1000x600 GUI, _rHelper02 is (350,250,300,100) and
		// _rHelper04 is (270,195,460,210). _rHelper03 centres on a width 100 narrower, giving x =
		// 450-335 = 115 and y = 300-180 = 120.
		_rHelper02 = new Rect((0.5f * _iWidth) - 150,(0.5f * _iHeight) - 50, 300, 100);
		_rHelper03 = new Rect((0.5f * (_iWidth-100)) - 335, (0.5f * _iHeight) - 180, 670, 460);
		_rHelper04 = new Rect((0.5f * _iWidth) - 230, (0.5f * _iHeight) - 105, 460, 210);
		// _rHelper05 and _rHelper06 are relative to _rHelper04 because they are drawn inside
		// GUI.BeginGroup(_rHelper04). _rHelper06 centres a 150-wide button 80 above the box's
		// bottom, giving (155,130,150,60).
		_rHelper05 = new Rect(0, 20, _rHelper04.width, 100);
		_rHelper06 = new Rect((0.5f * _rHelper04.width) - 75, _rHelper04.height - 80, 150, 60);
        // Fixed offsets inside the _rHelper03 group used by the mission window; the x of
        // _rHelper20 is moved for each reward slot.
        _rHelper13 = new Rect(9,64, 206, 347);
        _rHelper14 = new Rect(5,5, 488, 58);
        _rHelper15 = new Rect(229,77, 437, 100);
        _rHelper16 = new Rect(221,200, 386, 89);
        _rHelper18 = new Rect(498,387, 152, 50);
        _rHelper20 = new Rect(230,360, 72, 72);

		_competitions = GetComponent<CCompetitions>();

		// Clears any leftover time scale, because the splash wait uses scaled time and would never
		// finish at 0.
		Time.timeScale = 1;
		// Started by name, with _iSeconds passed as its argument.
		StartCoroutine( "ShowSplashScreen", _iSeconds);

		_fLastNetConnectionCheck = Time.time;
	}

	/// <summary>
	/// Ticks the account when one exists, probes connectivity at most once per 30 seconds, and
	/// raises a fixed list of window ids every frame.
	/// </summary>
	void Update()
	{
		if (_userAccount != null)
			_userAccount.Update();

		// Example: with the last check at 10.0 s, at 40.5 s the delta is 30.5, so a probe runs and
		// the timer restarts.
		float fNetConnectionDelta = Time.time - _fLastNetConnectionCheck;
		if (fNetConnectionDelta > 30)
		{
			if (_serverListenerManager.IsConnectedToInternet())
			{
				_bShowNoInternetConnection = false;
			}
			else
			{
				_bShowNoInternetConnection = true;
			}
			_fLastNetConnectionCheck = Time.time;
		}

		// Ids 1239 and 4513 are the mission and generic windows opened in OnGUI; they are raised
		// after the other ids in this list.
		GUI.BringWindowToFront(312);
		GUI.BringWindowToFront(313);
		GUI.BringWindowToFront(314);
		GUI.BringWindowToFront(27);
		GUI.BringWindowToFront(85);
		GUI.BringWindowToFront(81);
		GUI.BringWindowToFront(54);
        GUI.BringWindowToFront(1239);
        GUI.BringWindowToFront(4513);
	}

	public void BringTopBarToFront()
	{
		GUI.BringWindowToFront(100);
		GUI.BringWindowToFront(300);
		GUI.BringWindowToFront(400);
		GUI.BringWindowToFront(500);
		GUI.BringWindowToFront(200);
		GUI.BringWindowToFront(600);
		GUI.BringWindowToFront(700);
		GUI.BringWindowToFront(800);
	}

	/// <summary>
	/// FixGUIStart and FixGUIEnd must stay paired around all drawing. The draw order is splash,
	/// then the generic window, then the mission window.
	/// </summary>
	void OnGUI()
	{			
		GUI.skin = m_guiSkin;
		_guiManager.FixGUIStart();

		if (_bShowSplashScreen)
		{
			GUI.DrawTexture(_rHelper01, m_2txtSplashScreen, ScaleMode.ScaleAndCrop, false);			
			GUI.Label(_rHelper02, _languageManager.GetWording("interface_chargement_maj"), "loading");
		}

		// While the last probe failed, this reopens the generic window with the connection error
		// on every GUI pass. Pressing OK only hides it until the next pass, so it stays until a
		// later probe succeeds.
		if (_bShowNoInternetConnection)
		{
			_bShowGenericWindow = true;
			_strGenericMessage = _languageManager.GetWording("interface_message_erreur_connexion");			
		}

		if (_bShowGenericWindow)
		{
			GUI.Window(4513, _rHelper01, GUIGenericWindow, String.Empty, "flat_button");
		}

		if (_bShowMission)
		{
			GUI.Window(1239, _rHelper01, GUIMissionWindow, String.Empty, "flat_button");
		}

		_guiManager.FixGUIEnd();
	}

	/// <summary>
	/// Pausing zeroes the sleep time and stamps the moment. Resuming restores the time scale and
	/// stores the seconds spent paused, for example 150 after a pause of two and a half minutes.
	/// </summary>
	void OnApplicationPause(bool a_bPaused)
	{ 
		if (a_bPaused == true)
		{
			GlobalMethods.g_fSleepTime = 0;
			_dtPause = System.DateTime.Now;
			PauseGame();
		}
		else
		{
			ResumeGame();
			GlobalMethods.g_fSleepTime = (float)(System.DateTime.Now - _dtPause).TotalSeconds;
		}
	} 

	void Awake()
	{
		// Passing the component keeps its whole GameObject across scene loads, so its state and
		// running coroutines survive LoadLevel.
		DontDestroyOnLoad(this);
	}

	public void OnApplicationQuit()
	{
	}

	private IEnumerator QuitRanchOnline()
	{
		_serverListenerManager.ClearSessionCookie();
		yield return new WaitForSeconds(3);
		if (_bCanQuitApplication)
			_serverListenerManager.RemoveFromLogoutNotifier(OnLogout);
		Application.Quit();
	}

	/// <summary>
	/// Only starts the server request. Session cleanup happens when the logout notifier registered
	/// in Start calls OnLogout.
	/// </summary>
	public void Logout()
	{
		StartCoroutine(_serverListenerManager.Logout( ));
	}

	/// <summary>
	/// Clears the cookie and returns to Login while destroying the top bar object. The account is
	/// dropped only at end of frame, so code still running this frame sees a non-null UserAccount.
	/// </summary>
	public void OnLogout(ref JSONInStream a_rstrServerJsonMsg)
	{
		_serverListenerManager.ClearSessionCookie();
		_bCanQuitApplication = true;
		LoadLevel("Login", "_GUI_topbar");
		StartCoroutine(DestroyUserSession());
	}

	private IEnumerator DestroyUserSession()
	{
		yield return new WaitForEndOfFrame();
		_userAccount = null;
	}

	/// <summary>
	/// Drawn inside window 4513. On OK, quitting takes precedence and returns at once; otherwise
	/// the logout and scene-load choices are each applied if set.
	/// </summary>
	private void GUIGenericWindow(int a_windowID)
	{
		GUI.DrawTexture(_rHelper01, m_2txtOccluder, ScaleMode.ScaleAndCrop);
		GUI.DrawTexture(_rHelper04, m_2txtConfirmationWindow, ScaleMode.StretchToFill);
		GUI.BeginGroup(_rHelper04);
			GUI.Label(_rHelper05, _strGenericMessage, "dialog_normal");
			if (GUI.Button(_rHelper06, _languageManager.GetWording("interface_ok"), "button_green"))
			{
				_soundManager.PlayClickSound();
				_bShowGenericWindow = false;
				_strGenericMessage = String.Empty;
				// The logout handler is removed first, so the notifier no longer calls OnLogout
				// during shutdown.
				if (_bQuitRanch)
				{
					_serverListenerManager.RemoveFromLogoutNotifier(OnLogout);
					Application.Quit();
					return;
				}
				else if (_bLogOut)
				{
					_serverListenerManager.ClearSessionCookie();
					LoadLevel("Login", "_GUI_topbar");
					_bLogOut = false;
				}
				// Only emptiness is tested; the stored scene name is not used, and Competition is
				// the scene loaded.
				if (_strLoadScene != String.Empty)
				{
					_strLoadScene = String.Empty;
					LoadLevel("Competition");
				}
			}
		GUI.EndGroup();
	}

	/// <summary>
	/// Drawn inside window 1239 for the current _Mission, with every label positioned relative to
	/// _rHelper03 through BeginGroup. The title, description and tip are fetched and passed through
	/// FixCharacters on every GUI pass.
	/// </summary>
	private void GUIMissionWindow(int a_windowID)
	{
		GUI.DrawTexture(_rHelper01, m_2txtOccluder, ScaleMode.ScaleAndCrop);
		GUI.DrawTexture(_rHelper03, m_2txtMissionDetails[_languageManager.GetLanguageIndex()], ScaleMode.StretchToFill);
		GUI.BeginGroup(_rHelper03);
            GUI.Label(_rHelper13, _Mission.GetCharacterPicture(), "flat_button");
			String strTitle = String.Empty;
			_Mission.GetTitle(ref strTitle);
			GlobalMethods.FixCharacters(ref strTitle);
			GUI.Label(_rHelper14, strTitle, "mission_title");
			String strDescription = String.Empty;
			_Mission.GetDescription(ref strDescription);
			GlobalMethods.FixCharacters(ref strDescription);
			GUI.Label(_rHelper15, strDescription, "mission_description");
			String strTip = String.Empty;
			_Mission.GetTip(ref strTip);
			GlobalMethods.FixCharacters(ref strTip);
			GUI.Label(_rHelper16, strTip, "mission_tip");

            // Getting rewards
            _Mission.GetRewards(ref _Rewards);
            if (_Rewards.Count > 0)
            {
                int i = 0;
                foreach (KeyValuePair<string, object> rEntry in _Rewards)
                {
                    // The slot counter advances only for rewards that have an image. Up to three
                    // slots are filled in dictionary order, at x = 230, 310 and 390.
                    if (i < 3) // Only show the first 3 rewards
                    {
                        CReward rReward = (CReward)rEntry.Value;
                        if (rReward.GetImage() != null)
                        {
                            _rHelper20.x = 230 + 80 * i;
                            GUI.DrawTexture(_rHelper20, m_2txtFrame);
                            GUI.Label(_rHelper20, rReward.GetImage(), "flat_button");
                            i++;
                        }
                    }
                }
            }

			if (GUI.Button(_rHelper18, _languageManager.GetWording("interface_ok"), "button_green"))
			{
				_soundManager.PlayClickSound();
				if (_ShowMissions.ContainsKey(_Mission.GetId()))
				{
					_ShowMissions.Remove(_Mission.GetId());
				}

				// Adding rewards to the user
				if (_bMissionRewards && _Rewards.Count > 0)
				{
					int i = 0;
					foreach (KeyValuePair<string, object> rEntry in _Rewards)
					{
						if (i < 3) 
						{
							CReward rReward = (CReward)rEntry.Value;
							i++;
							if (rReward.GetOType() == "ranch")
							{
								_userAccount.AddRanchs(rReward.GetRanchs());
							}
							if (rReward.GetOType() == "credits")
							{
								_userAccount.AddCredits(rReward.GetCredits());
							}
						}
					}
				}
				// Getting new missions
				StartCoroutine(_serverListenerManager.OnTryInitialization2());

                // Another queued mission, if any, becomes current; the loop leaves _Mission on the
                // value enumerated last. The window closes only when the queue is empty.
                if (_ShowMissions.Count > 0)
                {
					foreach (object oRemainingMission in _ShowMissions.Values)
					{
						_Mission = (CMission)oRemainingMission;
					}
                }
				else
                {
                    _bShowMission = false;
                }
            }
		GUI.EndGroup();
	}
	
	public void LoadLevel(string a_strLevel)
	{
		Application.LoadLevel(a_strLevel);
	}

	/// <summary>
	/// Loads a scene and, in the same call, destroys the first active object that GameObject.Find
	/// returns for a_strDestroyObject.
	/// </summary>
	public void LoadLevel(string a_strLevel, string a_strDestroyObject)
	{
		Application.LoadLevel(a_strLevel);
		UnityEngine.Object.Destroy(GameObject.Find(a_strDestroyObject));
	}

	public void PauseGame()
	{
		Time.timeScale = 0;
		_bPaused = true;
	}

	public void ResumeGame()
	{
		Time.timeScale = m_fTimeScale;
		_bPaused = false;
	}

	/// <summary>
	/// True only when the flag is set and time is actually stopped, so a time scale changed
	/// elsewhere makes this false.
	/// </summary>
	public bool IsPaused()
	{			
		return (_bPaused && Time.timeScale == 0);		
	}

	/// <summary>
	/// Waits in scaled time, so it stalls while Time.timeScale is 0. The splash flag clears only
	/// after LoadLevel has been called.
	/// </summary>
	public IEnumerator ShowSplashScreen(float a_fSeconds)
	{
		yield return new WaitForSeconds(a_fSeconds);
		LoadLevel(m_strFirstScene);
		_bShowSplashScreen = false;
	}

	/// <summary>
	/// The ref is not written back. StartCoroutine runs the coroutine up to its first yield at
	/// once, so Destroy is requested during this call.
	/// </summary>
	public void DestroyRanchGameObject( ref GameObject a_rObject)
	{
		StartCoroutine(DestroyGameObjectCoroutine(a_rObject));
	}

	public IEnumerator DestroyGameObjectCoroutine( GameObject a_rObject)
	{
		Destroy(a_rObject);
		yield return 0;
	}

	/// <summary>
	/// Black pixels become false (blocked) and all others true. Pixel (i,j) lands at [height-j-1,
	/// i], flipping rows because texture row 0 is the bottom; in a 4x4 map, pixel (1,0) goes to
	/// [3,1]. The texture must be readable for GetPixel, and a missing resource leaves txtMap null.
	/// </summary>
	public void ReadMapCollisions()
	{
		Texture2D txtMap = Resources.Load("Textures/map_collisions") as Texture2D;
		_abMapCollision = new bool[txtMap.width, txtMap.height];

		for (int i = 0; i < txtMap.width; i++)
		{
			for (int j = 0; j < txtMap.height; j++)
			{
				if (txtMap.GetPixel(i,j) == Color.black)
				{
					_abMapCollision[txtMap.height-j-1, i] = false;
				}
				else
				{
					_abMapCollision[txtMap.height-j-1, i] = true;
				}
			}
		}
		// The snapshot is taken only after the grid is complete.
		_abMapCollisionBackup = (bool[,])_abMapCollision.Clone();
	}

	/// <summary>
	/// Tests every cell of the building footprint at its stored location, using one-based
	/// coordinates. The footprint runs back from the location: x from LocationX down to
	/// LocationX-size+1, and y likewise. Direction 2 swaps SizeX and SizeY. Example: location
	/// (5,4), SizeX 2, SizeY 3, not west: i takes 5 and 4, j takes 4, 3 and 2. Any cell off the
	/// grid or false returns false at once; a zero size checks nothing and returns true.
	/// </summary>
	public bool CheckMapCollisionAvailability(ref CBuilding a_oBuilding)
	{
		if(a_oBuilding.GetDirection() == 2) // West
		{
			for (int i = a_oBuilding.GetLocationX(); i > (a_oBuilding.GetLocationX() - a_oBuilding.GetSizeY()); i--)
			{
				for (int j = a_oBuilding.GetLocationY(); j > (a_oBuilding.GetLocationY() - a_oBuilding.GetSizeX()); j--)
				{
					if( i <= _abMapCollision.GetLength(0) && i > 0 && j <= _abMapCollision.GetLength(1) && j > 0)
					{
						if(!_abMapCollision[i-1, j-1])
							return false;
					}
					else
					{
						return false;
					}
				}
			}
			return true;
		}
		else
		{
			for (int i = a_oBuilding.GetLocationX(); i > (a_oBuilding.GetLocationX() - a_oBuilding.GetSizeX()); i--)
			{
				for (int j = a_oBuilding.GetLocationY(); j > (a_oBuilding.GetLocationY() - a_oBuilding.GetSizeY()); j--)
				{
					if( i <= _abMapCollision.GetLength(0) && i > 0 && j <= _abMapCollision.GetLength(1) && j > 0)
					{
						if(!_abMapCollision[i-1, j-1])
							return false;
					}
					else
					{
						return false;
					}
				}
			}
			return true;	
		}
	}

	/// <summary>
	/// Same footprint test at a candidate position instead of the stored one. The int cast
	/// truncates, so 5.9 counts as 5 and -0.5 as 0, which then fails the bounds test.
	/// </summary>
	public bool CheckMapCollisionAvailability(ref CBuilding a_oBuilding, Vector2 a_v2NewPosition)
	{
		if(a_oBuilding.GetDirection() == 2) // West
		{
			for (int i = (int)a_v2NewPosition.x; i > ((int)a_v2NewPosition.x - a_oBuilding.GetSizeY()); i--)
			{
				for (int j = (int)a_v2NewPosition.y; j > ((int)a_v2NewPosition.y - a_oBuilding.GetSizeX()); j--)
				{
					if( i <= _abMapCollision.GetLength(0) && i > 0 && j <= _abMapCollision.GetLength(1) && j > 0)
					{
						if(!_abMapCollision[i-1, j-1])
						return false;
					}
					else
					{
						return false;
					}
				}
			}
			return true;
		}
		else
		{
			for (int i = (int)a_v2NewPosition.x; i > ((int)a_v2NewPosition.x - a_oBuilding.GetSizeX()); i--)
			{
				for (int j = (int)a_v2NewPosition.y; j > ((int)a_v2NewPosition.y - a_oBuilding.GetSizeY()); j--)
				{
					if( i <= _abMapCollision.GetLength(0) && i > 0 && j <= _abMapCollision.GetLength(1) && j > 0)
					{
						if(!_abMapCollision[i-1, j-1])
							return false;
					}
					else
					{
						return false;
					}
				}
			}
			return true;	
		}
	}

	/// <summary>
	/// A reply with a result field shows that text with logout set, so OK clears the cookie and
	/// returns to Login. Without it, a localized error is shown and the session stays.
	/// </summary>
	private void OnUpdatePassword( ref JSONInStream a_rstrServerJsonMsg)
	{
		IJSONFieldValue jsonResult = a_rstrServerJsonMsg.node.GetField("result");
		if(jsonResult != null)
		{
			String strResult = String.Empty;
			a_rstrServerJsonMsg.Content("result", out strResult);
			ShowDialog(strResult,true);
		}
		else
		{
			ShowDialog(_languageManager.GetWording("profil_editer_mot_de_passe_erreur"), false);
		}
	}

	/// <summary>
	/// Throws if ReadMapCollisions has not run, since the backup is still null.
	/// </summary>
	public void ResetMapCollision()
	{
		_abMapCollision = (bool[,])_abMapCollisionBackup.Clone();
	}

	// Listener call back
	private void OnGetInventory2(ref JSONInStream a_rstrServerJsonMsg)
	{
		// Middle link of the server chain: stores trophies, food and collections from one message,
		// then requests the stable, whose reply reaches OnGetEquipment. A current account is
		// required.
		_userAccount.RecoverInventoryTrophies(ref a_rstrServerJsonMsg);
		_userAccount.RecoverInventoryFood(ref a_rstrServerJsonMsg);

		_userAccount.RecoverInventoryCollections(ref a_rstrServerJsonMsg);

		StartCoroutine(_serverListenerManager.OnTryGetStable2());
	}

	// Listener call back
	private void OnGetEquipment(ref JSONInStream a_rstrServerJsonMsg)
	{
		// Last link of the chain; it starts no further request.
		_userAccount.RecoverInventoryEquipment(ref a_rstrServerJsonMsg);
	}

	// Listener call back
	private void OnInitialization2(ref JSONInStream a_rstrServerJsonMsg)
	{
		// First link of the chain: buildings are read from this reply before the inventory request
		// starts.
		_userAccount.RecoverBuildings(ref a_rstrServerJsonMsg);
		StartCoroutine(_serverListenerManager.OnTryGetInventory2());
	}

	// Listener call back
	public void OnGetImage(Texture2D a_rTex2D, ref CDownloadDescriptor a_rDownloadDescriptor)
	{
		// A null texture is logged, but it is still dispatched, counted and passed to
		// SaveTextureToDiskAsFile.
		if (a_rTex2D==null)
		{
			Debug.LogError("ERROR:  ASSIGNING NULL TEXTURE ");
		}
	
		// Each case casts the descriptor's object to the class expected for that type; a mismatch
		// throws InvalidCastException before the queue count drops. Types with no case are ignored
		// here but are still counted and saved below.
		switch (a_rDownloadDescriptor.GetObjectType())
		{
			case enumObjectType.Blason: // Blason
			{
				CUser oUser = (CUser)a_rDownloadDescriptor.GetObject();
				oUser.SetBlason(a_rTex2D);
				break;
			}
		case enumObjectType.Blasons :
			{
				CBlason oBlason = (CBlason)a_rDownloadDescriptor.GetObject ();
				oBlason.SetTexture(ref a_rTex2D, a_rDownloadDescriptor.GetObjectType());
			break;
			}
		case enumObjectType.CardImage:
			{
				CCollection oCollection = (CCollection)a_rDownloadDescriptor.GetObject();
				oCollection.SetImageOfCard(a_rDownloadDescriptor.GetIndex(), ref  a_rTex2D);
			break;
			}
		case enumObjectType.CardThumb:
			{
				CCollection oCollection = (CCollection)a_rDownloadDescriptor.GetObject();
				oCollection.SetThumbOfCard(a_rDownloadDescriptor.GetIndex(), ref a_rTex2D);
			break;
			}
		case enumObjectType.CollectionGain:
			{
				CCollection oCollection = (CCollection)a_rDownloadDescriptor.GetObject();
				oCollection.SetImageOfGain(ref  a_rTex2D);
				break;
			}
		case enumObjectType.Jackpot:
			{
				CJackpot oJackpot = (CJackpot)a_rDownloadDescriptor.GetObject();
				oJackpot.SetResultImage(a_rDownloadDescriptor.GetIndex(), ref a_rTex2D);
				break;
			}
		case enumObjectType.JackpotResult:
			{
				CJackpotResult oJackpotResult = (CJackpotResult)a_rDownloadDescriptor.GetObject ();
				oJackpotResult.SetImage(ref a_rTex2D);
				break;
			}
		case enumObjectType.Notification:
			{
				CNotifications oNotification = (CNotifications)a_rDownloadDescriptor.GetObject ();
				oNotification.SetImage(ref a_rTex2D);
				break;
			}
		case enumObjectType.News:
			{
				CNew oNew = (CNew)a_rDownloadDescriptor.GetObject ();
				oNew.SetImage(ref a_rTex2D);
				break;
			}
		case enumObjectType.Gift:
			{
				CGift oGift = (CGift)a_rDownloadDescriptor.GetObject ();
				oGift.SetImage(ref a_rTex2D);
				break;
			}
		case enumObjectType.Trophy:
			{
				CTrophy oTrophy = (CTrophy)a_rDownloadDescriptor.GetObject ();
				oTrophy.SetImage(ref a_rTex2D);
				break;
			}
		case enumObjectType.MissionCharacter:   // CMission  (the same texture is set in both cases)
		case enumObjectType.MissionThumb:
			{
				CMission oMission = (CMission)a_rDownloadDescriptor.GetObject();
				oMission.SetTexture(ref a_rTex2D, a_rDownloadDescriptor.GetObjectType());
				break;
			}
		case enumObjectType.Reward:
			{
				CReward oReward = (CReward)a_rDownloadDescriptor.GetObject();
				oReward.SetImage(ref a_rTex2D);
				break;
			}
		case enumObjectType.Building:
		case enumObjectType.BuildingWithCereals:
		case enumObjectType.BuildingHDWithCerealsView1:
		case enumObjectType.BuildingHDWithCerealsView2:
		case enumObjectType.BuildingHDWithCerealsView3:
		case enumObjectType.BuildingUpdate:
			{
				CBuilding oBuilding = (CBuilding)a_rDownloadDescriptor.GetObject ();
				oBuilding.SetTexture(ref a_rTex2D, ref a_rDownloadDescriptor);
				break;
			}
		case enumObjectType.Cereals:
			{
				CCereal oCereal = (CCereal)a_rDownloadDescriptor.GetObject ();
				oCereal.SetTexture(ref a_rTex2D);
				break;
			}
		case enumObjectType.FoodThumb:
			{
				CFood oFood = (CFood)a_rDownloadDescriptor.GetObject ();
				oFood.SetTexture(ref a_rTex2D, a_rDownloadDescriptor.GetObjectType());
				break;
			}
		case enumObjectType.Equipement:
		case enumObjectType.EquipmentThumbs:
		case enumObjectType.HorseDeclinationHair:
			{
				CEquipment oEquipment = (CEquipment)a_rDownloadDescriptor.GetObject ();
				oEquipment.SetTexture(ref a_rTex2D, a_rDownloadDescriptor.GetObjectType());
				break;
			}
		case enumObjectType.BeautyContest:
		{
			CCompetitionBallot oCompetitionBallot = (CCompetitionBallot)a_rDownloadDescriptor.GetObject ();
			oCompetitionBallot.SetImage(ref a_rTex2D, ref a_rDownloadDescriptor);
			break;
		}
		case enumObjectType.HorseBase:
		case enumObjectType.HorseHair:
		case enumObjectType.HorseBody:
		case enumObjectType.HorseLeg:
		case enumObjectType.HorseShoe:
		case enumObjectType.HorseHead:
		case enumObjectType.HorseEyes:
		case enumObjectType.HorseColt:
	    case enumObjectType.HorseSeat:
		case enumObjectType.HorseCarpet:
		case enumObjectType.HorseMane:
		case enumObjectType.HorseLegsAccesory:
		case enumObjectType.HorseHeadAccesory:
		case enumObjectType.HorseBridle:
			{
				CHorse oHorse = (CHorse)a_rDownloadDescriptor.GetObject ();
				oHorse.SetTexture(ref a_rTex2D, ref a_rDownloadDescriptor);
				break;
			}
		}

        // Runs on every call after the dispatch, so the loading manager's pending-call count drops
        // once for each delivered image.
        _assetLoadingManager.DecreaseServerCallsInQueue();
        _assetLoadingManager.SaveTextureToDiskAsFile(ref a_rTex2D, ref a_rDownloadDescriptor);
	}

	/// <summary>
	/// Same dispatch as OnGetImage, without decreasing the server call count. It first removes the
	/// descriptor id from the loading manager's request list, and saves through GlobalMethods only
	/// when the image location is still NotSearchedYet.
	/// </summary>
	public IEnumerator OnGetImageRoutine(Texture2D a_rTex2D, CDownloadDescriptor a_rDownloadDescriptor)
	{
        _assetLoadingManager.RemoveFromListOfRequestToDisk(a_rDownloadDescriptor.GetId());

		// The URL is read before the dispatch because SaveTextureToDisk takes it by ref.
		String strUrl = a_rDownloadDescriptor.GetURL();
		switch (a_rDownloadDescriptor.GetObjectType())
		{
			case enumObjectType.Blason: // Blason
			{
				CUser oUser = (CUser)a_rDownloadDescriptor.GetObject();
				oUser.SetBlason(a_rTex2D);
				break;
			}
			case enumObjectType.Blasons :
			{
				CBlason oBlason = (CBlason)a_rDownloadDescriptor.GetObject ();
				oBlason.SetTexture(ref a_rTex2D, a_rDownloadDescriptor.GetObjectType());
				break;
			}
			case enumObjectType.CardImage:
			{
				CCollection oCollection = (CCollection)a_rDownloadDescriptor.GetObject();
				oCollection.SetImageOfCard(a_rDownloadDescriptor.GetIndex(), ref  a_rTex2D);
				break;
			}
			case enumObjectType.CardThumb:
			{
				CCollection oCollection = (CCollection)a_rDownloadDescriptor.GetObject();
				oCollection.SetThumbOfCard(a_rDownloadDescriptor.GetIndex(), ref a_rTex2D);
				break;
			}
			case enumObjectType.CollectionGain:
			{
				CCollection oCollection = (CCollection)a_rDownloadDescriptor.GetObject();
				oCollection.SetImageOfGain(ref  a_rTex2D);
				break;
			}
			case enumObjectType.Jackpot:
			{
				CJackpot oJackpot = (CJackpot)a_rDownloadDescriptor.GetObject();
				oJackpot.SetResultImage(a_rDownloadDescriptor.GetIndex(), ref a_rTex2D);
				break;
			}
			case enumObjectType.JackpotResult:
			{
				CJackpotResult oJackpotResult = (CJackpotResult)a_rDownloadDescriptor.GetObject ();
				oJackpotResult.SetImage(ref a_rTex2D);
				break;
			}
			case enumObjectType.Notification:
			{
				CNotifications oNotification = (CNotifications)a_rDownloadDescriptor.GetObject ();
				oNotification.SetImage(ref a_rTex2D);
				break;
			}
			case enumObjectType.News:
			{
				CNew oNew = (CNew)a_rDownloadDescriptor.GetObject ();
				oNew.SetImage(ref a_rTex2D);
				break;
			}
			case enumObjectType.Gift:
			{
				CGift oGift = (CGift)a_rDownloadDescriptor.GetObject ();
				oGift.SetImage(ref a_rTex2D);
				break;
			}
			case enumObjectType.Trophy:
			{
				CTrophy oTrophy = (CTrophy)a_rDownloadDescriptor.GetObject ();
				oTrophy.SetImage(ref a_rTex2D);
				break;
			}
			case enumObjectType.MissionCharacter:   // CMission  (the same texture is set in both cases)
			case enumObjectType.MissionThumb:
			{
				CMission oMission = (CMission)a_rDownloadDescriptor.GetObject();
				oMission.SetTexture(ref a_rTex2D, a_rDownloadDescriptor.GetObjectType());
				break;
			}
			case enumObjectType.Reward:
			{
				CReward oReward = (CReward)a_rDownloadDescriptor.GetObject();
				oReward.SetImage(ref a_rTex2D);
				break;
			}
			case enumObjectType.Building:
			case enumObjectType.BuildingWithCereals:
			case enumObjectType.BuildingHDWithCerealsView1:
			case enumObjectType.BuildingHDWithCerealsView2:
			case enumObjectType.BuildingHDWithCerealsView3:
			case enumObjectType.BuildingUpdate:
			{
				CBuilding oBuilding = (CBuilding)a_rDownloadDescriptor.GetObject ();
				oBuilding.SetTexture(ref a_rTex2D, ref a_rDownloadDescriptor);
				break;
			}
			case enumObjectType.Cereals:
			{
				CCereal oCereal = (CCereal)a_rDownloadDescriptor.GetObject ();
				oCereal.SetTexture(ref a_rTex2D);
				break;
			}
			case enumObjectType.FoodThumb:
			{
				CFood oFood = (CFood)a_rDownloadDescriptor.GetObject ();
				oFood.SetTexture(ref a_rTex2D, a_rDownloadDescriptor.GetObjectType());
				break;
			}
			case enumObjectType.Equipement:
			case enumObjectType.EquipmentThumbs:
			case enumObjectType.HorseDeclinationHair:
			{
				CEquipment oEquipment = (CEquipment)a_rDownloadDescriptor.GetObject ();
				oEquipment.SetTexture(ref a_rTex2D, a_rDownloadDescriptor.GetObjectType());
				break;
			}
			case enumObjectType.BeautyContest:
			{
				CCompetitionBallot oCompetitionBallot = (CCompetitionBallot)a_rDownloadDescriptor.GetObject ();
				oCompetitionBallot.SetImage(ref a_rTex2D, ref a_rDownloadDescriptor);
				break;
			}
			case enumObjectType.HorseBase:
			case enumObjectType.HorseHair:
			case enumObjectType.HorseBody:
			case enumObjectType.HorseLeg:
			case enumObjectType.HorseShoe:
			case enumObjectType.HorseHead:
			case enumObjectType.HorseEyes:
			case enumObjectType.HorseColt:
			case enumObjectType.HorseSeat:
			case enumObjectType.HorseCarpet:
			case enumObjectType.HorseMane:
			case enumObjectType.HorseLegsAccesory:
			case enumObjectType.HorseHeadAccesory:
			case enumObjectType.HorseBridle:
			{
				CHorse oHorse = (CHorse)a_rDownloadDescriptor.GetObject ();
				oHorse.SetTexture(ref a_rTex2D, ref a_rDownloadDescriptor);
				break;
			}
		}		
		if (a_rDownloadDescriptor.GetImageLocation() == enumImageLocation.NotSearchedYet)
		{
			GlobalMethods.SaveTextureToDisk(ref a_rTex2D, ref strUrl);
		}
		// Yielding once makes this a coroutine; all the work above happens on its first step.
		yield return 0;
	}
}

/*
 * Runs the main menu screen. Start finds the managers by scene object name and sizes the layout
 * from the GUI manager. It also registers the server callbacks, starts the coroutines that fetch
 * club house notifications and missions, and sets the horse slot count from the player's
 * buildings. Each frame, OnGUI draws the background, then either the interactive menu (3D menu
 * camera, new-mission button, sound button, guest modal) or a centered loading label, depending on
 * the flag set through Loading. Update keeps the current language's 3D menu active, and OnDestroy
 * unregisters the callbacks.
 */
using UnityEngine;
using System.Collections.Generic;

public class CGUIMainMenu : MonoBehaviour
{
	private CGameManager _gameManager;
	private CGUIManager _guiManager;
    private CLanguageManager _languageManager;
    private ClickEventManager _clickEventManager;
    private CServerListenerManager _serverListenerManager;
	private int _iCurrentRanchId;
    private CSoundManager _soundManager;
    /// <summary>
    /// Notification count from the last club house reply, capped at 50 and read through
    /// GetNumberOfNotif.
    /// </summary>
    private int _iNumberOfNotifs;

    [SerializeField]
	private Texture2D m_2txtBackground;
	
	[SerializeField]
	private Texture2D[] m_2txtNewMissionButton;

    [SerializeField]
    private Camera m_3DMenuCamera;

	private int _iWidth;
	private int _iHeight;
	
	private Rect _rHelper00;
	private Rect _rHelper08;
	private Rect _rHelper09;

    [SerializeField]
    private GameObject[] _3DMenus;

    private bool displayGuestWindow = false;
    /// <summary>
    /// While true, OnGUI skips the menu and the camera render and shows only the loading label.
    /// </summary>
    private bool loading = false;

    public void DisplayGuestWindow(bool value)
    {
        displayGuestWindow = value;
    }

    public void Loading(bool value)
    {
        loading = value;
    }

    public int GetNumberOfNotif()
    {
        return _iNumberOfNotifs;
    }

	void Start()
	{
        _gameManager = GameObject.Find("_game_manager").GetComponent<CGameManager>();
        _gameManager.SetScreenLevel(0);
        _gameManager.NoBuildingToPlace();
        _languageManager = GameObject.Find("_language_manager").GetComponent<CLanguageManager>();
        _clickEventManager = GameObject.Find("prefab_ClickEventManager").GetComponent<ClickEventManager>();
		_guiManager = _gameManager.GetGUIManager();
		_iWidth = _guiManager.GetGUIWidth();
		_iHeight = _guiManager.GetGUIHeight();

		// Background rectangle, which is also the area where the loading label is centered.
		_rHelper00 = _guiManager.FixBackground(0.6621f);

		// The sound button sits 84 units above the bottom edge, so a GUI height of 768 gives y =
		// 684.
		_rHelper08 = new Rect(20, _iHeight - (48 + 36), 64, 64);
		// The new-mission button is anchored to the right edge, so a GUI width of 1024 gives x =
		// 774.
		_rHelper09 = new Rect(_iWidth - 250, 110, 240, 65);

        _soundManager = _gameManager.GetSoundManager();
        _soundManager.enabled = true;
        _soundManager.PlaySound();

        _serverListenerManager = GameObject.Find("_serverListener_manager").GetComponent<CServerListenerManager>();
        // The callbacks are registered before the coroutines start so that the replies reach
        // OnGetClubHouseNotifications and OnGetMissions.
        _serverListenerManager.AddToClubHouseNotifier(new DServerSubmitNotifier(OnGetClubHouseNotifications));
        _serverListenerManager.AddToGetMissionsNotifier(new DServerSubmitNotifier(OnGetMissions));
        StartCoroutine(_serverListenerManager.OnTryGetClubHouseNotifications());
        StartCoroutine(_serverListenerManager.OnTryGetMissions());
        // The slot count is the info value of a building with ID 5 to 8. If several match, the
        // last one iterated wins, and if none match it stays 0.
        int numberOfSlots = 0;
        Dictionary<int, CBuilding> buildings = new Dictionary<int, CBuilding>();
        _gameManager.UserAccount.GetBuildings(ref buildings);
        foreach(KeyValuePair<int, CBuilding> building in buildings)
        {
            CBuilding oBuilding = building.Value;
            if (oBuilding.GetIDBuilding() >= 5 && oBuilding.GetIDBuilding() <= 8)
                numberOfSlots = oBuilding.GetInfoValueInt();
        }
        _gameManager.UserAccount.SetNumberOfHorseSlots(numberOfSlots);
        if(_gameManager.UserAccount.GetMobileTutorialState() != -1)
        {
            // The existence check stops a second tutorial manager from being created while one is
            // already in the scene.
            if (GameObject.Find("_tutorial_manager") == null)
            {
                _gameManager.ShowNews(false);
                _gameManager.ShowTutorial(false);
                GameObject tutorialManager = GameObject.Instantiate(Resources.Load("Prefabs/_tutorial_manager")) as GameObject;
                tutorialManager.name = "_tutorial_manager";
                tutorialManager.SendMessage("launchTutorial");
            }
        }
        _3DMenus[_languageManager.GetLanguageIndex()].SetActive(true);

        // An interstitial is shown only when one is already cached for this location.
        if(ChartboostAndroid.hasCachedInterstitial(CBLocation.MainMenu))
        {
            ChartboostAndroid.showInterstitial(CBLocation.MainMenu);
        }
        //Guest Mode popup
        if (_gameManager.UserAccount.IsGuest && !_gameManager.UserAccount.GuestDisclaimerDisplayed)
        {
            //Only display the guest popup once the tutorial is over
            if (_gameManager.UserAccount.GetMobileTutorialState() == -1
                || _gameManager.UserAccount.GetMobileTutorialState() == -1)
            {
                // Gallery scrolling and clicking are turned off so the 3D menu cannot react behind
                // the modal. The disclaimer is then flagged so later visits skip it.
                Set3DMenuActive(false);
                displayGuestWindow = true;
                _gameManager.UserAccount.SetGuestDisclaimerAsDisplayed();
            }
            
        }
	}

    void Update()
    {
        // If the current language's menu is inactive, every menu is turned off and then the
        // current one is turned back on.
        if(!_3DMenus[_languageManager.GetLanguageIndex()].activeSelf)
        {
            foreach(GameObject go in _3DMenus)
            {
                go.SetActive(false);
            }
            _3DMenus[_languageManager.GetLanguageIndex()].SetActive(true);
        }
    }
	
	void OnGUI()
	{
        GUI.skin = _gameManager.GetGUISkin();
		// The drawing between FixGUIStart and FixGUIEnd uses the scaled layout. The guest modal is
		// drawn after FixGUIEnd.
		_guiManager.FixGUIStart();
        _soundManager.EnableButton();
		GUI.DrawTexture(_rHelper00, m_2txtBackground, ScaleMode.StretchToFill, false, 0.0f);

        if (!loading)
        {
            // The 3D menu camera is rendered after the background texture, so the 3D menu appears
            // over it.
            m_3DMenuCamera.Render();
            if (_gameManager.IsConnected && _gameManager.UserAccount.GetNumberOfMissions() > 0)
            {
                // The button is still drawn while news is showing, but a press only loads the
                // ClubHouse level when no news is shown.
                if (GUI.Button(_rHelper09, m_2txtNewMissionButton[_languageManager.GetLanguageIndex()], "new_mission_button") && !_gameManager.ShowNews())
                {
                    _soundManager.PlayClickSound();
                    _gameManager.SetScreenLevel(1);
                    _gameManager.LoadLevel("ClubHouse");
                }
            }

            _clickEventManager.enabled = true;

            _soundManager.RenderButton(_rHelper08);

            _guiManager.FixGUIEnd();

            if (displayGuestWindow)
            {
                GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height));
                GUI.ModalWindow(0, _gameManager.UserAccount.GuestPopupRect, _gameManager.UserAccount.GuestPopupContent, _languageManager.GetWording("guestPopup_title"));
                GUILayout.EndArea();
            }
        }
        else
        {
            // Flexible spaces on both sides, horizontally and vertically, center the label inside
            // the background area.
            GUILayout.BeginArea(_rHelper00);
            GUILayout.BeginVertical();
            GUILayout.FlexibleSpace();
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            GUILayout.Label(_languageManager.GetWording("interface_chargement_maj"), "loading_field");
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();
            GUILayout.FlexibleSpace();
            GUILayout.EndVertical();
            GUILayout.EndArea();
        }
	}
    void OnDestroy()
    {
        // These unregister the callbacks that Start added, before the object goes away.
        _serverListenerManager.RemoveFromClubHouseNotifier(new DServerSubmitNotifier(OnGetClubHouseNotifications));
        _serverListenerManager.RemoveFromGetMissionsNotifier(new DServerSubmitNotifier(OnGetMissions));
        Resources.UnloadUnusedAssets();
    }

    void OnGetClubHouseNotifications(ref JSONInStream serverJsonMessage)
    {
        // A reply without a notifs field resets the count to zero.
        JSONListFieldValue notifications = (JSONListFieldValue)serverJsonMessage.node.GetField("notifs");
        if (notifications == null)
        {
            _iNumberOfNotifs = 0;
        }
        else
        {
            _iNumberOfNotifs = notifications.value.Count;
            // Only the stored count is capped: 73 notifications give a count of 50, but the full
            // list is still passed on to RecoverNotifications.
            if (_iNumberOfNotifs > 50)
                _iNumberOfNotifs = 50;

            if (_iNumberOfNotifs > 0)
            {
                _gameManager.UserAccount.RecoverNotifications(ref notifications);
            }
        }
	}

    void OnGetMissions(ref JSONInStream serverJsonMessage)
    {
        // Clearing first makes each reply replace the mission list instead of adding to it.
        _gameManager.UserAccount.ClearMissions();
        _gameManager.UserAccount.RecoverMissions(ref serverJsonMessage);
    }

    public void Set3DMenuActive(bool state)
    {
        // This expects a UniflowGallery to be present in the scene.
        UniflowGallery gallery = FindObjectOfType<UniflowGallery>();
        if (state)
        {
            gallery.EnableScrolling(true);
            gallery.EnableClicking(true);
        }
        else
        {
            gallery.EnableScrolling(false);
            gallery.EnableClicking(false);
        }
    }
}

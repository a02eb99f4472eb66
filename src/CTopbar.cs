/*
 * Draws the game's top bar with Unity's immediate-mode GUI, along with every pop-up it opens:
 * profile and options screens, horse-slot unlock, horse stats, news, tutorial, credit purchase,
 * guest popup and loading screen. Start finds the manager objects, builds all layout rectangles
 * from the GUI size, copies profile values from the user account, and queries the Google Play
 * inventory so pack prices can be shown. Each frame, OnGUI reads a set of boolean flags and screen
 * indexes to decide which windows to draw, and the buttons inside those windows mostly just flip
 * those flags or call managers. A purchase runs from buyProduct through the billing events
 * (purchase success, consume, consume success) to a server money update, whose reply in
 * OnUserMoneyUpdate clears the in-progress flag. Server notifiers registered in Start and billing
 * handlers registered in Awake are both removed in OnDestroy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using UnityEngine;

/// <summary>
/// Unity component that owns the top bar and its overlays; it expects scene objects named
/// "_game_manager", "_assetLoading_manager", "_language_manager", "_facebook_manager" and
/// "_serverListener_manager" to exist when Start runs.
/// </summary>
public class CTopbar : MonoBehaviour {
	
	private CGameManager _gameManager;

	private CGUIManager _guiManager;

	private CSoundManager _soundManager;

	private CServerListenerManager _serverManager;

	private CAssetLoadingManager _assetLoadingManager;

	private CLanguageManager _languageManager;

	private CFacebookManager _facebookManager;

	private GameObject _3DMenuController;

	/// <summary>
	/// Selects the options sub-screen: 0 profile, 1 email change, 2 password change, 3 about, 4
	/// help. OptionsWindow, Update and OnGUI all branch on it.
	/// </summary>
	private int _iProfileScreen;

	/// <summary>
	/// Bound to the "new password" field on screen 2 and passed by ref to ChangePwd together with
	/// the confirmation below.
	/// </summary>
	private string _strNewPassword = string.Empty;

	private string _strNewPasswordConfirmation = string.Empty;

	/// <summary>
	/// GUI width and height taken from the GUI manager in Start; every full-screen or centred
	/// rectangle is derived from these two values.
	/// </summary>
	private int _iWidth;

	private int _iHeight;

	[SerializeField]

	private Texture2D m_2txtWindow;

	[SerializeField]

	private Texture2D m_2txtTopbar;

	[SerializeField]
	
	private Texture2D m_2txtOccluder;

	[SerializeField]

	private Texture2D m_2txtTransparentWindow;

	[SerializeField]

	private Texture2D m_2txtNewsWindow;

	[SerializeField]
	
	private Texture2D m_2txtToggleOff;
	
	[SerializeField]
	
	private Texture2D m_2txtToggleOn;

	/// <summary>
	/// Newsletter toggles seeded from the account (Pub2 here, Pub1 below) in Start; changes reach
	/// the account only when the profile save button is pressed.
	/// </summary>
	private bool _bPartnerNewsletterToggle;

	private bool _bRanchNewsletterToggle;

	/// <summary>
	/// Birth date handed by ref to CDateSelector in Start and read back from the selector on save.
	/// </summary>
	private string _strBirthDate;

	private string _strEmail;

	private string _strPassword;

	private string _strRanchName;
	
	private string _strOldPassword;

	/// <summary>
	/// Profile button content (ranch name plus blason), built once in Start.
	/// </summary>
	private GUIContent _gcProfil;

	/// <summary>
	/// Back button in the bottom-right corner, inset 100 px from both screen edges.
	/// </summary>
	private Rect _rBackButton;

	/// <summary>
	/// Fixed 921.6 x 691.2 tutorial rectangle, inset 51.2 and 38.4, independent of the GUI size.
	/// </summary>
	private Rect _rTutorialWindow;

	/// <summary>
	/// Layout rectangles, all assigned in Start. Rectangles used inside a GUI.BeginGroup are
	/// relative to that group's origin; for example _rHelper11 to _rHelper47 sit inside the options
	/// window _rHelper10.
	/// </summary>
	private Rect _rHelper01;

	private Rect _rHelper01b;

	private Rect _rHelper02;

	private Rect _rHelper03;

	private Rect _rHelper04;

	private Rect _rHelper05;

	private Rect _rHelper06;

	private Rect _rHelper07;

	private Rect _rHelper08;

	private Rect _rHelper09;

	private Rect _rHelper10;

	private Rect _rHelper11;

	private Rect _rHelper12;

	private Rect _rHelper13;

	private Rect _rHelper14;

	private Rect _rHelper15;

	private Rect _rHelper19;

	private Rect _rHelper20;

	private Rect _rHelper21;

	private Rect _rHelper22;

	private Rect _rHelper23;

	private Rect _rHelper24;

	private Rect _rHelper25;

	private Rect _rHelper26;

	private Rect _rHelper27;

	private Rect _rHelper30;

	private Rect _rHelper31;

	private Rect _rHelper32;
	
	private Rect _rHelper33;

	private Rect _rHelper34;

	private Rect _rHelper35;

	private Rect _rHelper36;

	private Rect _rHelper37;

	private Rect _rHelper38;

	private Rect _rHelper39;

	private Rect _rHelper40;

	private Rect _rHelper41;

	private Rect _rHelper42;

	private Rect _rHelper43;

	private Rect _rHelper44;

	private Rect _rHelper45;

	private Rect _rHelper46;

	private Rect _rHelper47;

	private Rect _rHelper51;

	private Rect _rHelper52;

	private Rect _rHelper53;

	private Rect _rHelper53b;

	private Rect _rHelper54;

	private Rect _rHelper55;

	private Rect _rHelper56;
	
	private Rect _rHelper57;

	private Rect _rHelper58;

	private Rect _rHelper59;

	private Rect _rHelper60;
	
	private Rect _rHelper61;

	private Rect _rHelper62;

	private Rect _rHelper63;

	private Rect _rHelper64;

	private Rect _rHelper65;

	private Rect _rHelper66;

	private Rect _rHelper67;

	private Rect _rHelper68;

	private Rect _rHelper69;

	private Rect _rHelper70;

	private Rect _rHelper71;

	private Rect _rHelper72;

	private Rect _rHelper73;

	private Rect _rHelper74;

	private Rect _rHelper75;

	/// <summary>
	/// Visibility flags read by OnGUI every frame; buttons in the windows set and clear them.
	/// </summary>
	private bool _bShowOptions;

	private bool _bShowUnlock;

	private bool _bShowHorseStats;

	/// <summary>
	/// Where the horse stats are drawn; its x is moved to the x of the slot that was tapped.
	/// </summary>
	private Vector2 _v2StatsPosition;

	/// <summary>
	/// Each toggle has an "on" and an "off" content pairing the same label with a different
	/// texture, so the image shows the current state.
	/// </summary>
	private GUIContent _gcRanchNewsletterToggleOff;

	private GUIContent _gcRanchNewsletterToggleOn;

	private GUIContent _gcPartnerNewsletterToggleOff;

	private GUIContent _gcPartnerNewsletterToggleOn;

	[SerializeField]

	private Texture2D m_2txtArrow;

	[SerializeField]
	
	private Texture2D m_2txtHorseSlotExisting;

	[SerializeField]
	
	private Texture2D m_2txtHorseSlotOpen;

	[SerializeField]
	
	private Texture2D m_2txtHorseSlotClosed;

	[SerializeField]
	
	private Texture2D m_2txtHorseSlotExtra;

	[SerializeField]
	
	private Texture2D m_2txtHorseUnlockExtra;

	[SerializeField]
	
	private Texture2D m_2txtIconLock;

	private CDateSelector _dateSelector;

	/// <summary>
	/// Selected news tab, used as the index into the account's news title, caption, image, type,
	/// button and URL.
	/// </summary>
	private int _iNewsPage;

	private int _iNumberOfNews;

	/// <summary>
	/// Tab labels "1" to n for the n news items, filled in Start.
	/// </summary>
	private string[] _rgstrNewsTabs;

	/// <summary>
	/// Current and last-handled about tab; Update compares the two to detect a tab change made by
	/// the selection grid in OptionsWindow.
	/// </summary>
	private int _iAboutScreen;

	private int _iPreviousAboutScreen;

	private string[] _rgstrAboutTabs;

	/// <summary>
	/// Scrollable view for the about text; it is drawn from OnGUI outside any window.
	/// </summary>
	private CTouchScroll _tsAboutContent;

	[SerializeField]

	private string[] _rgstrAboutText;

	[SerializeField]

	private int[] _iAboutScrollMin;

	/// <summary>
	/// Filled by the game manager in Start; _iHelpIndex stays between 0 and Length - 1 through the
	/// arrow buttons.
	/// </summary>
	private Texture2D[] _rgtxtHelpTextures;

	private int _iHelpIndex;

	private bool _bShowCreditsPurchaseWindow;

	/// <summary>
	/// Credits window tab: 0 lists ranch packs, any other value lists credit packs.
	/// </summary>
	private int _iCreditsTab;

	private bool _bIsMakingPurchase; // will be true while a buy request has been sent to the store and no answer has been handled yet

    private bool _bProductsInitialized; // indicates the store product prices have been retrieved.

    /// <summary>
    /// False until billingSupportedEvent fires; it also selects the buy button's wording.
    /// </summary>
    private bool androidBillingSupported;

    private int cellPassProductIdToConsume; // will store the product Id to send to the server after successfully consuming on Android

    private GooglePurchase androidSuccessfulTransaction; // will store the received store transaction in case consume fails.

	[SerializeField]

	private GUIContent[] _rggcTabs;

	[SerializeField]
	
	private Texture2D m_2txtRegistryOff;

	[SerializeField]
	
	private Texture2D m_2txtRegistryOn;

	[SerializeField]

	private Texture2D m_2txtSideArrow;

	[SerializeField]

	private Texture2D[] m_2txtBestOffer;

	/// <summary>
	/// Guest popup flag and, while that popup is shown, whether the loading screen replaces it;
	/// both are set through the public methods below.
	/// </summary>
	bool displayGuestWindow = false;

	bool loading = false;

	private CHorse _oPreviousSelectedHorse;

	/// <summary>
	/// Tutorial page number from 1 to _iTutorialMaxIndex, appended to the tutorial texture's
	/// resource path.
	/// </summary>
	private int _iTutorialIndex = 1;

	private int _iTutorialMaxIndex = 21;

	/// <summary>
	/// Pending money updates, keyed by pack id with the string sent as the server's second
	/// argument; Update sends all of them and empties the dictionary.
	/// </summary>
	private Dictionary<int, string> moneyUpdates = new Dictionary<int, string>();

	private Dictionary<int, System.Object> _CellpassRanchs = new Dictionary<int, System.Object>(); // Will be use for Store Products Details

	private Dictionary<int, System.Object> _CellpassCredits = new Dictionary<int, System.Object>(); // Will be use for Store Products Details

	/// <summary>
	/// Store product id to formatted price, filled from the inventory query. CreditsPurchase
	/// indexes it directly, so every listed pack id must be present once _bProductsInitialized is
	/// true.
	/// </summary>
	private Dictionary<string, string> _ProductFormattedPrices = new Dictionary<string, string>();

	// GOOGLE PART

	private string googleAPIKey = "YOUR_GOOGLE_PLAY_LICENSE_KEY";

	/// <summary>
	/// Product ids of all ranch and credit packs, built in Start and sent with every inventory
	/// query.
	/// </summary>
	List<string> skusList = new List<string>(); // Holds SKU list of products

     // We're going to store the data and signature in case we want to check the data ourselves later
    string androidPurchaseData = string.Empty;
    /// <summary>
    /// The signature saved here is what consumePurchaseSucceededEvent sends to the server.
    /// </summary>
    string androidPurchaseSignature = string.Empty;

	public CTopbar() {}

	/// <summary>
	/// Sets the flag that makes OnGUI draw the guest popup; while it is set, the 3D click
	/// controller is also deactivated.
	/// </summary>
	public void DisplayGuestWindow(bool value)
	{ 
		displayGuestWindow = value;
	}

	/// <summary>
	/// While the guest popup is shown, true replaces it with the full-screen loading window.
	/// </summary>
	public void Loading(bool value)
	{
		loading = value;
	}

	// DRAWING METHODS

	private void Awake()
	{
		// Listen to all possible in-app purchasing events
		GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
        GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
        GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
        GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
        GoogleIABManager.purchaseSucceededEvent += productPurchaseSuccessful;
        GoogleIABManager.purchaseFailedEvent += productPurchaseFailed;
        GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
        GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
	}

	/// <summary>
	/// Undoes Awake and unbinds the billing service; each handler added in Awake has a matching
	/// removal here, so a new billing handler belongs in both lists.
	/// </summary>
	private void Disable()
	{
		GoogleIAB.unbindService();
		GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= purchaseCompleteAwaitingVerificationEvent;
		GoogleIABManager.purchaseSucceededEvent -= productPurchaseSuccessful;
		GoogleIABManager.purchaseFailedEvent -= productPurchaseFailed;
		GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
	}

	/// <summary>
	/// Order matters: the managers are looked up first because the wording, GUI size and account
	/// data below all come from them, and the about scroll view needs _rHelper10 and _rHelper22
	/// before it is built.
	/// </summary>
	private void Start()
	{

		// Some Initialisation
		_gameManager = GameObject.Find("_game_manager").GetComponent<CGameManager>();

		_assetLoadingManager = GameObject.Find("_assetLoading_manager").GetComponent<CAssetLoadingManager>();

		_languageManager = GameObject.Find("_language_manager").GetComponent<CLanguageManager>();

		_facebookManager = GameObject.Find("_facebook_manager").GetComponent<CFacebookManager>();

		_serverManager = GameObject.Find("_serverListener_manager").GetComponent<CServerListenerManager>();

		// Both notifiers are removed again in OnDestroy.
		_serverManager.AddToUpdateUserMoneyNotifier(new DServerSubmitNotifier(OnUserMoneyUpdate));

		_serverManager.AddToUnlockHorseSlotNotifier(new DServerSubmitNotifier(OnUnlockHorses));

		// The tab order here matches the index order of _rgstrAboutText and _iAboutScrollMin.
		_rgstrAboutTabs = new string[] { _languageManager.GetWording("top_bar_a_propos_tab_copyright"), _languageManager.GetWording("top_bar_a_propos_tab_credit"), _languageManager.GetWording("top_bar_a_propos_tab_mentions_legales") };

		_guiManager = _gameManager.GetGUIManager();

		_iWidth = _guiManager.GetGUIWidth();

		_iHeight = _guiManager.GetGUIHeight();

		_3DMenuController = GameObject.Find("prefab_ClickEventManager");
		
		_soundManager = _gameManager.GetSoundManager();
		_soundManager.enabled = true;
		_soundManager.PlaySound();

		_strPassword = string.Empty;

		_strOldPassword = string.Empty;

		_strBirthDate = _gameManager.UserAccount.GetBirthDate();

		_strEmail = _gameManager.UserAccount.GetEmail();

		_bPartnerNewsletterToggle = _gameManager.UserAccount.GetPub2();

		_bRanchNewsletterToggle = _gameManager.UserAccount.GetPub1();

		_strRanchName = _gameManager.UserAccount.GetRanchName();

		GlobalMethods.FixCharacters(ref _strRanchName);

		// Content built from the ranch name after FixCharacters has adjusted it.
		_gcProfil = new GUIContent(_strRanchName, _gameManager.UserAccount.GetBlason());

		_rTutorialWindow = new Rect(51.2f, 38.4f, 921.6f, 691.2f);

		_rHelper01 = new Rect(0.0f, 0.0f, (float)_iWidth, (float)_iHeight);

		// Full-screen area minus the 100 px top bar, so the news window leaves the bar visible.
		_rHelper01b = new Rect(0.0f, 100.0f, (float)_iWidth, (float)(_iHeight - 100));

		// The top bar strip: full width, 100 px high.
		_rHelper02 = new Rect(0.0f, 0.0f, (float)_iWidth, 100.0f);

		_rHelper03 = new Rect(5.0f, 0.0f, 163.0f, 95.0f);

		_rHelper04 = new Rect(35.0f, 10.0f, 97.0f, 26.0f);

		_rHelper05 = new Rect(35.0f, 56.0f, 97.0f, 26.0f);

		// Horse slot strip: ten 62 px slots (620 px), starting 300 px left of centre.
		_rHelper06 = new Rect(0.5f * _iWidth - 300f, 20.0f, 620f, 92.0f);

		// Arrow drawn just under a slot (slots are 62 px tall); its x is set per frame to the
		// selected slot.
		_rHelper07 = new Rect(0.0f, 62.0f, 62.0f, 10.0f);

		_rHelper08 = new Rect(0.0f, 0.0f, 62.0f, 62.0f);

		_rHelper09 = new Rect((float)(_iWidth - 125), 5.0f, 120.0f, 85.0f);
		
		// Options window, 768 x 512, centred: with a 1024 x 768 GUI it lands at (128, 128).
		_rHelper10 = new Rect(0.5f * _iWidth - 384.0f, 0.5f * _iHeight - 256.0f, 768.0f, 512.0f);

		// Half the options window width (384); the email and password screens centre their rows on
		// it.
		float fHalfWidth = 0.5f * _rHelper10.width;

		_rHelper11 = new Rect(18.0f, 14.0f, 105.0f, 104.0f);
		
		_rHelper12 = new Rect(126.0f, 86.0f, 640.0f, 50.0f);
		
		_rHelper13 = new Rect(127.0f, 14.0f, 300.0f, 50.0f);
		
		_rHelper14 = new Rect(45.0f, 282.0f, 325.0f, 55.0f);

		_rHelper15 = new Rect(45.0f, 342.0f, 325.0f, 55.0f);
		
		_rHelper19 = new Rect(40.0f, 160.0f, 128.0f, 35.0f);
		
		_rHelper20 = new Rect(42.0f, 212.0f, 260.0f, 50.0f);
		
		_rHelper21 = new Rect(10.0f, 10.0f, 650.0f, 75.0f);
		
		// About content area, inset 20 px on the sides with 105 px left at the top for the tabs:
		// 728 x 387 in a 768 x 512 window.
		_rHelper22 = new Rect(20.0f, 105.0f, _rHelper10.width - 40f, _rHelper10.height - 125f);
		
		// Logout button in the window's bottom-right corner; the about and help buttons sit in a
		// row 80 px above it.
		_rHelper23 = new Rect(_rHelper10.width - 270.0f, _rHelper10.height - 100.0f, 250.0f, 80.0f);
		
		_rHelper24 = new Rect(_rHelper23.x, _rHelper23.y - 80.0f, 140.0f, 70.0f);
		
		_rHelper25 = new Rect(_rHelper24.x + 150.0f, _rHelper23.y - 80.0f, 100.0f, 70.0f);
		
		_rHelper26 = new Rect(465.0f, 145.0f, 260.0f, 50.0f);
		
		_rHelper27 = new Rect(465.0f, 215.0f, 260.0f, 50.0f);
		
		_rHelper30 = new Rect(114.0f, 407.0f, 260.0f, 70.0f);
		
		_rHelper31 = new Rect(_rHelper10.width - 70.0f, 20.0f, 50.0f, 50.0f);
		
		_rHelper32 = new Rect(10.0f, _rHelper10.height - 74.0f, 64.0f, 64.0f);

		_rHelper33 = new Rect(fHalfWidth - 150f, 40.0f, 300.0f, 50.0f);
		
		_rHelper34 = new Rect(fHalfWidth - 334f, 150.0f, 600.0f, 40.0f);
		
		_rHelper35 = new Rect(fHalfWidth - 240f, 200.0f, 120.0f, 50.0f);
		
		_rHelper36 = new Rect(fHalfWidth - 100f, 200.0f, 320.0f, 50.0f);
		
		_rHelper37 = new Rect(fHalfWidth - 240f, 270.0f, 120.0f, 50.0f);
		
		_rHelper38 = new Rect(fHalfWidth - 100, 270.0f, 320.0f, 50.0f);
		
		_rHelper39 = new Rect(fHalfWidth - 150f, 350.0f, 300.0f, 50.0f);

		_rHelper40 = new Rect(fHalfWidth - 300f, 120f, 600f, 40f);
		
		_rHelper41 = new Rect(fHalfWidth - 120f, 170f, 120f, 50f);
		
		_rHelper42 = new Rect(fHalfWidth + 10f, 170f, 320f, 50f);
		
		_rHelper43 = new Rect(fHalfWidth - 120f, 240f, 120f, 50f);
		
		_rHelper44 = new Rect(fHalfWidth + 10f, 240f, 320f, 50f);
		
		_rHelper45 = new Rect(fHalfWidth - 120f, 310f, 120f, 50f);
		
		_rHelper46 = new Rect(fHalfWidth + 10f, 310f, 320f, 50f);
		
		_rHelper47 = new Rect(fHalfWidth - 200.0f, 380.0f, 400.0f, 50.0f);

		_rHelper51 = new Rect(0.5f * _iWidth - 230.0f, 0.5f * _iHeight - 150.0f, 460.0f, 300.0f);
		
		_rHelper52 = new Rect(0.0f, 20.0f, _rHelper51.width, 100.0f);
		
		_rHelper53 = new Rect(_rHelper51.width - 178.0f, 103.0f, 152.0f, 40.0f);
		
		_rHelper53b = new Rect(_rHelper51.width - 178.0f, 165.0f, 152.0f, 40.0f);
		
		// Close button placed just outside the unlock window's top-right corner.
		_rHelper54 = new Rect(_rHelper51.xMax, _rHelper51.y, 64.0f, 64.0f);
		
		_rHelper55 = new Rect(24.0f, 120.0f, 227.0f, 86.0f);
		
		_rHelper56 = new Rect(0f, 110f, 64f, 64f);
		
		// News window, 715 x 540, centred in the area below the top bar. With a 768 px high GUI, y
		// = 0.5 * 668 - 270 = 64 inside the news window, which itself starts at y 100.
		_rHelper57 = new Rect(0.5f * _iWidth - 357.0f, 0.5f * (_iHeight - 100) - 270.0f, 715.0f, 540.0f);
		
		_rHelper58 = new Rect(_rHelper57.xMax - 69.0f, _rHelper57.y, 64.0f, 64.0f);
		
		_rHelper59 = new Rect(8.0f, 5.0f, 585.0f, 68.0f);
		
		// Tab row; its width is reduced further down in Start to fit the number of news items.
		_rHelper60 = new Rect(0.0f, _rHelper59.height + 5f, _rHelper57.width, 60.0f);
		
		_rHelper61 = new Rect(30.0f, _rHelper60.yMax + 5.0f, _rHelper57.width - 60, 60.0f);
		
		// News image area, centred horizontally, with the action button 5 px below it.
		_rHelper62 = new Rect(0.5f * _rHelper57.width - 272f, 180.0f, 544.0f, 272.0f);
		
		_rHelper63 = new Rect(0.5f * _rHelper57.width - 150f, _rHelper62.yMax + 5.0f, 300.0f, 70.0f);

		// Help image, 584 x 438, centred in the options window; the two arrow rectangles below
		// flank it at half its height.
		_rHelper64 = new Rect(0.5f * _rHelper10.width - 292f, 58f, 584f, 438f);

		_rHelper65 = new Rect(_rHelper64.x - 80f, _rHelper64.y + 0.5f * _rHelper64.height, 77f, 77f);

		_rHelper66 = new Rect(_rHelper64.xMax + 3f, _rHelper64.y + 0.5f * _rHelper64.height, 77f, 77f);

		_rHelper67 = new Rect(0.5f * _rHelper10.width - 236f, 15f, 472f, 48f);
		
		_rHelper68 = new Rect(20f, 91f, 160f, 350f);
		
		_rHelper69 = new Rect(151f, 81f, 593f, 375f);
		
		_rHelper70 = new Rect(8f, 12f, 506f, 62f);
		
		_rHelper71 = new Rect(10f, 0f, 138f, 62f);
		
		// Placed 8 px right of the bonus label _rHelper71, so _rHelper71 must be assigned first.
		_rHelper74 = new Rect(_rHelper71.xMax + 8f, 14f, 16f, 34f);
		
		_rHelper72 = new Rect(180f, 3f, 139f, 54f);
		
		_rHelper73 = new Rect(_rHelper70.width - 137f, 7f, 122f, 48f);
		
		// "Best offer" badge just past the right edge of a pack row; its y is updated for each row
		// in CreditsPurchase.
		_rHelper75 = new Rect(_rHelper70.xMax - 6, _rHelper70.y + 5f, 81f, 52f);

		_rBackButton = new Rect((float)(_iWidth - 100), (float)(_iHeight - 100), 80.0f, 80.0f);

		_v2StatsPosition = new Vector2(0.0f, 110.0f);

		// The view rectangle is in screen coordinates (window origin plus content offset) because
		// this view is drawn from OnGUI outside any window; the content is 2000 px high with
		// vertical scrolling only.
		_tsAboutContent = new CTouchScroll(new Rect(_rHelper10.x + _rHelper22.x, _rHelper10.y + _rHelper22.y, _rHelper22.width, _rHelper22.height), new Rect(0f, 0f, _rHelper22.width, 2000f), false, true, 600, Vector2.zero);

		// _iAboutScreen is still 0 here, so the first tab's scroll limit is used.
		_tsAboutContent.SetScrollMin(0, _iAboutScrollMin[_iAboutScreen]);

		_tsAboutContent._touchscrollDelegate = AboutContent;

		_gcRanchNewsletterToggleOff = new GUIContent(_languageManager.GetWording("top_bar_notification_le_ranch"), m_2txtToggleOff);

		_gcRanchNewsletterToggleOn = new GUIContent(_languageManager.GetWording("top_bar_notification_le_ranch"), m_2txtToggleOn);
		
		_gcPartnerNewsletterToggleOff = new GUIContent(_languageManager.GetWording("top_bar_notification_partenaires"), m_2txtToggleOff);

		_gcPartnerNewsletterToggleOn = new GUIContent(_languageManager.GetWording("top_bar_notification_partenaires"), m_2txtToggleOn);
		
		_iNumberOfNews = _gameManager.UserAccount.GetNumberOfNews();
		
		_rgstrNewsTabs = new string[_iNumberOfNews];
		
		for(int i = 0; i < _iNumberOfNews; i++)

			_rgstrNewsTabs[i] = (i + 1).ToString();

		// 68 px per tab, capped at 585: 5 news items give 340 px, while 9 or more give 585.
		_rHelper59.width = 68 * _iNumberOfNews < 585 ? 68 * _iNumberOfNews : 585;

		// Given a screen-space position (window origin plus field offset) and the birth date by
		// ref.
		_dateSelector = new CDateSelector(new Vector2(_rHelper10.x + _rHelper20.x, _rHelper10.y + _rHelper20.y), ref _strBirthDate);

		_gameManager.GetHelpTexture(ref _rgtxtHelpTextures);

		_gameManager.UserAccount.GetCreditCellPass(ref _CellpassCredits); // Assign Credit Packs

		_gameManager.UserAccount.GetRanchCellPass(ref _CellpassRanchs); // Assign Ranch Packs
		
		// GOOGLE READ PURCHSES API CALL
        // Enables/disables debug logging
        GoogleIAB.init(googleAPIKey);
        GoogleIAB.enableLogging(true);
        GoogleIAB.setAutoVerifySignatures(true);

		// We have to retrieve product list from the store to be able to display the correct formatted price
		// Adds credit cellpass productId in SKUs List
		foreach (var obj in _CellpassCredits)
        {
            // Each pack's ITunesProductId serves as the Google Play product id and also as the key
            // into _ProductFormattedPrices.
            SCellpass tempModel = (SCellpass)obj.Value;
            skusList.Add(tempModel.ITunesProductId);
        }		// Adds ranch cellpass productId in SKUs List
		foreach (var obj in _CellpassRanchs)
        {
            SCellpass tempModel = (SCellpass)obj.Value;
            skusList.Add(tempModel.ITunesProductId);
        }
        // We now have the ranch and credit productId in skusList
        RetrieveProductList();

	}

	/// <summary>
	/// Runs the date selector while the profile screen is open, reacts to about tab changes and
	/// flushes pending money updates.
	/// </summary>
	private void Update()
	{
		if(_bShowOptions && _iProfileScreen == 0)
			
			_dateSelector.Update();

		if(_iProfileScreen == 3)
		{
			// The selection grid only writes the new index, so the click sound, scroll limit and
			// scroll reset happen here once per change.
			if(_iAboutScreen != _iPreviousAboutScreen)
			{
				_soundManager.PlayClickSound();

				_tsAboutContent.SetScrollMin(0, _iAboutScrollMin[_iAboutScreen]);

				_tsAboutContent.ResetPosition();

				_iPreviousAboutScreen = _iAboutScreen;
			}
		}

        if (moneyUpdates.Count != 0)
        {
            updateUserMoney();
        }
	}

	/// <summary>
	/// Each overlay is a separate GUI.Window with its own id; which ones appear is decided only by
	/// the flags and manager queries below.
	/// </summary>
	private void OnGUI()
	{
		GUI.skin = _gameManager.GetGUISkin();

		_guiManager.FixGUIStart();

		_soundManager.EnableButton();
		
		// The top bar is drawn every frame, whatever overlays are open.
		GUI.Window(100, _rHelper02, TopbarWindow, string.Empty, "flat_button");
		
		if(_bShowOptions)
		
			GUI.Window(200, _rHelper01, OptionsWindow, string.Empty, "flat_button");

		if(_bShowUnlock)

			GUI.Window(300, _rHelper01, UnlockWindow, string.Empty, "flat_button");

		if(_bShowHorseStats)
		{
			// Even with the flag set, the stats window appears only while the account reports the
			// horse as available.
			if(_gameManager.UserAccount.IsHorseAvailable())

				GUI.Window(400, _rHelper01, HorseStats, string.Empty, "flat_button");
		}

		if(_gameManager.ShowNews())

			GUI.Window(500, _rHelper01b, News, string.Empty, "flat_button");

		// Modal, so while the tutorial is open the other windows do not take input.
		if(_gameManager.ShowTutorial())

			GUI.ModalWindow(800, _rTutorialWindow, Tutorial, string.Empty, "tutorial_window");

		if(_bShowCreditsPurchaseWindow)

			GUI.Window(700, _rHelper01, CreditsPurchase, string.Empty, "flat_button");
		if(displayGuestWindow){

			if(!loading)

				GUI.Window(900, _rHelper10, _gameManager.UserAccount.GuestPopupContent, _languageManager.GetWording("guestPopup_title"));
			else
				GUI.Window(1000, _rHelper01, loadingScreen, string.Empty, GUIStyle.none);
		}

		_guiManager.FixGUIEnd();

		// The 3D click controller stays active only when none of the listed overlays is open;
		// horse stats and the tutorial are not part of this check.
		if(_3DMenuController != null)
		{
			if(_bShowOptions == false
			   && _bShowUnlock == false
			   && _gameManager.ShowNews() == false
			   && _bShowCreditsPurchaseWindow == false
			  && displayGuestWindow == false)
			{
				_3DMenuController.SetActive(true);
			}
			else
			{
				_3DMenuController.SetActive(false);
			}
		}

		// The date selector and the about scroll view are drawn here, after FixGUIEnd and outside
		// any window, which is why their positions were built in screen coordinates.
		if(_bShowOptions && _iProfileScreen == 0)

			_dateSelector.OnGuiNoWindow();

		if(_bShowOptions && _iProfileScreen == 3)
		{
			GUI.BringWindowToFront(600);

			_tsAboutContent.OnGUI(false);
		}
	}

	/// <summary>
	/// Full-screen occluder with the loading label centred by flexible space on both axes.
	/// </summary>
	private void loadingScreen(int id){
		
		GUI.DrawTexture(_rHelper01, m_2txtOccluder, ScaleMode.ScaleAndCrop);

		GUILayout.BeginArea(_rHelper01);
		
		GUILayout.BeginVertical();
		
		GUILayout.FlexibleSpace();

		GUILayout.BeginHorizontal();

		GUILayout.FlexibleSpace();

		GUILayout.Label(_languageManager.GetWording("interface_chargement_maj"),"loading_field");

		GUILayout.FlexibleSpace();

		GUILayout.EndHorizontal();

		GUILayout.FlexibleSpace();

		GUILayout.EndVertical();

		GUILayout.EndArea();
		
		return;
	}

	private void OnDestroy()
	{
		Resources.UnloadUnusedAssets();

		// Unity never calls Disable() by itself: the store handlers go with their top bar here
		Disable();

		// Delegates compare equal by target and method, so a fresh delegate removes the one added
		// in Start.
		_serverManager.RemoveFromUpdateUserMoneyNotifier(new DServerSubmitNotifier(OnUserMoneyUpdate));

		_serverManager.RemoveFromUnlockHorseSlotNotifier(new DServerSubmitNotifier(OnUnlockHorses));
	}

	/// <summary>
	/// Draws the ranch and credit counters, the ten horse slots and the profile button; every press
	/// only changes state or loads a level.
	/// </summary>
	private void TopbarWindow(int windowId)
	{
		GUI.DrawTexture(_rHelper02, m_2txtTopbar, ScaleMode.StretchToFill);

		GUI.BeginGroup(_rHelper03, _gameManager.GetGUISkin().FindStyle("credits_background"));
		
		GUI.Label(_rHelper04, _gameManager.UserAccount.GetRanchs().ToString(), "credits");

		GUI.Label(_rHelper05, _gameManager.UserAccount.GetCredits().ToString(), "credits");
		
		GUI.EndGroup();

		// The whole counter area is a button: guests get the guest popup, all other accounts get
		// the purchase window.
		if(GUI.Button(_rHelper03, string.Empty, "flat_button"))
		{
			if(_gameManager.UserAccount.IsGuest)
			{
				displayGuestWindow = true;
			}
			else
			{
				_bShowCreditsPurchaseWindow = true;
			}
		}

		GUI.BeginGroup(_rHelper06);

		// Arrow under the selected slot: selected horse 3 gives x = 186.
		_rHelper07.x = 62 * _gameManager.UserAccount.GetSelectedHorse();

		if(_gameManager.UserAccount.GetNumberOfHorses() > 0)

			GUI.DrawTexture(_rHelper07, m_2txtArrow);

		// Later assignments override earlier ones, so the precedence is existing horse, then extra
		// slot, then open or closed. With 4 slots, 1 extra and 2 horses: slots 0 and 1 are
		// existing, 2 to 4 open, 5 to 8 closed, and 9 extra (9 >= 8 + 1).
		for(int i = 0; i < 10; i++)
		{
			Texture2D txtHorseSlot;

			if(i < _gameManager.UserAccount.GetNumberOfHorseSlots() + _gameManager.UserAccount.GetExtraHorses())

				txtHorseSlot = m_2txtHorseSlotOpen;

			else

				txtHorseSlot = m_2txtHorseSlotClosed;

			if(i >= 8 + _gameManager.UserAccount.GetExtraHorses())

				txtHorseSlot = m_2txtHorseSlotExtra;

			if(i < _gameManager.UserAccount.GetNumberOfHorses())

				txtHorseSlot = m_2txtHorseSlotExisting;

			_rHelper08.x = 62 * i;

			// A press is acted on only while both asset-loading checks return false, and any
			// accepted press closes the news first.
			if(GUI.Button(_rHelper08, txtHorseSlot, "profil_button") && _assetLoadingManager.IsDownloadingImages() == false && _assetLoadingManager.IsReadingFromDiskEnded() == false)
			{
				_gameManager.ShowNews(false);

				if(i < _gameManager.UserAccount.GetNumberOfHorses())
				{
					_soundManager.PlayClickSound();

					// Choosing a different horse releases the previous horse's textures before
					// switching the selection.
					if(_gameManager.UserAccount.GetSelectedHorse() != i)
					{
						// Un-Reference old horse, if the old slot has one
						if(_gameManager.UserAccount.GetSelectedHorseObject() != null)
							_gameManager.UserAccount.GetSelectedHorseObject().DestroyHorseTextures();
						_gameManager.UserAccount.SetSelectedHorse(i);
					}
					else
					{
						// Tapping the already selected horse in the Competition scene opens its
						// stats at that slot, with the close button 330 px to the right.
						if(Application.loadedLevelName == "Competition")
						{
							_gameManager.UserAccount.SetSelectedHorse(i);
							_bShowHorseStats = true;
							_v2StatsPosition.x = _rHelper08.x;
							_rHelper56.x = _v2StatsPosition.x + 330f;
						}
					}				

					// From these scenes a horse tap leads to the stable; in MonRanch only when the
					// map is not being edited; in the stable itself it switches to screen 0.
					if(Application.loadedLevelName == "MainMenu"
					|| Application.loadedLevelName == "Inventaire"
					|| Application.loadedLevelName == "ClubHouse"
					|| Application.loadedLevelName == "Boutique")
					{
						_gameManager.LoadLevel("Ecurie");
					}
					else if(Application.loadedLevelName == "MonRanch")
					{
						if (_gameManager.IsEditingMap() == false)
							_gameManager.LoadLevel("Ecurie");
					}
					else if(Application.loadedLevelName == "Ecurie")
					{
						GetComponent<CGUIEcurie>().SetActiveScreen(0);
					}
				}

				// Slots from 8 + extra onward open the unlock window.
				if(i >= 8 + _gameManager.UserAccount.GetExtraHorses())
				{
					_soundManager.PlayClickSound();

					_bShowUnlock = true;
				}
			}

			// A lock icon is drawn over each slot whose horse the account reports as unavailable.
			if(_gameManager.UserAccount.IsHorseAvailable(_gameManager.UserAccount.SlotToID(i)) == false)

				GUI.Label(_rHelper08, m_2txtIconLock, "profil_button");

		}

		GUI.EndGroup();

		if(GUI.Button(_rHelper09, _gcProfil, "profil_button"))
		{
			_soundManager.PlayClickSound();

			_bShowOptions = true;
		}
	}

	// Tutorial display window
	private void Tutorial(int windowId)
	{
		// Inner area inset 10 px from the tutorial window on every side.
		Rect rTutorialTexture = new Rect(10.0f, 10.0f, _rTutorialWindow.width - 20, _rTutorialWindow.height - 20);

		GUI.BeginGroup(rTutorialTexture);

		// The page texture is loaded through Resources.Load each frame, with the page number as a
		// suffix of the resource path.
		GUI.DrawTexture(new Rect(rTutorialTexture.width * 0.05f, rTutorialTexture.height * 0.05f, rTutorialTexture.width * 0.9f, rTutorialTexture.height * 0.9f)
						, (Texture2D)Resources.Load("Textures/Tutorial/FR/Regles de jeu Ranch." + _iTutorialIndex, typeof(Texture2D))
						, ScaleMode.StretchToFill);

		if(GUI.Button(new Rect(rTutorialTexture.width - 64.0f, 0.0f, 64.0f, 64.0f), string.Empty, "close_button"))
		{
			_soundManager.PlayClickSound();

			_gameManager.ShowTutorial(false);
		}

		// The arrows are hidden at the ends, keeping the index between 1 and _iTutorialMaxIndex.
		if(_iTutorialIndex != 1 && GUI.Button(new Rect(0.0f, rTutorialTexture.height - 77.0f, 77.0f, 77.0f), "<", "navigation"))
		{
			_soundManager.PlayClickSound();

			_iTutorialIndex--;
		}
		
		if(_iTutorialIndex != _iTutorialMaxIndex && GUI.Button(new Rect(rTutorialTexture.width - 77.0f, rTutorialTexture.height - 77.0f, 77.0f, 77.0f), ">", "navigation"))
		{
			_soundManager.PlayClickSound();

			_iTutorialIndex++;
		}

		GUI.EndGroup();
	}

	private void News(int windowId)
	{
		GUI.DrawTexture(_rHelper01, m_2txtOccluder, ScaleMode.ScaleAndCrop);
		
		GUI.DrawTexture(_rHelper57, m_2txtNewsWindow);
		
		if(GUI.Button(_rHelper58, string.Empty, "close_button"))
		{
			_soundManager.PlayClickSound();

			_gameManager.ShowNews(false);
		}
		
		GUI.BeginGroup(_rHelper57, string.Empty, "flat_button");
		
		// One row with one column per news item.
		_iNewsPage = GUI.SelectionGrid(_rHelper59, _iNewsPage, _rgstrNewsTabs, _iNumberOfNews, "tab_news");

		string strNewsTitle = _gameManager.UserAccount.GetNewsTitle(_iNewsPage);

		GlobalMethods.FixCharacters(ref strNewsTitle);
		
		GUI.Label(_rHelper60, strNewsTitle.ToUpper(), "news_title");
		
		string strNewsCaption = _gameManager.UserAccount.GetNewsCaption(_iNewsPage);

		GlobalMethods.FixCharacters(ref strNewsCaption);
		
		GUI.Label(_rHelper61, strNewsCaption, "news_caption");
		
		GUI.DrawTexture(_rHelper62, _gameManager.UserAccount.GetNewsImage(_iNewsPage));
		
		// "infos" items get no action button. The other types load a scene or open the item's URL;
		// an unknown type only closes the news.
		if(_gameManager.UserAccount.GetNewsType(_iNewsPage) != "infos" && GUI.Button(_rHelper63, _gameManager.UserAccount.GetNewsButton(_iNewsPage), "button_green"))
		{
			_soundManager.PlayClickSound();

			_gameManager.ShowNews(false);
			
			switch(_gameManager.UserAccount.GetNewsType(_iNewsPage))
			{
			case "ecurie":

				_gameManager.LoadLevel("Ecurie");

				break;

			case "boutique":

				_gameManager.LoadLevel("Boutique");

				break;

			case "clubhouse":

				_gameManager.LoadLevel("ClubHouse");

				break;

			case "external":

				Application.OpenURL(_gameManager.UserAccount.GetNewsURL(_iNewsPage));

				break;
			}
		}
		
		GUI.EndGroup();
	}

	private void AboutContent()
	{
		// Draws the selected tab's text over the full scrollable content rectangle.
		GUI.Label(_tsAboutContent.GetContentRect(), _rgstrAboutText[_iAboutScreen], "about_paragraph");
	}

	private void HorseStats(int windowId)
	{
		GUI.DrawTexture(_rHelper01, m_2txtOccluder, ScaleMode.ScaleAndCrop);

		if(GUI.Button(_rHelper56, string.Empty, "close_button"))
		{
			_soundManager.PlayClickSound();

			_bShowHorseStats = false;
		}

		// The GUI manager draws the stats at the stored position; false is passed as its second
		// argument.
		_guiManager.DrawHorseStats(_v2StatsPosition, false);
		
		if(Application.loadedLevelName != "MainMenu" && GUI.Button(_rBackButton, "Retour", "option_button"))
		{
			_soundManager.PlayClickSound();

			_gameManager.LoadLevel("MainMenu");
		}
	}

	private void UnlockWindow(int windowId)
	{
		int iCreditPrice = 0;

		int iFriendsNeeded = 0;

		// Both values are filled by ref from the account and shown on the two buttons.
		_gameManager.UserAccount.GetUnlockRequiriments(ref iCreditPrice, ref iFriendsNeeded);

		GUI.DrawTexture(_rHelper01, m_2txtOccluder, ScaleMode.ScaleAndCrop);

		GUI.DrawTexture(_rHelper51, m_2txtWindow, ScaleMode.StretchToFill);

		if(GUI.Button(_rHelper54, string.Empty, "close_button"))
		{
			_soundManager.PlayClickSound();

			_bShowUnlock = false;
		}
		
		GUI.BeginGroup(_rHelper51);
		
		GUI.Label(_rHelper52, _languageManager.GetWording("top_bar_debloquer_emplacement"), "label_small");
		
		GUI.DrawTexture(_rHelper55, m_2txtHorseUnlockExtra);

		// The request is sent as a coroutine and the window closes at once; the server's answer
		// arrives in OnUnlockHorses.
		if(GUI.Button(_rHelper53, iFriendsNeeded + _languageManager.GetWording("top_bar_debloquer_par_amis"), "button_green"))
		{
			_soundManager.PlayClickSound();

			StartCoroutine(_serverManager.OnTryUnlockHorseSlot("friends"));

			_bShowUnlock = false;
		}

		if(GUI.Button(_rHelper53b, iCreditPrice + _languageManager.GetWording("top_bar_debloquer_par_credits"), "button_green"))
		{
			_soundManager.PlayClickSound();

			StartCoroutine(_serverManager.OnTryUnlockHorseSlot("credits"));

			_bShowUnlock = false;
		}
		
		GUI.EndGroup();

		if(Application.loadedLevelName != "MainMenu" && GUI.Button(_rBackButton, _languageManager.GetWording("interface_retour"), "option_button"))
		{
			_soundManager.PlayClickSound();

			_gameManager.LoadLevel("MainMenu");
		}
	}

	/// <summary>
	/// Draws one of five sub-screens selected by _iProfileScreen; each sub-screen's close button
	/// returns to screen 0, and on screen 0 it closes the options entirely.
	/// </summary>
	private void OptionsWindow(int windowId)
	{
		GUI.DrawTexture(_rHelper01, m_2txtOccluder, ScaleMode.ScaleAndCrop);

		if(Application.loadedLevelName != "MainMenu" && GUI.Button(_rBackButton, _languageManager.GetWording("interface_retour"), "option_button"))
		{
			_soundManager.PlayClickSound();

			_gameManager.LoadLevel("MainMenu");
		}
		
		if(_iProfileScreen == 0)
		{
			GUI.DrawTexture(_rHelper10, m_2txtWindow, ScaleMode.StretchToFill);
			
			GUI.BeginGroup(_rHelper10);
			
			GUI.Label(_rHelper12, _languageManager.GetWording("profil3") + _gameManager.UserAccount.GetSuscribeDate(), "common_label");
			
			// Adjusts a copy (with the extra true flag) so the stored ranch name stays unchanged.
			string strRanchNameTemp = _strRanchName;
			
			GlobalMethods.FixCharacters(ref strRanchNameTemp, true);
			
			GUI.Label(_rHelper13,strRanchNameTemp , "ranch_name");
			
			GUI.Label(_rHelper11, _gameManager.UserAccount.GetBlason(), "blason");

			if(_iProfileScreen == 0)
			{
				// The date label, toggles and save button are hidden while the date selector is
				// being edited.
				if(_dateSelector.IsEditing() == false)
				{
					GUI.Label(_rHelper19, _languageManager.GetWording("profil_label_date_naissance"), "right_label");

					_bRanchNewsletterToggle = GUI.Toggle(_rHelper14, _bRanchNewsletterToggle, _bRanchNewsletterToggle ? _gcRanchNewsletterToggleOn : _gcRanchNewsletterToggleOff, "button_toggle");

					_bPartnerNewsletterToggle = GUI.Toggle(_rHelper15, _bPartnerNewsletterToggle, _bPartnerNewsletterToggle ? _gcPartnerNewsletterToggleOn : _gcPartnerNewsletterToggleOff, "button_toggle");

					// Save order: read the date from the selector, update the account's local
					// values, then send the account update.
					if(GUI.Button(_rHelper30, _languageManager.GetWording("profil4"), "button_orange"))
					{
						_soundManager.PlayClickSound();

						_strBirthDate = _dateSelector.GetDate();

						_gameManager.UserAccount.SetBirthDate(_strBirthDate);

						_gameManager.UserAccount.SetPub1(_bRanchNewsletterToggle ? "1" : "0");

						_gameManager.UserAccount.SetPub2(_bPartnerNewsletterToggle ? "1" : "0");

						_gameManager.UserAccount.UpdateUserAccount(ref _strBirthDate, _bRanchNewsletterToggle, _bPartnerNewsletterToggle);
					}
				}

				// Guests cannot change email or password; a plain label takes the place of both
				// buttons.
				if (!_gameManager.UserAccount.IsGuest)
				{
					if(GUI.Button(_rHelper26, _languageManager.GetWording("profil_bouton_changer_email"), "button_long"))
					{
						_soundManager.PlayClickSound();
						
						_iProfileScreen = 1;
					}
					
					if(GUI.Button(_rHelper27, _languageManager.GetWording("profil_bouton_changer_mot_de_passe"), "button_long"))
					{
						_soundManager.PlayClickSound();
						
						_iProfileScreen = 2;
					}
				}
				else
				{
					GUI.Label(_rHelper26, "Guest Account");
				}
				if(GUI.Button(_rHelper24, _languageManager.GetWording("profil_bouton_a_propos"), "option_button"))
				{
					_soundManager.PlayClickSound();
					
					_iProfileScreen = 3;
				}
				
				// The help button appears only when the stored language preference is "fr".
				if(PlayerPrefs.GetString("language").Equals("fr") && GUI.Button(_rHelper25, _languageManager.GetWording("profil_bouton_aide"), "option_button"))
				{
					_soundManager.PlayClickSound();
					
					_iProfileScreen = 4;
				}
				
				// Disconnects Facebook first, then logs out of the game.
				if(GUI.Button(_rHelper23, _languageManager.GetWording("profil_bouton_deconnexion"), "button_long"))
				{
					_soundManager.PlayClickSound();

					_facebookManager.Disconnect();

					_gameManager.Logout();
				}
			}
			
			if(GUI.Button(_rHelper31, string.Empty, "close_button"))
			{
				_soundManager.PlayClickSound();
				
				_bShowOptions = false;

				// Stops date editing so the selector is not left open when the options are
				// reopened.
				_dateSelector.SetEdition(false);
			}
			
			_soundManager.RenderButton(_rHelper32);
			
			GUI.EndGroup();

			// The date selector is drawn again after the group ends, outside the window's group
			// offset.
			if(_bShowOptions && _iProfileScreen == 0)

				_dateSelector.OnGUI();
		}
		else if(_iProfileScreen == 1)
		{
			GUI.DrawTexture(_rHelper10, m_2txtWindow, ScaleMode.StretchToFill);

			GUI.BeginGroup(_rHelper10);

			GUI.Label(_rHelper33, _languageManager.GetWording("profil_editer_mail_titre"), "title");

			GUI.Label(_rHelper34, _languageManager.GetWording("profil_editer_mail_disclaimer"), "note");

			GUI.Label(_rHelper35, _languageManager.GetWording("profil_editer_mail_label"), "right_label");
			
			_strEmail = GUI.TextField(_rHelper36, _strEmail, "textfield_custom");
			
			GUI.Label(_rHelper37, _languageManager.GetWording("profil_editer_mail_mot_de_passe"), "right_label");
			
			// "*"[0] gives the char used to mask the typed text.
			_strPassword = GUI.PasswordField(_rHelper38, _strPassword, "*"[0], "textfield_custom");
			
			if(GUI.Button(_rHelper39, _languageManager.GetWording("profil_editer_mail_bouton"), "button_orange"))
			{
				_soundManager.PlayClickSound();
				
				// Sends the email and password by ref, then returns to the profile screen without
				// waiting for a reply.
				_gameManager.UserAccount.UpdateMail(ref _strEmail, ref _strPassword);

				_iProfileScreen = 0;
			}
			
			if(GUI.Button(_rHelper31, string.Empty, "close_button"))
			{
				_soundManager.PlayClickSound();

				// Closing is ignored while the on-screen keyboard is visible.
				if(TouchScreenKeyboard.visible == false)

					_iProfileScreen = 0;
			}

			GUI.EndGroup();
		}
		else if(_iProfileScreen == 2)
		{
			GUI.DrawTexture(_rHelper10, m_2txtWindow, ScaleMode.StretchToFill);

			GUI.BeginGroup(_rHelper10);
			
			GUI.Label(_rHelper33, _languageManager.GetWording("profil_editer_mot_de_passe_titre"), "title");

			GUI.Label(_rHelper40, _languageManager.GetWording("profil_editer_mot_de_passe_disclaimer"), "note");
			
			GUI.Label(_rHelper41, _languageManager.GetWording("profil_editer_mot_de_passe_label_ancien"), "right_label");

			// Each password field accepts at most 8 characters.
			_strOldPassword = GUI.PasswordField(_rHelper42, _strOldPassword, "*"[0], 8, "textfield_custom");

			GUI.Label(_rHelper43, _languageManager.GetWording("profil_editer_mot_de_passe_label_nouveau"), "right_label");

			_strNewPassword = GUI.PasswordField(_rHelper44, _strNewPassword, "*"[0], 8, "textfield_custom");
			
			GUI.Label(_rHelper45, _languageManager.GetWording("profil_editer_mot_de_passe_label_confirmation"), "right_label");

			_strNewPasswordConfirmation = GUI.PasswordField(_rHelper46, _strNewPasswordConfirmation, "*"[0], 8, "textfield_custom");
			
			if(GUI.Button(_rHelper47, _languageManager.GetWording("profil_editer_mot_de_passe_bouton"), "button_orange"))
			{
				_soundManager.PlayClickSound();

				// The screen stays open after submitting; only the close button returns to the
				// profile.
				_gameManager.UserAccount.ChangePwd(ref _strOldPassword, ref _strNewPassword, ref _strNewPasswordConfirmation);
			}
			
			if(GUI.Button(_rHelper31, string.Empty, "close_button"))
			{
				_soundManager.PlayClickSound();

				if(TouchScreenKeyboard.visible == false)

					_iProfileScreen = 0;
			}
			
			GUI.EndGroup();
		}
		else if(_iProfileScreen == 3)
		{
			GUI.DrawTexture(_rHelper10, m_2txtWindow, ScaleMode.StretchToFill);

			GUI.BeginGroup(_rHelper10);
			
			// Only the tabs and backdrop are drawn here; the text itself is drawn by the touch
			// scroll view in OnGUI.
			_iAboutScreen = GUI.SelectionGrid(_rHelper21, _iAboutScreen, _rgstrAboutTabs, 3, "tab_about");
			
			GUI.DrawTexture(_rHelper22, m_2txtTransparentWindow, ScaleMode.StretchToFill);
			
			if(GUI.Button(_rHelper31, string.Empty, "close_button"))
			{
				_soundManager.PlayClickSound();
				
				// After this reset Update no longer runs its check (the screen is no longer 3), so
				// the stored previous tab keeps its old value; reopening the about screen then
				// triggers a scroll reset.
				_iAboutScreen = 0;
				
				_iProfileScreen = 0;
			}
			
			GUI.EndGroup();
		}
		else if(_iProfileScreen == 4)
		{
			// The current help page is drawn scaled to fit inside the options window area.
			GUI.DrawTexture(_rHelper10, _rgtxtHelpTextures[_iHelpIndex], ScaleMode.ScaleToFit);

			GUI.BeginGroup(_rHelper10);

			if(_iHelpIndex != 0 && GUI.Button(_rHelper65, "<", "navigation"))
			{
				_soundManager.PlayClickSound();

				_iHelpIndex--;
			}
			
			// The arrows stop at the first and last help texture.
			if(_iHelpIndex != _rgtxtHelpTextures.Length - 1 && GUI.Button(_rHelper66, ">", "navigation"))
			{
				_soundManager.PlayClickSound();

				_iHelpIndex++;
			}

			if(GUI.Button(_rHelper31, string.Empty, "close_button"))
			{
				_soundManager.PlayClickSound();
				
				_iProfileScreen = 0;

				// The help pages start again from the first one the next time they are opened.
				_iHelpIndex = 0;
			}

			GUI.EndGroup();
		}
	}

	/// <summary>
	/// Lists the packs for the selected tab with their store prices and a buy button, or a loading
	/// label until the inventory query has succeeded.
	/// </summary>
	private void CreditsPurchase(int windowId)
	{
		GUI.DrawTexture(_rHelper01, m_2txtOccluder, ScaleMode.ScaleAndCrop);
		
		if(Application.loadedLevelName != "MainMenu" && GUI.Button(_rBackButton, _languageManager.GetWording("interface_retour"), "option_button"))
		{
			_soundManager.PlayClickSound();
			
			_gameManager.LoadLevel("MainMenu");
		}
		
		GUI.DrawTexture(_rHelper10, m_2txtTransparentWindow, ScaleMode.StretchToFill);
		
		GUI.BeginGroup(_rHelper10);

		GUI.Label(_rHelper67, _languageManager.GetWording("achat_credit1"), "news_title");

		_iCreditsTab = GUI.SelectionGrid(_rHelper68, _iCreditsTab, _rggcTabs, 1, "credits_tabs");

		GUI.DrawTexture(_rHelper69, m_2txtNewsWindow, ScaleMode.StretchToFill);

		if(GUI.Button(_rHelper31, string.Empty, "close_button"))
		{
			_soundManager.PlayClickSound();
			
			_bShowCreditsPurchaseWindow = false;
		}

		if(_bProductsInitialized)
		{
			GUI.BeginGroup(_rHelper69);

			int i = 0;

			// Rows follow the enumeration order of the chosen dictionary.
			foreach(KeyValuePair<int, System.Object> entry in _iCreditsTab == 0 ? _CellpassRanchs : _CellpassCredits)
			{
				SCellpass cellpass = (SCellpass)entry.Value;

				// Rows are 62 px high with a 10 px gap: row 0 at y 12, row 2 at y 156.
				_rHelper70.y = 12 + i * (_rHelper70.height + 10);

				// Promo packs use the "on" row background.
				GUI.DrawTexture(_rHelper70, cellpass.Promo == 0 ? m_2txtRegistryOff : m_2txtRegistryOn, ScaleMode.StretchToFill);

				GUI.BeginGroup(_rHelper70);
	
				GUI.Label(_rHelper71, "+ " + (_iCreditsTab == 0 ? cellpass.Ranch : cellpass.Credits), _iCreditsTab == 0 ? "ranch_bonus_small" : "credit_bonus_small");
	
				GUI.DrawTexture(_rHelper74, m_2txtSideArrow);
	
				// Throws if this pack's id was not returned by the inventory query.
				GUI.Label(_rHelper72, _ProductFormattedPrices[cellpass.ITunesProductId], "euros"); // Cellpass Product price
		
				if(!androidBillingSupported && _bIsMakingPurchase == false) // Billing not supported: the buy button is disabled
				{
					GUI.enabled = false;
				}	
				
				// The button's wording depends on whether billing is supported.
				if(GUI.Button(_rHelper73, !androidBillingSupported ? _languageManager.GetWording("achat_credit8") : _languageManager.GetWording("achat_credit3"), "button_green"))
				
					buyProduct(cellpass.ITunesProductId); // Buy Action
	
				// Restores the enabled state so the controls drawn after this row are not greyed
				// out.
				GUI.enabled = true;
	
				GUI.EndGroup();
	
				// Promo value 1 adds the language-specific best-offer badge beside the row.
				if(cellpass.Promo == 1)
				{
					_rHelper75.y = _rHelper70.y + 5f;
		
					GUI.DrawTexture(_rHelper75, m_2txtBestOffer[_languageManager.GetLanguageIndex()], ScaleMode.StretchToFill);
				}		

				i++;

			}

			GUI.EndGroup();
		}
		else
		{

			GUI.Label(_rHelper69, _languageManager.GetWording("achat_credit_chargement"), "news_title");

		}
		
		GUI.EndGroup();
	}

	private void billingSupportedEvent()
	{
		androidBillingSupported = true;
	}

	/// <summary>
	/// Keeps the buy path in its unsupported state and logs the reason.
	/// </summary>
	private void billingNotSupportedEvent( string error )
	{
		androidBillingSupported = false;
		Debug.Log( "billingNotSupportedEvent: " + error );
	}

	private void RetrieveProductList() // This call will populate _ProductFormattedPrices 's dictionary with Google Play product price formatted
	{
		GoogleIAB.queryInventory(skusList.ToArray());
	}

	/// <summary>
	/// Retries on every failure, with no delay and no limit, until a query succeeds.
	/// </summary>
	private void queryInventoryFailedEvent( string error )
	{
		Debug.Log( "queryInventoryFailedEvent: " + error );
	
		// We will retry until we get the formatted price
		GoogleIAB.queryInventory( skusList.ToArray() ); // Retrieve Product formatted Prices
	}

	private void queryInventorySucceededEvent( List<GooglePurchase> purchases, List<GoogleSkuInfo> skus )
	{
        Debug.Log(string.Format("queryInventorySucceededEvent. total purchases: {0}, total skus: {1}", purchases.Count, skus.Count));
		Prime31.Utils.logObject( purchases );
		Prime31.Utils.logObject( skus );

        // Clearing first also matters because Dictionary.Add throws on a key that is already
        // present.
        if (_ProductFormattedPrices.Count > 0)
        {
            _ProductFormattedPrices.Clear(); // Refresh can be done with code when updating the prices
        }

		// Loop Product Model and populate price dictionary
		// For each product we are going to store the formatted price in the dictionary
		foreach(var sku in skus)
		{
			_ProductFormattedPrices.Add(sku.productId,sku.price);
		}
		
		// From here on CreditsPurchase shows the pack rows instead of the loading label.
		_bProductsInitialized = true;   // We can now diaplay Prices in CreditPurchases()
	
	}

    /// <summary>
    /// The flag set here is cleared by productPurchaseFailed or OnUserMoneyUpdate.
    /// </summary>
    private void buyProduct(string strProductId) // Start the buying process
	{
		_bIsMakingPurchase = true;
        GoogleIAB.purchaseProduct(strProductId);
	}

	/// <summary>
	/// Keeps the raw purchase data and signature; the signature is later sent to the server.
	/// </summary>
	private void purchaseCompleteAwaitingVerificationEvent( string purchaseData, string signature )
	{
		Debug.Log( "purchaseCompleteAwaitingVerificationEvent" );
		androidPurchaseData = purchaseData;
		androidPurchaseSignature = signature;
	}

	/// <summary>
	/// Finds the pack whose product id matches, checking ranch packs before credit packs; 0 stands
	/// for "no match" here. The product is then consumed whether or not a match was found.
	/// </summary>
	private void productPurchaseSuccessful( GooglePurchase theTransaction )
	{
		cellPassProductIdToConsume = 0;
		
		androidSuccessfulTransaction = theTransaction;
        foreach (var obj in _CellpassRanchs)
        {
            SCellpass tempModel = (SCellpass)obj.Value;

            if (tempModel.ITunesProductId.Equals(theTransaction.productId))
            {
                cellPassProductIdToConsume = tempModel.Id;
            }

            if (cellPassProductIdToConsume != 0)
            {
                break;
            }
        }

		if(cellPassProductIdToConsume == 0)
			foreach (var obj in _CellpassCredits)
			{
				SCellpass tempModel = (SCellpass)obj.Value;
				
				if (tempModel.ITunesProductId.Equals(theTransaction.productId))
				{
					cellPassProductIdToConsume = tempModel.Id;
				}
				
				if (cellPassProductIdToConsume != 0)
				{
					break;
				}
			}

		GoogleIAB.consumeProduct( theTransaction.productId );
	}
	
	private void consumePurchaseSucceededEvent( GooglePurchase theTransaction )
	{ 
		Debug.Log("Google Answered Successfuly : " + theTransaction.productId + " - "  + theTransaction.orderId);
		// Tells the server which pack was bought, passing the stored signature and the "android"
		// platform name.
		StartCoroutine(_serverManager.OnTryUpdateUserMoney(cellPassProductIdToConsume, androidPurchaseSignature, "android"));
	}

	/// <summary>
	/// Retries consuming the last successful transaction on every failure, with no limit.
	/// </summary>
	private void consumePurchaseFailedEvent( string error )
	{
		Debug.Log( "consumePurchaseFailedEvent: " + error );
		// we're going to try to consume it again as the user paid for there item and we dont want to deny that

		GoogleIAB.consumeProduct(androidSuccessfulTransaction.productId);
	}
	
	/// <summary>
	/// Starts one server update per pending entry, naming the platform "android" or "ios".
	/// </summary>
	private void updateUserMoney()
	{
		foreach(KeyValuePair<int, string> kvp in moneyUpdates)
		{
			StartCoroutine(_serverManager.OnTryUpdateUserMoney(kvp.Key, kvp.Value, Application.platform.Equals(RuntimePlatform.Android) ? "android" : "ios"));
		}

		// Cleared after the loop, since a dictionary cannot be modified while it is being
		// enumerated.
		moneyUpdates.Clear();
	}

	/// <summary>
	/// Shows the failure dialog and re-enables purchasing.
	/// </summary>
	private void productPurchaseFailed( string errorMessage )
	{
		_gameManager.ShowDialog(_languageManager.GetWording("achat_credit_echoue") , false, string.Empty, false);
		Debug.Log( "PURCHASE FAILED : " + errorMessage );
		_bIsMakingPurchase = false;
	}

	/// <summary>
	/// A missing "result" leaves the string empty, which takes the error branch. On "ok" the amount
	/// is added to credits or ranchs; an unknown currency changes no balance and replaces the
	/// message. Either way a dialog is shown and the purchase flag cleared.
	/// </summary>
	private void OnUserMoneyUpdate(ref JSONInStream jsonServerMsg)
	{
		string strResult = string.Empty;
		
		jsonServerMsg.ContentOptional("result", ref strResult);

		string strMessage;
		
		if (strResult.Equals("ok"))
		{
			jsonServerMsg.Content("message", out strMessage);

			string strCurrency;

			jsonServerMsg.Content("currency", out strCurrency);

			string strAmount;

			jsonServerMsg.Content("amount", out strAmount);

			switch(strCurrency)
			{
			case "credits":

				// int.Parse throws if the amount is not an integer.
				_gameManager.UserAccount.AddCredits(int.Parse(strAmount));

				break;
				
			case "ranch":

				_gameManager.UserAccount.AddRanchs(int.Parse(strAmount));

				break;

			default:
				
				strMessage = "Error : bad currency";

				break;
			}
		}
		else
		{
			jsonServerMsg.Content("message", out strMessage);

			strMessage = "Error : " + strMessage;
		}

		_gameManager.ShowDialog(strMessage, false, string.Empty, false);
		_bIsMakingPurchase = false;
	}

	/// <summary>
	/// On "ok" one extra horse slot is added; otherwise the optional "error" text is shown, but
	/// only if it is not empty.
	/// </summary>
	private void OnUnlockHorses(ref JSONInStream jsonServerMsg)
	{
		string strResult = string.Empty;

		jsonServerMsg.ContentOptional("result", ref strResult);

		if(strResult.Equals("ok"))
		{
			_gameManager.UserAccount.AddExtraHorse();
		}
		else
		{
			string strMessage = string.Empty;
			
			jsonServerMsg.ContentOptional("error", ref strMessage);

			if(!string.IsNullOrEmpty(strMessage))
			{
				_gameManager.ShowDialog(strMessage, false, string.Empty, false);
			}
		}
	}
}

/*
 * Runs the ranch screen: it draws the player's or a visited user's buildings on a scrollable map,
 * lets the player inspect, move, rotate, upgrade, speed up or remove buildings, plant and harvest
 * cereals, and invite, find, visit, compliment or send gifts to other users. Start finds the
 * managers, registers a reply handler for each server request and builds the layout Rects. OnGUI
 * then redraws everything on each pass from shared flags, and Update runs the slide animations.
 * Buttons start server coroutines and park what the reply needs in fields, which the matching On
 * handler reads, applies to the account and clears.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// OnGUI, Update, the map and scroll delegates and the server reply handlers all share these
/// fields. Replies arrive later than the click that caused them, so fields such as
/// _iBuildingToUpdateID, _oSelectedBuilding and the cost fields hold the context of the last
/// request until its handler runs; a second request sent before the first reply overwrites that
/// context.
/// </summary>
public class CGUIMonRanch : MonoBehaviour
{
    /// <summary>
    /// Ce parametre indique a quel point le joueur peut zoomer lorsqu'il utilise le mode Information ou d'Edition, 
    /// normalement cette valeur devrait toujours etre plus petite que 1.
    /// </summary>
    [SerializeField]
    private float _ModesRecommendedScale = .8f;

    // Messages
    private string _strGenericMessage = string.Empty;

    // Ami
    private string _strFriendName = string.Empty;
    /// <summary>
    /// _strFriendName, _strFriendEmail and _strYourName back the three text fields of the mail
    /// form, and all three must be non-empty before the mail request is sent.
    /// </summary>
    private string _strFriendEmail = string.Empty;
    private string _strYourName = string.Empty;
    /// <summary>
    /// Text typed into the ranch search field. The OK button of the generic window empties it.
    /// </summary>
    private string _strFriendRanch = string.Empty;
    /// <summary>
    /// Filled from the account in Start, with CUser values. ShowFriendProfile tests the visited
    /// user's GetID() against its keys to decide whether to offer the invite button.
    /// </summary>
    private Dictionary<int, System.Object> _Friends = new Dictionary<int, System.Object>();

    // Buildings
    private Dictionary<int, CBuilding> _MyBuildings = new Dictionary<int, CBuilding>();
    /// <summary>
    /// Buildings of the user being visited, filled by UpdateSelectedFriendMap. RenderMapElements
    /// draws these instead of _MyBuildings while _bIsVisitingSomeone is set.
    /// </summary>
    private Dictionary<int, CBuilding> _FriendBuildings = new Dictionary<int, CBuilding>();
    /// <summary>
    /// Scratch list that SortBuildingsDictionary replaces with a freshly sorted copy and that
    /// PlaceBuildings clears at the end of each draw pass.
    /// </summary>
    private List<KeyValuePair<int, CBuilding>> _listOfBuildings = new List<KeyValuePair<int, CBuilding>>();

    // Cereales
    private Dictionary<int, System.Object> _Cereals = new Dictionary<int, object>();

    // Cadeaux
    private string _strButtonLabel = string.Empty;
    /// <summary>
    /// GetGoButton sets this together with _strButtonLabel and _iSceneLevelToLoad. A building ID it
    /// doesn't list leaves all three at their previous values.
    /// </summary>
    private string _strSceneToLoad = string.Empty;
    /// <summary>
    /// Gift dictionary loaded from the account in Start, with CGift values drawn one per cell by
    /// GiftsBarContent.
    /// </summary>
    private Dictionary<int, System.Object> _Gifts = new Dictionary<int, object>();
    /// <summary>
    /// Stays -1 until an offer button is pressed, then holds the id of the gift sent to
    /// _oSelectedFriend.
    /// </summary>
    private int _iSelectedGift = -1;

    // Amis potentiels
    private Dictionary<int, System.Object> _PotentialFriends = new Dictionary<int, System.Object>();

    // Divers
    private CGameManager _gameManager;
    /// <summary>
    /// Provides the GUI size and the coordinate conversions that MoveBuilding uses between screen,
    /// GUI space and map grid.
    /// </summary>
    private CGUIManager _guiManager;
    private CServerListenerManager _serverListenerManager;
    private CLanguageManager _languageManager;
    private CFacebookManager _facebookManager;
    private CSoundManager _soundManager;
    /// <summary>
    /// Three tab labels for the SelectionGrid in GUIInviteFriend. The grid's index is stored in
    /// _iSubScreenLevel: 0 is invite, 1 is suggested friends, 2 is search by ranch name.
    /// </summary>
    private string[] _rgstrTabs;
    /// <summary>
    /// Holds -1 when no building request is pending. It is set before the upgrade, plant and
    /// harvest requests, read by OnUpgradeBuilding, OnPlant and OnCollectCereal when they call
    /// UpgradeBuilding, and reset to -1 afterwards.
    /// </summary>
    private int _iBuildingToUpdateID = -1;
    /// <summary>
    /// Key under which a building brought in for placement sits in _MyBuildings until OnAddBuilding
    /// removes it and re-adds the building under the id the server returns.
    /// </summary>
    private int _iBuildingDummyId = -1;
    /// <summary>
    /// Switches the invite tab from the two invite buttons to the mail form. The close button of
    /// the invite window clears it.
    /// </summary>
    private bool _displayEmailInvitation;
    /// <summary>
    /// Set when a request with a visible wait starts, and cleared by that request's reply handler.
    /// While it is set, the visit confirmation, the generic message text, the found-user panel and
    /// the suggestions list are hidden.
    /// </summary>
    private bool _bIsLoading;
    /// <summary>
    /// Holds 0 for the bare map, 1 for the invite window, 2 for the visit confirmation and 4 for
    /// the gifts window. Map-level buttons act only at 0, so an open window blocks clicks beneath
    /// it.
    /// </summary>
    private int _iScreenLevel;
    private int _iSubScreenLevel;
    /// <summary>
    /// OnFindFriends sets this. From then on, tab 1 draws the suggestions list and no longer draws
    /// its find button.
    /// </summary>
    private bool _bShowPotentialFriends;
    /// <summary>
    /// Together with _fStartTime, this drives the zoom toward _ModesRecommendedScale in OnGUI.
    /// Turning on either mode sets it, and OnGUI clears it once the scale reaches the target.
    /// </summary>
    private bool _bAnimateZoom;
    /// <summary>
    /// True when the game manager held a building to place at Start. It makes CancelEdition send
    /// that building off the map instead of restoring a backup position, and it makes a valid drop
    /// in MoveBuilding call SaveMapBuildingChanges.
    /// </summary>
    private bool _bDoesTheBuildingComeFromOtherScene;
    private float _fStartTime;
    /// <summary>
    /// True once OnFindUser has filled _oFoundFriend. The search tab then shows that user and an
    /// invite button instead of the search field, and most window switches clear it again.
    /// </summary>
    private bool _bFriendFound;
    /// <summary>
    /// _iWidth and _iHeight come from the GUI manager rather than the raw screen, and every Rect
    /// built in Start is laid out against them.
    /// </summary>
    private int _iWidth;
    private int _iHeight;

    // Textures
    [SerializeField] private Texture2D m_2txtOccluder;
    [SerializeField] private Texture2D m_2txtConfirmationWindow;
    [SerializeField] private Texture2D m_2txtTransparentWindow;
    [SerializeField] private Texture2D m_2txtCorner;
    /// <summary>
    /// Indexed with GetLanguageIndex(), as are m_2txtBuildingLevel, m_2txtButtonVisit and
    /// m_2txtFriendBar, so each of these arrays needs an entry for every index the language manager
    /// can return.
    /// </summary>
    [SerializeField] private Texture2D[] m_2txtMonRanchIcon;
    [SerializeField] private Texture2D[] m_2txtBuildingLevel;
    [SerializeField] private Texture2D m_2txtCreditsIcon;
    [SerializeField] private Texture2D m_2txtRanchsIcon;
    [SerializeField] private Texture2D m_2txtUpdateArrow;
    [SerializeField] private Texture2D m_2txtItemWindow;
    [SerializeField] private Texture2D[] m_2txtButtonVisit;

    // Rectangles
    private Rect _rHelper01;
    /// <summary>
    /// Start sets all layout rectangles from the GUI size. Most stay fixed, but _rHelper03 and
    /// _rHelper03b (friend bar slide), _rHelper04, _rHelper50, _rHelper67 and _rHelper75 (positions
    /// of repeated items) and the height of _rHelper36 (information window) are rewritten on every
    /// pass.
    /// </summary>
    private Rect _rHelper02;
    private Rect _rHelper03;
    private Rect _rHelper03a;
    private Rect _rHelper03b;
    private Rect _rHelper04;
    private Rect _rHelper05;
    private Rect _rHelper07;
    private Rect _rHelper08;
    private Rect _rHelper09;
    private Rect _rHelper10;
    private Rect _rHelper11;
    private Rect _rHelper12;
    private Rect _rHelper13;
    private Rect _rHelper14;
    private Rect _rHelper15;
    private Rect _rHelper16;
    private Rect _rHelper17;
    private Rect _rHelper18;
    private Rect _rHelper19;
    private Rect _rHelper20;
    private Rect _rHelper21;
    private Rect _rHelper22;
    private Rect _rHelper22b;
    private Rect _rHelper23;
    private Rect _rHelper24;
    private Rect _rHelper25;
    private Rect _rHelper26;
    private Rect _rHelper27;
    private Rect _rHelper28;
    private Rect _rHelper29;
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
    private Rect _rHelper48;
    private Rect _rHelper49;
    private Rect _rHelper50;
    private Rect _rHelper51;
    private Rect _rHelper52;
    private Rect _rHelper53;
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
    private Rect _rHelper76;
    private Rect _rHelper77;
    private Rect _rHelper78;
    private Rect _rHelper79;
    private Rect _rHelper80;
    private Rect _rHelper81;
    private Rect _rHelper82;
    private Rect _rHelper83;
    private Rect _rHelper84;
    /// <summary>
    /// Working copy of the upgrade button rect. ShowBuildingInformation points it at _rHelper42, or
    /// at a copy of _rHelper43 moved to y 150, depending on the building type.
    /// </summary>
    private Rect _rUpdate;

    // Ami selectionnee
    private CUser _oSelectedFriend;
    /// <summary>
    /// User picked in the friend bar or in the suggestions list, waiting in the visit confirmation.
    /// It becomes _oSelectedFriend only when OK is pressed there.
    /// </summary>
    private CUser _oFriendToVisit;
    /// <summary>
    /// Toggled from the profile window. OnGUI then draws the selected horse's stats and, with more
    /// than one horse, the wrap-around arrows.
    /// </summary>
    private bool _bShowFriendHorses;
    [SerializeField] private Texture2D m_2txtHorseOff;
    [SerializeField] private Texture2D m_2txtHorseOn;
    /// <summary>
    /// Top-left position handed to DrawHorseStats together with a width of 507.
    /// </summary>
    private Vector2 _v2HorseStatsPosition;
    /// <summary>
    /// Set by OnGUserInitInfo when a visit's data arrives and cleared by the return button. While
    /// it is set, the map shows _FriendBuildings and the mode, edit and shop buttons are not drawn.
    /// </summary>
    private bool _bIsVisitingSomeone;
    /// <summary>
    /// Chooses between the expanded profile window and the small emblem button in
    /// ShowFriendProfile.
    /// </summary>
    private bool _bShowFriendInformation;

    // Amis non amis
    private CUser _oNonFriendToVisit;

    // Ami trouve
    private CUser _oFoundFriend;

    // Barre des amis
    private CTouchScroll _tsFriendsBar;
    [SerializeField] private Texture2D[] m_2txtFriendBar;
    /// <summary>
    /// True when the friend bar is slid fully open, or sliding open. Update also uses it to stop
    /// the map from scrolling.
    /// </summary>
    private bool _bShowFriendBar;
    /// <summary>
    /// _fFriendBarStartTime and _bIsFriendBarMoving time the slide in AnimateFriendBar. The toggle
    /// ignores clicks until the slide has finished.
    /// </summary>
    private float _fFriendBarStartTime;
    private bool _bIsFriendBarMoving;

    // Amis potentiels
    private int _iNumberOfPotentialFriends;
    private CTouchScroll _tsPotentialFriends;

    // Carte
    private CMap _map;
    /// <summary>
    /// The player's collision grid taken from the game manager. CalculateCollision receives it by
    /// ref, so footprint changes are written straight into it and CheckMapCollisionAvailability is
    /// tested against the same grid.
    /// </summary>
    private bool[,] _abMapCollision;

    // Batiments
    private CBuilding _oSelectedBuilding;
    /// <summary>
    /// Refreshed from _oSelectedBuilding.GetUpdate() on every pass while the upgrade panel is open,
    /// and then supplies the next level, its info, its image and its price.
    /// </summary>
    private CBuildingUpdate _oSelectedBuildingUpdate;
    /// <summary>
    /// Location of the building at the moment translation started. CancelEdition restores it when a
    /// move is abandoned.
    /// </summary>
    private int _iLocationXBackup;
    private int _iLocationYBackup;
    /// <summary>
    /// _bShowBuildingExtension is the target state of the information window (tall at 420 or short
    /// at 210). _fBuildingExtensionStartTime and _bBuildingExtensionMoving drive
    /// AnimateBuildingInformationWindow toward that state.
    /// </summary>
    private bool _bShowBuildingExtension;
    private float _fBuildingExtensionStartTime;
    private bool _bBuildingExtensionMoving;
    private bool _bInformationEnabled;
    private bool _bShowBuildingInformation;
    /// <summary>
    /// The costs are copied when the button is pressed, so the reply handlers deduct the same
    /// amounts that the funds check used.
    /// </summary>
    private int _iBuildingUpdateCredits;
    private int _iBuildingUpdateRanchs;
    private int _iBuildingSkipRanchs;
    /// <summary>
    /// Shown on top of any screen level. _strGenericMessage holds its text, and its OK button
    /// clears it.
    /// </summary>
    private bool _bShowGenericWindow;
    [SerializeField] private Texture2D m_2txtClock;
    [SerializeField] private Texture2D m_2txtGreenCheck;
    /// <summary>
    /// The gc_ contents are built once in Start. gc_update and gc_accelerate get their text, and
    /// gc_update its icon, rewritten on the pass that shows them.
    /// </summary>
    private GUIContent gc_recolter;
    private GUIContent gc_update;
    private GUIContent gc_accelerate;
    /// <summary>
    /// Name of the cereal being harvested. OnCollectCereal reads it to label the analytics event.
    /// </summary>
    private string collectedCerealsType;

    // Edition
    private bool _bEditionEnabled;
    /// <summary>
    /// _bRotateEnabled and _bTranslateEnabled exclude each other: turning one on in OnGUI turns the
    /// other off, and leaving edition mode clears both.
    /// </summary>
    private bool _bRotateEnabled;
    private bool _bTranslateEnabled;
    /// <summary>
    /// True while a building is lifted for moving, either from the translate button on the map or
    /// from Start for a building to place. MoveBuilding runs only while it is set.
    /// </summary>
    private bool _bIsEditingPosition;
    /// <summary>
    /// True while a long press is dragging a building. MoveBuilding switches the map's own
    /// scrolling off for that time.
    /// </summary>
    private bool _bBlockScrolling;
    /// <summary>
    /// Result of the collision check at the grid cell under the finger. A drop is accepted only
    /// while it is true.
    /// </summary>
    private bool _bValidPosition;
    /// <summary>
    /// Set on every pass that is dragging. MoveBuilding reads it at the start of the next pass to
    /// skip the generic guide text, because the drag branch draws its own.
    /// </summary>
    private bool _bPressAndHold;
    /// <summary>
    /// Set when a long press starts a drag. It hides the rotation button and is cleared by a drop,
    /// by turning translation off or by turning edition on.
    /// </summary>
    private bool _bPlacingABuilding;
    [SerializeField] private Texture2D m_2txtEditionOff;
    [SerializeField] private Texture2D m_2txtEditionOn;
    [SerializeField] private Texture2D m_2txtInformationOff;
    [SerializeField] private Texture2D m_2txtInformationOn;
    [SerializeField] private Texture2D m_2txtTranslationOff;
    [SerializeField] private Texture2D m_2txtTranslationOn;
    [SerializeField] private Texture2D m_2txtRotationOff;
    [SerializeField] private Texture2D m_2txtRotationOn;
    [SerializeField] private Texture2D m_2txtPlaceOff;
    [SerializeField] private Texture2D m_2txtPlaceOn;
    /// <summary>
    /// Touch point converted to GUI space, then to a grid cell, then back to a screen pixel snapped
    /// to that cell; the last one anchors the ghost image.
    /// </summary>
    private Vector2 _v2ScreenCoords;
    private Vector2 _v2GridCoords;
    private Vector2 _v2PixelCoords;
    private Rect _rGhost;
    private Rect _rPin;
    /// <summary>
    /// Shared tint for map drawing. Its alpha is lowered to 0.5 for ghost images and set back to 1
    /// right after.
    /// </summary>
    private Color _cColor;
    /// <summary>
    /// Reset to false when a harvest or planting request starts, and set by OnCollectCereal after
    /// it adds food, so one harvest reply adds food only once.
    /// </summary>
    private bool _bAddedFood;
    /// <summary>
    /// Records the building being skipped so that OnSkipBuilding can mark it as available.
    /// </summary>
    private CBuilding _oSkippedBuilding;    // the building whose skip waits for its reply
    private bool _bShowNotEnoughMoneyMessage;
    /// <summary>
    /// Scene level for the scene named in _strSceneToLoad. It is passed to SetScreenLevel before
    /// LoadLevel.
    /// </summary>
    private int _iSceneLevelToLoad;
    private bool _bEnoughMoney;
    /// <summary>
    /// Planting costs copied in RenderCereals. OnPlant deducts credits when _iCerealCredits is
    /// above 0 and ranchs otherwise.
    /// </summary>
    private int _iCerealCredits;
    private int _iCerealRanchs;

    // Liste de cadeaux
    private CTouchScroll _tsGiftsBar;
    /// <summary>
    /// Multiplier applied to each whole 60 units of remaining build time when pricing a skip in
    /// ShowBuildingInformation.
    /// </summary>
    private int _iSkipFactor;

    // Touches
    private bool bNewTouch;
    /// <summary>
    /// bNewTouch and fTouchTime time a single stationary touch in MoveBuilding. Holding still for
    /// more than 0.7 seconds starts a drag.
    /// </summary>
    private float fTouchTime;

    /// <summary>
    /// Runs once before the first frame. The order of steps matters: the managers must be found
    /// before wording or account data are read, the Rects must exist before the scroll bars are
    /// built on them, and the map delegate is set before the buildings are placed.
    /// </summary>
    private void Start()
    {
        /********** INITIALISATION DES VARIABLES **********/
        _gameManager = GameObject.Find("_game_manager").GetComponent<CGameManager>();
        _languageManager = GameObject.Find("_language_manager").GetComponent<CLanguageManager>();
        _facebookManager = GameObject.Find("_facebook_manager").GetComponent<CFacebookManager>();

        _rgstrTabs = new string[]{
			_languageManager.GetWording("ranch_tab_inviter_amis"), 
			_languageManager.GetWording("ranch_tab_trouver_amis"),
			_languageManager.GetWording("ranch_tab_rechercher_amis")
        };

        _abMapCollision = _gameManager.GetMapCollision();

        // Starts the scene outside editing. OnGUI then sets this status on every pass to match
        // edition mode.
        _gameManager.SetEditingMapStatus(false);

        _guiManager = _gameManager.GetGUIManager();
        _iWidth = _guiManager.GetGUIWidth();
        _iHeight = _guiManager.GetGUIHeight();

        _soundManager = _gameManager.GetSoundManager();
        _soundManager.enabled = true;
        _soundManager.PlaySound();

        _serverListenerManager = GameObject.Find("_serverListener_manager").GetComponent<CServerListenerManager>();
        // OnDestroy removes each of these twelve handlers, so additions and removals must be kept
        // in pairs.
        _serverListenerManager.AddToGetUserNotifier(OnGetUserInitInfo);	// Get User
        _serverListenerManager.AddToUpdateCerealNotifier(OnPlant); // Recolter
        _serverListenerManager.AddToComplimentFriendNotifier(OnComplimentFriend); // Complimenter
        _serverListenerManager.AddToSendGiftToFriendNotifier(OnSendGiftToFriend); // Offrir cadeau
        _serverListenerManager.AddToInviteFriendNotifier(OnAddFriend); // Envoyer invitation
        _serverListenerManager.AddToUpgradeBuildingNotifier(OnUpgradeBuilding); // Aggrandir Batiment
        _serverListenerManager.AddToCollectCerealNotifier(OnCollectCereal); // Recolter cereale
        _serverListenerManager.AddToFindFriendsNotifier(OnFindFriends); // Amis suggeres
        _serverListenerManager.AddToFindUserNotifier(OnFindUser); // Chercher un ami
        _serverListenerManager.AddToInviteFriendByMailNotifier(OnInviteFriendByMail); // Envoyer par mail
        _serverListenerManager.AddToAddBuildingNotifier(OnAddBuilding); // Ajouter un batiment
        _serverListenerManager.AddToSkipBuildingNotifier(OnSkipBuilding); // Skip building construction

        // These three calls fill the dictionaries through their ref parameters. The scroll sizes
        // computed further down depend on the counts loaded here.
        _gameManager.UserAccount.GetFriends(ref _Friends);
        _gameManager.UserAccount.GetGifts(ref _Gifts);
        _gameManager.UserAccount.GetCereals(ref _Cereals);

        _iSkipFactor = _gameManager.UserAccount.GetSkipFactor();

        // Initialisation des rectangles
        _rHelper01 = new Rect(0, 0, _iWidth, _iHeight);
        _rHelper02 = new Rect(_iWidth - 100, _iHeight - 100, 80, 80); // Bouton retour
        // The bar is 518 wide and starts at x = -448, so only its last 70 pixels show. That strip
        // is the toggle button drawn at x 448 with width 70 in OnGUI, and AnimateFriendBar slides
        // x between -448 and 0.
        _rHelper03 = new Rect(-448, _iHeight - 105, 518, 105); // Barre des amis
        _rHelper03a = new Rect(0, 0, _rHelper03.width, _rHelper03.height);
        // Scroll frame of the friend bar: the bar minus the 70-pixel toggle strip, so friend icons
        // never cover that button.
        _rHelper03b = new Rect(_rHelper03.x, _rHelper03.y, _rHelper03.width - 70, _rHelper03.height);
        _rHelper04 = new Rect(450, 10, 80, 80); // Boutons des amis dans la barre
        // Centred dialog box. For example, on a 1280×800 GUI x = 640 - 230 = 410 and y = 400 - 105
        // = 295, giving a 460×210 box centred on the screen.
        _rHelper05 = new Rect(0.5f * _iWidth - 230, 0.5f * _iHeight - 105, 460, 210); // Fenetres des dialogues
        // Close button anchored at the top-right corner of the dialog (x = xMax). _rHelper10,
        // _rHelper39, _rHelper56, _rHelper66 and _rHelper74 use the same pattern for their
        // windows.
        _rHelper07 = new Rect(_rHelper05.xMax, _rHelper05.y, 64, 64);
        _rHelper08 = new Rect(0.5f * _iWidth - 360, 0.5f * _iHeight - 200, 720, 385); // Fenetre des options d'invitation/recherche d'amis
        _rHelper09 = new Rect(0, 0, 185, 139); // Emblemes a l'interieur de la fenetre d'amis
        _rHelper10 = new Rect(_rHelper08.xMax, _rHelper08.y, 64, 64);	// Boutons de fermeture
        _rHelper11 = new Rect(0, 20, _rHelper05.width, 100); // Label a l'interieur des fenetres de dialogue
        _rHelper12 = new Rect(0.5f * _rHelper05.width - 75, _rHelper05.height - 80, 150, 60); // Bouton a l'interieur des fenetres de dialogue
        _rHelper13 = new Rect(0.5f * _rHelper08.width - 125, 90, 120, 50); // Label de recherche / mail
        _rHelper14 = new Rect(0.5f * _rHelper08.width + 5, 90, 260, 50); // TextField de recherche / mail
        _rHelper15 = new Rect(0.5f * _rHelper08.width - 125, 160, 120, 50); // Label mail ami
        _rHelper16 = new Rect(0.5f * _rHelper08.width + 5, 160, 260, 50); // TextField mail ami
        _rHelper17 = new Rect(0.5f * _rHelper08.width - 125, 230, 120, 50); // Label mail joueur
        _rHelper18 = new Rect(0.5f * _rHelper08.width + 5, 230, 260, 50); // TextField mail joueur
        _rHelper19 = new Rect(0.5f * _rHelper08.width - 200, _rHelper08.height - 80, 400, 60); // Bouton
        _rHelper20 = new Rect(_rHelper09.width, 0, _rHelper08.width - _rHelper09.width, 50); // Tab facebook, recherche amis et mail
        _rHelper21 = new Rect(0.5f * _rHelper08.width - 165, 90, 330, 60); // Bouton facebook
        _rHelper22 = new Rect(0.5f * _rHelper08.width - 150, 160, 300, 60); // TextField recherche ami
        _rHelper22b = new Rect(0.5f * _rHelper08.width - 165, 160, 330, 60); // Bouton inviter via mail
        _rHelper23 = new Rect(0.5f * _rHelper08.width - 125, _rHelper08.height - 80, 250, 60); // Bouton rechercher
        _rHelper24 = new Rect(_iWidth - 140, 120, 120, 120); // Big flumen logo
        _rHelper25 = new Rect(10, 110, 430, 300); // Fenetre de profil
        _rHelper26 = new Rect(0.75f * _rHelper25.width - 108, 0, 215, 50); // Date inscription
        _rHelper27 = new Rect(0, 48, _rHelper25.width, 50); // Nom de ranch
        _rHelper28 = new Rect(0.25f * _rHelper25.width - 72, 100, 145, 156); // Emplacement du logo
        _rHelper29 = new Rect(0.25f * _rHelper25.width - 72, 110, 145, 126); // Logo ami
        _rHelper30 = new Rect(0.75f * _rHelper25.width - 111, 110, 202, 45); // Boutons dans la fenetre de profil d'amis
        _rHelper31 = new Rect(0.75f * _rHelper25.width - 111, 160, 202, 45);
        _rHelper32 = new Rect(_rHelper25.width - 85, _rHelper25.height - 85, 80, 80); // Emplacement du Toggle horse
        _rHelper33 = new Rect(202, 226, 128, 62); // Bouton "Inviter a Flumen"
        _rHelper34 = new Rect(413, 460, 72, 72); // Bouton fleche de gauche pour les statistique des horses
        _rHelper35 = new Rect(826, 460, 72, 72); // Bouton fleche de droite pour les statistique des horses
        // Uses _rHelper25.xMax - 10 (430), so the profile's close button overlaps the window edge
        // by 10 pixels.
        _rHelper56 = new Rect(_rHelper25.xMax - 10, _rHelper25.y, 64, 64); // Bouton de fermeture des profils amis
        _rHelper57 = new Rect(15, 115, 120, 120); // Bouton de selection d'amis à visiter
        // Information window, 210 tall when closed. AnimateBuildingInformationWindow grows it to
        // 420 while the upgrade or cereal panel is open.
        _rHelper36 = new Rect(10, 110, 430, 210); // Fenetre d'information des batiments
        _rHelper37 = new Rect(5, 0, 78, 81); // Rectangle de labels a l'interieur de la fenetre d'info batiments
        _rHelper38 = new Rect(85, 0, _rHelper36.width - 85, 81);
        _rHelper39 = new Rect(_rHelper36.xMax, _rHelper36.y, 64, 64); // Bouton de fermeture de la fenetre d'info
        _rHelper40 = new Rect(85, 81, _rHelper36.width - 85, 50);
        _rHelper41 = new Rect(30, 115, 170, 55); // Rectangle des boutons "aller au menu"
        _rHelper42 = new Rect(230, 115, 170, 55);
        _rHelper43 = new Rect(0.5f * _rHelper36.width - 85, 115, 170, 55);
        _rHelper44 = new Rect(215, 220, 78, 81); // Rectangle 79 x 80
        _rHelper45 = new Rect(_rHelper44.xMax, _rHelper44.y + 20, 137, 61);
        _rHelper46 = new Rect(220, 315, 188, 75); // Rectangle du bouton d'update
        _rHelper47 = new Rect(20, 205, 186, 186); // Rectangle de l'image du niveau N+1
        _rHelper48 = new Rect(152, 265, 61, 130); // Rectangle de la fleche
        _rHelper49 = new Rect(0.5f * _rHelper36.width - 110, 95, 220, 60); // Rectangle du bouton recolter
        _rHelper58 = new Rect(0, 115, 430, 40); // Rectangle du temps qui reste pour cerealRectangle
        _rHelper50 = new Rect(15, 165, 195, 115); // Rectangle des types de cereale dans la liste
        _rHelper51 = new Rect(12, 0, 76, 30); // Rectangle des attributs de cereale
        _rHelper52 = new Rect(12, 30, 76, 76);
        _rHelper53 = new Rect(108, 7.5f, 85, 25);
        _rHelper54 = new Rect(108, 40, 85, 25);
        _rHelper55 = new Rect(108, 72.5f, 85, 35);
        _rHelper59 = new Rect(_iWidth - 90, 110, 80, 80); // Bouton info
        _rHelper60 = new Rect(_iWidth - 190, _iHeight - 90, 80, 80); // Bouton deplacer
        _rHelper61 = new Rect(_iWidth - 90, _iHeight - 90, 80, 80); // Bouton dupliquer
        _rHelper62 = new Rect(10, _iHeight - 50, 250, 50); // Bouton aide
        // Pin rect spanning x from -31 to +32 and y from -99 to 0. After DrawBuildingHelper scales
        // it and adds the snapped point, the pin's bottom centre sits on that point.
        _rHelper63 = new Rect(-31, -99, 63, 99); // Rectangle de l'epingle
        _rHelper64 = new Rect(_iWidth - 180, 110, 80, 80);  // Bouton de mode
        _rHelper65 = new Rect(0.5f * _iWidth - 325, 0.5f * _iHeight - 150, 650, 300); // Fenetre des cadeaux
        _rHelper66 = new Rect(_rHelper65.xMax, _rHelper65.y, 64, 64); // Bouton de fermeture de la fenetre des cadeaux
        _rHelper67 = new Rect(0, 45, 188, 215); // Rectangle d'un cadeau dans la barre de recherche
        _rHelper68 = new Rect(10, 37, _rHelper67.width - 20, 135); // Rectangle de l'image d'un cadeau
        _rHelper69 = new Rect(10, _rHelper67.height - 60, _rHelper67.width - 20, 50); // Bouton offrir
        _rHelper70 = new Rect(20, 10, _rHelper67.width - 40, 40); // Label du nom d'un cadeau
        _rHelper71 = new Rect(0.5f * _iWidth - 230, 0.5f * _iHeight - 105, 460, 210); // Fenetre du message d'erreur
        _rHelper72 = new Rect(20, 20, _rHelper71.width - 40, 100); // Label du message d'erreur
        _rHelper73 = new Rect(0.5f * _rHelper71.width - 75, _rHelper71.height - 80, 150, 60); // Bouton de fermeture du message d'erreur
        _rHelper74 = new Rect(_rHelper71.xMax, _rHelper71.y, 64, 64); // Bouton de fermeture du message d'erreur
        _rHelper75 = new Rect(5, 10, 529, 44); // Rectangle de selection d'un contendant
        _rHelper76 = new Rect(54, 0, 475, 44); // Rectangle du nom du joueur du rectangle de selection
        _rHelper77 = new Rect(_rHelper75.width - 128, 0, 20, 44); // Rectangle de la date d'inscription du rectangle de selection
        _rHelper78 = new Rect(_rHelper75.width - 98, 5, 93, 34); // Rectangle du bouton visiter du rectangle de selection
        _rHelper79 = new Rect(275, 64, 183, 45); // Rectangle de message Le joueur a ete trouve
        _rHelper80 = new Rect(0.5f * _rHelper08.width - 66, 122, 132, 132); // Rectangle de l'embleme du joueur
        _rHelper81 = new Rect(275, 259, 183, 45); // Rectangle du nom du joueur
        _rHelper82 = new Rect(0.5f * _rHelper08.width - 160, 306, 320, 60); // Rectangle du bouton pour inviter
        // A 26-pixel strip at the left edge of _rHelper43, where ShowBuildingInformation draws the
        // arrow beside the skip button.
        _rHelper83 = new Rect(_rHelper43.x, _rHelper43.y, 26, _rHelper43.height);
        _rHelper84 = new Rect(10, 110, 275, 50); // Rectangle du gros bouton de boutique

        // Default for the upgrade button until ShowBuildingInformation picks a placement for the
        // selected building.
        _rUpdate = _rHelper43;

        _v2HorseStatsPosition = new Vector2(500, 115);	// Position du rectangle des statistiques des horses

        // The harvest label is fixed here, while the other two contents get their numbers on the
        // pass that shows them.
        gc_recolter = new GUIContent(_languageManager.GetWording("popupchamp3"), m_2txtGreenCheck);
        gc_update = new GUIContent(string.Empty, m_2txtRanchsIcon);
        gc_accelerate = new GUIContent(string.Empty, m_2txtRanchsIcon);

        /********** INITIALISATION DE LA CARTE **********/

        _map = GetComponent<CMap>();
        // Assigning the delegate hands map drawing to RenderMapElements; UpdateUserMap then
        // computes positions and collisions for the buildings loaded so far.
        _map._mapDelegate = RenderMapElements;
        UpdateUserMap();

        /********** INITIALISATION DE LA BARRE DES AMIS **********/

        _tsFriendsBar = new CTouchScroll(_rHelper03b, _rHelper03b, true, false, 0, Vector2.zero);
        _tsFriendsBar._touchscrollDelegate = FriendbarContent;
        UpdateFriendsScroll(_Friends.Count);

        /********** INITIALISATION DE LA BARRE DES CADEAUX **********/

        _tsGiftsBar = new CTouchScroll(_rHelper65, new Rect(0, 0, _rHelper65.width, _rHelper65.height), true, false, 27, Vector2.zero);
        _tsGiftsBar._touchscrollDelegate = GiftsBarContent;
        UpdateGiftsScroll(_Gifts.Count);

        /********** INITIALISATION DE LA BARRE DES AMIS POTENTIELS **********/

        _tsPotentialFriends = new CTouchScroll(new Rect(_rHelper08.x + 0.5f * _rHelper08.width - 270, _rHelper08.y + 0.5f * _rHelper08.height - 132, 540, 275), new Rect(0, 0, 500, 275), false, true, 85, Vector2.zero);
        _tsPotentialFriends._touchscrollDelegate = ListOfPotentialFriends;
        UpdatePotentialFriendsScroll(_iNumberOfPotentialFriends);

        /********** VISITE D'AMIS **********/

        _bDoesTheBuildingComeFromOtherScene = _gameManager.GetBuildingToPlace() != -1 ? true : false;

        // Opens the visit confirmation at once and prepares the user object that OnGetUserInitInfo
        // fills on that path.
        if (_gameManager.IsFromAFriendRequest())
        {
            _iScreenLevel = 2;
            _oNonFriendToVisit = new CUser(ref _serverListenerManager);
        }

        _oFoundFriend = new CUser(ref _serverListenerManager);

        // The screen opens straight into edition mode with translation on and the building already
        // lifted, so MoveBuilding runs from the first pass and the zoom animation starts.
        if (_bDoesTheBuildingComeFromOtherScene)
        {
            _bEditionEnabled = true;
            _bTranslateEnabled = true;
            _bBlockScrolling = false;
            _bIsEditingPosition = true;
            _fStartTime = Time.time;
            _bAnimateZoom = true;

            // Loads the building to place into _oSelectedBuilding through the ref parameter.
            _gameManager.GetBuildingToPlace(ref _oSelectedBuilding);

            // Removes any earlier dummy entry, because Dictionary.Add below throws on a duplicate
            // key.
            if (_MyBuildings.ContainsKey(_iBuildingDummyId))
                _MyBuildings.Remove(_iBuildingDummyId);
            // One from the inventory is listed already; only a bought one needs the dummy entry
            if (!_MyBuildings.ContainsValue(_oSelectedBuilding))
                _MyBuildings.Add(_iBuildingDummyId, _oSelectedBuilding);
            // Runs again so that the newly added entry also gets its map position computed.
            UpdateUserMap();
        }
    }

    /// <summary>
    /// Immediate-mode GUI pass. Each button both draws and reports a click in the same call, so a
    /// flag flipped here takes effect from the next pass. The draw order decides what lies on top:
    /// mode buttons, windows, the edit overlay, the friend bar, then the scroll bars.
    /// </summary>
    private void OnGUI()
    {
        GUI.skin = _gameManager.GetGUISkin();
        // FixGUIStart and FixGUIEnd bracket everything up to the friend bar. The scroll bars below
        // are drawn after FixGUIEnd, outside that bracket.
        _guiManager.FixGUIStart();
        /********** AFFICHAGE CONSTANT **********/
        if (!_bIsVisitingSomeone && _iScreenLevel == 0)
        {
            // Turning information mode on turns edition off and restarts the zoom animation.
            // Turning it off closes any open building window.
            if (GUI.Button(_rHelper64, _bInformationEnabled ? m_2txtInformationOn : m_2txtInformationOff, "flat_button"))
            {
                _soundManager.PlayClickSound();
                _bInformationEnabled = !_bInformationEnabled;
                if (_bInformationEnabled)
                {
                    _bEditionEnabled = false;
                    _fStartTime = Time.time;
                    _bAnimateZoom = true;
                }
                else
                    _bShowBuildingInformation = false;
            }
            // Turning edition on also closes information mode and its window and ends any drag in
            // progress. Turning it off leaves cleanup to the not-edition branch below, which
            // cancels an unfinished move.
            if (GUI.Button(_rHelper59, _bEditionEnabled ? m_2txtEditionOn : m_2txtEditionOff, "flat_button"))
            {
                _soundManager.PlayClickSound();
                _bEditionEnabled = !_bEditionEnabled;
                if (_bEditionEnabled)
                {
                    _bInformationEnabled = false;
                    _bShowBuildingInformation = false;
                    _bPlacingABuilding = false;
                    _fStartTime = Time.time;
                    _bAnimateZoom = true;
                }
            }
            // The shop button and its label share _rHelper84. The label is drawn after the button,
            // so it sits on top of it.
            if (!_bEditionEnabled && !_bInformationEnabled)
            {
                if (GUI.Button(_rHelper84, _languageManager.GetWording("ranch_bt_boutique1"), "go_to_boutique"))
                {
                    _gameManager.LoadLevel("Boutique");
                    _gameManager.SetScreenLevel(0);
                }
                GUI.Label(_rHelper84, _languageManager.GetWording("ranch_bt_boutique2"), "boutique");
            }
        }
        // Each pass moves the scale toward _ModesRecommendedScale with SmoothStep, whose factor
        // 0.1 × elapsed seconds is clamped to 1 after 10 s. Because the current scale is the start
        // point, it gets there sooner. Once the scale reaches the target, or if it was already at
        // or above it, _bAnimateZoom clears, so this zoom never shrinks the map.
        if (_bEditionEnabled || _bInformationEnabled)
        {
            if (_map.GetScale() < _ModesRecommendedScale && _bAnimateZoom)
                _map.SetScale(Mathf.SmoothStep(_map.GetScale(), _ModesRecommendedScale, 0.1f * (Time.time - _fStartTime)));
            else
                _bAnimateZoom = false;
        }

        /********** CHOIX INFORMATION OU EDITION **********/

        if (!_bEditionEnabled)
        {
            _bRotateEnabled = false;
            _bTranslateEnabled = false;
            _bBlockScrolling = false;
            CancelEdition();
            _gameManager.SetEditingMapStatus(false);
            // The return-home button only acts at screen level 0. It clears the visited user and
            // that user's panels, so RenderMapElements draws _MyBuildings again, and it shows the
            // cached interstitial for that location if there is one.
            if (_bIsVisitingSomeone && !_bIsLoading)
                if (GUI.Button(_rHelper24, m_2txtMonRanchIcon[_languageManager.GetLanguageIndex()], "flat_button") && _iScreenLevel == 0)
                {
                    _soundManager.PlayClickSound();
                    _oSelectedFriend = null;
                    _bIsVisitingSomeone = false;
                    _bShowFriendHorses = false;
                    _bShowFriendInformation = false;
                    if (ChartboostAndroid.hasCachedInterstitial(CBLocation.RanchVisitEnd))
                        ChartboostAndroid.showInterstitial(CBLocation.RanchVisitEnd);
                }
            // Leaving for the main menu first resets the non-friend data held by the game manager.
            if (GUI.Button(_rHelper02, _languageManager.GetWording("interface_retour"), "option_button") && _iScreenLevel == 0)
            {
                _soundManager.PlayClickSound();
                _gameManager.ResetNonFriendInfo();
                _gameManager.LoadLevel("MainMenu");
            }

            // Affichage des fenetres dans l'ecran
            if (_iScreenLevel == 1)
                GUI.Window(5, _rHelper01, GUIInviteFriend, string.Empty, "flat_button");
            else if (_iScreenLevel == 2)
                GUI.Window(6, _rHelper01, GUIVisitConfirmation, string.Empty, "flat_button");
            else if (_iScreenLevel == 4)
                GUI.Window(8, _rHelper01, GUIGiftsWindow, string.Empty, "flat_button");
            if (_bShowGenericWindow)
                GUI.Window(7, _rHelper01, GUIGenericWindow, string.Empty, "flat_button");

            if (_bShowNotEnoughMoneyMessage)
                GUI.Window(12, _rHelper01, ShowNotEnoughMoney, string.Empty, "flat_button");

            if (_bIsVisitingSomeone && !_bIsLoading)
                ShowFriendProfile();

            if (_bShowBuildingInformation)
                ShowBuildingInformation();

            // Arrows wrap around. With 3 horses, "<" from index 0 selects 2 and ">" from index 2
            // selects 0.
            if (_bShowFriendHorses)
            {
                CHorse oSelectedHorse = _oSelectedFriend.GetSelectedHorseObject();
                _guiManager.DrawHorseStats(oSelectedHorse, _v2HorseStatsPosition, 507);
                if (_oSelectedFriend.GetNumberOfHorses() > 1)
                {
                    if (GUI.Button(_rHelper34, "<", "navigation"))
                    {
                        _soundManager.PlayClickSound();
                        if (_oSelectedFriend.GetSelectedHorse() == 0)
                            _oSelectedFriend.SetSelectedHorse(_oSelectedFriend.GetNumberOfHorses() - 1);
                        else
                            _oSelectedFriend.SetSelectedHorse(_oSelectedFriend.GetSelectedHorse() - 1);
                    }
                    if (GUI.Button(_rHelper35, ">", "navigation"))
                    {
                        _soundManager.PlayClickSound();
                        if (_oSelectedFriend.GetSelectedHorse() == _oSelectedFriend.GetNumberOfHorses() - 1)
                            _oSelectedFriend.SetSelectedHorse(0);
                        else
                            _oSelectedFriend.SetSelectedHorse(_oSelectedFriend.GetSelectedHorse() + 1);
                    }
                }
            }
        }
        else
        {
            // In edition mode only the translate and rotate toggles are drawn. The map buttons for
            // rotating or moving each building come from PlaceBuildings.
            _gameManager.SetEditingMapStatus(true);
            if (GUI.Button(_rHelper60, _bTranslateEnabled ? m_2txtTranslationOn : m_2txtTranslationOff, "flat_button"))
            {
                _soundManager.PlayClickSound();
                // Turning translation off also ends an in-progress drag flag, and PlaceBuildings
                // then cancels the lifted building.
                _bTranslateEnabled = !_bTranslateEnabled;
                if (_bTranslateEnabled)
                    _bRotateEnabled = false;
                else
                    _bPlacingABuilding = false;
            }
            // Rotation can't be switched on while a building is being dragged.
            if (!_bPlacingABuilding)
                if (GUI.Button(_rHelper61, _bRotateEnabled ? m_2txtRotationOn : m_2txtRotationOff, "flat_button"))
                {
                    _soundManager.PlayClickSound();
                    _bRotateEnabled = !_bRotateEnabled;
                    if (_bRotateEnabled)
                        _bTranslateEnabled = false;
                }
        }
        // While nothing is being moved, the drag flags are cleared on every pass so a stale state
        // can't block the map.
        if (_bIsEditingPosition)
            MoveBuilding();
        else
        {
            _bBlockScrolling = false;
            _bValidPosition = false;
        }

        /********** ZONE CACHEE :: BARRE DES AMIS **********/

        if (!_bEditionEnabled && !_bInformationEnabled)
        {
            // The group makes the texture and toggle coordinates relative to the sliding bar, so
            // one change of _rHelper03.x moves them together.
            GUI.BeginGroup(_rHelper03);
            // Barre des amis
            GUI.DrawTexture(_rHelper03a, m_2txtFriendBar[_languageManager.GetLanguageIndex()], ScaleMode.StretchToFill);

            // Bouton pour afficher la suite de la liste
            if (GUI.Button(new Rect(448, 0, 70, 104), string.Empty, "flat_button"))
                if (!_bIsFriendBarMoving)
                {
                    _soundManager.PlayClickSound();
                    _bShowFriendBar = !_bShowFriendBar;
                    _fFriendBarStartTime = Time.time;
                    _bIsFriendBarMoving = true;
                }
            GUI.EndGroup();
        }
        _guiManager.FixGUIEnd();
        /********** AFFICHAGE DES BARRES DE SCROLLING **********/

        if (!_bEditionEnabled && !_bInformationEnabled)
            _tsFriendsBar.OnGUI(false);
        // At screen level 4 the gifts scroll is drawn and then windows 27 and 7 are raised, so a
        // message from the gift reply appears above the list.
        if (_iScreenLevel == 4)
        {
            _tsGiftsBar.OnGUI(false);
            GUI.BringWindowToFront(27);
            GUI.BringWindowToFront(7); // Afficher la fenetre d'erreur par dessus
        }
        // Suggestions show only on tab 1 of the invite window, after a reply and while no request
        // is pending.
        if (_iScreenLevel == 1 && _iSubScreenLevel == 1 && !_bIsLoading && _bShowPotentialFriends)
            _tsPotentialFriends.OnGUI(false);
    }

    /// <summary>
    /// Update runs before OnGUI each frame, so while a building is being dragged the ActiveScroll
    /// call in MoveBuilding overrides the one made here.
    /// </summary>
    void Update()
    {
        AnimateFriendBar();
        AnimateBuildingInformationWindow();

        // The map stops scrolling while the friend bar is open or the gifts list is being
        // scrolled, so one touch doesn't move both.
        bool blockMapTouches = _bShowFriendBar || _tsGiftsBar.IsScrolling();

        if (blockMapTouches)
            _map.ActiveScroll(false);
        else
            _map.ActiveScroll(true);
    }

    void OnDestroy()
    {
        // An unfinished move is rolled back before the save, so a building lifted off its spot is
        // restored (or, for one being placed, kept off the map) before the changes are written.
        CancelEdition();
        _gameManager.UserAccount.SaveMapBuildingChanges(false);

        _serverListenerManager.RemoveFromGetUserNotifier(OnGetUserInitInfo);	// Get User
        _serverListenerManager.RemoveFromUpdateCerealNotifier(OnPlant); // Recolter
        _serverListenerManager.RemoveFromComplimentFriendNotifier(OnComplimentFriend); // Complimenter
        _serverListenerManager.RemoveFromSendGiftToFriendNotifier(OnSendGiftToFriend); // Offrir cadeau
        _serverListenerManager.RemoveFromInviteFriendNotifier(OnAddFriend); // Envoyer invitation 
        _serverListenerManager.RemoveFromUpgradeBuildingNotifier(OnUpgradeBuilding); // Aggrandir Batiment
        _serverListenerManager.RemoveFromCollectCerealNotifier(OnCollectCereal); // Recolter cereale
        _serverListenerManager.RemoveFromFindFriendsNotifier(OnFindFriends); // Amis suggeres
        _serverListenerManager.RemoveFromFindUserNotifier(OnFindUser); // Chercher un ami
        _serverListenerManager.RemoveFromInviteFriendByMailNotifier(OnInviteFriendByMail);// Envoyer par mail
        _serverListenerManager.RemoveFromAddBuildingNotifier(OnAddBuilding); // Ajouter un batiment
        _serverListenerManager.RemoveFromSkipBuildingNotifier(OnSkipBuilding); // Skip building consruction

        // Drops the suggestions and asks Unity to release assets that nothing references any more.
        _PotentialFriends.Clear();
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Permet de placer les batiments sur la carte et de les activer pour les boutons d'aggrandissement
    /// </summary>
    private void RenderMapElements()
    {
        // Assigned to the map's delegate in Start. The visit flag chooses which dictionary to
        // draw, so the same drawing code serves both ranches.
        if (!_bIsVisitingSomeone)
            PlaceBuildings(ref _MyBuildings);
        else
            PlaceBuildings(ref _FriendBuildings);
    }

    /// <summary>
    /// Permet de mettre a jour les buildings du joueur.
    /// </summary>
    private void UpdateUserMap()
    {
        // Reloads the account's buildings and recomputes each screen position. Only buildings on
        // the map write their footprint into _abMapCollision (false argument); the others skip the
        // grid step.
        _gameManager.UserAccount.GetBuildings(ref _MyBuildings);
        foreach (KeyValuePair<int, CBuilding> building in _MyBuildings)
        {
            CBuilding oBuilding = building.Value;
            oBuilding.CalculatePositionInMap();
            if (oBuilding.IsInMap())
                oBuilding.CalculateCollision(ref _abMapCollision, false);
        }
    }

    /// <summary>
    /// Permet de mettre a jour les buildings de l'ami selectionne.
    /// </summary>
    private void UpdateSelectedFriendMap()
    {
        // Computes screen positions only. Unlike UpdateUserMap it never calls CalculateCollision,
        // so the player's collision grid is left as it was.
        _oSelectedFriend.GetBuildings(ref _FriendBuildings);
        foreach (KeyValuePair<int, CBuilding> building in _FriendBuildings)
        {
            CBuilding oBuilding = building.Value;
            oBuilding.CalculatePositionInMap();
        }
    }

    /// <summary>
    /// Sorts a dictionary using LINQ in C#. Sorts from the smallest to largest for each pass
    /// </summary>
    private void SortBuildingsDictionary(ref Dictionary<int, CBuilding> a_rBuildings, ref List<KeyValuePair<int, CBuilding>> a_rList)
    {
        // Copies the pairs and orders them by x + y - (sizeX + sizeY)/2. The √2/2 factor is
        // positive, so it doesn't change the order. For example, a 2×2 building at (3,4) scores
        // 0.707×5 ≈ 3.54 and a 1×1 at (5,5) scores 0.707×9 ≈ 6.36, so the first is drawn first and
        // the second over it. List.Sort isn't stable, so equal scores come out in no set order.
        List<KeyValuePair<int, CBuilding>> sortedBuildings = a_rBuildings.ToList();

        sortedBuildings.Sort((keyValuePair1, keyValuePair2) =>
        {
            // CBuilding 1
            float fIsoX1 = 0.5f * Mathf.Sqrt(2) * (keyValuePair1.Value.GetLocationX() + keyValuePair1.Value.GetLocationY() - 0.5f * (keyValuePair1.Value.GetSizeX() + keyValuePair1.Value.GetSizeY()));

            // CBuilding 2
            float fIsoX2 = 0.5f * Mathf.Sqrt(2) * (keyValuePair2.Value.GetLocationX() + keyValuePair2.Value.GetLocationY() - 0.5f * (keyValuePair2.Value.GetSizeX() + keyValuePair2.Value.GetSizeY()));

            return fIsoX1.CompareTo(fIsoX2);
        });

        // The ref parameter is pointed at the new sorted list, so the caller's old list object is
        // replaced rather than refilled.
        a_rList = sortedBuildings;
    }

    private void DrawBuilding(CBuilding oBuilding)
    {
        // Buildings without an image draw nothing. The map position is scaled by the current map
        // scale before drawing.
        if (oBuilding.GetImage() != null)
            GUI.DrawTexture(ScaleRect(oBuilding.GetMapPosition(), _map.GetScale()), oBuilding.GetImage());
    }

    /// <summary>
    /// Permet de placer les batiments sur la carte en fonction de leur position.
    /// </summary>
    public void PlaceBuildings(ref Dictionary<int, CBuilding> a_Buildings)
    {
        // Sorting before drawing lets buildings with a larger x + y score be drawn later, so they
        // cover those drawn earlier.
        SortBuildingsDictionary(ref a_Buildings, ref _listOfBuildings);

        foreach (KeyValuePair<int, CBuilding> building in _listOfBuildings)
        {
            CBuilding oBuilding = building.Value;
            if (oBuilding.IsInMap())
            {
                // Buildings still under construction are tinted gray. GUI.color is reset to white
                // right after, so the tint doesn't leak into other controls.
                if (oBuilding.IsAvailable())
                    _cColor = Color.white;
                else
                    _cColor = Color.gray;
                GUI.color = _cColor;
                DrawBuilding(oBuilding);
                GUI.color = Color.white;

                // Lit
                if (oBuilding.GetIDBuilding() == 17)
                {
                    // The check mark appears when a cereal is planted and its end counter is 0,
                    // which is the same state in which ShowBuildingInformation offers the harvest
                    // button.
                    if ((oBuilding.GetCereal() != null) && (oBuilding.GetCerealEnd() == 0))
                    {
                        GUI.Label(ScaleRect(oBuilding.GetCheckPosition(), _map.GetScale()), m_2txtGreenCheck, "flat_button");
                    }
                }

                // Indicateur de construction
                if (!oBuilding.IsAvailable())
                {
                    GUI.color = Color.gray;
                    GUI.DrawTexture(ScaleRect(oBuilding.GetClockPosition(), _map.GetScale()), m_2txtClock);
                    GUI.color = Color.white;
                }

                // Information, rotation and translation buttons exist only on the player's own
                // ranch; a visited ranch is drawn without them.
                if (!_bIsVisitingSomeone)
                {
                    // Affichage des informations
                    if (_bInformationEnabled)
                        if (GUI.Button(ScaleRect(oBuilding.GetButtonPosition(), _map.GetScale()), string.Empty, "button_building"))
                        {
                            _soundManager.PlayClickSound();
                            _oSelectedBuilding = oBuilding;
                            _bShowBuildingInformation = true;
                        }

                    // Affichage des boutons de rotation
                    if (_bRotateEnabled && oBuilding.GetNbOfOrientations() > 1)
                        if (GUI.Button(ScaleRect(oBuilding.GetButtonPosition(), _map.GetScale()), string.Empty, "button_rotate"))
                        {
                            _soundManager.PlayClickSound();
                            _oSelectedBuilding = oBuilding;
                            _oSelectedBuilding.CalculateCollision(ref _abMapCollision, true);
                            _oSelectedBuilding.ChangeDirection();
                            if (!_gameManager.CheckMapCollisionAvailability(ref _oSelectedBuilding))
                                _oSelectedBuilding.ChangeDirection();
                            else
                            {
                                _oSelectedBuilding.CalculatePositionInMap();
                                _oSelectedBuilding.CalculateCollision(ref _abMapCollision, false);
                                _gameManager.UserAccount.SaveMapBuildingModification(ref _oSelectedBuilding);
                            }
                        }

                    // Affichage des toggles de translation
                    if (_bTranslateEnabled)
                    {
                        // While one building is lifted, no other translate button is drawn, so
                        // only one move can be in progress at a time.
                        if (!_bIsEditingPosition)
                            if (GUI.Button(ScaleRect(oBuilding.GetButtonPosition(), _map.GetScale()), string.Empty, "button_translate"))
                            {
                                _soundManager.PlayClickSound();
                                _oSelectedBuilding = oBuilding;
                                // The backup is taken before the building goes off the map
                                // (SetMap(0)). A valid drop in MoveBuilding or a cancel in
                                // CancelEdition sets it back to map 1.
                                _iLocationXBackup = _oSelectedBuilding.GetLocationX();
                                _iLocationYBackup = _oSelectedBuilding.GetLocationY();
                                _oSelectedBuilding.CalculateCollision(ref _abMapCollision, true);
                                _oSelectedBuilding.SetMap(0);
                                _bIsEditingPosition = true;
                            }
                    }
                    else
                    {
                        // With translation off, every building in the loop calls CancelEdition,
                        // which does nothing unless a building is still lifted.
                        CancelEdition();
                        _bBlockScrolling = false;
                        _bValidPosition = false;
                    }
                }
            }
            else
                // Image instable lors de la translation hors de la carte
                if (_bTranslateEnabled && _bIsEditingPosition && _oSelectedBuilding == oBuilding)
            {
                _cColor.a = .5f;
                GUI.color = _cColor;
                DrawBuilding(oBuilding);
                _cColor.a = 1;
                GUI.color = Color.white;
            }
        }
        _listOfBuildings.Clear();
    }

    /// <summary>
    /// Draws the building window. Decorations get a remove button. ID 17 shows planting, growing or
    /// harvest depending on its cereal. Finished buildings show their info, level, a go-to button
    /// and the upgrade panel. Buildings under construction show the time left and a paid skip
    /// button.
    /// </summary>
    private void ShowBuildingInformation()
    {
        GUI.DrawTexture(_rHelper36, m_2txtConfirmationWindow, ScaleMode.StretchToFill);
        GUI.BeginGroup(_rHelper36);
        if (!_oSelectedBuilding.IsDecoration())
        {
            // Only ID 17 takes the cereal branch further down; every other non-decoration building
            // is handled here.
            if (_oSelectedBuilding.GetIDBuilding() != 17)
            {
                string strName = _oSelectedBuilding.GetName();
                // The name is passed through FixCharacters before display, as are the other server
                // strings in this screen.
                GlobalMethods.FixCharacters(ref strName, true);
                GUI.Label(_rHelper38, strName, "building_name");
                if (_oSelectedBuilding.IsAvailable())
                {
                    // Affichage des infotmations
                    if (_oSelectedBuilding.GetInfoLabel() != null)
                    {
                        string strInfoLabel = _oSelectedBuilding.GetInfoLabel();
                        GlobalMethods.FixCharacters(ref strInfoLabel);
                        string strInfoValue = _oSelectedBuilding.GetInfoValue();
                        GlobalMethods.FixCharacters(ref strInfoValue);
                        GUI.Label(_rHelper40, strInfoLabel + " " + strInfoValue, "common_label");
                    }
                    // Level 0 buildings skip the level badge and the upgrade panel and get only a
                    // centred go-to button, in the else branch further down.
                    if (_oSelectedBuilding.GetLevel() != 0)
                    {
                        GUI.DrawTexture(_rHelper37, m_2txtBuildingLevel[_languageManager.GetLanguageIndex()]);
                        GUI.Label(_rHelper37, _oSelectedBuilding.GetLevel().ToString(), "building_level");
                        // IDs 13 to 16 get a status bar from GetInfoCurrentInt and GetInfoValueInt
                        // instead of a go-to button, and their upgrade button is centred lower, at
                        // y 150.
                        if (
                            _oSelectedBuilding.GetIDBuilding() > 12
                            && _oSelectedBuilding.GetIDBuilding() < 17
                            )
                        {
                            _guiManager.DrawStatusBar(94, 105, true, _oSelectedBuilding.GetInfoCurrentInt(), _oSelectedBuilding.GetInfoValueInt());
                            // Rect is a struct, so changing y here moves only the copy in _rUpdate
                            // and leaves _rHelper43 unchanged.
                            _rUpdate = _rHelper43;
                            _rUpdate.y = 150;
                        }
                        else
                        {
                            GetGoButton(_oSelectedBuilding.GetIDBuilding());
                            if (GUI.Button(_rHelper41, _strButtonLabel, "button_green"))
                            {
                                _soundManager.PlayClickSound();
                                _gameManager.SetScreenLevel(_iSceneLevelToLoad);
                                _gameManager.LoadLevel(_strSceneToLoad);
                            }
                            _rUpdate = _rHelper42;
                        }

                        // Below level 4 the upgrade button opens the panel. At level 4 or above it
                        // is drawn in the "off" style and its click is ignored.
                        if (_oSelectedBuilding.GetLevel() < 4)
                        {
                            // Affichage des cases d'upgrade
                            if (GUI.Button(_rUpdate, _languageManager.GetWording("popupgrange3"), "button_update")
                                && !_bBuildingExtensionMoving)
                            {
                                _soundManager.PlayClickSound();
                                _bShowBuildingExtension = !_bShowBuildingExtension;
                                _fBuildingExtensionStartTime = Time.time;
                                _bBuildingExtensionMoving = true;
                            }
                            if (_bShowBuildingExtension)
                            {
                                _oSelectedBuildingUpdate = _oSelectedBuilding.GetUpdate();

                                GUI.DrawTexture(_rHelper44, m_2txtBuildingLevel[_languageManager.GetLanguageIndex()]);
                                GUI.Label(_rHelper44, _oSelectedBuildingUpdate._iLevel.ToString(), "building_level");
                                GUI.Label(_rHelper45, _oSelectedBuildingUpdate._strLabelInfo + "\n" + _oSelectedBuildingUpdate._iValueInfo, "common_label");
                                // The next level's image is chosen with the building's current
                                // direction as the index, so the preview faces the same way.
                                GUI.DrawTexture(_rHelper47, _oSelectedBuildingUpdate._txt2ImagesHD[_oSelectedBuildingUpdate._iDirection], ScaleMode.ScaleToFit);
                                GUI.DrawTexture(_rHelper48, m_2txtUpdateArrow);
                                // A price in credits takes precedence: only when _iCredits is 0 or
                                // less is the price shown in ranchs.
                                if (_oSelectedBuildingUpdate._iCredits > 0)
                                {
                                    gc_update.image = m_2txtCreditsIcon;
                                    gc_update.text = _oSelectedBuildingUpdate._iCredits.ToString();
                                }
                                else
                                {
                                    gc_update.image = m_2txtRanchsIcon;
                                    gc_update.text = _oSelectedBuildingUpdate._iRanchs.ToString();
                                }
                                // The funds check uses the same rule. For example, credits 0 and
                                // ranchs 500 means GetRanchs() must be at least 500, and "ranch"
                                // is sent as the currency. The window closes right away and
                                // OnUpgradeBuilding deducts the amount once the reply arrives.
                                if (GUI.Button(_rHelper46, gc_update, "button_buy_update"))
                                {
                                    _soundManager.PlayClickSound();
                                    _iBuildingUpdateCredits = _oSelectedBuildingUpdate._iCredits;
                                    _iBuildingUpdateRanchs = _oSelectedBuildingUpdate._iRanchs;
                                    string currency;
                                    if (_iBuildingUpdateCredits > 0)
                                    {
                                        _bEnoughMoney = _gameManager.UserAccount.GetCredits() >= _iBuildingUpdateCredits;
                                        currency = "credits";
                                    }
                                    else
                                    {
                                        _bEnoughMoney = _gameManager.UserAccount.GetRanchs() >= _iBuildingUpdateRanchs;
                                        currency = "ranch";
                                    }

                                    if (_bEnoughMoney)
                                    {
                                        _iBuildingToUpdateID = _oSelectedBuilding.GetID();
                                        _bShowBuildingInformation = false;
                                        StartCoroutine(_serverListenerManager.OnTryUpgradeBuilding(_oSelectedBuilding.GetID(), currency));
                                    }
                                    else
                                    {
                                        _bShowNotEnoughMoneyMessage = true;
                                    }
                                }
                            }
                        }
                        else
                            GUI.Button(_rUpdate, _languageManager.GetWording("popupgrange3"), "button_update_off");
                    }
                    else
                    {
                        GetGoButton(_oSelectedBuilding.GetIDBuilding());
                        if (GUI.Button(_rHelper43, _strButtonLabel, "button_green"))
                        {
                            _soundManager.PlayClickSound();
                            _gameManager.SetScreenLevel(_iSceneLevelToLoad);
                            _gameManager.LoadLevel(_strSceneToLoad);
                        }
                    }
                }
                else
                {
                    // Under construction: the time left is shown, and the skip price is computed
                    // from it on every pass.
                    string strTime = GlobalMethods.FormatTime(_oSelectedBuilding.GetAvailable());
                    GUI.Label(_rHelper40, strTime, "dialog_normal");
                    // Integer division truncates: 150 / 60 = 2, so with a skip factor of 3 the
                    // price is 6 ranchs, and any time under 60 costs 0.
                    _iBuildingSkipRanchs = ((_oSelectedBuilding.GetAvailable() / 60) * _iSkipFactor);
                    gc_accelerate.text = _iBuildingSkipRanchs.ToString();
                    if (GUI.Button(_rHelper43, gc_accelerate, "button_buy_update"))
                    {
                        _soundManager.PlayClickSound();
                        _bEnoughMoney = _gameManager.UserAccount.GetRanchs() >= _iBuildingSkipRanchs;
                        if (_bEnoughMoney)
                        {
                            // The building is remembered for OnSkipBuilding, which only marks it
                            // available and charges the ranchs once the server answers.
                            _oSkippedBuilding = _oSelectedBuilding;
                            StartCoroutine(_serverListenerManager.OnTrySkipBuilding(_oSelectedBuilding.GetID()));
                        }
                        else
                        {
                            _bShowNotEnoughMoneyMessage = true;
                        }
                    }
                    GUI.DrawTexture(_rHelper83, m_2txtUpdateArrow, ScaleMode.StretchToFill);
                }
            }
            else
            { // Si les cereales sont plantees dans un lit
                // No cereal planted: the plant button opens the extension panel with the cereal
                // choices, and only when the building is available.
                if (_oSelectedBuilding.GetCereal() == null)
                {
                    GUI.Label(_rHelper38, _languageManager.GetWording("popupchamp_titre"), "building_name");
                    if (_oSelectedBuilding.IsAvailable())
                        if (GUI.Button(_rHelper49, _languageManager.GetWording("popupchamp1"), "button_green"))
                        {
                            _soundManager.PlayClickSound();
                            _bShowBuildingExtension = !_bShowBuildingExtension;
                            _fBuildingExtensionStartTime = Time.time;
                            _bBuildingExtensionMoving = true;
                        }
                    if (_bShowBuildingExtension)
                        RenderCereals();
                }
                else if (_oSelectedBuilding.GetCerealEnd() > 0)
                {
                    string strName = _oSelectedBuilding.GetCerealName();
                    GlobalMethods.FixCharacters(ref strName, true);
                    GUI.Label(_rHelper38, _languageManager.GetWording("popupchamp_label_cereale") + strName, "building_name");
                    string strMsg = GlobalMethods.FormatTime(_oSelectedBuilding.GetCerealEnd());
                    GUI.Label(_rHelper58, strMsg, "dialog_normal");
                }
                else
                {
                    GUI.Label(_rHelper38, _languageManager.GetWording("popupchamp_titre"), "building_name");
                    if (GUI.Button(_rHelper49, gc_recolter, "button_green"))
                    {
                        _soundManager.PlayClickSound();
                        _iBuildingToUpdateID = _oSelectedBuilding.GetID();
                        collectedCerealsType = _oSelectedBuilding.GetCerealName();
                        _bAddedFood = false;
                        StartCoroutine(_serverListenerManager.OnTryCollectCereal(_oSelectedBuilding.GetID()));
                        _bShowBuildingInformation = false;
                        _bShowBuildingExtension = false;
                        _bBuildingExtensionMoving = true;
                        _oSelectedBuilding = null;
                    }
                }
            }
        }
        else
        {
            // Decorations
            string strName = _oSelectedBuilding.GetName();
            GlobalMethods.FixCharacters(ref strName, true);
            GUI.Label(_rHelper38, strName, "building_name");
            if (GUI.Button(_rHelper43, _languageManager.GetWording("ranch_bouton_enlever"), "button_green"))
            {
                _soundManager.PlayClickSound();
                _oSelectedBuilding.CalculateCollision(ref _abMapCollision, true);
                _oSelectedBuilding.SetMap(0);
                _gameManager.UserAccount.SaveMapBuildingModification(ref _oSelectedBuilding);
                _bShowBuildingInformation = false;
                _bShowBuildingExtension = false;
                _bBuildingExtensionMoving = true;
                _oSelectedBuilding = null;
            }
        }
        GUI.EndGroup();
        // Bouton de fermeture
        if (GUI.Button(_rHelper39, string.Empty, "close_button"))
        {
            _soundManager.PlayClickSound();
            _bShowBuildingInformation = false;
            _bShowBuildingExtension = false;
            _bBuildingExtensionMoving = true;
            _oSelectedBuilding = null;
        }
    }

    private void AnimateBuildingInformationWindow()
    {
        // SmoothStep clamps its factor to 1, and the factor is 3 × elapsed seconds, so each slide
        // between 210 and 420 takes a third of a second and then stops on its end value.
        if (_bBuildingExtensionMoving)
        {
            if (_bShowBuildingExtension)
            {
                _rHelper36.height = Mathf.SmoothStep(210, 420, (Time.time - _fBuildingExtensionStartTime) * 3);
                if (_rHelper36.height >= 420)
                    _bBuildingExtensionMoving = false;
            }
            else
            {
                _rHelper36.height = Mathf.SmoothStep(420, 210, (Time.time - _fBuildingExtensionStartTime) * 3);
                if (_rHelper36.height <= 210)
                    _bBuildingExtensionMoving = false;
            }
        }
    }

    /// <summary>
    /// Handles dragging a lifted building by touch. A single touch held still for more than 0.7 s
    /// stops map scrolling and starts the drag. Moving then shows a green or red ghost on the grid
    /// cell under the finger, and lifting the finger over a valid cell places and saves the
    /// building.
    /// </summary>
    private void MoveBuilding()
    {
        Vector2 v2TouchPosition = Vector2.zero;

        // Applied on every pass, so map scrolling stays off for exactly as long as a drag is in
        // progress.
        _map.ActiveScroll(!_bBlockScrolling);

        if (!_bBlockScrolling && Input.touchCount == 1)
        {
            // A new touch starts the long-press timer.
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                bNewTouch = true;
                fTouchTime = Time.time;
            }
            else if (Input.GetTouch(0).phase == TouchPhase.Stationary)
            {
                // After more than 0.7 s of holding still, the drag starts and the rotation button
                // is hidden.
                if (bNewTouch && ((Time.time - fTouchTime) > 0.7f))
                {
                    bNewTouch = false;
                    _bBlockScrolling = true;
                    _bPlacingABuilding = true;
                }
                else if (!bNewTouch && !_bBlockScrolling)
                {
                    bNewTouch = true;
                    fTouchTime = Time.time;
                }
            }
            else
            {
                // Moved, ended or canceled touches reset the timer and unblock scrolling, so a
                // swipe scrolls the map instead of dragging.
                bNewTouch = false;
                _bBlockScrolling = false;
            }
        }
        if (!_bBlockScrolling)
        {
            // Texte guide
            GUI.Label(_rHelper62, _languageManager.GetWording("ranch_message_placement"), "common_label");
        }
        else
        {
            if (!_bPressAndHold)
                // Texte guide
                GUI.Label(_rHelper62, _languageManager.GetWording("ranch_message_pose"), "common_label");
        }
        // Cleared here and set again only if this pass draws the drag, so the guide text on the
        // next pass reflects the latest frame.
        _bPressAndHold = false;
        /********** GESTION DE LA TRANSLATION **********/
        // Permet de gerer le mouvement des batiments a l'interieur de la carte
        if (_bBlockScrolling)
        {
            if (Input.touchCount == 1 && (Input.GetTouch(0).phase == TouchPhase.Stationary || Input.GetTouch(0).phase == TouchPhase.Moved))
            {
                v2TouchPosition = Input.GetTouch(0).position;
                _bPressAndHold = true;

                _v2ScreenCoords = _guiManager.ScreenToSpace(v2TouchPosition);
                // The chain is screen to GUI space, to unfixed, minus the map's scroll, divided by
                // the scale (Pow(scale, -1) is 1/scale), then to a grid cell. For example, a point
                // 400 pixels right of the scroll origin at scale 0.8 is 500 map pixels before the
                // grid conversion.
                _v2GridCoords = _guiManager.ScreenToMapGrid(((_guiManager.UnfixVector(_v2ScreenCoords) - _map.GetScrollPosition()) * Mathf.Pow(_map.GetScale(), -1)));
                // Converting the cell back to pixels and applying scale and scroll snaps the ghost
                // to the cell's position instead of the raw finger point.
                _v2PixelCoords = (_guiManager.MapGridToScreen(_v2GridCoords) * _map.GetScale()) + _map.GetScrollPosition();
                _bValidPosition = _gameManager.CheckMapCollisionAvailability(ref _oSelectedBuilding, _v2GridCoords);
                DrawBuildingHelper(_oSelectedBuilding.GetRelativePosition(), _v2PixelCoords, _bValidPosition);
                if (!_bValidPosition)
                    GUI.Label(_rHelper62, _languageManager.GetWording("ranch_message_no_place"), "common_label");
                else
                    // Texte guide
                    GUI.Label(_rHelper62, _languageManager.GetWording("ranch_message_pose"), "common_label");
            }
			else if (Input.touchCount == 2 && !_bValidPosition)
			{
				_bBlockScrolling = false;
			}
			else if (Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Ended && _bValidPosition)
			{
                _oSelectedBuilding.SetLocationX((int)_v2GridCoords.x);
                _oSelectedBuilding.SetLocationY((int)_v2GridCoords.y);
                _oSelectedBuilding.SetMap(1);
                _oSelectedBuilding.CalculatePositionInMap();
                _oSelectedBuilding.CalculateCollision(ref _abMapCollision, false);
                _gameManager.UserAccount.SaveMapBuildingModification(ref _oSelectedBuilding);
                // Only a building brought in for placement triggers SaveMapBuildingChanges: with
                // true once for a recent purchase, whose flag is then cleared, and with false
                // otherwise.
                if (_bDoesTheBuildingComeFromOtherScene)
                {
                    if (_oSelectedBuilding.HasRecentlyBeenPurchased())
                    {
                        _gameManager.UserAccount.SaveMapBuildingChanges(true);
                        _oSelectedBuilding.SetRecentlyPurchased(false);
                    }
                    else
                        _gameManager.UserAccount.SaveMapBuildingChanges(false);
                }
                _bPlacingABuilding = false;
                _bValidPosition = false;
                _bBlockScrolling = false;
                _bIsEditingPosition = false;
            }
        }
    }
    /// <summary>
    /// Draws the placement pin and a half-transparent copy of the selected building's image at the
    /// snapped point, green with the "pin" style when the spot is free and red with "pin_error"
    /// when it isn't.
    /// </summary>
    public void DrawBuildingHelper(Rect a_rPosition, Vector2 a_v2Position, bool a_bValidPosition)
    {
        // Pin and ghost are scaled with the map first and then offset by the point. At scale 0.8
        // the pin becomes (-24.8, -79.2, 50.4, 79.2) before the offset.
        _rPin = ScaleRect(_rHelper63, _map.GetScale());
        _rPin.x += a_v2Position.x;
        _rPin.y += a_v2Position.y;

        _rGhost = ScaleRect(a_rPosition, _map.GetScale());
        _rGhost.x += a_v2Position.x;
        _rGhost.y += a_v2Position.y;

        if (a_bValidPosition)
        {
            _cColor = Color.green;

            GUI.Label(_rPin, string.Empty, "pin");
        }
        else
        {
            _cColor = Color.red;

            GUI.Label(_rPin, string.Empty, "pin_error");
        }
        _cColor.a = .5f;
        GUI.color = _cColor;
        GUI.DrawTexture(_rGhost, _oSelectedBuilding.GetImage());
        _cColor.a = 1;
        GUI.color = Color.white;
    }

    /// <summary>
    /// Cancel the translation of the current building with the 'burger'
    /// </summary>
    private void CancelEdition()
    {
        // Does nothing unless a building is lifted, so it is cheap to call on every pass.
        if (_bIsEditingPosition)
        {
            if (_oSelectedBuilding != null)
            {
                // A building moved from its spot goes back to its backed-up cell, returns to map 1
                // and writes its footprint again. A building brought in for placement is instead
                // put off the map.
                if (!_bDoesTheBuildingComeFromOtherScene)
                {
                    _oSelectedBuilding.SetLocationX(_iLocationXBackup);
                    _oSelectedBuilding.SetLocationY(_iLocationYBackup);
                    _oSelectedBuilding.SetMap(1);
                    _oSelectedBuilding.CalculatePositionInMap();
                    _oSelectedBuilding.CalculateCollision(ref _abMapCollision, false);
                }
                else
                    _oSelectedBuilding.SetMap(0);
            }
            _bIsEditingPosition = false;
        }
    }

    /// <summary>
    /// Permet de gerer les amis de la barre en bas.
    /// </summary>
    private void FriendbarContent()
    {
        // Loop sur les amis
        int i = 0;
        // Friend buttons are laid out 90 pixels apart starting at 20: friend 0 at x 20, friend 3
        // at x 290.
        foreach (KeyValuePair<int, System.Object> friend in _Friends)
        {
            _rHelper04.x = 20 + (_rHelper04.width + 10) * i;
            CUser oCurrentFriend = (CUser)friend.Value;
            string strName = oCurrentFriend.GetRanchName();
            GlobalMethods.FixCharacters(ref strName, false);
            // Names are cut to 9 characters so they fit the 80-pixel button.
            strName = GlobalMethods.Truncate(ref strName, 9);
            if (GUI.Button(_rHelper04, new GUIContent(strName, oCurrentFriend.GetBlason()), "friend_on"))
                if (_iScreenLevel == 0)
                    if (_oSelectedFriend == null || (_oSelectedFriend != null && _oSelectedFriend.GetID() != oCurrentFriend.GetID()))
                    {
                        _soundManager.PlayClickSound();
                        _oFriendToVisit = oCurrentFriend;
                        _gameManager.SetVisitToRanch(true);
                        _iScreenLevel = 2;
                    }
            i++;
        }

        // The invite button takes the slot after the last friend, at x = 20 + 90 × friend count,
        // which is why UpdateFriendsScroll counts one extra item.
        _rHelper04.x = 20 + (_rHelper04.width + 10) * i;
        if (GUI.Button(_rHelper04, _languageManager.GetWording("ranch_bouton_inviter"), "friend_off") && _iScreenLevel == 0)
        {
            // Guests get the guest window through SendMessage to the object tagged GUIManager, and
            // the invite window doesn't open for them.
            if (_gameManager.UserAccount.IsGuest)
            { // Si le joueur est un guest, on affiche un message comme quoi il doit se connecter
                GameObject.FindGameObjectWithTag("GUIManager").SendMessage("DisplayGuestWindow", true);
            }
            else
            {
                _soundManager.PlayClickSound();
                _iScreenLevel = 1;
            }
        }
    }

    private void AnimateFriendBar()
    {
        if (_bIsFriendBarMoving)
        {
            if (_bShowFriendBar)
            {
                // Slides open from -448 to 0 and closed from 0 to -448. With the factor 3 ×
                // elapsed, each slide lasts a third of a second.
                _rHelper03.x = Mathf.SmoothStep(-448, 0, ((Time.time - _fFriendBarStartTime) * 3));
                if (_rHelper03.x >= 0)
                    _bIsFriendBarMoving = false;
            }
            else
            {
                _rHelper03.x = Mathf.SmoothStep(0, -448, ((Time.time - _fFriendBarStartTime) * 3));
                if (_rHelper03.x <= -448)
                    _bIsFriendBarMoving = false;
            }
            // Keeps the scroll frame in step with the bar so the friend icons slide with it.
            _rHelper03b.x = _rHelper03.x;
            _tsFriendsBar.SetFrameRect(_rHelper03b);
        }
    }

    /// <summary>
    /// Permet d'initialiser correctement le scroll en fonction du nombre d'amis dans la barre.	
    /// </summary>
    private void UpdateFriendsScroll(int a_numberOfFriends)
    {
        // The horizontal limit counts the friends plus the invite button minus 5, clamped at 0.
        // For example, 6 friends gives 6 + 1 - 5 = 2, so 20 + 90 × 2 = 200. With 4 friends or
        // fewer the value stays 20.
        _tsFriendsBar.SetScrollMin((int)(20 + (10 + _rHelper04.width) * Mathf.Clamp(a_numberOfFriends + 1 - 4 - 1, 0, 10000)), 0);
        _tsFriendsBar.ResetPosition();
    }

    /// <summary>
    /// Boite de dialogue afin d'inviter des amis.
    /// </summary>
    private void GUIInviteFriend(int a_windowID)
    {
        // Full-screen occluder window with three tabs. It keeps a back-to-menu button, and its
        // close button resets the tab, the mail mode and any found user.
        GUI.DrawTexture(_rHelper01, m_2txtOccluder, ScaleMode.ScaleAndCrop);
        if (GUI.Button(_rHelper02, _languageManager.GetWording("interface_retour"), "option_button"))
        {
            _soundManager.PlayClickSound();
            _gameManager.ResetNonFriendInfo();
            _gameManager.LoadLevel("MainMenu");
        }
        if (GUI.Button(_rHelper10, string.Empty, "close_button"))
        {
            _soundManager.PlayClickSound();
            _iScreenLevel = 0;
            _iSubScreenLevel = 0;
            _displayEmailInvitation = false;
            _bFriendFound = false;
            if (_oFoundFriend != null)
                _oFoundFriend = null;
        }

        GUI.DrawTexture(_rHelper08, m_2txtTransparentWindow, ScaleMode.StretchToFill);
        GUI.BeginGroup(_rHelper08);
        GUI.DrawTexture(_rHelper09, m_2txtCorner);

        // The grid writes the clicked tab straight into _iSubScreenLevel, and the branches below
        // switch on that value on every pass.
        _iSubScreenLevel = GUI.SelectionGrid(_rHelper20, _iSubScreenLevel, _rgstrTabs, 3, "tab_white");

        if (_iSubScreenLevel == 0)
        { // Inviter des amis
            // When the social manager is connected, the tab first offers its invite and a switch
            // to the mail form. Without a connection the mail form shows directly.
            if (_facebookManager.isConnected && !_displayEmailInvitation)
            {
                if (GUI.Button(_rHelper21, _languageManager.GetWording("ranch_invitation_bouton_inviter_facebook"), "button_green"))
                    _facebookManager.InviteFriends();
                if (GUI.Button(_rHelper22b, _languageManager.GetWording("ranch_invitation_bouton_inviter_mail"), "button_green"))
                    _displayEmailInvitation = true;
            }

            if (!_facebookManager.isConnected || _displayEmailInvitation)
            {
                // While the mail form shows, any found user is cleared on every pass so the search
                // tab starts empty.
                _bFriendFound = false;
                if (_oFoundFriend != null)
                    _oFoundFriend = null;
                GUI.Label(_rHelper13, _languageManager.GetWording("ranch_invitation_label_nom_ami"), "right_label");
                _strFriendName = GUI.TextField(_rHelper14, _strFriendName, "textfield_custom");
                GUI.Label(_rHelper15, _languageManager.GetWording("ranch_invitation_label_mail_ami"), "right_label");
                _strFriendEmail = GUI.TextField(_rHelper16, _strFriendEmail, "textfield_custom");
                GUI.Label(_rHelper17, _languageManager.GetWording("ranch_invitation_label_nom_joueur"), "right_label");
                _strYourName = GUI.TextField(_rHelper18, _strYourName, "textfield_custom");
                if (GUI.Button(_rHelper19, _languageManager.GetWording("ranch_invitation_bouton_mail"), "button_green"))
                {
                    _soundManager.PlayClickSound();
                    // All three fields must be non-empty. Otherwise the generic window shows an
                    // error and no request is sent.
                    if (_strFriendName != string.Empty && _strFriendEmail != string.Empty && _strYourName != string.Empty)
                    {
                        _bIsLoading = true;
                        StartCoroutine(_serverListenerManager.OnTryInviteFriendByMail(_strFriendName, _strFriendEmail, _strYourName));
                    }
                    else
                    {
                        _bShowGenericWindow = true;
                        _strGenericMessage = _languageManager.GetWording("ranch_invitation_message_erreur_champs");
                    }
                }
            }
        }
        else if (_iSubScreenLevel == 1)
        {  // Trouver des amis
            // The suggestions tab also clears the found user on every pass. Its find button is
            // hidden while a request is pending or once suggestions have arrived.
            _bFriendFound = false;
            if (_oFoundFriend != null)
                _oFoundFriend = null;
            if (!_bIsLoading && !_bShowPotentialFriends)
                if (GUI.Button(_rHelper21, _languageManager.GetWording("ranch_bouton_rechercher"), "button_green"))
                {
                    _soundManager.PlayClickSound();
                    _bIsLoading = true;
                    StartCoroutine(_serverListenerManager.OnTryFindFriends());
                }
        }
        else
        { // Rechercher des amis
            // Before a match, the tab shows the ranch-name field and a search button. After
            // OnFindUser succeeds it shows the match and an invite button instead.
            if (!_bFriendFound)
            {
                GUI.Label(_rHelper21, _languageManager.GetWording("ranch_invitation_label_ranch_ami"), "right_label");
                _strFriendRanch = GUI.TextField(_rHelper22, _strFriendRanch, "textfield_custom");
                if (GUI.Button(_rHelper23, _languageManager.GetWording("ranch_bouton_rechercher"), "button_green"))
                {
                    _soundManager.PlayClickSound();
                    _bIsLoading = true;
                    StartCoroutine(_serverListenerManager.OnTryFindUser(_strFriendRanch));
                }
            }
            else if (!_bIsLoading)
            {
                GUI.Label(_rHelper79, _languageManager.GetWording("ranch_invitation_message_succes"), "decor_number");
                if (_oFoundFriend.GetBlason() != null)
                    GUI.DrawTexture(_rHelper80, _oFoundFriend.GetBlason(), ScaleMode.StretchToFill);

                string strRanchName = _oFoundFriend.GetRanchName();
                GlobalMethods.FixCharacters(ref strRanchName, false);
                GUI.Label(_rHelper81, strRanchName, "decor_number");
                if (GUI.Button(_rHelper82, _languageManager.GetWording("ranch_invitation_bouton"), "button_green"))
                {
                    _soundManager.PlayClickSound();
                    _bIsLoading = true;
                    // The generic window opens at once, but its text stays hidden while
                    // _bIsLoading is set, until OnAddFriend fills in the server's message.
                    _bShowGenericWindow = true;
                    StartCoroutine(_serverListenerManager.OnTryInviteFriend(_oFoundFriend.GetID()));
                }
            }
        }
        GUI.EndGroup();
    }

    private void ListOfPotentialFriends()
    {
        // Rows are 54 pixels apart starting at y 10: row 0 at 10, row 2 at 118. Pressing a row's
        // name opens the visit confirmation for that user.
        int i = 0;
        // Liste les amis potentiels
        foreach (KeyValuePair<int, object> potentialFriend in _PotentialFriends)
        {
            CUser oCurrentPotentialFriend = (CUser)potentialFriend.Value;
            string strRanchName = oCurrentPotentialFriend.GetRanchName();
            GlobalMethods.FixCharacters(ref strRanchName, false);
            string strDate = oCurrentPotentialFriend.GetSuscribeDate();
            _rHelper75.y = 10 + (i * (_rHelper75.height + 10));
            GUI.BeginGroup(_rHelper75);
            if (GUI.Button(_rHelper76, strRanchName, "button_contestant"))
            {
                _soundManager.PlayClickSound();
                _oFriendToVisit = oCurrentPotentialFriend;
                _iScreenLevel = 2;
            }
            GUI.Label(_rHelper77, strDate, "score_right");
            GUI.DrawTexture(_rHelper78, m_2txtButtonVisit[_languageManager.GetLanguageIndex()]);
            GUI.EndGroup();
            i++;
        }
    }

    /// <summary>
    /// Fenetre de dialogue afin de confirmer que on va visiter un ami.
    /// </summary>
    private void GUIVisitConfirmation(int a_windowID)
    {
        // Confirmation before a visit. Its OK button requests the user's data, and
        // OnGetUserInitInfo switches the map to that user when the reply arrives.
        GUI.DrawTexture(_rHelper01, m_2txtOccluder, ScaleMode.ScaleAndCrop);
        if (GUI.Button(_rHelper02, _languageManager.GetWording("interface_retour"), "option_button"))
        {
            _soundManager.PlayClickSound();
            _gameManager.ResetNonFriendInfo();
            _gameManager.LoadLevel("MainMenu");
        }
        // While the user's data is loading, neither the dialog nor its close button is drawn.
        if (!_bIsLoading)
        {
            if (GUI.Button(_rHelper07, string.Empty, "close_button"))
            {
                _soundManager.PlayClickSound();
                _gameManager.SetVisitToRanch(false);
                _iScreenLevel = 0;
            }

            GUI.DrawTexture(_rHelper05, m_2txtConfirmationWindow, ScaleMode.StretchToFill);
            GUI.BeginGroup(_rHelper05);
            // Coming from a friend request, and not from a friend to visit, the dialog names the
            // non-friend held by the game manager and requests that id.
            if (_gameManager.IsFromAFriendRequest() && !_gameManager.IsFromFriendToVisit())
            {
                string strRanchName = _gameManager.GetNonFriendRanchName();
                GlobalMethods.FixCharacters(ref strRanchName, false);
                GUI.Label(_rHelper11, _languageManager.GetWording("interface_visite") + strRanchName, "dialog_normal");
                if (GUI.Button(_rHelper12, _languageManager.GetWording("interface_ok"), "button_green"))
                {
                    _bShowFriendHorses = false;
                    _bIsLoading = true;
                    StartCoroutine(_serverListenerManager.OnTryGetUser(_gameManager.GetNonFriendId().ToString()));
                }
            }
            else
            {
                string strRanchName = _oFriendToVisit.GetRanchName();
                GlobalMethods.FixCharacters(ref strRanchName, false);
                GUI.Label(_rHelper11, _languageManager.GetWording("interface_visite") + strRanchName, "dialog_normal");
                if (GUI.Button(_rHelper12, _languageManager.GetWording("interface_ok"), "button_green"))
                {
                    // From the friend bar or the suggestions, the picked user becomes
                    // _oSelectedFriend and the visit flag on the game manager is cleared before
                    // the request.
                    _oSelectedFriend = _oFriendToVisit;
                    _bShowFriendHorses = false;
                    _bIsLoading = true;
                    _gameManager.SetVisitToRanch(false);
                    StartCoroutine(_serverListenerManager.OnTryGetUser(_oSelectedFriend.GetID().ToString()));
                }
            }
            GUI.EndGroup();
        }
    }

    /// <summary>
    /// Fenetre de dialogue pour afficher des messages diverses.
    /// </summary>
    private void GUIGenericWindow(int a_windowID)
    {
        GUI.DrawTexture(_rHelper01, m_2txtOccluder, ScaleMode.ScaleAndCrop);
        if (GUI.Button(_rHelper02, _languageManager.GetWording("interface_retour"), "option_button"))
        {
            _soundManager.PlayClickSound();
            _gameManager.ResetNonFriendInfo();
            _gameManager.LoadLevel("MainMenu");
        }
        GUI.DrawTexture(_rHelper05, m_2txtConfirmationWindow, ScaleMode.StretchToFill);
        // The box is drawn at once, but its text and OK button wait until no request is pending,
        // so an empty message isn't shown.
        if (!_bIsLoading)
        {

            GUI.BeginGroup(_rHelper05);
            GUI.Label(_rHelper11, _strGenericMessage, "dialog_normal");
            if (GUI.Button(_rHelper12, _languageManager.GetWording("interface_ok"), "button_green"))
            {
                _soundManager.PlayClickSound();
                // OK also clears the ranch search text and the found user, so the search tab
                // restarts after any message.
                _bShowGenericWindow = false;
                _strFriendRanch = string.Empty;
                _bFriendFound = false;
                if (_oFoundFriend != null)
                    _oFoundFriend = null;
            }
            GUI.EndGroup();
        }
    }

    private void GiftsBarContent()
    {
        // Gift cells are 208 pixels apart starting at x 24: gift 0 at 24, gift 2 at 440.
        int i = 0;
        foreach (KeyValuePair<int, System.Object> gift in _Gifts)
        {
            _rHelper67.x = 24 + (_rHelper67.width + 20) * i;
            // Afficher l'item
            GUI.DrawTexture(_rHelper67, m_2txtItemWindow, ScaleMode.StretchToFill);
            GUILayout.BeginArea(_rHelper67);
            CGift oCurrentGift = (CGift)gift.Value;
            if (oCurrentGift.GetImage() != null)
                GUI.Label(_rHelper68, oCurrentGift.GetImage(), "item");
            string strCurrentGiftName = oCurrentGift.GetName();
            GlobalMethods.FixCharacters(ref strCurrentGiftName, false);
            GUI.Label(_rHelper70, strCurrentGiftName, "item_name");
            if (GUI.Button(_rHelper69, _languageManager.GetWording("profil5"), "button_green"))
            {
                // Sending closes the gifts window at once. The server's message comes back through
                // OnSendGiftToFriend in the generic window.
                _iSelectedGift = oCurrentGift.GetId();
                _bIsLoading = true;
                StartCoroutine(_serverListenerManager.OnTrySendGiftToFriend(_oSelectedFriend.GetID(), _iSelectedGift));
                _iScreenLevel = 0;
            }
            GUILayout.EndArea();
            i++;
        }

    }

    /// <summary>
    /// Affiche la fenetre implique avec les cadeaux
    /// </summary>
    private void GUIGiftsWindow(int a_windowID)
    {
        // Draws only the occluder, the buttons and the frame. The gift cells come from the
        // _tsGiftsBar scroll drawn in OnGUI at screen level 4.
        GUI.DrawTexture(_rHelper01, m_2txtOccluder, ScaleMode.ScaleAndCrop);
        if (GUI.Button(_rHelper02, _languageManager.GetWording("interface_retour"), "option_button"))
        {
            _soundManager.PlayClickSound();
            _gameManager.ResetNonFriendInfo();
            _gameManager.LoadLevel("MainMenu");
        }
        if (GUI.Button(_rHelper66, string.Empty, "close_button"))
        {
            _soundManager.PlayClickSound();
            _iScreenLevel = 0;
        }
        GUI.DrawTexture(_rHelper65, m_2txtConfirmationWindow, ScaleMode.StretchToFill);
    }

    /// <summary>
    /// While visiting, shows either the small emblem button or the full profile with compliment,
    /// gift, invite and horses controls. The emblem button opens the profile only at screen level
    /// 0.
    /// </summary>
    private void ShowFriendProfile()
    {
        if (_bShowFriendInformation)
        {
            GUI.DrawTexture(_rHelper25, m_2txtConfirmationWindow, ScaleMode.StretchToFill);
            GUI.BeginGroup(_rHelper25);
            GUI.Label(_rHelper26, _languageManager.GetWording("profil3") + _oSelectedFriend.GetSuscribeDate(), "right_label_small");
            string strName = _oSelectedFriend.GetRanchName();
            GlobalMethods.FixCharacters(ref strName, true);
            GUI.Label(_rHelper27, strName, "ranch_name_small");
            GUI.DrawTexture(_rHelper28, m_2txtTransparentWindow, ScaleMode.ScaleToFit);
            GUI.DrawTexture(_rHelper29, _oSelectedFriend.GetBlason(), ScaleMode.ScaleToFit);

            if (GUI.Button(_rHelper30, _languageManager.GetWording("profil1"), "button_long"))
            {
                _soundManager.PlayClickSound();
                _bIsLoading = true;
                StartCoroutine(_serverListenerManager.OnTryComplimentFriend(_oSelectedFriend.GetID()));
            }
            if (GUI.Button(_rHelper31, _languageManager.GetWording("profil2"), "button_long"))
            {
                _soundManager.PlayClickSound();
                _iScreenLevel = 4; // inventaire
            }
            // The && short-circuits, so the invite button isn't even drawn when the visited user
            // is already in _Friends.
            if (!_Friends.ContainsKey(_oSelectedFriend.GetID()) && (GUI.Button(_rHelper33, _languageManager.GetWording("ranch_bouton_inviter"), "button_red")))
            {
                if (_gameManager.UserAccount.IsGuest)
                {
                    GameObject.FindGameObjectWithTag("GUIManager").SendMessage("DisplayGuestWindow", true);
                }
                else
                {
                    _bIsLoading = true;
                    StartCoroutine(_serverListenerManager.OnTryInviteFriend(_oSelectedFriend.GetID()));
                }
                _soundManager.PlayClickSound();
            }
            // The toggle's state goes straight into _bShowFriendHorses, which OnGUI reads to draw
            // the horse stats.
            _bShowFriendHorses = GUI.Toggle(_rHelper32, _bShowFriendHorses, _bShowFriendHorses ? m_2txtHorseOn : m_2txtHorseOff, "flat_button");
            GUI.EndGroup();
            if (GUI.Button(_rHelper56, string.Empty, "close_button"))
            {
                _soundManager.PlayClickSound();
                _bShowFriendInformation = false;
                _bShowFriendHorses = false;
            }
        }
        else
        {
            string strName = _oSelectedFriend.GetRanchName();
            GlobalMethods.FixCharacters(ref strName, false);
            if (GUI.Button(_rHelper57, new GUIContent(strName, _oSelectedFriend.GetBlason()), "friend_on"))
                if (_iScreenLevel == 0)
                {
                    _soundManager.PlayClickSound();
                    _bShowFriendInformation = true;
                }
        }
    }

    private void RenderCereals()
    {
        // Cereals fill two rows, column first. With x = 15 + 102.5 × (i - i % 2) and y = 165 + 125
        // × (i % 2): i 0 is at (15,165), i 1 at (15,290), i 2 at (220,165) and i 3 at (220,290).
        int i = 0;
        foreach (KeyValuePair<int, object> cereal in _Cereals)
        {
            _rHelper50.x = 15 + (0.5f * _rHelper50.width + 5) * (i - i % 2);
            _rHelper50.y = 165 + (_rHelper50.height + 10) * (i % 2);
            // Rectangle
            GUI.DrawTexture(_rHelper50, m_2txtItemWindow, ScaleMode.StretchToFill);
            GUILayout.BeginArea(_rHelper50);
            CCereal oCurrentCereal = (CCereal)cereal.Value;
            string strName = oCurrentCereal.GetName();
            GlobalMethods.FixCharacters(ref strName);
            GUI.Label(_rHelper51, strName, "item_name");
            if (oCurrentCereal.GetImage() != null)
                GUI.Label(_rHelper52, oCurrentCereal.GetImage(), "item");
            // Le premier nombre indique les balles, le second le temps et le dernier font bonus
            GUI.Label(_rHelper53, oCurrentCereal.GetBalls().ToString(), "cereal_attribute");
            GUI.Label(_rHelper54, oCurrentCereal.GetTime(), "cereal_attribute");
            if (oCurrentCereal.GetCredits() > 0)
                GUI.Label(_rHelper55, oCurrentCereal.GetCredits().ToString(), "credit_bonus");
            else
                GUI.Label(_rHelper55, oCurrentCereal.GetRanchs().ToString(), "ranch_bonus");
            GUILayout.EndArea();
            // An invisible button covering the whole cell makes the full card clickable. It is
            // drawn after the area so it lies on top of the labels.
            if (GUI.Button(_rHelper50, string.Empty, "flat_button"))
            {
                _iCerealCredits = oCurrentCereal.GetCredits();
                _iCerealRanchs = oCurrentCereal.GetRanchs();
                // Credits are checked when the cereal costs credits, ranchs otherwise. OnPlant
                // deducts the same amounts stored here.
                _bEnoughMoney = _iCerealCredits > 0 ? _gameManager.UserAccount.GetCredits() >= _iCerealCredits : _gameManager.UserAccount.GetRanchs() >= _iCerealRanchs;
                _soundManager.PlayClickSound();
                if (_bEnoughMoney)
                {
                    _iBuildingToUpdateID = _oSelectedBuilding.GetID();
                    _bAddedFood = false;
                    StartCoroutine(_serverListenerManager.OnTryUpdateCereals(oCurrentCereal.GetID(), _iBuildingToUpdateID));
                }
                else
                    _bShowNotEnoughMoneyMessage = true;

                // The window closes whether or not the planting was affordable, and the extension
                // panel shrinks back.
                _bShowBuildingInformation = false;
                _bShowBuildingExtension = false;
                _bBuildingExtensionMoving = true;
                _oSelectedBuilding = null;
            }
            i++;
        }
    }

    private void ShowNotEnoughMoney(int a_windowID)
    {
        GUI.DrawTexture(_rHelper01, m_2txtOccluder, ScaleMode.ScaleAndCrop);
        if (GUI.Button(_rHelper02, _languageManager.GetWording("interface_retour"), "option_button"))
        {
            _soundManager.PlayClickSound();
            _gameManager.ResetNonFriendInfo();
            _gameManager.LoadLevel("MainMenu");
        }
        GUI.DrawTexture(_rHelper71, m_2txtConfirmationWindow, ScaleMode.StretchToFill);
        if (GUI.Button(_rHelper74, string.Empty, "close_button"))
        {
            _soundManager.PlayClickSound();
            _bShowNotEnoughMoneyMessage = false;
        }
        GUI.BeginGroup(_rHelper71);
        // The message joins two wordings with no separator between them.
        GUI.Label(_rHelper72, _languageManager.GetWording("boutique13") + _languageManager.GetWording("boutique14"), "profil_button");
        if (GUI.Button(_rHelper73, _languageManager.GetWording("interface_ok"), "button_green"))
        {
            _soundManager.PlayClickSound();
            _bShowNotEnoughMoneyMessage = false;
        }
        GUI.EndGroup();
    }

    /// <summary>
    /// Permet d'initialiser correctement le scroll en fonction du nombre d'amis potentiels dans la liste.	
    /// </summary>
    private void UpdatePotentialFriendsScroll(int a_numberOfElements)
    {
        // The vertical limit counts the rows minus 5, clamped at 0. For example, 8 suggestions
        // gives 3, so 95 + 54 × 3 = 257. With 5 or fewer it stays 95.
        _tsPotentialFriends.SetScrollMin(0, (int)(95 + (10 + _rHelper75.height) * Mathf.Clamp(a_numberOfElements - 4 - 1, 0, 10000)));
        _tsPotentialFriends.ResetPosition();
    }

    /// <summary>
    /// Permet de changer la valeur du scroll dans les cadeaux
    /// </summary>
    private void UpdateGiftsScroll(int a_numberOfItems)
    {
        // The horizontal limit counts the gifts minus 3, clamped at 0. For example, 5 gifts gives
        // 2, so 50 + 208 × 2 = 466.
        _tsGiftsBar.SetScrollMin((int)(50 + (20 + _rHelper67.width) * Mathf.Clamp(a_numberOfItems - 3, 0, 10000)), 0);
        _tsGiftsBar.ResetPosition();
    }

    /// <summary>
    /// Permet d'etirer les coordonnees en fonction de l'echelle de la map.
    /// </summary>
    public Rect ScaleRect(Rect a_rRect, float a_fScale)
    {
        // Rect is a struct, so this scales a copy and the caller's rect is unchanged. For example,
        // (10, 20, 30, 40) at scale 0.5 returns (5, 10, 15, 20).
        a_rRect.Set(a_rRect.x * a_fScale, a_rRect.y * a_fScale, a_rRect.width * a_fScale, a_rRect.height * a_fScale);
        return a_rRect;
    }

    private void GetGoButton(int a_iID)
    {
        // Several building IDs can share one target scene and differ only in the scene level
        // passed to SetScreenLevel.
        switch (a_iID)
        {
            case 1: case 2: case 3: case 4: // Etable
                _strButtonLabel = _languageManager.GetWording("ecurie_menu5");
                _strSceneToLoad = "Ecurie";
                _iSceneLevelToLoad = 5;
                break;
            case 5: case 6: case 7: case 8: // Centre Monte
                _strButtonLabel = _languageManager.GetWording("popupecurie1");
                _strSceneToLoad = "Ecurie";
                _iSceneLevelToLoad = 0;
                break;
            case 9: case 10: case 11: case 12: // Longe
                _strButtonLabel = _languageManager.GetWording("ecurie_menu2");
                _strSceneToLoad = "Ecurie";
                _iSceneLevelToLoad = 2;
                break;
            case 25: // Cloub House
                _strButtonLabel = _languageManager.GetWording("ranch_bouton_cloub_house");
                _strSceneToLoad = "ClubHouse";
                _iSceneLevelToLoad = 0;
                break;
            case 26: case 27: case 45: case 46: // Monture au sol
                _strButtonLabel = _languageManager.GetWording("ecurie_menu3");
                _strSceneToLoad = "Ecurie";
                _iSceneLevelToLoad = 3;
                break;
            case 29: case 30: case 31: case 32: // Indoor
                _strButtonLabel = _languageManager.GetWording("ecurie_menu8");
                _strSceneToLoad = "Competition";
                _iSceneLevelToLoad = 1;
                break;
            case 33: case 34: case 35: case 36: // Amateur
                _strButtonLabel = _languageManager.GetWording("ecurie_menu8");
                _strSceneToLoad = "Competition";
                _iSceneLevelToLoad = 2;
                break;
            case 37: case 38: case 39: case 40: // Semi-Pro
                _strButtonLabel = _languageManager.GetWording("ecurie_menu8");
                _strSceneToLoad = "Competition";
                _iSceneLevelToLoad = 4;
                break;
            case 41: case 42: case 43: case 44: // Pro
                _strButtonLabel = _languageManager.GetWording("ecurie_menu8");
                _strSceneToLoad = "Competition";
                _iSceneLevelToLoad = 3;
                break;
            case 47: case 48: case 49: case 50: // Mediateque
            case 51: case 52: case 53: case 54: // Universite
            case 55: case 56: case 57: case 58: // Library
                _strButtonLabel = _languageManager.GetWording("ecurie_menu3");
                _strSceneToLoad = "Ecurie";
                _iSceneLevelToLoad = 3;
                break;
        }
    }

    private void RecoverMission(ref JSONInStream a_rstrServerJsonMsg)
    {
        // Replies may carry an optional "mission" object. When it is present, its "mis_id" picks a
        // mission from the account, and that mission is shown if the account has it.
        IJSONFieldValue referenceMission = a_rstrServerJsonMsg.node.GetField("mission");
        if (referenceMission != null)
        {
            JSONObjectFieldValue objectFieldInStream = (JSONObjectFieldValue)referenceMission;
            JSONNode nodeObjectInStream = objectFieldInStream.value;
            JSONInStream inObject = new JSONInStream(nodeObjectInStream);
            string strId;
            inObject.Content("mis_id", out strId);
            int iId = -1;
            // If "mis_id" doesn't parse, TryParse sets iId to 0, and that value is passed to
            // GetMission.
            int.TryParse(strId, out iId);

            CMission oCompletedMission = null;
            if (_gameManager.UserAccount.GetMission(ref oCompletedMission, iId))
            {
                _gameManager.ShowMission(ref oCompletedMission);
            }
        }
    }

    private void OnInviteFriendByMail(ref JSONInStream a_rstrServerJsonMsg)
    {
        // The server's "text" field is shown when present, otherwise a localised server error.
        // Either way, the mission check runs and the wait ends.
        IJSONFieldValue serverMessage = a_rstrServerJsonMsg.node.GetField("text");
        // Affichage du message du serveur ou affichage d'un message d'erreur
        if (serverMessage == null)
        {
            _strGenericMessage = _languageManager.GetWording("ranch_invitation_message_erreur_serveur");
            _bShowGenericWindow = true;
        }
        else
        {
            string strTemp = string.Empty;
            a_rstrServerJsonMsg.Content("text", out strTemp);
            GlobalMethods.FixCharacters(ref strTemp, false);
            _bShowGenericWindow = true;
            _strGenericMessage = strTemp;
        }

        RecoverMission(ref a_rstrServerJsonMsg);
        _bIsLoading = false;
    }

    private void OnFindUser(ref JSONInStream a_rstrServerJsonMsg)
    {
        // Recupere les infos du nouvel ami
        IJSONFieldValue errorMessage = a_rstrServerJsonMsg.node.GetField("error");
        // Affichage d'un message d'erreur si le joueur n'est pas trouve
        if (errorMessage != null)
        {
            _strGenericMessage = _languageManager.GetWording("ranch_invitation_message_echec");
            _bShowGenericWindow = true;
            _bFriendFound = false;
            if (_oFoundFriend != null)
                _oFoundFriend = null;
            _bIsLoading = false;
        }
        else // Si le joueur est trouve :
        {
            string strTemp = string.Empty;
            if (_oFoundFriend == null)
                _oFoundFriend = new CUser(ref _serverListenerManager);

            a_rstrServerJsonMsg.Content("usr_id", out strTemp);
            _oFoundFriend.SetId(ref strTemp);
            a_rstrServerJsonMsg.Content("usr_pseudo", out strTemp);
            _oFoundFriend.SetRanchName(ref strTemp);
            a_rstrServerJsonMsg.Content("usr_blason", out strTemp);
            _oFoundFriend.SetBlason(ref strTemp);
            a_rstrServerJsonMsg.Content("usr_subscribe", out strTemp);
            _oFoundFriend.SetSuscribeDate(ref strTemp);
            _bIsLoading = false;
            _bFriendFound = true;
        }
    }

    private void OnFindFriends(ref JSONInStream a_rstrServerJsonMsg)
    {
        // An "error" field only logs, but still sets _bShowPotentialFriends below, so the list
        // shows with whatever it already holds.
        IJSONFieldValue errorMessage = a_rstrServerJsonMsg.node.GetField("error");
        if (errorMessage != null)
        { // Aucune suggestion d'ami
            Debug.Log("Aucune suggestion d'ami");
        }
        else
        {
            JSONListFieldValue listFieldInStream = (JSONListFieldValue)a_rstrServerJsonMsg.node.GetField("friends");
            // Without a "friends" list the method returns early and _bShowPotentialFriends stays
            // false, so the find button is offered again.
            if (listFieldInStream == null)
            {
                _iNumberOfPotentialFriends = 0;
                _bIsLoading = false;
                return;
            }
            _iNumberOfPotentialFriends = listFieldInStream.value.Count;
            // The scroll is resized before the rows are added, from the count in the reply.
            UpdatePotentialFriendsScroll(_iNumberOfPotentialFriends);
            string strTemp = string.Empty;
            // Loop sur chaque ami
            for (int i = 0; i < _iNumberOfPotentialFriends; i++)
            {
                JSONObjectFieldValue objectFieldInStream = (JSONObjectFieldValue)listFieldInStream.value[i];
                JSONNode nodeObjectInStream = objectFieldInStream.value;
                JSONInStream inObject = new JSONInStream(nodeObjectInStream);
                CUser oCurrentUser = new CUser(ref _serverListenerManager);
                inObject.Content("usr_id", out strTemp);
                oCurrentUser.SetId(ref strTemp);
                inObject.Content("usr_pseudo", out strTemp);
                oCurrentUser.SetRanchName(ref strTemp);
                inObject.Content("usr_subscribe", out strTemp);
                oCurrentUser.SetSuscribeDate(ref strTemp);
                // Users are keyed by their id, and Dictionary.Add throws if that id is already
                // present.
                _PotentialFriends.Add(oCurrentUser.GetID(), oCurrentUser);
            }
        }
        _bIsLoading = false;
        _bShowPotentialFriends = true;
    }

    private void OnCollectCereal(ref JSONInStream a_rstrServerJsonMsg)
    {
        // The "balls" field gives the food to add. UpgradeBuilding then applies the reply to the
        // building parked in _iBuildingToUpdateID.
        int number_food = 0;
        a_rstrServerJsonMsg.Content("balls", out number_food);
        _gameManager.UserAccount.UpgradeBuilding(ref a_rstrServerJsonMsg, _iBuildingToUpdateID);

        // The cereal name is passed through FixCharacters and logged as an analytics event.
        var evtParams = new Dictionary<string, string>();
        GlobalMethods.FixCharacters(ref collectedCerealsType, false);
        evtParams.Add("Crop recolted", collectedCerealsType);
        FlurryAndroid.logEvent("FIELD_HARVESTED", evtParams, false);

        // The guard makes sure a single harvest request adds food only once.
        if (!_bAddedFood)
        {
            _gameManager.UserAccount.UpdateFood(_gameManager.UserAccount.GetFood() + number_food);
            _bAddedFood = true;
        }

        RecoverMission(ref a_rstrServerJsonMsg);
        // The id is reset and the map reloaded so the harvested building shows its new state.
        _iBuildingToUpdateID = -1;
        UpdateUserMap();
    }

    private void OnPlant(ref JSONInStream a_rstrServerJsonMsg)
    {
        // The deduction happens only when the reply arrives, using the costs stored in
        // RenderCereals: credits if they are above 0, ranchs otherwise.
        _gameManager.UserAccount.UpgradeBuilding(ref a_rstrServerJsonMsg, _iBuildingToUpdateID);
        if (_iCerealCredits > 0)
            _gameManager.UserAccount.AddCredits(-_iCerealCredits);
        else
            _gameManager.UserAccount.AddRanchs(-_iCerealRanchs);
        _iBuildingToUpdateID = -1;

        UpdateUserMap();
    }

    private void OnUpgradeBuilding(ref JSONInStream a_rstrServerJsonMsg)
    {
        // The deduction uses the prices stored at click time, by the same rule: credits when above
        // 0, ranchs otherwise.
        if (_iBuildingUpdateCredits > 0)
            _gameManager.UserAccount.AddCredits(-_iBuildingUpdateCredits);
        else
            _gameManager.UserAccount.AddRanchs(-_iBuildingUpdateRanchs);
        var evtParams = new Dictionary<string, string>();
        // _oSelectedBuilding is still the upgraded building here, because the upgrade button
        // closes the window without clearing it.
        evtParams.Add("Building", _oSelectedBuilding.GetName());
        evtParams.Add("Date of first app launch", _gameManager.UserAccount.GetReformatedSuscribeDate());
        FlurryAndroid.logEvent("PERKEDUP_BUILDING", evtParams, false);
        // The building is looked up after UpgradeBuilding has applied the reply, so its info value
        // is the upgraded one.
        _gameManager.UserAccount.UpgradeBuilding(ref a_rstrServerJsonMsg, _iBuildingToUpdateID);
        // The horse places are the info value of the upgraded centre (5-8), as MainMenu counts them
        CBuilding oUpgraded = null;
        if (_gameManager.UserAccount.GetBuilding(_iBuildingToUpdateID, ref oUpgraded) && oUpgraded.GetIDBuilding() >= 5 && oUpgraded.GetIDBuilding() <= 8)
            _gameManager.UserAccount.SetNumberOfHorseSlots(oUpgraded.GetInfoValueInt());

        RecoverMission(ref a_rstrServerJsonMsg);
        _iBuildingToUpdateID = -1;

        UpdateUserMap();
    }

    /// <summary>
    /// Shows the server's message, ends the wait and clears the found user so the search tab starts
    /// over.
    /// </summary>
    private void OnAddFriend(ref JSONInStream a_rstrServerJsonMsg)
    {
        string strTemp = string.Empty;
        a_rstrServerJsonMsg.Content("text", out strTemp);
        GlobalMethods.FixCharacters(ref strTemp, false);
        _strGenericMessage = strTemp;
        _bShowGenericWindow = true;
        _bIsLoading = false;
        _bFriendFound = false;
        if (_oFoundFriend != null)
            _oFoundFriend = null;
    }

    private void OnComplimentFriend(ref JSONInStream a_rstrServerJsonMsg)
    {
        string strTemp = string.Empty;
        a_rstrServerJsonMsg.Content("text", out strTemp);
        GlobalMethods.FixCharacters(ref strTemp, false);
        _strGenericMessage = strTemp;
        _bShowGenericWindow = true;
        _bIsLoading = false;
    }

    private void OnSendGiftToFriend(ref JSONInStream a_rstrServerJsonMsg)
    {
        string strTemp = string.Empty;
        a_rstrServerJsonMsg.Content("text", out strTemp);
        GlobalMethods.FixCharacters(ref strTemp, false);
        _strGenericMessage = strTemp;
        _bShowGenericWindow = true;
        _bIsLoading = false;

        RecoverMission(ref a_rstrServerJsonMsg);
    }

    private void OnGetUserInitInfo(ref JSONInStream a_rstrServerJsonMsg, string a_strUserId)
    {
        // A non-friend's data is loaded into _oNonFriendToVisit, which then becomes
        // _oSelectedFriend. A friend's CUser is taken from the account by id and refilled after
        // its dictionaries are reset.
        if (_gameManager.IsFromAFriendRequest())
        {
            _oNonFriendToVisit.ResetUserDictionaries();

            _oNonFriendToVisit.RecoverUser(ref a_rstrServerJsonMsg);
            _oNonFriendToVisit.RecoverBuildings(ref a_rstrServerJsonMsg);
            _oNonFriendToVisit.RecoverHorses(ref a_rstrServerJsonMsg, HorseRecoveringSource.FromStable, -1);
            _oSelectedFriend = _oNonFriendToVisit;
            UpdateSelectedFriendMap();
        }
        else
        {
            _gameManager.UserAccount.GetFriend(a_strUserId, ref _oSelectedFriend);
            _oSelectedFriend.ResetUserDictionaries();

            _oSelectedFriend.RecoverUser(ref a_rstrServerJsonMsg);
            _oSelectedFriend.RecoverBuildings(ref a_rstrServerJsonMsg);

            UpdateSelectedFriendMap();
            _oSelectedFriend.RecoverHorses(ref a_rstrServerJsonMsg, HorseRecoveringSource.FromStable, -1);
        }

        // Switches the map to the visited buildings, closes any window and starts sliding the
        // friend bar shut.
        _bIsVisitingSomeone = true;
        _bIsLoading = false;
        _iScreenLevel = 0;
        _fFriendBarStartTime = Time.time;
        _bIsFriendBarMoving = true;
        _bShowFriendBar = false;
    }

    public void OnSkipBuilding(ref JSONInStream a_rstrServerJsonMsg)
    {
        // The ranchs are charged and the building marked available only when the reply has a
        // "result" and a skipped building is still recorded. In all cases the window closes and
        // both references are cleared.
        IJSONFieldValue result = a_rstrServerJsonMsg.node.GetField("result");
        // A second reply (skip tapped twice) finds its building done already
        if (result != null && _oSkippedBuilding != null)
        {
            _oSkippedBuilding.SetAvailable(0);
            _gameManager.UserAccount.AddRanchs(-_iBuildingSkipRanchs);
        }

        _bShowBuildingInformation = false;
        _bShowBuildingExtension = false;
        _bBuildingExtensionMoving = true;
        _oSelectedBuilding = null;
        _oSkippedBuilding = null;
    }

    public void OnAddBuilding(ref JSONInStream a_rstrServerJsonMsg)
    {
        // On error only a log line is written. In both cases the pending placement is cleared on
        // the game manager and the mission check runs.
        IJSONFieldValue errorMessage = a_rstrServerJsonMsg.node.GetField("error");
        if (errorMessage != null)
        {
            Debug.LogError("Error GUIMonRanch::OnAddBuilding");
        }
        else
        {
            int id = -1;
            a_rstrServerJsonMsg.Content("id_building", out id);

            // Only if not in map
            // Or id bldg is a decoration
            if (!_MyBuildings.ContainsKey(id) || _oSelectedBuilding.IsDecoration())
            {
                // The dummy entry is replaced by the building under the server's id, with the
                // availability from the reply and the recent-purchase flag cleared, and the map is
                // reloaded.
                _MyBuildings.Remove(_iBuildingDummyId);
                _oSelectedBuilding.SetID(id);

                int available = 59;
                a_rstrServerJsonMsg.Content("available", out available);

                _oSelectedBuilding.SetAvailable(available);
                _oSelectedBuilding.SetRecentlyPurchased(false);
                _MyBuildings.Add(id, _oSelectedBuilding);
                UpdateUserMap();
            }
        }

        _gameManager.NoBuildingToPlace();
        RecoverMission(ref a_rstrServerJsonMsg);
    }
}

/*
 * Runs the stable screen of a horse game with Unity's immediate-mode GUI. Start fetches the
 * managers, lays out fixed rects, loads the equipment, food and friend lists from the user
 * account, builds three touch-scroll bars whose delegates draw the sidebar, item and friend
 * contents, and registers six server callbacks. Each OnGUI pass draws the overlay that
 * _iScreenLevel selects: 0 none, 1 equipment, 2 relaxation, 3 training, 4 care, 5 lessons, 6 food,
 * 7 breeding; _iScreenSublevel selects the tab inside it. Buttons start server coroutines, and the
 * registered handlers apply the replies. The washing and brushing mini games share timer, progress
 * and target state across Update, LateUpdate and OnGUI.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class CGUIEcurie : MonoBehaviour
{
	#region Outside bounds variables
	/// <summary>
	/// Fetched in Start and used unchecked by every other method, so nothing here may run before
	/// Start.
	/// </summary>
	private CGameManager _gameManager;
	private CGUIManager _guiManager;
	private CServerListenerManager _serverListenerManager;
	private CLanguageManager _languageManager;
	private CCircleRecognizer _circleRecognizer;
	private CSoundManager _soundManager;
	#endregion
	
	#region Sidebar variables
	private CTouchScroll _tsSidebar;
	[SerializeField] private Texture2D m_2txtSidebar;
	#endregion
	
	#region Itembar variables
	/// <summary>
	/// Tab captions are read once in Start from wording keys; the index that SelectionGrid returns
	/// for them becomes _iScreenSublevel.
	/// </summary>
	private string[] _rgstrTabsEquipment;
	private string[] _rgstrTabsRelaxation;
	private string[] _rgstrTabsTraining;
	private CTouchScroll _tsItembar;
	/// <summary>
	/// True when the list the item bar drew last had no entries. The "no items" labels in OnGUI
	/// read it before the item bar draws in the same pass, so they show the previous pass's result.
	/// </summary>
	private bool _bEmpty;
	/// <summary>
	/// Equipment lists keyed by id, filled once in Start through ref calls on the user account;
	/// RenderInventory casts each value to CEquipment.
	/// </summary>
	private Dictionary<int, object> _InventorySeat = new Dictionary<int, object>();
	private Dictionary<int, object> _InventoryCarpet = new Dictionary<int, object>();
	private Dictionary<int, object> _InventoryMane = new Dictionary<int, object>();
	private Dictionary<int, object> _InventoryLegs = new Dictionary<int, object>();
	private Dictionary<int, object> _InventoryHead = new Dictionary<int, object>();
	private Dictionary<int, object> _InventoryBridle = new Dictionary<int, object>();
	/// <summary>
	/// Food list keyed by food id with CFood values; OnFeedHorse lowers counts or removes entries
	/// after each feed reply.
	/// </summary>
	private Dictionary<int, object> _InventoryFood = new Dictionary<int, object>();
	/// <summary>
	/// Chooses the overlay in OnGUI; sidebar buttons, close buttons and activity clicks write it,
	/// and Start seeds it from the game manager's screen level.
	/// </summary>
	private int _iScreenLevel;
	private int _iScreenSublevel;
	/// <summary>
	/// Last sublevel Update handled on the equipment screen; a difference makes it refresh the item
	/// bar scroll for the new category.
	/// </summary>
	private int _iPreviousScreenSublevel;
	/// <summary>
	/// Count last passed to UpdateItemsScroll. It guards recomputation and, in Start, decides the
	/// first _bEmpty value.
	/// </summary>
	private int _iNumberOfItems;
	/// <summary>
	/// Key into _InventoryFood of the food whose feed button was pressed last; OnFeedHorse reads it
	/// when the reply arrives, and it stays -1 until a feed button is pressed.
	/// </summary>
	private int _iSelectedFoodID = -1;
	/// <summary>
	/// Ranchs to credit once a lesson reply succeeds; DrawActivityButton sets it and OnUpdateHorse
	/// adds and then zeroes it.
	/// </summary>
	private int _iRanchsObtainedAfterActivity;
	#endregion
	
	#region Treatment variables
	/// <summary>
	/// Seconds since _fStartTime while a game runs; Update recomputes it, and OnGUI uses it for the
	/// countdown and the brush target's spin.
	/// </summary>
	private float _fTimer;
	private float _fStartTime;
	/// <summary>
	/// Progress as 0 to 100, always rederived as _fProgressValue * 100 / the game's max; reaching
	/// 100 wins in Update.
	/// </summary>
	private float _fHeartPercentage;
	/// <summary>
	/// Raw progress clamped between 0 and the active game's max.
	/// </summary>
	private float _fProgressValue;
	/// <summary>
	/// Moving target in unscaled GUI units, 94 by 94; LateUpdate moves its corner and keeps
	/// _v2TargetCenter at its middle.
	/// </summary>
	private Rect _rTarget;
	private Vector2 _v2TargetCenter;
	[SerializeField] private Texture2D m_2txtWashingTarget;
	[SerializeField] private Texture2D m_2txtBrushingTarget;
	/// <summary>
	/// Authored relative to the horse image rect _rHelper02; Start adds that rect's origin once, so
	/// afterwards they are GUI positions.
	/// </summary>
	[SerializeField] private Vector2[] _rgv2TargetCheckpoints;
	/// <summary>
	/// The treatment dialog tests these in order instructions, win, lose, so only the first one set
	/// is shown.
	/// </summary>
	private bool _bShowTreatmentInstructions;
	private bool _bShowTreatmentWin;
	private bool _bShowTreatmentLose;
	private bool _bIsBrushing;
	private bool _bIsWashing;
	/// <summary>
	/// When true, the generic window adds the account's formatted healing cooldown under the
	/// message.
	/// </summary>
	private bool _bShowingHealingCooldown;
	/// <summary>
	/// Screen-space offset subtracted from the raw touch before the washing hit tests, so the
	/// hose's hit point differs from the finger position.
	/// </summary>
	private Vector2 _vWashingFix;
	/// <summary>
	/// Offset from the shifted touch to the hose texture's corner in unscaled units.
	/// </summary>
	private Vector2 _vHoseFix;
	private string _strGenericMessage = string.Empty;
	/// <summary>
	/// "LAVAGE" selects the washing game and "BROSSAGE" the brushing game in every branch that
	/// reads this.
	/// </summary>
	private string _strTreatmentType = "LAVAGE";
	private Vector2 _v2TargetPosition = Vector2.zero;
	/// <summary>
	/// Index into _rgv2TargetCheckpoints the target is heading for; -1 means none, and LateUpdate
	/// then picks a start and a destination.
	/// </summary>
	private int _iNextCheckPoint = -1;
	/// <summary>
	/// Horse id recorded when a game starts; -1 means none, and Update cancels the game when the
	/// account's selected horse changes to another id.
	/// </summary>
	private int _iSelectedHorseForTreatment = -1;
	/// <summary>
	/// Scales the per-second lerp rate in LateUpdate together with the game's speed.
	/// </summary>
	[SerializeField] private float _fTargetSmoothFactor = 0.125f;
	/// <summary>
	/// Distance in GUI units at which the target counts as arrived and a new checkpoint is chosen.
	/// </summary>
	[SerializeField] private int _fTargetReachFactor = 20;
	#endregion
	
	#region Size and rects variables
	private int _iWidth;
	private int _iHeight;
	private Matrix4x4 _m44Backup;
	/// <summary>
	/// Layout rects are set in Start in unscaled GUI units; many are offsets inside groups or
	/// areas. _rHelper14, _rHelper22, _rHelper22_small, _rHelper32, _rHelper48, _rHelper51 and
	/// _rHelper52 are moved again per item or per frame.
	/// </summary>
	private Rect _rHelper00;
	private Rect _rHelper01;
	private Rect _rHelper02;
	private Rect _rHelper03;
	private Rect _rHelper04;
	private Rect _rHelper05;
	private Rect _rHelper05b;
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
	private Rect _rHelper26b;
	private Rect _rHelper26n;
	private Rect _rHelper27;
	private Rect _rHelper28;
	private Rect _rHelper28b;
	private Rect _rHelper28n;
	private Rect _rHelper29;
	private Rect _rHelper29b;
	private Rect _rHelper30;
	private Rect _rHelper31;
	private Rect _rHelper31b;
	private Rect _rHelper32;
	private Rect _rHelper33;
	private Rect _rHelper34;
	private Rect _rHelper35;
	private Rect _rHelper36;
	private Rect _rHelper37;
	private Rect _rHelper38n;
	private Rect _rHelper39;
	private Rect _rHelper40;
	private Rect _rHelper41;
	private Rect _rHelper42;
	private Rect _rHelper43;
	private Rect _rHelper44;
	private Rect _rHelper45;
	private Rect _rHelper46;
	private Rect _rHelper46b;
	private Rect _rHelper47;
	private Rect _rHelper48;
	private Rect _rHelper49;
	private Rect _rHelper50;
	private Rect _rHelper51;
	private Rect _rHelper52;
	private Rect _rHelper53;
	private Rect _rHelper54;
	private Rect _rHelper22_small;
	private Rect _rHelper23_small;
	private Rect _rHelper24_small;
	private Rect _rHelper25_small;
	/// <summary>
	/// Top-left point handed to the game manager's stat drawing for the selected horse.
	/// </summary>
	private Vector2 _v2StatsPosition;
	/// <summary>
	/// Where the chosen friend horse's stats are drawn; its x is moved in OnGUI depending on
	/// whether the breed confirmation shows.
	/// </summary>
	private Vector2 _v2FriendStatPosition;
	private CTouchScroll _tsFriendsBar;
	#endregion
	
	#region Horse stats variables
	[SerializeField] private Texture2D m_2txtFriendBar;
	[SerializeField] private Texture2D m_2txtEnergyIcon;
	[SerializeField] private Texture2D m_2txtMoralsIcon;
	[SerializeField] private Texture2D[] m_2txtJumpIcon;
	[SerializeField] private Texture2D[] m_2txtTrainingIcon;
	[SerializeField] private Texture2D[] m_2txtSpeedIcon;
	[SerializeField] private Texture2D[] m_2txtStaminaIcon;
	[SerializeField] private Texture2D m_2txtRanchIcon;
	#endregion
	
	#region .GUI textures variables
	[SerializeField] private Texture2D m_2txtBackground;
	[SerializeField] private Texture2D m_2txtOccluder;
	[SerializeField] private Texture2D m_2txtConfirmationWindow;
	[SerializeField] private Texture2D m_2txtTransparentWindow;
	[SerializeField] private Texture2D m_2txtTreatmentWindow;
	[SerializeField] private Texture2D m_2txtTabWindow;
	[SerializeField] private Texture2D m_2txtEmptyHeart;
	[SerializeField] private Texture2D m_2txtFullHeart;
	[SerializeField] private Texture2D m_2txtBrush;
	[SerializeField] private Texture2D m_2txtHose;
	[SerializeField] private Texture2D m_2txtCheck;
	/// <summary>
	/// One set per language; GetSidebarButton picks the set and indexes it by button 0 to 7.
	/// </summary>
	[SerializeField] private Texture2D[] _2txtSidebarButtons_FR;
	[SerializeField] private Texture2D[] _2txtSidebarButtons_EN;
	[SerializeField] private Texture2D[] _2txtSidebarButtons_DE;
	[SerializeField] private Texture2D[] _2txtSidebarButtons_ES;
	[SerializeField] private Texture2D[] _2txtSidebarButtons_IT;
	#endregion
	
	#region Breeding variables
	/// <summary>
	/// Friends keyed by id with CUser values, filled once in Start.
	/// </summary>
	private Dictionary<int, object> _Friends;
	/// <summary>
	/// Index into _HorsesToMate of the candidate on screen; the arrows wrap it at both ends.
	/// </summary>
	private int _FriendHorsesIndex;
	private bool _bShowBreedConfirmation;
	private bool _bShowGenericWindow;
	private CUser _oSelectedFriend;
	/// <summary>
	/// Candidates of the selected friend, filled by CalculateBreedingHorses after the friend's
	/// horses arrive.
	/// </summary>
	private List<object> _HorsesToMate = new List<object>();
	/// <summary>
	/// True from a friend-horses or breeding request until its reply; it hides the arrows, the mate
	/// button and the generic window's text, and blocks picking another friend.
	/// </summary>
	private bool _bIsLoading;
	/// <summary>
	/// Set when FriendbarContent meets the one ranch name it skips; a friends list holding only
	/// that entry is then treated as empty.
	/// </summary>
	private bool _bIsLenaMyFriend;
	#endregion
	
	#region Mini games variables
	/// <summary>
	/// Defaults used until OnGetMiniGamesInfo overwrites them: time limits in seconds, max as the
	/// progress cap, speed scaling the target's lerp rate, gain per second for washing and per call
	/// for brushing.
	/// </summary>
	private int _iWashingTimeLimit = 45;
	private int _iWashingMax = 80;
	private int _iWashingSpeed = 400;
	private float _fWashingGain = 0.2f;
	private int _iBrushingTimeLimit = 45;
	private int _iBrushingMax = 80;
	private int _iBrushingSpeed = 100;
	private float _fBrushingGain = 1.5f;
	#endregion
	
	#region MonoBehavior functions
	/// <summary>
	/// Lets other objects switch the overlay; OnGUI picks it up on its next pass.
	/// </summary>
	public void SetActiveScreen(int a_iScreen)
	{
		_iScreenLevel = a_iScreen;
	}
	
	/// <summary>
	/// On the equipment screen, Update notices the new tab in its next frame and refreshes the
	/// scroll.
	/// </summary>
	public void SetActiveSubScreen(int a_iScreen)
	{
		_iScreenSublevel = a_iScreen;
	}

	/// <summary>
	/// OVERRIDING TO AVOID SCROLLING ERRORS
	/// </summary>
	public void HackToFixScrollWhileInTutorial()
	{
		// Puts the item bar on the equipment frame and asks for the seat list scroll; if the seat
		// count equals _iNumberOfItems, UpdateItemsScroll leaves the limits and position alone and
		// only the frame changes.
		_tsItembar.SetFrameRect(_rHelper28b);
		UpdateItemsScroll(_InventorySeat.Count, true);
	}
	
	/// <summary>
	/// Language indexes 0 to 4 map to the five texture sets; any other index falls back to the
	/// first set.
	/// </summary>
	private Texture2D GetSidebarButton(int a_iIndex)
	{
		switch(_languageManager.GetLanguageIndex())
		{
		case 0: return _2txtSidebarButtons_FR[a_iIndex];
		case 1: return _2txtSidebarButtons_EN[a_iIndex];
		case 2: return _2txtSidebarButtons_DE[a_iIndex];
		case 3: return _2txtSidebarButtons_ES[a_iIndex];
		case 4: return _2txtSidebarButtons_IT[a_iIndex];
		default: return _2txtSidebarButtons_FR[a_iIndex];
		}
	}
	
	void Start()
	{	
		// The game and language managers come first because every later step reads through them.
		_gameManager = GameObject.Find("_game_manager").GetComponent<CGameManager>();
		
		_languageManager = GameObject.Find("_language_manager").GetComponent<CLanguageManager>();
		
		// The game manager's screen level says which overlay the scene opens on; the Boutique
		// buttons set it before leaving.
		_iScreenLevel = _gameManager.GetScreenLevel();
		
		_rgstrTabsEquipment = new string[6];
		_rgstrTabsEquipment[0] = _languageManager.GetWording("object_type_selle");
		_rgstrTabsEquipment[1] = _languageManager.GetWording("object_type_tapis");
		_rgstrTabsEquipment[2] = _languageManager.GetWording("object_type_criniere");
		_rgstrTabsEquipment[3] = _languageManager.GetWording("object_type_jambes");
		_rgstrTabsEquipment[4] = _languageManager.GetWording("object_type_tete");
		_rgstrTabsEquipment[5] = _languageManager.GetWording("object_type_bridon");
		
		_rgstrTabsTraining = new string[4];
		_rgstrTabsTraining[0] = _languageManager.GetWording("entrainement_type_vitesse");
		_rgstrTabsTraining[1] = _languageManager.GetWording("entrainement_type_endurance");
		_rgstrTabsTraining[2] = _languageManager.GetWording("entrainement_type_saut");
		_rgstrTabsTraining[3] = _languageManager.GetWording("entrainement_type_dressage");
		
		_rgstrTabsRelaxation = new string[3];
		_rgstrTabsRelaxation[0] = _languageManager.GetWording("relaxation_type_balade");
		_rgstrTabsRelaxation[1] = _languageManager.GetWording("relaxation_type_pre");
		_rgstrTabsRelaxation[2] = _languageManager.GetWording("relaxation_type_ecurie");
		
		// Friends are read once; the friends bar scroll is sized from this count below.
		_gameManager.UserAccount.GetFriends(ref _Friends);
		
		_guiManager = _gameManager.GetGUIManager();
		
		_iWidth = _guiManager.GetGUIWidth();
		_iHeight = _guiManager.GetGUIHeight();
		
		_circleRecognizer = GetComponent<CCircleRecognizer>();
		
		// Background rect from the GUI manager; the others below are built from the GUI size it
		// reports.
		_rHelper00 = _guiManager.FixBackground(0.5682f);
		_rHelper01 = new Rect(0.0f, 0.0f, (float)(_iWidth), (float)(_iHeight));
		_rHelper02 = new Rect(0.7f * _iWidth - 350.0f, 0.575f * _iHeight - 300.0f, 554.0f, 581.0f);
		_rHelper03 = new Rect(_iWidth - 100.0f, _iHeight - 100.0f, 80.0f, 80.0f);
		_rHelper04 = new Rect((0.5f * _iWidth) - 288.0f - 60.0f, (0.5f * _iHeight) - 184.0f, 576.0f, 468.0f);
		_rHelper05 = new Rect((0.5f * _iWidth) - 230.0f, (0.5f * _iHeight) - 105.0f, 460.0f, 210.0f);
		_rHelper05b = new Rect(_rHelper05.width - 64.0f, 0.0f, 64.0f, 64.0f);
		_rHelper11 = new Rect(_rHelper04.xMax, _rHelper04.y, 64.0f, 64.0f);
		_rHelper06 = new Rect(0.0f, 20.0f, _rHelper05.width, 100.0f);
		_rHelper12 = new Rect((0.5f * _rHelper05.width) - 75.0f, _rHelper05.height - 80.0f, 150.0f, 60.0f);
		_rHelper13 = new Rect(0.0f, 0.0f, 576.0f, 468.0f);
		_rHelper14 = new Rect(95.0f, 100.0f, 387.0f, 98.0f);
		_rHelper15 = new Rect(0.0f, 0.0f, 387.0f, 98.0f);
		_rHelper16 = new Rect(12.0f, 30.0f, 80.0f, 40.0f);
		_rHelper17 = new Rect(300.0f, 15.0f, 70.0f, 70.0f);
		_rHelper18 = new Rect(340.0f, 45.0f, 40.0f, 30.0f);
		_rHelper19 = new Rect(230.0f, 15.0f, 70.0f, 70.0f);
		_rHelper20 = new Rect(270.0f, 45.0f, 40.0f, 30.0f);
		_rHelper22 = new Rect(0.0f, 0.0f, 240.0f, 320.0f);
		_rHelper22_small = new Rect(0.0f, 0.0f, 180.0f, 180.0f);
		_rHelper23_small = new Rect(22.5f, 40.0f, 135.0f, 135.0f);
		_rHelper24_small = new Rect(_rHelper22_small.width - 80.0f, _rHelper22_small.height - 60.0f, 70.0f, 50.0f);
		_rHelper25_small = new Rect(0.0f, 0.0f, 180.0f, 40.0f);
		_rHelper22b = new Rect(10.0f, _rHelper22.height - 60.0f, 220.0f, 50.0f);
		_rHelper23 = new Rect(10.0f, 70.0f, 220.0f, 140.0f);
		_rHelper24 = new Rect(_rHelper22.width - 80.0f, _rHelper22.height - 120.0f, 70.0f, 50.0f);
		_rHelper25 = new Rect(20.0f, 10.0f, 200.0f, 50.0f);
		_rHelper26 = new Rect((0.5f * _iWidth) - 350.0f - 60.0f, (0.5f * _iHeight) - 235.0f + 50.0f, 700.0f, 470.0f);
		_rHelper26b = new Rect(_rHelper26.x, _rHelper26.y - 25.0f, _rHelper26.width, _rHelper26.height + 50.0f);
		_rHelper26n = new Rect(_rHelper26.x + 260.0f, _rHelper26.y, _rHelper26.width - 260.0f, _rHelper26.height + 22.0f);
		_rHelper27 = new Rect(_rHelper26.xMax, _rHelper26.y, 64.0f, 64.0f);
		_rHelper28 = new Rect(_rHelper26.x + 25.0f, _rHelper26.y + 95.0f, _rHelper26.width - 50.0f, _rHelper26.height - 105.0f);
		_rHelper28n = new Rect(_rHelper26n.x + 25.0f, _rHelper26n.y + 95.0f, _rHelper26n.width - 50.0f, _rHelper26n.height - 105.0f);
		_rHelper28b = new Rect(_rHelper28.x, _rHelper28.y + 25.0f, _rHelper28.width, _rHelper28.height);
		_rHelper29 = new Rect(_rHelper26b.x + 5.0f, _rHelper26b.y + 5.0f, _rHelper26b.width - 10.0f, 78.0f);
		_rHelper29b = new Rect(_rHelper29.x, _rHelper29.yMax + 1.0f, _rHelper29.width, 50.0f);		
		_rHelper30 = new Rect(140.0f, 10.0f, 570.0f, 57.0f);
		_rHelper31 = new Rect(160.0f, 70.0f, 570.0f, 30.0f);
		_rHelper31b = new Rect(120.0f, 70.0f, 570.0f, 30.0f);
		_rHelper32 = new Rect(5.0f, 10.0f, 80.0f, 80.0f);
		_rHelper33 = new Rect(_rHelper26.x + 25.0f, _rHelper26.y + 20.0f, 90.0f, 440.0f);
		_rHelper35 = new Rect(135.0f, 120.0f, 200.0f, 200.0f);
		_rHelper36 = new Rect(0.0f, 10.0f, 200.0f, 45.0f);
		_rHelper37 = new Rect(50.0f, 70.0f, _rHelper35.width - 100.0f, 100.0f);
		_rHelper38n = new Rect(_rHelper26n.x + 5.0f, _rHelper26n.y + 5.0f, _rHelper26n.width - 10.0f, 78.0f);
		_rHelper39 = new Rect(5.0f, 5.0f, _rHelper04.width - 10.0f, 78.0f);
		_rHelper40 = new Rect(_rHelper39.x, _rHelper39.yMax + 1.0f, _rHelper39.width, 50.0f);
		_rHelper41 = new Rect(0.0f, 105.0f, 70.0f, 70.0f);
		_rHelper42 = new Rect(40.0f, 135.0f, 40.0f, 30.0f);
		_rHelper07 = new Rect(335.0f, 340.0f, 50.0f, 50.0f);
		_rHelper08 = new Rect(617.0f, 340.0f, 50.0f, 50.0f);
		_rHelper09 = new Rect(145.0f, 380.0f, 165.0f, 60.0f);
		_rHelper10 = new Rect(285.0f, 100.0f, _rHelper31.width, _rHelper31.height);
		_rHelper21 = new Rect(275.0f, 150.0f, 340.0f, 140.0f);
		_rHelper34 = new Rect(267.0f, 350.0f, 200.0f, 90.0f);
		_rHelper43 = new Rect(482.0f, 350.0f, 200.0f, 90.0f);
		_rHelper44 = new Rect(0.5f * _rHelper26.width - 122.0f, 245.0f, 245.0f, 60.0f);
		_rHelper45 = new Rect(386.0f, 150.0f, 220.0f, 220.0f);
		_rHelper46 = new Rect(30.0f, (0.5f * _iHeight) - 155.0f, 365.0f, 410.0f);
		_rHelper46b = new Rect(0.0f, 0.0f, _rHelper46.width, _rHelper46.height);
		_rHelper47 = new Rect(77.0f, 232.0f, 220.0f, 170.0f);
		_rHelper48 = new Rect(72.0f, 388.0f, 255.0f, 160.0f);
		_rHelper49 = new Rect(168.0f, 124.0f, 145.0f, 100.0f);
		_rHelper50 = new Rect(0.0f, 0.0f, 365.0f, 79.0f);
		_rHelper51 = new Rect(51.0f, 51.0f, 103.0f, 103.0f);
		_rHelper52 = new Rect(49, 37, 652, 853);
		_rHelper53 = new Rect(_rHelper22_small.xMax - 60.0f, _rHelper22_small.y + 50.0f, 60.0f, 60.0f);
		_rHelper54 = new Rect(_rHelper26b.xMax - 113.0f, _rHelper26b.yMax - 167.0f, 275.0f, 50.0f);
		_vWashingFix = _guiManager.FixVector(new Vector2(150.0f, -120.0f));
		_vHoseFix = new Vector2(46, 38);
		
		// Shifts each checkpoint by the horse image origin so LateUpdate can lerp the target
		// directly in GUI coordinates; it runs once per Start.
		for(int i = 0; i < _rgv2TargetCheckpoints.Length; i++)
		{
			_rgv2TargetCheckpoints[i].x += _rHelper02.x;
			_rgv2TargetCheckpoints[i].y += _rHelper02.y;
		}
		
		_rTarget = new Rect(0, 0, 94, 94);
		// Centre of the 94 by 94 target, here (47, 47); LateUpdate keeps it in step as the target
		// moves.
		_v2TargetCenter = new Vector2(0.5f * _rTarget.width + _rTarget.x, 0.5f * _rTarget.height + _rTarget.y);
		
		_v2StatsPosition = new Vector2(10.0f, 0.575f * _iHeight - 264.0f);
		_v2FriendStatPosition = new Vector2(_rHelper26.x + 395.0f, _rHelper26.y + 105.0f);
		
		// 81 is the number also passed to GUI.BringWindowToFront on the breeding screen.
		_tsFriendsBar = new CTouchScroll(_rHelper33, new Rect(0, 0, 90, 440), false, true, 81, Vector2.zero);
		_tsFriendsBar.SetBackground(m_2txtFriendBar);
		_tsFriendsBar._touchscrollDelegate = FriendbarContent;
		
		// Must follow the creation of _tsFriendsBar, since it sets that bar's scroll limit.
		UpdateFriendsScroll(_Friends.Count);
		
		_gameManager.UserAccount.GetInventoryEquipementsByType("SELLE", ref _InventorySeat);
		_gameManager.UserAccount.GetInventoryEquipementsByType("TAPIS", ref _InventoryCarpet);
		_gameManager.UserAccount.GetInventoryEquipementsByType("CRINIERE", ref _InventoryMane);
		_gameManager.UserAccount.GetInventoryEquipementsByType("JAMBES", ref _InventoryLegs);
		_gameManager.UserAccount.GetInventoryEquipementsByType("TETE", ref _InventoryHead);
		_gameManager.UserAccount.GetInventoryEquipementsByType("BRIDON", ref _InventoryBridle);
		_gameManager.UserAccount.GetInventoryFood(ref _InventoryFood);
		// The item bar scroll content is 300 units longer than its frame; its delegate draws
		// whichever list the current screen needs.
		_tsItembar = new CTouchScroll(_rHelper28, new Rect(0, 0, _rHelper28.width, _rHelper28.height + 300.0f), true, false, 56, Vector2.zero);
		_tsItembar._touchscrollDelegate = ItembarContent;
				
		// Sizes the item bar for the seat tab, the first equipment tab, and records that count in
		// _iNumberOfItems.
		UpdateItemsScroll(_InventorySeat.Count, true);
		
		// First value only; RenderInventory and RenderFood rewrite it on each draw.
		_bEmpty = _iNumberOfItems > 0 ? false : true;
		
		_soundManager = _gameManager.GetSoundManager();
		_soundManager.enabled = true;
		_soundManager.PlaySound();
		
		// Sidebar frame starts 115 units down and is 230 shorter than the GUI height; its content
		// is 523 units taller than the frame.
		_tsSidebar = new CTouchScroll(new Rect(_iWidth - 125, 115.0f, 118.0f, _iHeight - 230), new Rect(0, 0, 118.0f, _iHeight - 230 + 523), false, true, 0, Vector2.zero);
		_tsSidebar.SetBackground(m_2txtSidebar);
		_tsSidebar._touchscrollDelegate = SidebarContent;
		
		_serverListenerManager = GameObject.Find("_serverListener_manager").GetComponent<CServerListenerManager>();
		
		// Each handler here is removed in OnDestroy; adding one means removing it there too.
		_serverListenerManager.AddToAllStableNotifiers(OnUpdateHorse);
		_serverListenerManager.AddToUpdateEquipementNotifier(OnUpdateHorseEquipment);
		_serverListenerManager.AddToFeedHorseNotifier(OnFeedHorse);
		_serverListenerManager.AddToGetUserHorseNotifier(OnGetFriendHorses);
		_serverListenerManager.AddToAskBreedingNotifier(OnBreed);
		_serverListenerManager.AddToGetMiniGamesInfoNotifier(OnGetMiniGamesInfo);
		
		// Asks the server for the mini game settings; the defaults stay in use until
		// OnGetMiniGamesInfo runs.
		StartCoroutine(_serverListenerManager.OnTryGetMiniGamesVariables());
		
		// Opening directly on equipment or food needs the item bar framed for that screen, as the
		// sidebar buttons do.
		if(_iScreenLevel == 1)
		{
			_tsItembar.SetFrameRect(_rHelper28b);
		}
		else if(_iScreenLevel == 6)
		{
			_tsItembar.SetFrameRect(_rHelper28n);
		}
	}
	
	/// <summary>
	/// Handles tab changes on the equipment screen, ends a running game by timeout or full
	/// progress, and cancels it if the player switches horses.
	/// </summary>
	void Update()
	{
		// The SelectionGrid in OnGUI writes the sublevel, so the refresh happens on the frame
		// after the tab is clicked.
		if(_iScreenLevel == 1 && _iScreenSublevel != _iPreviousScreenSublevel)
		{
			_soundManager.PlayClickSound();
			_tsItembar.SetFrameRect(_rHelper28b);
			switch(_iScreenSublevel)
			{
			case 0: UpdateItemsScroll(_InventorySeat.Count, true); break;
			case 1: UpdateItemsScroll(_InventoryCarpet.Count, true); break;
			case 2: UpdateItemsScroll(_InventoryMane.Count, true); break;
			case 3: UpdateItemsScroll(_InventoryLegs.Count, true); break;
			case 4: UpdateItemsScroll(_InventoryHead.Count, true); break;
			case 5: UpdateItemsScroll(_InventoryBridle.Count, true); break;
			default: break;
			}
			_iPreviousScreenSublevel = _iScreenSublevel;
		}
				
		// Stays 0 outside a game, where it is never compared.
		int iTimerLimit = 0;
		
		if(_bIsWashing || _bIsBrushing)
		{
			_guiManager.HideAccesories(true);
			
			if(_bIsWashing)
			{
				iTimerLimit = _iWashingTimeLimit;
			}
			else if(_bIsBrushing)
			{
				iTimerLimit = _iBrushingTimeLimit;
			}
			
			// Example: started at 10.0 s, now 55.2 s, limit 45 gives 45.2, which ends the game as
			// a loss.
			_fTimer = Time.time - _fStartTime;
			if(_fTimer >= iTimerLimit)
			{
				_bShowTreatmentLose = true;
				_bIsWashing = false; 
				_bIsBrushing = false;
				_circleRecognizer.DisableInput();
			}
			// Both checks run in the same frame; if both succeed, win and lose are both set and
			// the dialog shows the win because it tests win first.
			if(_fHeartPercentage >= 100.0f)
			{
				_bShowTreatmentWin = true;
				_bIsWashing = false;
				_bIsBrushing = false;
				_circleRecognizer.DisableInput();
			}
		}
		else
		{
			_guiManager.HideAccesories(false);
		}
		
		// Only ids above 0 count as a running game here, since -1 means none.
		if(_iSelectedHorseForTreatment > 0 && _iSelectedHorseForTreatment != _gameManager.UserAccount.GetSelectedHorseId())
		{
			CancelTreatment();
		}
	}
	
	/// <summary>
	/// Moves the target toward its checkpoint after Update has settled whether a game is still
	/// running.
	/// </summary>
	void LateUpdate()
	{
		if(_bIsWashing || _bIsBrushing)
		{
			// The first frame of a game snaps the target to a random checkpoint and picks a
			// different destination.
			if(_iNextCheckPoint < 0) GetNewCheckPoint(true);
			
			Vector2 v2NextCheckPoint = _rgv2TargetCheckpoints[_iNextCheckPoint];
			
			if(_bIsWashing)
			{
				// The lerp fraction per frame is 0.01 * speed * smoothing * deltaTime; with speed
				// 400, factor 0.125 and 1/60 s that is about 0.0083 of the remaining distance, so
				// the target slows as it nears.
				_v2TargetPosition = Vector2.Lerp(_v2TargetPosition, v2NextCheckPoint, 0.01f * _iWashingSpeed * _fTargetSmoothFactor * Time.deltaTime);
			}
			else if(_bIsBrushing)
			{
				_v2TargetPosition = Vector2.Lerp(_v2TargetPosition, v2NextCheckPoint, 0.01f * _iBrushingSpeed * _fTargetSmoothFactor * Time.deltaTime);
			}
			
			_rTarget.x = _v2TargetPosition.x;
			_rTarget.y = _v2TargetPosition.y;
			_v2TargetCenter.x = 0.5f * _rTarget.width + _rTarget.x;
			_v2TargetCenter.y = 0.5f * _rTarget.height + _rTarget.y;
			
			// Within the reach distance (20 by default) a new destination is chosen, so the target
			// keeps wandering between checkpoints.
			if(Vector2.Distance(_v2TargetPosition, v2NextCheckPoint) <= _fTargetReachFactor)
			{
				GetNewCheckPoint(false);
			}
		}
		else
		{		
			// Clearing the index makes the next game start from a fresh random checkpoint.
			_iNextCheckPoint = -1;
		}
	}
	
	/// <summary>
	/// Mirrors the six registrations made in Start so the server listener no longer calls into this
	/// object.
	/// </summary>
	void OnDestroy()
	{
		_serverListenerManager.RemoveFromAllStableNotifiers(OnUpdateHorse);
		_serverListenerManager.RemoveFromUpdateEquipementNotifier(OnUpdateHorseEquipment);
		_serverListenerManager.RemoveFromFeedHorseNotifier(OnFeedHorse);
		_serverListenerManager.RemoveFromGetUserHorseNotifier(OnGetFriendHorses);
		_serverListenerManager.RemoveFromAskBreedingNotifier(OnBreed);
		_serverListenerManager.RemoveFromGetMiniGamesInfoNotifier(OnGetMiniGamesInfo);
		
		
		Resources.UnloadUnusedAssets();
	}
	
	void OnGUI()
	{
		// Skin and the GUI manager's scaling are set first so every rect below is in unscaled
		// units.
		GUI.skin = _gameManager.GetGUISkin();
		
		_guiManager.FixGUIStart();
		
		GUI.DrawTexture(_rHelper00, m_2txtBackground, ScaleMode.StretchToFill, false, 0.0f);
		
		// Leaving the stable destroys the selected horse's textures before loading the main menu;
		// each overlay and dialog repeats this same button.
		if(GUI.Button(_rHelper03, _languageManager.GetWording("interface_retour"), "option_button"))
		{
			_soundManager.PlayClickSound();
			CHorse oHorseToExit = _gameManager.UserAccount.GetSelectedHorseObject();
			oHorseToExit.DestroyHorseTextures();
			_gameManager.LoadLevel("MainMenu");
		}
		
		// With no horse only the error label shows; stats, overlays, games and scroll bars are all
		// skipped.
		if(_gameManager.UserAccount.GetNumberOfHorses() == 0)
		{
			GUI.Label(_rHelper01, _languageManager.GetWording("ecurie_message_erreur_chevaux"), "dialog_error_center");
		}
		
		else
		{
			_guiManager.DrawHorseImage(_rHelper02);
			
			// During a game the heart gauge window takes the place of the stats panel.
			if(!_bIsWashing && !_bIsBrushing)
			{
				_guiManager.DrawHorseStats(_v2StatsPosition, _iScreenLevel == 0);
			}
			else
			{
				DrawTreatmentWindow();
			}
			
			// Level 0 has no overlay and shows the GUI manager's busy window; the levels below
			// each draw an occluder, the back button and a close button that returns to 0.
			if(_iScreenLevel == 0)
			{
				_guiManager.ShowBusyWindow();
			}
			else if(_iScreenLevel == 1)
			{
				GUI.DrawTexture(_rHelper01, m_2txtOccluder, ScaleMode.StretchToFill);
				if(GUI.Button(_rHelper03, _languageManager.GetWording("interface_retour"), "option_button"))
				{
					_soundManager.PlayClickSound();
					CHorse oHorseToExit = _gameManager.UserAccount.GetSelectedHorseObject();
					oHorseToExit.DestroyHorseTextures();
					_gameManager.LoadLevel("MainMenu");
				}
				if(GUI.Button(_rHelper27, string.Empty, "close_button"))
				{
					_soundManager.PlayClickSound();
					_iScreenLevel = 0;
				}
				GUI.DrawTexture(_rHelper26b, m_2txtTabWindow);		
				
				if(_bEmpty)
				{
					GUI.Label(_rHelper28, _languageManager.GetWording("ecurie_equipement_txt1"), "password_message");
				}
				
				GUI.Label(_rHelper29, _languageManager.GetWording("ecurie_label_choisissez_equipement"), "activity_title");
				// Tab index written here is handled by Update on the next frame.
				_iScreenSublevel = GUI.SelectionGrid(_rHelper29b, _iScreenSublevel, _rgstrTabsEquipment, 6, "tab_white");
				
				// The shop button is drawn rotated 90 degrees around its centre, passed through
				// FixVector like other screen points; GUI.matrix is restored right after so later
				// drawing is not rotated.
				_m44Backup = GUI.matrix;
				GUIUtility.RotateAroundPivot(90.0f, _guiManager.FixVector(_rHelper54.center));
				if(GUI.Button(_rHelper54, _languageManager.GetWording("ecurie_bt_boutique1"), "go_to_boutique"))
				{
					// The game manager's screen level travels with the scene change; 0 here for
					// equipment, 2 on the food screen.
					_gameManager.LoadLevel("Boutique");
					_gameManager.SetScreenLevel(0);
				}
				GUI.Label(_rHelper54, _languageManager.GetWording("ecurie_bt_boutique2"), "boutique");
				GUI.matrix = _m44Backup;
			}
			else if(_iScreenLevel == 2)
			{
				GUI.DrawTexture(_rHelper01, m_2txtOccluder, ScaleMode.StretchToFill);
				if(GUI.Button(_rHelper03, _languageManager.GetWording("interface_retour"), "option_button"))
				{
					_soundManager.PlayClickSound();
					CHorse oHorseToExit = _gameManager.UserAccount.GetSelectedHorseObject();
					oHorseToExit.DestroyHorseTextures();
					_gameManager.LoadLevel("MainMenu");
				}
				if(GUI.Button(_rHelper11, string.Empty, "close_button"))
				{
					_soundManager.PlayClickSound();
					_iScreenLevel = 0;
				}
				GUI.BeginGroup(_rHelper04);
					GUI.DrawTexture(_rHelper13, m_2txtTabWindow);
					GUI.Label(_rHelper39, _languageManager.GetWording("ecurie_label_choisissez_relaxation"), "activity_title");
					_iScreenSublevel = GUI.SelectionGrid(_rHelper40, _iScreenSublevel, _rgstrTabsRelaxation, 3, "tab_white");
					// Each relaxation tab shows three durations in rows 0 to 2, all with the
					// morale icon as the second bonus.
					if(_iScreenSublevel == 0)
					{
						DrawActivityButton(ActivityType.LightWalk, 0, m_2txtMoralsIcon);
						DrawActivityButton(ActivityType.NormalWalk, 1, m_2txtMoralsIcon);
						DrawActivityButton(ActivityType.LongWalk, 2, m_2txtMoralsIcon);
					}
					else if(_iScreenSublevel == 1)
					{
						DrawActivityButton(ActivityType.LightMeadow, 0, m_2txtMoralsIcon);
						DrawActivityButton(ActivityType.NormalMeadow, 1, m_2txtMoralsIcon);
						DrawActivityButton(ActivityType.LongMeadow, 2, m_2txtMoralsIcon);
					}
					else if(_iScreenSublevel == 2)
					{
						DrawActivityButton(ActivityType.LightStable, 0, m_2txtMoralsIcon);
						DrawActivityButton(ActivityType.NormalStable, 1, m_2txtMoralsIcon);
						DrawActivityButton(ActivityType.LongStable, 2, m_2txtMoralsIcon);
					}
				GUI.EndGroup();
			}
			else if(_iScreenLevel == 3)
			{
				GUI.DrawTexture(_rHelper01, m_2txtOccluder, ScaleMode.StretchToFill);
				if(GUI.Button(_rHelper03, _languageManager.GetWording("interface_retour"), "option_button"))
				{
					_soundManager.PlayClickSound();
					CHorse oHorseToExit = _gameManager.UserAccount.GetSelectedHorseObject();
					oHorseToExit.DestroyHorseTextures();
					_gameManager.LoadLevel("MainMenu");
				}
				if(GUI.Button(_rHelper11, string.Empty, "close_button"))
				{
					_soundManager.PlayClickSound();
					_iScreenLevel = 0;
				}
				GUI.BeginGroup(_rHelper04);
					GUI.DrawTexture(_rHelper13, m_2txtTabWindow);
					GUI.Label(_rHelper39, _languageManager.GetWording("ecurie_label_choisissez_entrainement"), "activity_title");
					_iScreenSublevel = GUI.SelectionGrid(_rHelper40, _iScreenSublevel, _rgstrTabsTraining, 4, "tab_white");
					if(_iScreenSublevel == 0)
					{
						// Training icons are arrays indexed by language, so each needs one entry
						// per language index.
						DrawActivityButton(ActivityType.LightSpeedTraining, 0, m_2txtSpeedIcon[_languageManager.GetLanguageIndex()]);
						DrawActivityButton(ActivityType.NormalSpeedTraining, 1, m_2txtSpeedIcon[_languageManager.GetLanguageIndex()]);
						DrawActivityButton(ActivityType.IntensifSpeedTraining, 2, m_2txtSpeedIcon[_languageManager.GetLanguageIndex()]);
					}
					else if(_iScreenSublevel == 1)
					{
						DrawActivityButton(ActivityType.LightStaminaTraining, 0, m_2txtStaminaIcon[_languageManager.GetLanguageIndex()]);
						DrawActivityButton(ActivityType.NormalStaminaTraining, 1, m_2txtStaminaIcon[_languageManager.GetLanguageIndex()]);
						DrawActivityButton(ActivityType.IntensifStaminaTraining, 2, m_2txtStaminaIcon[_languageManager.GetLanguageIndex()]);
					}
					else if(_iScreenSublevel == 2)
					{
						DrawActivityButton(ActivityType.LightJumpTraining, 0, m_2txtJumpIcon[_languageManager.GetLanguageIndex()]);
						DrawActivityButton(ActivityType.NormalJumpTraining, 1, m_2txtJumpIcon[_languageManager.GetLanguageIndex()]);
						DrawActivityButton(ActivityType.IntensifJumpTraining, 2, m_2txtJumpIcon[_languageManager.GetLanguageIndex()]);
					}
					else if(_iScreenSublevel == 3)
					{
						DrawActivityButton(ActivityType.LightTrainingTraining, 0, m_2txtTrainingIcon[_languageManager.GetLanguageIndex()]);
						DrawActivityButton(ActivityType.NormalTrainingTraining, 1, m_2txtTrainingIcon[_languageManager.GetLanguageIndex()]);
						DrawActivityButton(ActivityType.IntensifTrainingTraining, 2, m_2txtTrainingIcon[_languageManager.GetLanguageIndex()]);
					}
				GUI.EndGroup();
			}
			else if(_iScreenLevel == 4)
			{
				GUI.DrawTexture(_rHelper01, m_2txtOccluder, ScaleMode.StretchToFill);
				if(GUI.Button(_rHelper03, _languageManager.GetWording("interface_retour"), "option_button"))
				{
					_soundManager.PlayClickSound();
					CHorse oHorseToExit = _gameManager.UserAccount.GetSelectedHorseObject();
					oHorseToExit.DestroyHorseTextures();
					_gameManager.LoadLevel("MainMenu");
				}
				if(GUI.Button(_rHelper11, string.Empty, "close_button"))
				{
					_soundManager.PlayClickSound();
					_iScreenLevel = 0;
				}
				GUI.BeginGroup(_rHelper04);
					GUI.DrawTexture(_rHelper13, m_2txtTabWindow);
					GUI.Label(_rHelper39, _languageManager.GetWording("ecurie_label_choisissez_soin"), "activity_title");
					// Passing no bonus texture makes the cleaning button use its category text as
					// its label and draw no second icon.
					DrawActivityButton(ActivityType.Cleaining, 0, null);
					DrawActivityButton(ActivityType.Brushing, 1, m_2txtMoralsIcon);
				GUI.EndGroup();
			}
			else if(_iScreenLevel == 5)
			{
				GUI.DrawTexture(_rHelper01, m_2txtOccluder, ScaleMode.StretchToFill);
				if(GUI.Button(_rHelper03, _languageManager.GetWording("interface_retour"), "option_button"))
				{
					_soundManager.PlayClickSound();
					CHorse oHorseToExit = _gameManager.UserAccount.GetSelectedHorseObject();
					oHorseToExit.DestroyHorseTextures();
					_gameManager.LoadLevel("MainMenu");
				}
				if(GUI.Button(_rHelper11, string.Empty, "close_button"))
				{
					_soundManager.PlayClickSound();
					_iScreenLevel = 0;
				}
				GUI.BeginGroup(_rHelper04);
					GUI.DrawTexture(_rHelper13, m_2txtTabWindow);
					GUI.Label(_rHelper39, _languageManager.GetWording("ecurie_label_choisissez_cours"), "activity_title");
					// Lessons reuse the training tab captions; their buttons show the ranch icon,
					// and NeedAddRanchs counts their second bonus as ranchs.
					_iScreenSublevel = GUI.SelectionGrid(_rHelper40, _iScreenSublevel, _rgstrTabsTraining, 4, "tab_white");
					if(_iScreenSublevel == 0)
					{
						DrawActivityButton(ActivityType.LightSpeedLessons, 0, m_2txtRanchIcon);
						DrawActivityButton(ActivityType.NormalSpeedLessons, 1, m_2txtRanchIcon);
						DrawActivityButton(ActivityType.HardSpeedLessons, 2, m_2txtRanchIcon);
					}
					else if(_iScreenSublevel == 1)
					{
						DrawActivityButton(ActivityType.LightStaminaLessons, 0, m_2txtRanchIcon);
						DrawActivityButton(ActivityType.NormalStaminaLessons, 1, m_2txtRanchIcon);
						DrawActivityButton(ActivityType.HardStaminaLessons, 2, m_2txtRanchIcon);
					}
					else if(_iScreenSublevel == 2)
					{
						DrawActivityButton(ActivityType.LightJumpLessons, 0, m_2txtRanchIcon);
						DrawActivityButton(ActivityType.NormalJumpLessons, 1, m_2txtRanchIcon);
						DrawActivityButton(ActivityType.HardJumpLessons, 2, m_2txtRanchIcon);
					}
					else if(_iScreenSublevel == 3)
					{
						DrawActivityButton(ActivityType.LightTrainingLessons, 0, m_2txtRanchIcon);
						DrawActivityButton(ActivityType.NormalTrainingLessons, 1, m_2txtRanchIcon);
						DrawActivityButton(ActivityType.HardTrainingLessons, 2, m_2txtRanchIcon);
					}
				GUI.EndGroup();
			}
			else if(_iScreenLevel == 6)
			{
				GUI.DrawTexture(_rHelper01, m_2txtOccluder, ScaleMode.StretchToFill);
				if(GUI.Button(_rHelper03, _languageManager.GetWording("interface_retour"), "option_button"))
				{
					_soundManager.PlayClickSound();
					CHorse oHorseToExit = _gameManager.UserAccount.GetSelectedHorseObject();
					oHorseToExit.DestroyHorseTextures();
					_gameManager.LoadLevel("MainMenu");
				}
				if(GUI.Button(_rHelper27, string.Empty, "close_button"))
				{
					_soundManager.PlayClickSound();
					_iScreenLevel = 0;
				}
				GUI.DrawTexture(_rHelper26n, m_2txtTabWindow);		
				
				GUI.Label(_rHelper38n, _languageManager.GetWording("ecurie_label_choisissez_nourriture"), "activity_title");
				
				if(_bEmpty)
				{
					GUI.Label(_rHelper28n, _languageManager.GetWording("ecurie_equipement_txt1"), "password_message");
				}
				
				_m44Backup = GUI.matrix;
				GUIUtility.RotateAroundPivot(90.0f, _guiManager.FixVector(_rHelper54.center));
				if(GUI.Button(_rHelper54, _languageManager.GetWording("ecurie_bt_boutique3"), "go_to_boutique"))
				{
					_gameManager.LoadLevel("Boutique");
					_gameManager.SetScreenLevel(2);
				}
				GUI.Label(_rHelper54, _languageManager.GetWording("ecurie_bt_boutique2"), "boutique");
				GUI.matrix = _m44Backup;
			}
			else if(_iScreenLevel == 7)
			{
				// Raises the window numbered 81, the number given to the friends bar, and the top
				// bar before drawing the breeding screen.
				GUI.BringWindowToFront(81);
				_gameManager.BringTopBarToFront();
				
				GUI.DrawTexture(_rHelper01, m_2txtOccluder, ScaleMode.StretchToFill);
				if(GUI.Button(_rHelper03, _languageManager.GetWording("interface_retour"), "option_button"))
				{
					_soundManager.PlayClickSound();
					CHorse oHorseToExit = _gameManager.UserAccount.GetSelectedHorseObject();
					oHorseToExit.DestroyHorseTextures();
					_gameManager.LoadLevel("MainMenu");
				}
				if(GUI.Button(_rHelper27, string.Empty, "close_button"))
				{
					_soundManager.PlayClickSound();
					_iScreenLevel = 0;
				}
				GUI.DrawTexture(_rHelper26, m_2txtTabWindow);
				GUI.BeginGroup(_rHelper26);
				// With no friends, or only the skipped one, the screen offers a button to the
				// ranch scene instead of the breeding flow.
				if(_Friends.Count == 0 || (_Friends.Count == 1 && _bIsLenaMyFriend))
				{
					GUI.Label(_rHelper31b, _languageManager.GetWording("ecurie_saillies_txt27"));
					if(GUI.Button(_rHelper44, _languageManager.GetWording("ecurie_saillies_txt28"), "button_green"))
					{
						_gameManager.LoadLevel("MonRanch");
					}
				}
				
				else if(!_bShowBreedConfirmation)
				{
					string strSelectedHorseName = string.Empty;
					string strGenderSelected = string.Empty;
					// Name and gender of the selected horse choose the wording: when the gender
					// string equals "Etalon" the other wording keys are used, and XXX in the title
					// is replaced by the horse name.
					_gameManager.UserAccount.GetHorseName(out strSelectedHorseName);
					_gameManager.UserAccount.GetHorseGender(out strGenderSelected);
					GlobalMethods.FixCharacters(ref strSelectedHorseName, false);
					
					// VISUAL Texts
					GUI.Label(_rHelper30, (strGenderSelected.Equals("Etalon") ? 
						_languageManager.GetWording("ecurie_saillies_choisir_jument_cible") :
						_languageManager.GetWording("ecurie_saillies_choisir_etalon_cible")).Replace("XXX", strSelectedHorseName), "label_dark");
					
					GUI.Label(_rHelper31, strGenderSelected.Equals("Etalon") ? 
						_languageManager.GetWording("ecurie_saillies_choisir_jument_base") :
						_languageManager.GetWording("ecurie_saillies_choisir_etalon_base"), "label_busy_small");
					
					// A friend is chosen only through the friends bar; its ranch name and crest
					// appear in the middle panel.
					if(_oSelectedFriend != null)
					{
						GUI.DrawTexture(_rHelper35, m_2txtConfirmationWindow);
						
						GUI.BeginGroup(_rHelper35);
							string strFriendRanchName = _oSelectedFriend.GetRanchName();
							GlobalMethods.FixCharacters(ref strFriendRanchName, true);
							GUI.Label(_rHelper36, strFriendRanchName, "ranch_name_smaller");
							GUI.DrawTexture(_rHelper37, m_2txtTransparentWindow, ScaleMode.ScaleToFit);
							GUI.DrawTexture(_rHelper37, _oSelectedFriend.GetBlason(), ScaleMode.ScaleToFit);
						GUI.EndGroup();
						
						if(!_bIsLoading)
						{
							// Arrows appear only with two or more candidates. Example with 3: "<"
							// at 0 goes to 2, ">" at 2 goes to 0.
							if (_HorsesToMate.Count > 1)
							{
								if (GUI.Button(_rHelper07, "<", "navigation"))
								{
									_soundManager.PlayClickSound();
									if (_FriendHorsesIndex == 0)
									{
										_FriendHorsesIndex = _HorsesToMate.Count - 1;
									}
									else
									{
										_FriendHorsesIndex -= 1;
									}
								}
								if (GUI.Button(_rHelper08, ">", "navigation"))
								{
									_soundManager.PlayClickSound();
									if (_FriendHorsesIndex == (_HorsesToMate.Count - 1))
									{
										_FriendHorsesIndex = 0;
									}
									else
									{
										_FriendHorsesIndex += 1;
									}
								}
							}
							
							else if(_HorsesToMate.Count < 1)
							{
								GUI.Label(_rHelper45, strFriendRanchName + ":" + _languageManager.GetWording("ecurie_saillies_txt24"), "dialog_error");
							}
					
					
							// Only with a horse to mate: the confirmation shows the picked one
							if(_HorsesToMate.Count > 0 && GUI.Button(_rHelper09, _languageManager.GetWording("ecurie_saillies_bouton_accoupler"), "button_red"))
							{
								_soundManager.PlayClickSound();
								_bShowBreedConfirmation = true;
							}
						}
					}
				}
				
				else
				{
					string strMateName = string.Empty;
					string strSelectedHorseName = string.Empty;
					string strGenderSelected = string.Empty;				
					_gameManager.UserAccount.GetHorseGender(out strGenderSelected);
					_gameManager.UserAccount.GetHorseName(out strSelectedHorseName);
					GlobalMethods.FixCharacters(ref strSelectedHorseName, false);
					// Confirmation step; _FriendHorsesIndex is still valid here because
					// _HorsesToMate is cleared only when this step is left by sending the request.
					CHorse oNewMate = (CHorse)_HorsesToMate[_FriendHorsesIndex];
					
					strMateName = oNewMate.GetName();
					GlobalMethods.FixCharacters(ref strMateName, false);
					
					GUI.Label(_rHelper21, _languageManager.GetWording("ecurie_saillies_txt13"), "notification");
					GUI.Label(_rHelper30, (strGenderSelected.Equals("Etalon") ? 
						_languageManager.GetWording("ecurie_saillies_choisir_jument_cible") :
						_languageManager.GetWording("ecurie_saillies_choisir_etalon_cible")).Replace("XXX", strSelectedHorseName), "label_dark");
					
					GUI.Label(_rHelper10, string.Format("{0}" + _languageManager.GetWording("ecurie_saillies_txt21") + "{1}", strSelectedHorseName ,strMateName), 
						"label_busy_small");
					
					// Sending closes the overlay, shows the generic window in loading state and
					// starts the request; OnBreed fills in the message and clears loading.
					if(GUI.Button(_rHelper34, _languageManager.GetWording("ecurie_saillies_txt19") + strMateName.ToUpper() + _languageManager.GetWording("ecurie_saillies_txt20"), "button_update"))
					{
						_soundManager.PlayClickSound();
						_bShowBreedConfirmation = false;
						_iScreenLevel = 0;
						_bIsLoading = true;
						_bShowGenericWindow = true;
						_bShowingHealingCooldown = false;
						StartCoroutine(_serverListenerManager.OnTryAskBreeding(_gameManager.UserAccount.GetSelectedHorseId(), oNewMate.GetID()));
						
						// Selection is cleared right after the request, so the friends list starts
						// fresh next time.
						oNewMate = null;
						_HorsesToMate.Clear();
						_FriendHorsesIndex = 0;
						_oSelectedFriend = null;	
					}
					
					// Going back keeps the chosen friend and candidate.
					if(GUI.Button(_rHelper43, _languageManager.GetWording("ecurie_saillies_txt23"), "button_green"))
					{
						_soundManager.PlayClickSound();
						_bShowBreedConfirmation = false;
					}
				}
				GUI.EndGroup();
			}
			
			// Touch handling for both games reads the single-touch position and draws the tool
			// only when it is inside the horse image.
			Vector2 v2TouchPosition; Vector2 v2RotationTouch = Vector2.zero;
			if(_bIsBrushing)
			{
				_m44Backup = GUI.matrix;
				// The brushing target spins 100 degrees per second of game time around its centre;
				// the matrix is restored before the brush is drawn.
				GUIUtility.RotateAroundPivot(100.0f * _fTimer, _guiManager.FixVector(_v2TargetCenter));
				GUI.DrawTexture(_rTarget, m_2txtBrushingTarget, ScaleMode.StretchToFill);
				GUI.matrix = _m44Backup;
				
				// Only exactly one touch that is moving or held counts; brushing progress itself
				// comes through IncreaseBrush.
				if(Input.touchCount == 1)
				{
					if(Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(0).phase == TouchPhase.Stationary)
					{
						v2TouchPosition = Input.GetTouch(0).position;
						Rect rHorseImageFixed = _guiManager.FixRect(_rHelper02);
						if(rHorseImageFixed.Contains(_guiManager.ScreenToSpace(v2TouchPosition)))
						{
							v2RotationTouch = _guiManager.UnfixVector(_guiManager.ScreenToSpace(v2TouchPosition));
							_rHelper51.x = v2RotationTouch.x - 0.5f * _rHelper51.width;
							_rHelper51.y = v2RotationTouch.y - 0.5f * _rHelper51.height;
							GUI.DrawTexture(_rHelper51, m_2txtBrush, ScaleMode.StretchToFill);
						}
					}
				}
			}
			if(_bIsWashing)
			{
				GUI.DrawTexture(_rTarget, m_2txtWashingTarget, ScaleMode.StretchToFill);
				
				if(Input.touchCount == 1)
				{
					if(Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(0).phase == TouchPhase.Stationary)
					{
						v2TouchPosition = Input.GetTouch(0).position;
						
						// The offset is applied before both hit tests, so the target must lie
						// under the shifted point, not under the finger.
						v2TouchPosition -= _vWashingFix;
						
						Rect rHorseImageFixed = _guiManager.FixRect(_rHelper02);
						if(rHorseImageFixed.Contains(_guiManager.ScreenToSpace(v2TouchPosition)))
						{
							v2RotationTouch = _guiManager.UnfixVector(_guiManager.ScreenToSpace(v2TouchPosition));
							// The hose is drawn at the shifted touch minus a fixed offset in
							// unscaled units.
							_rHelper52.x = v2RotationTouch.x - _vHoseFix.x;
							_rHelper52.y = v2RotationTouch.y - _vHoseFix.y;
							GUI.DrawTexture(_rHelper52, m_2txtHose, ScaleMode.StretchToFill);
							
							// The target rect is converted the same way as the horse rect so both
							// tests compare in one space.
							Rect rTargetFixed = _guiManager.FixRect(_rTarget);
							if(rTargetFixed.Contains(_guiManager.ScreenToSpace(v2TouchPosition)))
							{
								// Progress grows by 11.25 * gain per second; with gain 0.2 that is
								// 2.25 per second, so max 80 needs about 35.6 seconds on target
								// within the 45 second limit.
								_fProgressValue = Mathf.Clamp(_fProgressValue + 11.25f * _fWashingGain * Time.deltaTime, 0.0f, _iWashingMax);
								_fHeartPercentage = _fProgressValue * 100.0f / _iWashingMax;
							}
						}
					}
				}
			}
			
			// Window ids 30 and 558 keep the generic and treatment dialogs apart; both cover the
			// full GUI rect.
			if(_bShowGenericWindow)
			{
				GUI.Window(30, _rHelper01, GUIGenericWindow, string.Empty, "flat_button");
			}
			if(_bShowTreatmentInstructions || _bShowTreatmentLose || _bShowTreatmentWin)
			{
				GUI.Window(558, _rHelper01, GUIShowTreatmentDialog, string.Empty, "flat_button");
			}
			
			// The friend horse stats sit on the right while choosing and move left on the
			// confirmation step.
			if(_iScreenLevel == 7 && !_bIsLoading && _oSelectedFriend != null)
			{
				if(!_bShowBreedConfirmation)
				{
					_v2FriendStatPosition.x = _rHelper26.x + 395.0f;
				}
				else
				{
					_v2FriendStatPosition.x = _rHelper26.x + 35.0f;
				}
				if(_HorsesToMate.Count > 0)
				{
					_guiManager.DrawHorseStats((CHorse)_HorsesToMate[_FriendHorsesIndex], _v2FriendStatPosition, 350);
				}
			}
		
			// The scroll bars are drawn after FixGUIEnd, outside the scaling set up by
			// FixGUIStart.
			_guiManager.FixGUIEnd();
			_tsSidebar.OnGUI(false);
			_tsItembar.OnGUI(false);
			// The friends bar appears only on the breeding screen with friends other than the
			// skipped one, room for a new horse and no confirmation showing; with no free horse
			// slot the screen closes with an alert, and any other screen clears the chosen friend
			// each pass.
			if(_iScreenLevel == 7)
			{
				if(_Friends.Count == 0 || (_Friends.Count == 1 && _bIsLenaMyFriend));
				else if(_gameManager.UserAccount.GetAvailableHorseSlots() <= 0)
				{
					_iScreenLevel = 0;
					_gameManager.ShowDialog(_languageManager.GetWording("ecurie_alert_saillies1"), false);
				}
				else if(!_bShowBreedConfirmation)
				{
					_tsFriendsBar.OnGUI(false);
				}
			}
			else
				_oSelectedFriend = null;


		}
	}
	#endregion
	
	
	/// <summary>
	/// Draws the heart gauge, countdown and title for the running game inside the _rHelper46 group.
	/// </summary>
	public void DrawTreatmentWindow()
	{
		GUI.BeginGroup(_rHelper46);
			GUI.DrawTexture(_rHelper47, m_2txtEmptyHeart);
			// The full heart rises as progress grows: y is 388 at 0 percent and 238 at 100
			// percent, group-local.
			_rHelper48.y = 388.0f - 1.5f * _fHeartPercentage;
			GUI.DrawTexture(_rHelper48, m_2txtFullHeart);
			GUI.DrawTexture(_rHelper46b, m_2txtTreatmentWindow, ScaleMode.StretchToFill);	
			if(_strTreatmentType == "LAVAGE")
			{
				// The cast truncates, so 44.7 seconds left shows as 44.
				GUI.Label(_rHelper49, ((int)(_iWashingTimeLimit - _fTimer)).ToString(), "ranch_name");
				string strTitle = _languageManager.GetWording("soin_type_lavage");
				GlobalMethods.FixCharacters(ref strTitle, false);
				GUI.Label(_rHelper50, strTitle, "activity_title2");
			}
			else if(_strTreatmentType == "BROSSAGE")
			{
				GUI.Label(_rHelper49, ((int)(_iBrushingTimeLimit - _fTimer)).ToString(), "ranch_name");
				string strTitle = _languageManager.GetWording("soin_type_brossage");
				GlobalMethods.FixCharacters(ref strTitle, false);
				GUI.Label(_rHelper50, strTitle, "activity_title2");
			}
		GUI.EndGroup();
	}
	
	
	/// <summary>
	/// Draws the instructions, win or lose dialog, and starts, restarts or ends a game on its
	/// buttons.
	/// </summary>
	private void GUIShowTreatmentDialog(int a_windowID)
	{
		GUI.DrawTexture(_rHelper01, m_2txtOccluder, ScaleMode.ScaleAndCrop);
		if(GUI.Button(_rHelper03, _languageManager.GetWording("interface_retour"), "option_button"))
		{
			_soundManager.PlayClickSound();
			CHorse oHorseToExit = _gameManager.UserAccount.GetSelectedHorseObject();
			oHorseToExit.DestroyHorseTextures();
			_gameManager.LoadLevel("MainMenu");
		}	
		GUI.DrawTexture(_rHelper05, m_2txtConfirmationWindow, ScaleMode.StretchToFill);
		
		GUI.BeginGroup(_rHelper05);
		if(_bShowTreatmentInstructions)
			{
			if(_strTreatmentType == "LAVAGE")
			{	
				GUI.Label(_rHelper06, _languageManager.GetWording("game1") + "\n" + _languageManager.GetWording("game1b"), "dialog_normal");
			}
			else if(_strTreatmentType == "BROSSAGE")
			{
				GUI.Label(_rHelper06, _languageManager.GetWording("game2") + "\n" + _languageManager.GetWording("game2b"), "dialog_normal");
			}
			// Start resets timer and progress and raises the game's flag; only brushing turns on
			// the circle recognizer, whose input feeds IncreaseBrush.
			if(GUI.Button(_rHelper12, _languageManager.GetWording("ecurie_bouton_commencer"), "button_green"))
			{
				_soundManager.PlayClickSound();
				_bShowTreatmentInstructions = false;
				_fStartTime = Time.time;
				_fTimer = 0.0f;
				if(_strTreatmentType == "LAVAGE")
				{
					_bIsWashing = true;
				}
				else if(_strTreatmentType == "BROSSAGE")
				{
					_bIsBrushing = true;
					_circleRecognizer.EnableInput();
				}
				_fProgressValue = 0.0f;
				_fHeartPercentage = 0.0f;
				// Recorded so Update can cancel the game if the player switches horses.
				_iSelectedHorseForTreatment = _gameManager.UserAccount.GetSelectedHorseId();
			}
			if(GUI.Button(_rHelper05b, string.Empty, "close_button"))
			{
				_soundManager.PlayClickSound();
				_bShowTreatmentInstructions = false;
			}
		}
		else if(_bShowTreatmentWin)
		{	
			GUI.Label(_rHelper06, _languageManager.GetWording("ecurie_soin"), "dialog_normal");
			// Only the win's OK reports the activity to the server, then resets every game field
			// through CancelTreatment.
			if(GUI.Button(_rHelper12, _languageManager.GetWording("interface_ok"), "button_green"))
			{
				_soundManager.PlayClickSound();
				// UPDATE HORSE SI VICTOIRE
				if(_strTreatmentType == "LAVAGE")
				{
					StartCoroutine(_serverListenerManager.OnTryUpdateActivity(_gameManager.UserAccount.GetSelectedHorseId(), ActivityType.Cleaining));
				}
				else if(_strTreatmentType == "BROSSAGE")
				{
					StartCoroutine(_serverListenerManager.OnTryUpdateActivity(_gameManager.UserAccount.GetSelectedHorseId(), ActivityType.Brushing));
				}
				CancelTreatment();
			}
		}
		else if(_bShowTreatmentLose)
		{
			GUI.Label(_rHelper06, _languageManager.GetWording("lose1") + "\n" + _languageManager.GetWording("lose2"), "dialog_normal");
			// Replay restarts the same game and keeps the recorded horse id.
			if(GUI.Button(_rHelper12, _languageManager.GetWording("ecurie_interface_rejouer"), "button_green"))
			{
				_soundManager.PlayClickSound();
				_bShowTreatmentLose = false;
				_fStartTime = Time.time;
				_fTimer = 0.0f;
				_fHeartPercentage = 0.0f;
				_fProgressValue = 0.0f;
				if(_strTreatmentType == "LAVAGE")
				{
					_bIsWashing = true;
				}
				else if(_strTreatmentType == "BROSSAGE")
				{
					_circleRecognizer.EnableInput();
					_bIsBrushing = true;
				}
			}
			// Closing the loss dialog only hides it; the game flags are already off.
			if(GUI.Button(_rHelper05b, string.Empty, "close_button"))
			{
				_soundManager.PlayClickSound();
				_bShowTreatmentLose = false;
			}
		}
		GUI.EndGroup();
	}
	
	/// <summary>
	/// Ends any game and hides its dialogs, resetting timer, progress, target and horse id, and
	/// turns off circle input.
	/// </summary>
	private void CancelTreatment()
	{
		_bIsWashing = false; 
		_bIsBrushing = false;
		_bShowTreatmentWin = false;
		_bShowTreatmentInstructions = false;
		_bShowTreatmentLose = false;
		
		_fStartTime = 0.0f;
		_fTimer = 0.0f;
		_fHeartPercentage = 0.0f;
		_fProgressValue = 0.0f;
		
		_iSelectedHorseForTreatment = -1;
		_iNextCheckPoint = -1;
		_circleRecognizer.DisableInput();
	}
	
	/// <summary>
	/// Picks a random checkpoint index. With a_bInitialize the target first jumps to that
	/// checkpoint; in every case the loop then draws again until the index differs, which needs at
	/// least two checkpoints.
	/// </summary>
	private void GetNewCheckPoint(bool a_bInitialize)
	{
		_iNextCheckPoint = UnityEngine.Random.Range(0, _rgv2TargetCheckpoints.Length);
		
		if(a_bInitialize)
		{
			_v2TargetPosition = _rgv2TargetCheckpoints[_iNextCheckPoint];
			_rTarget.x = _v2TargetPosition.x;
			_rTarget.y = _v2TargetPosition.y;
		}
		
		int iPreviousCheckPoint = _iNextCheckPoint;
		while(iPreviousCheckPoint == _iNextCheckPoint)
		{
			_iNextCheckPoint = UnityEngine.Random.Range(0, _rgv2TargetCheckpoints.Length);
		}
	}
	
	/// <summary>
	/// Generic message window used for errors, cooldowns and the breeding result; while _bIsLoading
	/// only the frame and back button show.
	/// </summary>
	void GUIGenericWindow(int a_windowID)
	{
		GUI.DrawTexture(_rHelper01, m_2txtOccluder, ScaleMode.ScaleAndCrop);
		if(GUI.Button(_rHelper03, _languageManager.GetWording("interface_retour"), "option_button"))
		{
			_soundManager.PlayClickSound();
			CHorse oHorseToExit = _gameManager.UserAccount.GetSelectedHorseObject();
			oHorseToExit.DestroyHorseTextures();
			_gameManager.LoadLevel("MainMenu");
		}
		GUI.DrawTexture(_rHelper05, m_2txtConfirmationWindow, ScaleMode.StretchToFill);
		if(!_bIsLoading)
		{
			GUI.BeginGroup(_rHelper05);
				string strHealingTimer = string.Empty;
				// The cooldown line is read live from the account, so the time shown updates each
				// pass.
				if(_bShowingHealingCooldown)
				{
					strHealingTimer = GlobalMethods.FormatTime(_gameManager.UserAccount.GetHealingCooldown());
				}
				else
				{
					strHealingTimer = string.Empty;
				}
				GUI.Label(_rHelper06, _strGenericMessage + "\n" + strHealingTimer, "dialog_normal");
				if(GUI.Button(_rHelper12, _languageManager.GetWording("interface_ok"), "button_green"))
				{
					_soundManager.PlayClickSound();
					_bShowGenericWindow = false;
				}
			GUI.EndGroup();
		}
	}
	
	/// <summary>
	/// True exactly for the twelve lesson types shown on screen level 5.
	/// </summary>
	public bool NeedAddRanchs(ActivityType a_eActivity)
	{
		if(a_eActivity == ActivityType.LightSpeedLessons || 
				   	  a_eActivity == ActivityType.NormalSpeedLessons ||
					  a_eActivity == ActivityType.HardSpeedLessons ||
					  a_eActivity == ActivityType.LightStaminaLessons ||
					  a_eActivity == ActivityType.NormalStaminaLessons ||
					  a_eActivity == ActivityType.HardStaminaLessons ||
					  a_eActivity == ActivityType.LightJumpLessons ||
					  a_eActivity == ActivityType.NormalJumpLessons ||
					  a_eActivity == ActivityType.HardJumpLessons ||
					  a_eActivity == ActivityType.LightTrainingLessons ||
					  a_eActivity == ActivityType.NormalTrainingLessons ||
					  a_eActivity == ActivityType.HardTrainingLessons)
		{
			return true;
		}
		else
		{
			return false;
		}
	}
	
	/// <summary>
	/// Draws one activity row in the current group and, on click, validates and sends it. Row y is
	/// 105 * position + 145, so rows 0, 1, 2 sit at 145, 250, 355.
	/// </summary>
	public void DrawActivityButton(ActivityType a_eActivity, int a_iButtonPosition, Texture2D a_txt2Bonus)
	{
		string strTime, strLabel, strCategory, strEnergyBonus;
		int	iMoodBonus;
		GUIStyle oStyleHelper;
		
		_gameManager.UserAccount.GetActivity(a_eActivity, out strTime, out strCategory, out strEnergyBonus, out iMoodBonus, out strLabel);
		int iEnergyBonus = 0;
		// A missing or non-numeric energy string parses to 0 and is treated as no energy cost or
		// gain.
		int.TryParse(strEnergyBonus, out iEnergyBonus);
		
		GlobalMethods.FixCharacters(ref strLabel, false);
		
		_rHelper14.y = 105.0f * a_iButtonPosition + 145.0f;
		
		GUI.BeginGroup(_rHelper14);
		
		string strNameFinal = string.Empty;
		
		// The label is the activity's label only with a bonus texture and a non-zero energy bonus;
		// otherwise its category.
		if(a_txt2Bonus != null)
		{
			strNameFinal = strLabel;
		}
		else
		{
			strNameFinal = strCategory;
		}
		if(iEnergyBonus == 0)
		{
			strNameFinal = strCategory;
		}
		GlobalMethods.FixCharacters(ref strNameFinal, false);
		
		if(GUI.Button(_rHelper15, strNameFinal, "activity_button"))
		{
			_soundManager.PlayClickSound();
			_iScreenLevel = 0;
			int iSelectedHorseId = _gameManager.UserAccount.GetSelectedHorseId();
			
			// Sent once, only when the horse has the energy and the morale the activity costs
			bool bEnough = true;
			// A negative bonus is a cost. Example: bonus -20 with energy 15 fails and shows the
			// energy message; only the first failing check writes a message.
			if(iEnergyBonus < 0 && _gameManager.UserAccount.GetHorseEnergy() < -iEnergyBonus)
			{
				bEnough = false;
				_strGenericMessage = _languageManager.GetWording("ecurie_nrj_txt1");
				_bShowGenericWindow = true;
				_bShowingHealingCooldown = false;
			}
			else if(iMoodBonus < 0 && _gameManager.UserAccount.GetHorseMorals() < -iMoodBonus)
			{
				bEnough = false;
				_strGenericMessage = _languageManager.GetWording("ecurie_message_erreur_moral");
				_bShowGenericWindow = true;
				_bShowingHealingCooldown = false;
			}
			
			// Cleaning and brushing skip the energy and morale checks and depend only on the
			// selected horse's healing cooldown being 0 or less.
			if(a_eActivity == ActivityType.Cleaining)
			{
				if(_gameManager.UserAccount.GetSelectedHorseObject().GetHealingCooldown() <= 0)
				{
					_bShowTreatmentInstructions = true;
					_strTreatmentType = "LAVAGE";
				}
				else
				{
					_bShowingHealingCooldown = true;
					_strGenericMessage = _languageManager.GetWording("ecurie_soin_notready");
					_bShowGenericWindow = true;
				}
			}
			else if(a_eActivity == ActivityType.Brushing)
			{
				if(_gameManager.UserAccount.GetSelectedHorseObject().GetHealingCooldown() <= 0)
				{
					_bShowTreatmentInstructions = true;
					_strTreatmentType = "BROSSAGE";
				}
				else
				{
					_bShowingHealingCooldown = true;
					_strGenericMessage = _languageManager.GetWording("ecurie_soin_notready");
					_bShowGenericWindow = true;
				}
			}
			else if(bEnough)
			{
				// For lessons the second bonus value is stored as ranchs to credit when the server
				// confirms; other activities store 0.
				_iRanchsObtainedAfterActivity = NeedAddRanchs(a_eActivity) ? iMoodBonus : 0;
				StartCoroutine(_serverListenerManager.OnTryUpdateActivity(iSelectedHorseId, a_eActivity));	
			}
			
		}
		GUI.Label(_rHelper16, strTime, "activity_time");
		// With an energy bonus, energy goes in the first icon slot and any second bonus in the
		// next; without one, the second bonus takes the first slot.
		if(iEnergyBonus != 0)
		{
			GUI.DrawTexture(_rHelper17, m_2txtEnergyIcon);
			GUI.Label(_rHelper18, _guiManager.FormatBonus(strEnergyBonus, out oStyleHelper), oStyleHelper);
			
			if(a_txt2Bonus != null)
			{
				GUI.DrawTexture(_rHelper19, a_txt2Bonus);
				GUI.Label(_rHelper20, _guiManager.FormatBonus(iMoodBonus.ToString(), out oStyleHelper), oStyleHelper);
			}
		}
		else if(a_txt2Bonus != null)
		{
			GUI.DrawTexture(_rHelper17, a_txt2Bonus);
			GUI.Label(_rHelper18, _guiManager.FormatBonus(iMoodBonus.ToString(), out oStyleHelper), oStyleHelper);
		}
		GUI.EndGroup();
	}
	
	/// <summary>
	/// Draws each food as a 240-wide card placed 260 units apart along x, with a feed button; it
	/// also records whether the list was empty.
	/// </summary>
	private void RenderFood()
	{
		if(_InventoryFood.Count > 0)
		{
			_bEmpty = false;
			
			int i = 0;
			GUIStyle oStyleHelper;
			
			foreach(KeyValuePair<int, object> kvpFood in _InventoryFood)
			{
				CFood oFood = (CFood) kvpFood.Value;
				
				_rHelper22.x = (_rHelper22.width + 20.0f) * i;
				GUI.Label(_rHelper22, string.Empty, "item_button");
				GUILayout.BeginArea(_rHelper22);
					string strFoodNameFix = oFood.GetName();
					GlobalMethods.FixCharacters(ref strFoodNameFix, false);
					GUI.Label(_rHelper25, strFoodNameFix, "item_name");
				
					// Cards whose thumb is null show no picture.
					if(oFood.GetThumb() != null)
					{
						GUI.Label(_rHelper23, oFood.GetThumb(), "item");
					}
						
					if(oFood.GetEnergy() > 0)
					{
						GUI.DrawTexture(_rHelper41, m_2txtEnergyIcon);
						GUI.Label(_rHelper42, _guiManager.FormatBonus(oFood.GetEnergy().ToString(), out oStyleHelper), 
							oStyleHelper);
					}
					else if(oFood.GetMoral() > 0)
					{
						GUI.DrawTexture(_rHelper41, m_2txtMoralsIcon);
						GUI.Label(_rHelper42, _guiManager.FormatBonus(oFood.GetMoral().ToString(), out oStyleHelper), 
							oStyleHelper);
					}
					// Count read from the CFood itself, which OnFeedHorse lowers.
					GUI.Label(_rHelper24, "x" + oFood.GetNb(), "item_quantity");	
					
					if(GUI.Button(_rHelper22b, _languageManager.GetWording("ecurie_nourrir"),"button_green"))
					{
						_soundManager.PlayClickSound();
						int iSelectedHorseId = _gameManager.UserAccount.GetSelectedHorseId();
						// The id is kept so OnFeedHorse can find this food when the reply arrives.
						_iSelectedFoodID = oFood.GetId();
						StartCoroutine(_serverListenerManager.OnTryFeedHorse(iSelectedHorseId, oFood.GetId()));
					}
					
				GUILayout.EndArea();
				
				i++;
			}
		}
		else
		{
			_bEmpty = true;
		}
	}
	
	/// <summary>
	/// Draws an equipment list as a two-row grid in the item bar; clicking removes an equipped item
	/// or equips an available one, then closes the overlay.
	/// </summary>
	private void RenderInventory(Dictionary<int, object> a_dictionary)
	{
		if(a_dictionary.Count > 0)
		{
			_bEmpty = false;
			
			int i = 0;
			
			foreach(KeyValuePair<int, object> kvpEquipment in a_dictionary)
			{
				CEquipment oEquipment = (CEquipment) kvpEquipment.Value;
				
				// Items fill columns top then bottom: i 0 at (0,0), 1 at (0,185), 2 at (190,0), 3
				// at (190,185).
				_rHelper22_small.x = (0.5f * _rHelper22_small.width + 5.0f) * (i - i % 2);
				_rHelper22_small.y = (_rHelper22_small.height + 5.0f) * (i % 2);
				
				// Cards outside the visible part of the bar are skipped, but i still advances so
				// the grid stays aligned.
				if(_tsItembar.IsOnScreen(_rHelper22_small, true))
				{
					// Items with no available units use the off style; clicking one that is not
					// equipped does nothing.
					if(GUI.Button(_rHelper22_small, string.Empty, oEquipment.GetAvailables() > 0 ? "item_button" : "item_button_off"))
					{
						// An equipped item is sent with -1, another item with its own id; both
						// send its French label.
						if(_gameManager.UserAccount.GetSelectedHorseObject().IsUsingEquipment(ref oEquipment))
						{
							StartCoroutine(_serverListenerManager.OnTryUpdateHorseEquipment(_gameManager.UserAccount.GetSelectedHorseId(), oEquipment.GetFrenchLabel(), -1));
							_soundManager.PlayClickSound();
							_iScreenLevel = 0;
						}
						else if(oEquipment.GetAvailables() > 0)
						{
							StartCoroutine(_serverListenerManager.OnTryUpdateHorseEquipment(_gameManager.UserAccount.GetSelectedHorseId(), oEquipment.GetFrenchLabel(), oEquipment.GetId()));
							_soundManager.PlayClickSound();
							_iScreenLevel = 0;
						}
					}
				
					GUILayout.BeginArea(_rHelper22_small);
					
						string strEquipmentNameFix = oEquipment.GetName();
						GlobalMethods.FixCharacters(ref strEquipmentNameFix, false);
						
						GUI.Label(_rHelper25_small, strEquipmentNameFix, "item_name");
						if(oEquipment.GetThumb() != null)
						{
							GUI.Label(_rHelper23_small, oEquipment.GetThumb(), "item");
						}
						GUI.Label(_rHelper24_small, oEquipment.GetAvailables() + "/" + oEquipment.GetNb(), "item_quantity");
						if(_gameManager.UserAccount.GetSelectedHorseObject().IsUsingEquipment(ref oEquipment))
						{
							GUI.Label(_rHelper53, m_2txtCheck, "flat_button");
						}
					
					GUILayout.EndArea();
				}
				
				i += 1;
			}
		}
		else
		{
			_bEmpty = true;
		}
	}
	
	/// <summary>
	/// Sets the item bar's scroll limit for a list size and puts the bar back at its start, but
	/// only when the count differs from the last one passed.
	/// </summary>
	private void UpdateItemsScroll(int a_numberOfItems, bool a_bSmall)
	{
		// Empêche de recalculer constamment alors qu'on lui fixe en continu les mêmes valeurs
		if(_iNumberOfItems != a_numberOfItems)
		{
			_iNumberOfItems = a_numberOfItems;
			
			if(a_bSmall)
			{
				// Small cards sit two per column: 11 items give 5.5, rounded away from zero to 6
				// columns, and a limit of 50 + 200 * (6 - 4) = 450.
				int iNumberOfLines = (int) Math.Round(0.5f * a_numberOfItems, 0, MidpointRounding.AwayFromZero);
				_tsItembar.SetScrollMin((int)(50.0f + (20.0f + _rHelper22_small.width) * Mathf.Clamp(iNumberOfLines - 4, 0, 10000)), 0);
			}
			else
			{
				// Food cards: 4 items give 120 + 260 * (4 - 2) = 640; two or fewer give 120.
				_tsItembar.SetScrollMin((int)(120.0f + (20.0f + _rHelper22.width) * Mathf.Clamp(a_numberOfItems - 2, 0, 10000)), 0);
			}
			
			_tsItembar.ResetPosition();
		}
	}
	
	/// <summary>
	/// Limits the friends bar to its vertical overflow: 8 friends give 10 + 90 * (8 - 5) = 280,
	/// five or fewer give 10.
	/// </summary>
	private void UpdateFriendsScroll(int a_numberOfFriends)
	{
		_tsFriendsBar.SetScrollMin(0, (int)(10.0f + (10.0f + _rHelper32.height) * Mathf.Clamp(a_numberOfFriends - 5, 0, 10000)));
		_tsFriendsBar.ResetPosition();
	}
	
	/// <summary>
	/// Draws eight sidebar buttons. Except for the food button, which allows young horses, each
	/// needs an available horse that is not young and no running game before it opens a screen.
	/// </summary>
	void SidebarContent()
	{
		if(GUILayout.Button(GetSidebarButton(0), "sidebar_icon", GUILayout.Width(98.0f), GUILayout.Height(93.0f)))
		{
			// The equipment screen reframes the item bar and sizes it for the seat tab it opens
			// on.
			if(_gameManager.UserAccount.IsHorseAvailable() && !_gameManager.UserAccount.IsHorseAColt() && !_bIsWashing && !_bIsBrushing)
			{
				_soundManager.PlayClickSound();
				_iScreenSublevel = 0;
				_iScreenLevel = 1;
				_tsItembar.SetFrameRect(_rHelper28b);
				UpdateItemsScroll(_InventorySeat.Count, true);
			}
		}

		if(GUILayout.Button(GetSidebarButton(1), "sidebar_icon", GUILayout.Width(98.0f), GUILayout.Height(93.0f)))
		{
			if(_gameManager.UserAccount.IsHorseAvailable() && !_gameManager.UserAccount.IsHorseAColt() && !_bIsWashing && !_bIsBrushing)
			{
				_soundManager.PlayClickSound();
				_iScreenSublevel = 0;
				_iScreenLevel = 2;			
			}
		}

		if(GUILayout.Button(GetSidebarButton(2), "sidebar_icon", GUILayout.Width(98.0f), GUILayout.Height(93.0f)))
		{
			if(_gameManager.UserAccount.IsHorseAvailable() && !_gameManager.UserAccount.IsHorseAColt() && !_bIsWashing && !_bIsBrushing)
			{
				_soundManager.PlayClickSound();
				_iScreenSublevel = 0;
				_iScreenLevel = 3;
			}
		}

		if(GUILayout.Button(GetSidebarButton(3), "sidebar_icon", GUILayout.Width(98.0f), GUILayout.Height(93.0f)))
		{
			if(_gameManager.UserAccount.IsHorseAvailable() && !_gameManager.UserAccount.IsHorseAColt() && !_bIsWashing && !_bIsBrushing)
			{
				_soundManager.PlayClickSound();
				_iScreenSublevel = 0;
				_iScreenLevel = 4;
			}
		}

		if(GUILayout.Button(GetSidebarButton(4), "sidebar_icon", GUILayout.Width(98.0f), GUILayout.Height(93.0f)))
		{
			if(_gameManager.UserAccount.IsHorseAvailable() && !_gameManager.UserAccount.IsHorseAColt() && !_bIsWashing && !_bIsBrushing)
			{
				_soundManager.PlayClickSound();
				_iScreenSublevel = 0;
				_iScreenLevel = 5;
			}
		}
	
		if(GUILayout.Button(GetSidebarButton(5), "sidebar_icon", GUILayout.Width(98.0f), GUILayout.Height(93.0f)))
		{
			// The food screen switches the item bar to its own frame and sizes it for the large
			// food cards.
			if(_gameManager.UserAccount.IsHorseAvailable() && !_bIsWashing && !_bIsBrushing)
			{				
				_soundManager.PlayClickSound();
				_iScreenSublevel = 0;
				_iScreenLevel = 6;	
				_tsItembar.SetFrameRect(_rHelper28n);
				UpdateItemsScroll(_InventoryFood.Count, false);
			}
		}
		
		if(GUILayout.Button(GetSidebarButton(6), "sidebar_icon", GUILayout.Width(98.0f), GUILayout.Height(93.0f)))
		{
			if(_gameManager.UserAccount.IsHorseAvailable() && !_gameManager.UserAccount.IsHorseAColt() && !_bIsWashing && !_bIsBrushing)
			{			
				// Guests get the guest window through a message to the object tagged GUIManager;
				// horses under 3 and horses with a breeding cooldown get a dialog; only the
				// remaining case opens breeding.
				if(_gameManager.UserAccount.IsGuest)
				{
					GameObject.FindGameObjectWithTag("GUIManager").SendMessage("DisplayGuestWindow", true);
				}
				else if(_gameManager.UserAccount.GetSelectedHorseObject().GetAge() < 3)
				{
					_gameManager.ShowDialog(_languageManager.GetWording("ecurie_saillies_txt25") + ",\n" + 
						_languageManager.GetWording("ecurie_saillies_txt26"), false);
				}
				else if(_gameManager.UserAccount.GetSelectedHorseObject().GetBreedingCooldown() > 0)
				{
					_gameManager.ShowDialog(_languageManager.GetWording("ecurie_saillies_txt13"), false);
				}
				else
				{
					_iScreenSublevel = 0;
					_iScreenLevel = 7;
				}
				// The click sound plays for each of those outcomes.
				_soundManager.PlayClickSound();
			}
		}
		
		if(GUILayout.Button(GetSidebarButton(7), "sidebar_icon", GUILayout.Width(98.0f), GUILayout.Height(93.0f)))
		{
			if(_gameManager.UserAccount.IsHorseAvailable() && !_gameManager.UserAccount.IsHorseAColt() && !_bIsWashing && !_bIsBrushing)
			{			
				_soundManager.PlayClickSound();
				_iScreenSublevel = 0;
				// Sets the game manager's screen level to 2 and loads the competition scene.
				_gameManager.SetScreenLevel(2);
				_gameManager.LoadLevel("Competition");
			}
		}
	}
	
	/// <summary>
	/// Item bar delegate: equipment screen draws the list for the current tab, food screen draws
	/// the food list, other screens draw nothing.
	/// </summary>
	void ItembarContent()
	{
		if(_iScreenLevel == 1)
		{
			switch(_iScreenSublevel)
			{
			case 0: RenderInventory(_InventorySeat); break;
			case 1: RenderInventory(_InventoryCarpet); break;
			case 2: RenderInventory(_InventoryMane); break;
			case 3: RenderInventory(_InventoryLegs); break;
			case 4: RenderInventory(_InventoryHead); break;
			case 5: RenderInventory(_InventoryBridle); break;
			default: break;
			}
		}
		else if(_iScreenLevel == 6)
		{
			RenderFood();
		}
	}
	
	/// <summary>
	/// Friends bar delegate; lays out friends in a column 90 units apart, skips the one excluded
	/// ranch name without leaving a gap, and marks it through _bIsLenaMyFriend.
	/// </summary>
	void FriendbarContent()
	{
		int i = 0;
		
		foreach(KeyValuePair<int, object> kvpFriend in _Friends)
		{
			CUser oFriend = (CUser) kvpFriend.Value;
			if(oFriend.GetRanchName() != "Lena")
			{
				
				// Example: the third shown friend, i 2, sits at y = 10 + 90 * 2 = 190.
				_rHelper32.y = 10.0f + (_rHelper32.height + 10.0f) * i;
				if(_tsFriendsBar.IsOnScreen(_rHelper32, false))
				{	
					string strFriendName = oFriend.GetRanchName();
					
					GlobalMethods.FixCharacters(ref strFriendName, false);
										
					if(GUI.Button(_rHelper32, new GUIContent(strFriendName, oFriend.GetBlason()), "friend_on"))
					{
						// A click counts only on a different friend while nothing loads; it clears
						// old candidates before asking the server for that friend's horses.
						if((_oSelectedFriend == null || (_oSelectedFriend != null && _oSelectedFriend.GetID() != oFriend.GetID())) && !_bIsLoading)
						{
							_FriendHorsesIndex = 0;
							_HorsesToMate.Clear();
							_soundManager.PlayClickSound();					
							_oSelectedFriend = oFriend;
							_bIsLoading = true;
							StartCoroutine(_serverListenerManager.OnTryGetUserHorses(_oSelectedFriend.GetID(), false));
						}
					}
				}
				i += 1;
			}
			else
			{
				_bIsLenaMyFriend = true;
			}
		}
	}
	
	/// <summary>
	/// Appends the friend's horses of another gender aged 3 or more to _HorsesToMate; it does not
	/// clear the list, which FriendbarContent clears before each request.
	/// </summary>
	public void CalculateBreedingHorses()
	{		
		string strCurrentHorseGender = _gameManager.UserAccount.GetSelectedHorseObject().GetGender();
		
		foreach(KeyValuePair<int, object> kvpFriendHorses in _oSelectedFriend.GetHorses())
		{
			CHorse oHorseBase = (CHorse) kvpFriendHorses.Value;
			
			if(!oHorseBase.GetGender().Equals(strCurrentHorseGender) && oHorseBase.GetAge() >= 3)
			{
				_HorsesToMate.Add(oHorseBase);
			}
		}
	}
	#region Treatment game logic
	public void IncreaseBrush(Vector2 a_v2Center)
	{
		// Brushing progress counts only when the point given is within 100 units of the target
		// centre, compared after converting both to the same space.
		if(Vector2.Distance(_guiManager.ScreenToSpace(a_v2Center), _guiManager.FixVector(_rTarget.center)) < 100)
		{
			// Each qualifying call adds the gain: 1.5 per call against max 80 takes 54 calls.
			_fProgressValue = Mathf.Clamp(_fProgressValue + _fBrushingGain, 0.0f, _iBrushingMax);
			_fHeartPercentage = _fProgressValue * 100.0f / _iBrushingMax;
		}
	}
	#endregion
	
	#region Serveur -> UI
	/// <summary>
	/// Shows up to two missions named in a reply, from the mission_activite and mission_level
	/// fields, each only if the account knows that id.
	/// </summary>
	private void RecoverMission(ref JSONInStream a_rstrServerJsonMsg)
	{
		IJSONFieldValue helper = a_rstrServerJsonMsg.node.GetField("mission_activite");
		
		//Mission
		if(helper != null)
		{
			JSONObjectFieldValue obj = ((JSONObjectFieldValue)helper);
			JSONNode node = obj.value;
			JSONInStream missionInfo = new JSONInStream(node);
			string strMissionId;
			missionInfo.Content("mis_id", out strMissionId);
			
			int iMissionId = -1;
			// A missing or non-numeric mis_id parses to 0, not -1.
			int.TryParse(strMissionId, out iMissionId);
			
			CMission currentMission = null;
			if(_gameManager.UserAccount.GetMission(ref currentMission, iMissionId))
			{
				_gameManager.ShowMission(ref currentMission);
			}
		}
		helper = a_rstrServerJsonMsg.node.GetField("mission_level");
		if(helper != null)
		{
			JSONObjectFieldValue obj = ((JSONObjectFieldValue)helper);
			JSONNode node = obj.value;
			JSONInStream missionInfo = new JSONInStream(node);
			string strMissionId;
			missionInfo.Content("mis_id", out strMissionId);
			
			int iMissionId = -1;
			int.TryParse(strMissionId, out iMissionId);
			
			CMission currentMission = null;
			if(_gameManager.UserAccount.GetMission(ref currentMission, iMissionId))
			{
				_gameManager.ShowMission(ref currentMission);
			}
		}
	}
	
	/// <summary>
	/// Applies an activity reply. Without an error it enters the horse node, shows missions,
	/// updates the horse and credits pending lesson ranchs; with an error it shows the error text.
	/// </summary>
	public void OnUpdateHorse(ref JSONInStream a_rstrServerJsonMsg)
	{		
		string strHelper = string.Empty;
		a_rstrServerJsonMsg.ContentOptional("error", ref strHelper);
		if(strHelper == string.Empty || strHelper == null)
		{
			// Reads below expect the stream positioned in the horse node.
			a_rstrServerJsonMsg.Start("horse");
			
			//recover mission
			RecoverMission(ref a_rstrServerJsonMsg);
			
			_gameManager.UserAccount.UpdateHorseActivity(ref a_rstrServerJsonMsg);
					
			// Ranchs are credited only on success and cleared after, so a later activity cannot
			// credit them twice.
			_gameManager.UserAccount.AddRanchs(_iRanchsObtainedAfterActivity);
			_iRanchsObtainedAfterActivity = 0;
		}
		else
		{
			GlobalMethods.FixCharacters(ref strHelper, false);
			_strGenericMessage = strHelper;
			_bShowGenericWindow = true;
			_bShowingHealingCooldown = false;
		}
	}
	
	/// <summary>
	/// Applies an equipment change only when result is 1; other results are ignored.
	/// </summary>
	public void OnUpdateHorseEquipment(ref JSONInStream a_rstrServerJsonMsg)
	{
		int iHelper = 0;
		a_rstrServerJsonMsg.Content("result", out iHelper);
		if(iHelper == 1)
		{
			_gameManager.UserAccount.UpdateHorseEquipment(ref a_rstrServerJsonMsg);
		}
	}
	
	/// <summary>
	/// Applies a feed reply to the horse and then decrements the food whose button was pressed
	/// last.
	/// </summary>
	public void OnFeedHorse(ref JSONInStream a_rstrServerJsonMsg)
	{
		a_rstrServerJsonMsg.Start("horse");
			
		_gameManager.UserAccount.UpdateHorseActivity(ref a_rstrServerJsonMsg);
		// Looks up the food by the id saved in RenderFood; this reply must match the latest feed
		// click.
		CFood oFood = (CFood) _InventoryFood[_iSelectedFoodID];
			
		// The food with id 171 is counted through the account's food total instead of its own
		// count; at zero or below, the scroll shrinks by one while the entry stays in the
		// dictionary.
		if(oFood.GetId() == 171)
		{
			_gameManager.UserAccount.UpdateFood(_gameManager.UserAccount.GetFood() - 1);
			if(_gameManager.UserAccount.GetFood() <= 0)
			{
				UpdateItemsScroll(_InventoryFood.Count - 1, false);
			}
		}
		else
		{
			int iNb = oFood.GetNb();
			if(iNb > 1)
			{	oFood.SetNb(iNb - 1);}
			else// Si on avait la dernière d'un équipement on remet à jour l'affichage de l'inventaire afin de supprimer ce qui vient de se passer
			{
				_InventoryFood.Remove(_iSelectedFoodID);
				UpdateItemsScroll(_InventoryFood.Count, false);
			}
		}
	}
	
	/// <summary>
	/// Sets the generic window message from the result and clears loading so the window shows it.
	/// </summary>
	public void OnBreed(ref JSONInStream a_rstrServerJsonMsg)
	{
		int iHelper = 0;
		a_rstrServerJsonMsg.Content("result", out iHelper);
		if(iHelper == 1)
		{
			_strGenericMessage = _languageManager.GetWording("ecurie_saillies_txt29");
		}
		else
		{
			_strGenericMessage = _languageManager.GetWording("ecurie_message_erreur_serveur");
		}
		// The window was opened in loading state when the request was sent.
		_bIsLoading = false;
	}
	
	/// <summary>
	/// Fills the breeding candidates for the chosen friend.
	/// </summary>
	public void OnGetFriendHorses(ref JSONInStream a_rstrServerJsonMsg)
	{
		if(_oSelectedFriend == null)
		{	// the breeding screen was left before the reply
			_bIsLoading = false;
			return;
		}
		//Reset Horses
		_oSelectedFriend.ResetUserDictionaries();
		
		// Horses are rebuilt from the reply and loading is cleared before candidates are computed
		// from the fresh list.
		_oSelectedFriend.RecoverHorses(ref a_rstrServerJsonMsg, HorseRecoveringSource.OfFriendForBreed, -1);
		_bIsLoading = false;
		
		CalculateBreedingHorses();
	}
	
	/// <summary>
	/// Replaces the mini game settings from the result node: game1 values go to brushing, game2
	/// values to washing.
	/// </summary>
	public void OnGetMiniGamesInfo( ref JSONInStream a_rstrServerJsonMsg)
	{
		int iHelper = -1;
		float fHelper = 0.0f;
		
		a_rstrServerJsonMsg.Start("result");
		
		// Each value is read in a fixed order within the result node, which End leaves at the end.
		a_rstrServerJsonMsg.Content("game1Time", out iHelper);
		_iBrushingTimeLimit = iHelper;
		a_rstrServerJsonMsg.Content("game1jaugeMax", out iHelper);
		_iBrushingMax = iHelper;
		a_rstrServerJsonMsg.Content("game1speed", out iHelper);
		_iBrushingSpeed = iHelper;
		a_rstrServerJsonMsg.Content("game1jaugeGain", out fHelper);
		_fBrushingGain = fHelper;
		
		a_rstrServerJsonMsg.Content("game2Time", out iHelper);
		_iWashingTimeLimit = iHelper;
		a_rstrServerJsonMsg.Content("game2jaugeMax", out iHelper);
		_iWashingMax = iHelper;
		a_rstrServerJsonMsg.Content("game2speed", out iHelper);
		_iWashingSpeed = iHelper;
		a_rstrServerJsonMsg.Content("game2jaugeGain", out fHelper);
		_fWashingGain = fHelper;
		
		a_rstrServerJsonMsg.End();
	}
	#endregion
}

/*
 * Runs the in-game shop screen. Start loads the shop catalogue and the player's inventory from the
 * account once; the screen then draws one of five sections chosen from a sidebar and drives a buy
 * flow through modal popups. The integer _iScreenLevel picks the section (0 equipment with seven
 * tabs, 1 horses, 2 food, 3 buildings, 4 decorations) and is shared by OnGUI, Update and the
 * scroll delegates. A buy button stores the item id, type, name and an affordability flag, and the
 * confirmation popup then starts a server coroutine. The server listener later calls OnBuy or
 * OnBuyHorse, which update local inventory and currency, remove or copy shop entries, and open the
 * result popup.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class CGUIBoutique : MonoBehaviour
{
	/// <summary>
	/// Per-type equipment counts filled in Start, indexed like the tabs: 0 selle, 1 tapis, 2
	/// criniere, 3 jambes, 4 tete, 5 bridon. Update reads the entry for the current tab to size the
	/// item bar.
	/// </summary>
	private int[] _iNumberOfEquipment = new int[6];

	private CGameManager _gameManager;
	private CGUIManager _guiManager;
	private CServerListenerManager _serverListenerManager;
	private CAssetLoadingManager _assetLoadingManager;

	private CLanguageManager _languageManager;

	/// <summary>
	/// Shop catalogue keyed by item id, filled through the account getters in Start; the object
	/// values are cast to CHorse, CEquipment or CFood where they are read.
	/// </summary>
	private Dictionary<int, object> _ShopHorses = new Dictionary<int, object>();
	private Dictionary<int, object> _ShopEquipment = new Dictionary<int, object>();
	private Dictionary<int, object> _ShopFood = new Dictionary<int, object>();
	private Dictionary<int, CBuilding> _ShopBuildings = new Dictionary<int, CBuilding>();
	private Dictionary<int, CBuilding> _ShopDecorations = new Dictionary<int, CBuilding>();
	/// <summary>
	/// Subset of _ShopEquipment whose items report IsPromotion. It is listed on the promo tab
	/// (sublevel 6) and sizes the item bar for that tab.
	/// </summary>
	private Dictionary<int, object> _EquipmentPromotion = new Dictionary<int, object>();

	/// <summary>
	/// Owned items, filled in Start; after a successful purchase OnBuy adds to _InventoryFood and
	/// _InventoryEquipment, and passes _InventoryEquipmentByType by ref to the account's per-type
	/// lookup.
	/// </summary>
	private Dictionary<int, object> _InventoryEquipment = new Dictionary<int, object>();
	private Dictionary<int, object> _InventoryEquipmentByType = new Dictionary<int, object>();
	private Dictionary<int, object> _InventoryFood = new Dictionary<int, object>();
	private Dictionary<int, CBuilding> _InventoryBuildings = new Dictionary<int, CBuilding>();
	private Dictionary<int, object> _InventoryTrophies = new Dictionary<int, object>();
	private Dictionary<int, object> _InventoryCollections = new Dictionary<int, object>();

	private Dictionary<int, object> _Horses = new Dictionary<int, object>();

	/// <summary>
	/// _tsSidebar holds the section buttons, _tsItembar the horizontal item cards and
	/// _tsHorsesOnSale the vertical horse grid; each one draws through a delegate set in Start.
	/// </summary>
	private CTouchScroll _tsSidebar;
	[SerializeField] private Texture2D m_2txtSidebar;
	private CTouchScroll _tsItembar;
	private CTouchScroll _tsHorsesOnSale;

	private CSoundManager _soundManager;

	[SerializeField] private Texture2D m_2txtBackground;
	[SerializeField] private Texture2D m_2txtOccluder;
	/// <summary>
	/// GUI reference size from the GUI manager; most layout rects built in Start are placed
	/// relative to it.
	/// </summary>
	private int _iWidth;
	private int _iHeight;

	[SerializeField] private Texture2D m_2txtTransparentWindow;
	[SerializeField] private Texture2D[] m_2txtCorner;
	[SerializeField] private Texture2D m_2txtConfirmationWindow;
	[SerializeField] private Texture2D m_2txtItemWindow;
	[SerializeField] private Texture2D[] m_2txtItemPromoWindow;
	[SerializeField] private Texture2D m_2txtRanchIcon;
	[SerializeField] private Texture2D m_2txtCreditIcon;
	[SerializeField] private Texture2D m_2txtEnergyIcon;
	[SerializeField] private Texture2D m_2txtMoralsIcon;
	[SerializeField] private Texture2D[] m_2txtBuyButton_Ranchs;
	[SerializeField] private Texture2D[] m_2txtBuyButton_Credits;
	
	/// <summary>
	/// Layout rects built once in Start. Several are group-relative positions inside the
	/// confirmation window (_rHelper16) or an item card (_rHelper06), and _rHelper06.x is rewritten
	/// for every card drawn.
	/// </summary>
	private Rect _rHelper00;
	private Rect _rHelper01;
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
	private Rect _rHelper15b;
	private Rect _rHelper16;
	private Rect _rHelper17;
	private Rect _rHelper18;
	private Rect _rHelper19;
	private Rect _rHelper20;
	private Vector2 _v2Helper01;
	/// <summary>
	/// One GUIContent reused for every price button; its text and icon are overwritten before each
	/// button is drawn.
	/// </summary>
	private GUIContent _gcHelper;

	[SerializeField] private Texture2D[] _2txtSidebarButtons_FR;
	[SerializeField] private Texture2D[] _2txtSidebarButtons_EN;
	[SerializeField] private Texture2D[] _2txtSidebarButtons_DE;
	[SerializeField] private Texture2D[] _2txtSidebarButtons_ES;
	[SerializeField] private Texture2D[] _2txtSidebarButtons_IT;

	/// <summary>
	/// Picks the sidebar button texture for the current language. Indexes 0..4 map to the FR, EN,
	/// DE, ES and IT arrays, and any other index falls back to the FR array. Each array needs at
	/// least five entries, since SidebarContent asks for 0..4.
	/// </summary>
	private Texture2D GetSidebarButton(int a_iIndex)
	{
		switch (_languageManager.GetLanguageIndex())
		{
			case 0:
				return _2txtSidebarButtons_FR[a_iIndex];

			case 1:
				return _2txtSidebarButtons_EN[a_iIndex];

			case 2:
				return _2txtSidebarButtons_DE[a_iIndex];

			case 3:
				return _2txtSidebarButtons_ES[a_iIndex];

			case 4:
				return _2txtSidebarButtons_IT[a_iIndex];

			default:
				return _2txtSidebarButtons_FR[a_iIndex];
		}
	}

	/// <summary>
	/// Resolves the managers by scene object name, then builds the tab labels, layout rects, scroll
	/// views and local catalogue copies. The language manager must be found before the tab wording
	/// is read, and the dictionaries must be filled before the horse icon array and equipment
	/// counts are sized from them.
	/// </summary>
	void Start()
	{
		_gameManager = GameObject.Find("_game_manager").GetComponent<CGameManager>();
		_assetLoadingManager = GameObject.Find("_assetLoading_manager").GetComponent<CAssetLoadingManager>();
		_languageManager = GameObject.Find("_language_manager").GetComponent<CLanguageManager>();
		
		// Tab captions in the order the equipment selection grid shows them. The index the grid
		// returns (0..6) is matched to this order by RenderShopEquipment and _iNumberOfEquipment,
		// with promo last as sublevel 6.
		_rgstrTabs = new Dictionary<string, string>();
		_rgstrTabs.Add("selle", _languageManager.GetWording("object_type_selle"));
		_rgstrTabs.Add("tapis", _languageManager.GetWording("object_type_tapis"));
		_rgstrTabs.Add("criniere", _languageManager.GetWording("object_type_criniere"));
		_rgstrTabs.Add("jambes", _languageManager.GetWording("object_type_jambes"));
		_rgstrTabs.Add("tete", _languageManager.GetWording("object_type_tete"));
		_rgstrTabs.Add("bridon", _languageManager.GetWording("object_type_bridon"));
		_rgstrTabs.Add("promo", _languageManager.GetWording("object_type_promo"));
		
		// The starting section is read from the game manager rather than fixed at 0, and the title
		// and item count below depend on it.
		_iScreenLevel = _gameManager.GetScreenLevel();

		_guiManager = _gameManager.GetGUIManager();
		_iWidth = _guiManager.GetGUIWidth();
		_iHeight = _guiManager.GetGUIHeight();

		_soundManager=_gameManager.GetSoundManager();
		_soundManager.enabled=true;
		_soundManager.PlaySound();

		_serverListenerManager = GameObject.Find("_serverListener_manager").GetComponent<CServerListenerManager>();

		// Registers the server reply handlers; OnDestroy removes the same two delegates.
		_serverListenerManager.AddToBuyNotifier(OnBuy);
		_serverListenerManager.AddToBuyHorseNotifier(OnBuyHorse);

		// The background rect comes from FixBackground with 0.555. _rHelper01 covers the whole GUI
		// and is the full-screen rect of every popup window.
		_rHelper00 = _guiManager.FixBackground(0.555f);
		_rHelper01 = new Rect(0, 0, _iWidth, _iHeight);
		_rHelper02 = new Rect(_iWidth - 100, _iHeight - 100, 80, 80);
		// Main panel of 796x460, offset 448 left and 180 above the GUI centre; _rHelper05 and
		// _rHelper04 are drawn inside it as a group.
		_rHelper03 = new Rect((0.5f * _iWidth) - 448, (0.5f * _iHeight) - 180, 796, 460);
		_rHelper04 = new Rect(0, 0, 185, 139);
		_rHelper05 = new Rect(210, 30, 500, 50);
		_rHelper06 = new Rect(0, 0, 240, 320);
		_rHelper07 = new Rect(10, 50, 220, 200); // 220
		// Item card of 240x320. The price button sits 60 above its bottom (y 260), the thumbnail
		// is at y 50 and the name is at the top.
		_rHelper08 = new Rect(10, _rHelper06.height - 60, 220, 50); // Y : 60
		_rHelper09 = new Rect(20, 10, 200, 50);
		_rHelper10 = new Rect(150, 150, 70, 70);
		_rHelper11 = new Rect(190, 180, 40, 30);
		// Horse area starting 40 right of and 60 below the panel corner, 730 wide by 1330 tall.
		_rHelper12 = new Rect(_rHelper03.x + 40, _rHelper03.y + 60, 740 - 10, 1467 - 137);
		_rHelper13 = new Rect(0, 0, 136, 330);
		_rHelper14 = new Rect(430, 0, 300, 300);
		_rHelper15 = new Rect(383, 300, 170, 65);
		_rHelper15b = new Rect(559, 300, 170, 65);
		// Confirmation window of 460x210 centred on the GUI: x = width/2 − 230 and y = height/2 −
		// 105, because 210/2 is integer division. _rHelper17 is its message area, _rHelper18 its
		// centred OK button at (155, 130), and _rHelper19 a 64x64 close button just outside its
		// top-right corner.
		_rHelper16 = new Rect(0.5f * _iWidth - 230, 0.5f * _iHeight - 210 / 2, 460, 210);
		_rHelper17 = new Rect(20, 20, _rHelper16.width - 40, 100);
		_rHelper18 = new Rect(_rHelper16.width * 0.5f - 75, _rHelper16.height - 80, 150, 60);
		_rHelper19 = new Rect(_rHelper16.xMax, _rHelper16.y, 64.0f, 64.0f); // UX : fixe la taille
		// Equipment tab grid, 250x100, in the panel's top-right corner.
		_rHelper20 = new Rect(_rHelper03.xMax - 260, _rHelper03.y + 10, 250, 100);
		// Position passed to DrawHorseStats for the selected horse.
		_v2Helper01 = new Vector2(0.5f * _iWidth - 252, 0.5f * _iHeight - 90);

		_gcHelper = new GUIContent("", m_2txtOccluder);
		
		// The account copies its data into these dictionaries through ref parameters, and every
		// later count and lookup in this class works on these copies.
		_gameManager.UserAccount.GetShopHorses(ref _ShopHorses);
		_gameManager.UserAccount.GetShopEquipment(ref _ShopEquipment);
		_gameManager.UserAccount.GetShopFood(ref _ShopFood);
		_gameManager.UserAccount.GetShopBuildings(ref _ShopBuildings);
		_gameManager.UserAccount.GetShopDecorations(ref _ShopDecorations);

		_gameManager.UserAccount.GetInventoryEquipment(ref _InventoryEquipment);
		_gameManager.UserAccount.GetInventoryFood(ref _InventoryFood);
		_gameManager.UserAccount.GetBuildings(ref _InventoryBuildings);
		_gameManager.UserAccount.GetInventoryTrophies(ref _InventoryTrophies);
		_gameManager.UserAccount.GetInventoryCollections(ref _InventoryCollections);
		_gameManager.UserAccount.GetHorses(ref _Horses);
		
		// Vertical sidebar, 118 wide, on the right; its content is 181 taller than the view so
		// that it can scroll.
		_tsSidebar=new CTouchScroll(new Rect(_iWidth-125,115, 118, _iHeight-230), new Rect(0,0, 118, _iHeight-230+181), false, true, 0, Vector2.zero);
		_tsSidebar.SetBackground(m_2txtSidebar);
		_tsSidebar._touchscrollDelegate=SidebarContent;

		// Horizontal item bar, 716 wide; UpdateNumberOfItems later sets how far it can scroll.
		_tsItembar=new CTouchScroll(new Rect(0.5f * _iWidth - 408, 0.5f * _iHeight - 70, 716, 330), new Rect(0.5f * _iWidth - 408, 0.5f * _iHeight - 70, 1016, 330), true, false, 14, Vector2.zero);
		_tsItembar._touchscrollDelegate=RenderItembar;

		// Horse list view, 700 wide; UpdateHorsesOnSaleHeight sets its vertical scroll range from
		// the horse count.
		_tsHorsesOnSale = new CTouchScroll(new Rect(_rHelper12.x, _rHelper12.y + 50, 140 * 5, 330 - 1), new Rect(0, 0, 150, 330 - 1), false, true, 135, Vector2.zero);
		_tsHorsesOnSale._touchscrollDelegate = TouchscrollContent;
        UpdateHorsesOnSaleHeight(_ShopHorses.Count); 
        
		//* Horses that are on sale
		_rg2txtHorseIcon = new Texture2D[_ShopHorses.Count];
		// One grid icon per shop horse. Every cell gets the same texture, so the grid only needs
		// the array length to match _ShopHorses.Count.
		for (int ii = 0; ii < _ShopHorses.Count; ++ii)
		{
			_rg2txtHorseIcon[ii] = _2txtHorseIcon;
		}

		// Counts each equipment type by its French label and collects the promotions. A label
		// outside the six is not counted but can still be a promotion.
		foreach (KeyValuePair<int, object> kvp in _ShopEquipment)
		{
			CEquipment o = (CEquipment)kvp.Value;
			switch (o.GetFrenchLabel())
			{
				case "selle":
					_iNumberOfEquipment[0]++;
					break;
				case "tapis":
					_iNumberOfEquipment[1]++;
					break;
				case "criniere":
					_iNumberOfEquipment[2]++;
					break;
				case "jambes":
					_iNumberOfEquipment[3]++;
					break;
				case "tete":
					_iNumberOfEquipment[4]++;
					break;
				case "bridon":
					_iNumberOfEquipment[5]++;
					break;
			}

			if (o.IsPromotion())
			{
				_EquipmentPromotion.Add(kvp.Key, o);
			}
		}

		// The title's singular or plural form follows the saddle count, because tab 0 is the one
		// shown first.
		if (_iNumberOfEquipment[0] == 1)
			_strTitle = _languageManager.GetWording("boutique3"); //"Objet";
		else
			_strTitle = _languageManager.GetWording("boutique4"); // "Objets";

		// On the food section the title and item count come from the food catalogue instead.
		if (_iScreenLevel == 2)
		{
			if (_ShopFood.Count == 1)
				_strTitle = _languageManager.GetWording("boutique5"); // "Aliment";
			else
				_strTitle = _languageManager.GetWording("boutique6"); // "Aliments";

			UpdateNumberOfItems(_ShopFood.Count);
		}
		else
		{
			UpdateNumberOfItems(_iNumberOfEquipment[0]);
		}

		// Shows a cached ad interstitial when one is ready; nothing is requested here.
		if (ChartboostAndroid.hasCachedInterstitial(CBLocation.MainMenu))
		{
			ChartboostAndroid.showInterstitial(CBLocation.MainMenu);
		}
	}

	/// <summary>
	/// Runs after the previous frame's OnGUI may have changed a selection. On the horse section it
	/// plays a click when the selected horse index changes. On the equipment section a tab change
	/// plays a click, sizes the item bar for that tab and scrolls it back to the start.
	/// </summary>
	void Update()
	{
		if (_iScreenLevel == 1)
		{
			if (_iPreviousSelectedHorse != _iSelectedHorse)
			{
				_soundManager.PlayClickSound();
				_iPreviousSelectedHorse = _iSelectedHorse;
			}
		}
		else if (_iScreenLevel == 0)
		{
			if (_iScreenSublevel != _iPreviousScreenSublevel)
			{
				_soundManager.PlayClickSound();
				// Tabs 0..5 use their counted type, and tab 6 is the promo tab sized from the
				// promotion list. Example: switching to tab 6 with 4 promotions sets the scroll
				// minimum to 50 + 260 × 1 = 310.
				if (_iScreenSublevel < 6)
					UpdateNumberOfItems(_iNumberOfEquipment[_iScreenSublevel]);
				else
					UpdateNumberOfItems(_EquipmentPromotion.Count);
				_tsItembar.ResetPosition();
				_iPreviousScreenSublevel = _iScreenSublevel;
			}
		}
	}
	
	/// <summary>
	/// Draws the whole screen on each GUI event: background, panel and title, the horse view on
	/// section 1, the tabs on section 0, the back button and any open popup. The three scroll views
	/// are drawn last, after FixGUIEnd.
	/// </summary>
	void OnGUI()
	{
		GUI.skin = _gameManager.GetGUISkin();

		_guiManager.FixGUIStart();
		
		GUI.DrawTexture(_rHelper00, m_2txtBackground, ScaleMode.StretchToFill, false, 0f);
		//MESSAGE
		GUI.DrawTexture(_rHelper03, m_2txtTransparentWindow, ScaleMode.StretchToFill);
		//TITLE
		GUI.BeginGroup(_rHelper03);
		// The title shows the stored item count, then a space, then the singular or plural
		// wording.
		GUI.Label(_rHelper05, _iNumberOfItems + " " + _strTitle, "label_dark");
		GUI.DrawTexture(_rHelper04, m_2txtCorner[_languageManager.GetLanguageIndex()]);
		GUI.EndGroup();
		
		if (_iScreenLevel == 1 && _ShopHorses.Count > 0)
		{
			// SHOW ICONS HORSES
			GUI.BeginGroup(_rHelper12, "", "flat_button");
			
			// Null after Start or after a horse is bought; it falls back to the first shop horse
			// so that the image, stats and buy buttons have a horse to show.
			if (_SelectedHorse == null)
				_SelectedHorse = (CHorse)_ShopHorses.Values.ElementAt(0);

			_guiManager.DrawHorseImage(_SelectedHorse, _rHelper14);

			GUI.DrawTexture(_rHelper15, m_2txtBuyButton_Ranchs[_languageManager.GetLanguageIndex()]);
			// A click only counts while neither the result popup nor the horse confirmation is
			// open. It records ranchs as the currency and the ranch price, which OnBuyHorse
			// deducts once the server accepts.
			if(GUI.Button(_rHelper15, _SelectedHorse.GetRanchs(), "button_buyhorse_ranchs") && !_bShowPurchase && !_bShowBuyHorseConfirmation)
			{
				_bEnoughMoney = false;
				if (_gameManager.UserAccount.GetRanchs() >= _SelectedHorse.GetRanchsInt())
					_bEnoughMoney = true;

				_strCurrency = "ranch";
				_bShowBuyHorseConfirmation = true;
				_iPurchasedObjectID = _SelectedHorse.GetID();
				_iPriceOfHorse = _SelectedHorse.GetRanchsInt();
				_strPurchasedObjectName = _SelectedHorse.GetName();

				GlobalMethods.FixCharacters(ref _strPurchasedObjectName, false);

				_eInventory = InventoryItemType.Horses;
			}

			GUI.DrawTexture(_rHelper15b, m_2txtBuyButton_Credits[_languageManager.GetLanguageIndex()]);
			// Same as the ranch button but for credits; the currency "credits" is sent to the
			// server and selects AddCredits in OnBuyHorse.
			if(GUI.Button(_rHelper15b, _SelectedHorse.GetCredits(), "button_buyhorse_credits") && !_bShowPurchase && !_bShowBuyHorseConfirmation)
			{
				_bEnoughMoney = false;
				if (_gameManager.UserAccount.GetCredits() >= _SelectedHorse.GetCreditsInt())
					_bEnoughMoney = true;

				_strCurrency = "credits";
				_bShowBuyHorseConfirmation = true;
				_iPurchasedObjectID = _SelectedHorse.GetID();
				_iPriceOfHorse = _SelectedHorse.GetCreditsInt();
				_strPurchasedObjectName = _SelectedHorse.GetName();

				GlobalMethods.FixCharacters(ref _strPurchasedObjectName, false);
			
				_eInventory = InventoryItemType.Horses; //BOUGHT FROM SHOP
			}
			GUI.EndGroup();

			_guiManager.DrawHorseStats(_SelectedHorse, _v2Helper01, 350);
		}

		if (_iScreenLevel == 0)
		{
			// Only the equipment section has tabs. The grid writes the new index straight into
			// _iScreenSublevel, and Update reacts to the change on the next frame.
			_iScreenSublevel = GUI.SelectionGrid(_rHelper20, _iScreenSublevel, _rgstrTabs.Values.ToArray(), 3, "tab_white");
		}

		//	BACK BUTTON
		if(GUI.Button(_rHelper02, _languageManager.GetWording("interface_retour"), "option_button") && !_bShowPurchase && !_bShowConfirmation) {
			// Reached only while neither the item confirmation nor the result popup is open; those
			// popups draw their own back button, which is not blocked.
			_soundManager.PlayClickSound();
			_gameManager.LoadLevel("MainMenu");
		}

		// Each popup is a full-screen window with its own id, and its callback draws the occluder
		// and its buttons.
		if (_bShowConfirmation)
			GUI.Window(48, _rHelper01, ShowConfirmation, "", "flat_button");

		if (_bShowPurchase)
			GUI.Window(49, _rHelper01, ShowPurchase, "", "flat_button");

		if (_bShowBuyHorseConfirmation)
			GUI.Window(50, _rHelper01, ShowBuyHorseConfirmation, "", "flat_button");

		_guiManager.FixGUIEnd();

		// Touch scrolling of the sidebar and item bar is blocked while the item confirmation or
		// the result popup is shown; the horse confirmation does not set the blocker.
		bool bShowBlocker = false;
		if (_bShowConfirmation || _bShowPurchase)
			bShowBlocker = true;

		_tsSidebar.OnGUI(bShowBlocker);
		_tsItembar.OnGUI(bShowBlocker);

		// The horse list draws only when at least one horse is left, because TouchscrollContent
		// indexes into _ShopHorses.
		if (_iScreenLevel == 1)
		{
			if (_ShopHorses.Count > 0)
				_tsHorsesOnSale.OnGUI(false);
		}
	}

	/// <summary>
	/// Unregisters the two handlers added in Start so the listener stops calling into this
	/// destroyed component, then asks Unity to unload assets that are no longer referenced.
	/// </summary>
	void OnDestroy()
	{
		_serverListenerManager.RemoveFromBuyNotifier(OnBuy);
		_serverListenerManager.RemoveFromBuyHorseNotifier(OnBuyHorse);

		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Item purchase popup with three states. Without enough money it shows a message with close
	/// and OK buttons. With enough money and no request running it shows the confirmation, with the
	/// item name put in place of "XXX". Once a request runs, only a waiting message is shown, with
	/// no button, until OnBuy clears _bAttemptingToBuy.
	/// </summary>
	void ShowConfirmation(int a_windowID)
	{
		GUI.DrawTexture(_rHelper01, m_2txtOccluder, ScaleMode.ScaleAndCrop);

		if (GUI.Button(_rHelper02, _languageManager.GetWording("interface_retour"), "option_button"))
		{
			_soundManager.PlayClickSound();
			_gameManager.LoadLevel("MainMenu");
		}

		GUI.DrawTexture(_rHelper16, m_2txtConfirmationWindow, ScaleMode.StretchToFill);
	
		if (_bEnoughMoney)
		{
			if (!_bAttemptingToBuy)
			{
				if(GUI.Button(_rHelper19, "", "close_button")){
				_soundManager.PlayClickSound();
				_bShowConfirmation = false;
			}
			
			GUI.BeginGroup(_rHelper16);
			
				GUI.Label(_rHelper17, _languageManager.GetWording("boutique_message_confirmation_objet").Replace("XXX", _strPurchasedObjectName), "dialog_normal");

				if (GUI.Button(_rHelper18, _languageManager.GetWording("interface_ok"), "button_green"))
				{
					// Sections 3 and 4 (buildings and decorations) send 1 as the second argument
					// to OnTryBuy; every other section sends 0.
					if (_iScreenLevel == 3 || _iScreenLevel == 4)
						StartCoroutine(_serverListenerManager.OnTryBuy(_iPurchasedObjectID, 1));
					else
						StartCoroutine(_serverListenerManager.OnTryBuy(_iPurchasedObjectID, 0));
					// Setting this after starting the coroutine makes the next GUI pass replace
					// the OK button with the waiting message, so a second click cannot send
					// another request.
					_bAttemptingToBuy = true;
				}
			
			GUI.EndGroup();
			}
			else
			{
				GUI.BeginGroup(_rHelper16);
				
				GUI.Label(_rHelper17, _languageManager.GetWording("boutique_message_attente"), "dialog_normal");
				
				GUI.EndGroup();
			}
		}
		else
		{
			if(GUI.Button(_rHelper19, "", "close_button")){
				_soundManager.PlayClickSound();
				_bShowConfirmation = false;
			}
			
			GUI.BeginGroup(_rHelper16);

				GUI.Label(_rHelper17, _languageManager.GetWording("boutique13") + _languageManager.GetWording("boutique14"), "dialog_normal"); // "Tu n'as pas assez d'argent pour avoir cet élément.");

				if (GUI.Button(_rHelper18, _languageManager.GetWording("interface_ok"), "button_green"))
				{
					_soundManager.PlayClickSound();
					_bShowConfirmation = false;
				}
			
			GUI.EndGroup();
		}
	}
	
	/// <summary>
	/// Horse purchase popup. With enough money it also checks for free stable slots: with a slot it
	/// confirms and sends the horse id and currency; without one, its close and OK buttons load
	/// MonRanch. Without enough money, both buttons load Competition.
	/// </summary>
	void ShowBuyHorseConfirmation(int a_windowID)
	{
		GUI.DrawTexture(_rHelper01, m_2txtOccluder, ScaleMode.ScaleAndCrop);
		
		if(GUI.Button(_rHelper02, _languageManager.GetWording("interface_retour"), "option_button")) {
			_soundManager.PlayClickSound();
			_gameManager.LoadLevel("MainMenu");
		}

		GUI.DrawTexture(_rHelper16, m_2txtConfirmationWindow, ScaleMode.StretchToFill);
	
		if (_bEnoughMoney)
		{
			// The slot count is read from the account on every GUI pass, so it reflects horses
			// added by an earlier purchase.
			if (_gameManager.UserAccount.GetAvailableHorseSlots() > 0)
			{
				if (!_bAttemptingToBuy)
				{
					if(GUI.Button(_rHelper19, "", "close_button")){
					_soundManager.PlayClickSound();
					_bShowBuyHorseConfirmation = false;
				}
				
				GUI.BeginGroup(_rHelper16);
				
					GUI.Label(_rHelper17, _languageManager.GetWording("boutique_message_confirmation_cheval").Replace("XXX", _strPurchasedObjectName), "dialog_normal");
					
					if (GUI.Button(_rHelper18, _languageManager.GetWording("interface_ok"), "button_green"))
					{
						StartCoroutine(_serverListenerManager.OnTryBuyHorse(_iPurchasedObjectID, _strCurrency));
						_bAttemptingToBuy = true;
					}
				
				GUI.EndGroup();
				}
				else
				{
					GUI.BeginGroup(_rHelper16);
					
					GUI.Label(_rHelper17, _languageManager.GetWording("boutique_message_attente"), "dialog_normal");
					
					GUI.EndGroup();
				}
			}
			else
			{
				if(GUI.Button(_rHelper19, "", "close_button")){
					_soundManager.PlayClickSound();
					_bShowBuyHorseConfirmation = false;
					_gameManager.LoadLevel("MonRanch");
				}
				GUI.BeginGroup(_rHelper16);

				GUI.Label(_rHelper17, _languageManager.GetWording("boutique18") + _languageManager.GetWording("boutique19"),"dialog_normal"); // "Tu n'as pas assez de place dans ton écurie pour avoir ce cheval. Va dans Mon ranch pour placer un ou plusieurs de tes chevaux dans ta réserve de camping-car.");

				if (GUI.Button(_rHelper18, _languageManager.GetWording("interface_ok"), "button_green"))
				{
					_soundManager.PlayClickSound();
					_bShowBuyHorseConfirmation = false;
					_gameManager.LoadLevel("MonRanch");
				}
			
				GUI.EndGroup();
			}
		}
		else
		{
			if(GUI.Button(_rHelper19, "", "close_button")){
				_soundManager.PlayClickSound();
				_bShowBuyHorseConfirmation = false;
				_gameManager.LoadLevel("Competition");
			}
			
			GUI.BeginGroup(_rHelper16);

				GUI.Label(_rHelper17, _languageManager.GetWording("boutique16") + _languageManager.GetWording("boutique14"), "dialog_normal"); // "Tu n'as pas assez de Ranchs ou de Crédits pour avoir ce cheval.");

				if (GUI.Button(_rHelper18, _languageManager.GetWording("interface_ok"), "button_green"))
				{
					_soundManager.PlayClickSound();
					_bShowBuyHorseConfirmation = false;
					_gameManager.LoadLevel("Competition");
				}
			
			GUI.EndGroup();
		}
	}
	
	/// <summary>
	/// Result popup opened by OnBuy or OnBuyHorse. On success it shows the success wording and the
	/// item name; otherwise it shows the two result strings around the name in the error style. OK
	/// only hides the popup, because the handler has already reset the other state.
	/// </summary>
	void ShowPurchase(int a_windowID)
	{
		GUI.DrawTexture(_rHelper01, m_2txtOccluder, ScaleMode.ScaleAndCrop);

		if (GUI.Button(_rHelper02, _languageManager.GetWording("interface_retour"), "option_button"))
		{
			_soundManager.PlayClickSound();
			_gameManager.LoadLevel("MainMenu");
		}

		//BUY CONFIRMATION
		GUI.DrawTexture(_rHelper16, m_2txtConfirmationWindow, ScaleMode.StretchToFill);

		GUI.BeginGroup(_rHelper16);

		if (_bWasPurchaseSuccessful)
		{
			GUI.Label(_rHelper17, _languageManager.GetWording("boutique22") + "\n" + _strPurchasedObjectName, "dialog_normal");
		}
		else
		{
			// The result strings are set in OnBuy; for a "ranch" or "credits" reply this reads as
			// the error wording, a line break, then the item name.
			GUI.Label(_rHelper17, _strPurchasedResult1 + _strPurchasedObjectName + _strPurchasedResult2, "dialog_error");
		}

		if (GUI.Button(_rHelper18, _languageManager.GetWording("interface_ok"), "button_green"))
		{
			_soundManager.PlayClickSound();
			_bShowPurchase = false;
		}

		GUI.EndGroup();
	}

	/// <summary>
	/// Sets how far the horse list can scroll, with two horses per row, five rows fitting in the
	/// view, and 79 per extra row. Example: 13 horses give RoundToInt(6.6) = 7, minus 5 is 2 rows,
	/// so 158; 10 horses give RoundToInt(5.1) = 5, hence 0. The grid rect then takes the content
	/// height.
	/// </summary>
	private void UpdateHorsesOnSaleHeight(int a_numberOfHorses)
	{
		_tsHorsesOnSale.SetScrollMin(0, (int)(79 * Mathf.Clamp(Mathf.RoundToInt(0.5f * a_numberOfHorses + 0.1f) - 5, 0, 10000)));
		_tsHorsesOnSale.ResetPosition();
		_rHelper13.height = _tsHorsesOnSale.GetContentRect().height;
	}

	/// <summary>
	/// Sets how far the item bar can scroll: 50 plus one 260-wide card step for each item past
	/// three. Example: 5 items give 50 + 260 × 2 = 570, while 0 to 3 items give 50. A call with the
	/// count already stored changes nothing, including the scroll position.
	/// </summary>
	private void UpdateNumberOfItems(int a_numberOfItems)
	{
		if (_iNumberOfItems != a_numberOfItems)
		{
			_tsItembar.SetScrollMin((int)((50) + (20 + _rHelper06.width) * Mathf.Clamp(a_numberOfItems - 3, 0, 10000)), 0);
			_tsItembar.ResetPosition();

			_iNumberOfItems = a_numberOfItems;
		}
	}

	/// <summary>
	/// Horse grid index chosen in TouchscrollContent; Update compares it with
	/// _iPreviousSelectedHorse to play the click once per change.
	/// </summary>
	private int _iSelectedHorse;
    private int _iPreviousSelectedHorse;
	private Texture2D[] _rg2txtHorseIcon;
	[SerializeField] private Texture2D _2txtHorseIcon;

	/// <summary>
	/// Horse shown in the image, the stats and the buy buttons; null means OnGUI takes the first
	/// shop horse.
	/// </summary>
	private CHorse _SelectedHorse;
	
	/// <summary>
	/// Purchase state shared by the buy buttons, popups and server handlers. _eInventory chooses
	/// the branch in OnBuy, _bAttemptingToBuy is true from the OK click until a reply arrives, and
	/// _bShowPurchase shows the result popup.
	/// </summary>
	InventoryItemType _eInventory;
	bool _bShowConfirmation = false;
	bool _bShowBuyHorseConfirmation = false;
	bool _bAttemptingToBuy = false;
	bool _bShowPurchase = false;
	bool _bWasPurchaseSuccessful = false;
	
	/// <summary>
	/// Id of the item being bought; OnBuy and OnBuyHorse use it as the key into the matching shop
	/// dictionary.
	/// </summary>
	int _iPurchasedObjectID = -1; //BOUGHT FROM SHOP
	/// <summary>
	/// Price in the chosen currency. The value -1 means there is no horse price to deduct, and
	/// OnBuyHorse sets it back to -1 after deducting.
	/// </summary>
	int _iPriceOfHorse = -1;
	string _strPurchasedObjectName = string.Empty;
	string _strPurchasedResult1 = string.Empty;
	string _strPurchasedResult2 = string.Empty;
	
	bool _bEnoughMoney = false;
	/// <summary>
	/// Either "ranch" or "credits"; OnBuyHorse compares it, and it is sent with the horse purchase.
	/// </summary>
	string _strCurrency = "ranch";
	
	/// <summary>
	/// Draws the horse grid in two columns inside the horse scroll view. A new selection is
	/// accepted only when the asset loading manager reports that it is not downloading images and
	/// that IsReadingFromDiskEnded is false; otherwise the grid click is ignored.
	/// </summary>
	private void TouchscrollContent()
	{
		int iPrevious = _iSelectedHorse;
		int iNewSelected = GUI.SelectionGrid(_rHelper13, _iSelectedHorse, _rg2txtHorseIcon, 2, "horses_grid");


		if (!_assetLoadingManager.IsDownloadingImages() && !_assetLoadingManager.IsReadingFromDiskEnded())
		{
			_iSelectedHorse = iNewSelected;
		}
		
		// Horses are matched to grid cells by their position in _ShopHorses.Values.
		_SelectedHorse = (CHorse)_ShopHorses.Values.ElementAt(_iSelectedHorse);

		// Only the selected horse keeps built textures: when the index changes, the previous
		// horse's textures are destroyed and the new horse's are created.
		if (iPrevious != _iSelectedHorse)
		{
			CHorse oldSelectedHorse = (CHorse)_ShopHorses.Values.ElementAt(iPrevious);
			oldSelectedHorse.DestroyHorseTextures();
			_SelectedHorse.CreateHorseTextures();
		}
	}
	
	/// <summary>
	/// Tab captions keyed by French type label, filled in Start.
	/// </summary>
	private Dictionary<string, string> _rgstrTabs;

	/// <summary>
	/// Shop section 0..4 and equipment tab 0..6; the previous value lets Update detect a change
	/// made during OnGUI.
	/// </summary>
	private int _iScreenLevel;
	private int _iScreenSublevel;
	private int _iPreviousScreenSublevel;

	private string _strTitle;
	private int _iNumberOfItems;
	
	/// <summary>
	/// Draws the five section buttons in the sidebar scroll. Each one sets the title from singular
	/// or plural wording, resizes the item bar for that section's count, and switches _iScreenLevel
	/// with the tab reset to 0.
	/// </summary>
	private void SidebarContent()
	{
		if(GUILayout.Button(GetSidebarButton(0), "sidebar_icon", GUILayout.Width(98), GUILayout.Height(93)))
		{	//Shop0
			_soundManager.PlayClickSound();
			// Equipment always gets the plural title here, and the item bar is sized from the
			// saddle count because tab 0 is shown.
			_strTitle = _languageManager.GetWording("boutique4");
			UpdateNumberOfItems(_iNumberOfEquipment[0]);

			_iScreenLevel = 0;
			_iScreenSublevel = 0;
		}
		if(GUILayout.Button(GetSidebarButton(1), "sidebar_icon", GUILayout.Width(98), GUILayout.Height(93)))
		{	//Shop1
			_soundManager.PlayClickSound();
			if (_ShopHorses.Count == 1)
				_strTitle = _languageManager.GetWording("boutique11");
			else
				_strTitle = _languageManager.GetWording("boutique12"); // "Chevaux";

			UpdateNumberOfItems(_ShopHorses.Count);

			_iScreenLevel = 1;
			_iScreenSublevel = 0;
		}
		if(GUILayout.Button(GetSidebarButton(2), "sidebar_icon", GUILayout.Width(98), GUILayout.Height(93)))
		{	//Shop2
			_soundManager.PlayClickSound();

			if (_ShopFood.Count == 1)
				_strTitle = _languageManager.GetWording("boutique5"); // "Aliment";
			else
				_strTitle = _languageManager.GetWording("boutique6"); // "Aliments";

			UpdateNumberOfItems(_ShopFood.Count);

			_iScreenLevel = 2;
			_iScreenSublevel = 0;
		}
		if(GUILayout.Button(GetSidebarButton(3), "sidebar_icon", GUILayout.Width(98), GUILayout.Height(93)))
		{	//Shop3
			_soundManager.PlayClickSound();

			// Buildings use the singular wording for zero or one; the other sections use it only
			// for exactly one.
			if (_ShopBuildings.Count <= 1)
				_strTitle = _languageManager.GetWording("boutique7"); // "Construction";
			else
				_strTitle = _languageManager.GetWording("boutique8"); // "Constructions";

			UpdateNumberOfItems(_ShopBuildings.Count);

			_iScreenLevel = 3;
			_iScreenSublevel = 0;
		}
		if(GUILayout.Button(GetSidebarButton(4), "sidebar_icon", GUILayout.Width(98), GUILayout.Height(93)))
		{	//Shop4
			_soundManager.PlayClickSound();

			if (_ShopDecorations.Count == 1)
				_strTitle = _languageManager.GetWording("boutique9"); // "Décoration";
			else
				_strTitle = _languageManager.GetWording("boutique10"); // "Décorations";

			UpdateNumberOfItems(_ShopDecorations.Count);

			_iScreenLevel = 4;
			_iScreenSublevel = 0;
		}
	}
	
	/// <summary>
	/// Dispatches item bar drawing by section. Section 1 draws nothing here because horses use
	/// their own scroll view.
	/// </summary>
	private void RenderItembar()
	{
		switch (_iScreenLevel)
		{
			case 0:	//Shop0
				RenderShopEquipment();
				break;
				
			case 1:	//Shop1
				break;
				
			case 2:	//Shop2
				RenderShopFood();
				break;
				
			case 3:	//Shop3
				RenderShopBuildings();
				break;
				
			case 4:	//Shop4
				RenderShopDecoration();
				break;
				
			default:
				break;
		}
	}

	/// <summary>
	/// Draws the equipment cards for the current tab. For tabs 0..5 it lists shop items whose label
	/// matches the tab, ignoring case. For tab 6 the first loop matches nothing, and the second
	/// loop lists _EquipmentPromotion.
	/// </summary>
	private void RenderShopEquipment()
	{
		if (_ShopEquipment.Count > 0)
		{
			string label = string.Empty;

			switch (_iScreenSublevel)
			{
				case 0:
					label = "selle";
					break;
				case 1:
					label = "tapis";
					break;
				case 2:
					label = "criniere";
					break;
				case 3:
					label = "jambes";
					break;
				case 4:
					label = "tete";
					break;
				case 5:
					label = "bridon";
					break;
				case 6:
					label = "promo";
					break;
			}

			// i counts only items of the tab's type, so the cards pack side by side at x = 0, 260,
			// 520 for the first three.
			int i = 0;
			foreach(KeyValuePair<int, object> kvp in _ShopEquipment)
			{
				CEquipment o = (CEquipment)kvp.Value;

				if (o.GetLabel().ToUpper().Equals(label.ToUpper()) && !label.Equals("promo"))
				{
					_rHelper06.x = (_rHelper06.width + 20) * i;

					// Off-screen cards are skipped, but i still advances so every later card keeps
					// its place.
					if (_tsItembar.IsOnScreen(_rHelper06))
					{
						GUI.DrawTexture(_rHelper06, (o.IsPromotion()) ? m_2txtItemPromoWindow[_languageManager.GetLanguageIndex()] : m_2txtItemWindow, ScaleMode.StretchToFill);
						GUILayout.BeginArea(_rHelper06);

						string strItemName = o.GetName();
						GlobalMethods.FixCharacters(ref strItemName, false);

						GUI.Label(_rHelper09, strItemName, "item_name");
						if (o.GetThumb() != null)
							GUI.Label(_rHelper07, o.GetThumb(), "item");
						// An item with a credit price shows that price; an item without one shows
						// its ranch price. The same rule picks which balance is compared in the
						// buy branch.
						if (o.GetCredits() > 0)
						{
							_gcHelper.text = "" + o.GetCredits();
							_gcHelper.image = m_2txtCreditIcon;
						}
						else
						{
							_gcHelper.text = "" + o.GetRanchs();
							_gcHelper.image = m_2txtRanchIcon;
						}

						// A buy click is ignored while a popup is open. It only records the item
						// and opens the confirmation; nothing is sent to the server until OK is
						// pressed there.
						if(GUI.Button(_rHelper08, _gcHelper, "button_green") && !_bShowPurchase && !_bShowConfirmation)
						{	//BUY
							_bEnoughMoney = (o.GetCredits() > 0) ? _gameManager.UserAccount.GetCredits() >= o.GetCredits() : _gameManager.UserAccount.GetRanchs() >= o.GetRanchs();
							
							_bShowConfirmation = true;
							
							_strPurchasedObjectName = o.GetName();

							GlobalMethods.FixCharacters(ref _strPurchasedObjectName, false);
							
							_iPurchasedObjectID = o.GetId();
							_eInventory = InventoryItemType.Equipement;
						}
						GUILayout.EndArea();
					}
					i++;
				}
			}
		}
		if (_iScreenSublevel == 6)
		{
			int i = 0;
			foreach(KeyValuePair<int, object> kvp in _EquipmentPromotion)
			{
				CEquipment o = (CEquipment)kvp.Value;

				_rHelper06.x = (_rHelper06.width + 20) * i;

				if (_tsItembar.IsOnScreen(_rHelper06))
				{
					GUI.DrawTexture(_rHelper06, m_2txtItemPromoWindow[_languageManager.GetLanguageIndex()], ScaleMode.StretchToFill);
					GUILayout.BeginArea(_rHelper06);

					string strItemName = o.GetName();
					GlobalMethods.FixCharacters(ref strItemName, false);

					GUI.Label(_rHelper09, strItemName , "item_name");
					if (o.GetThumb() != null)
						GUI.Label(_rHelper07, o.GetThumb(), "item");
					if (o.GetCredits() > 0)
					{
						_gcHelper.text = "" + o.GetCredits();
						_gcHelper.image = m_2txtCreditIcon;
					}
					else
					{
						_gcHelper.text = "" + o.GetRanchs();
						_gcHelper.image = m_2txtRanchIcon;
					}

					if(GUI.Button(_rHelper08, _gcHelper, "button_green") && !_bShowPurchase && !_bShowConfirmation)
					{	//BUY
						_bEnoughMoney = (o.GetCredits() > 0) ? _gameManager.UserAccount.GetCredits() >= o.GetCredits() : _gameManager.UserAccount.GetRanchs() >= o.GetRanchs();
						
						_bShowConfirmation = true;
						
						_strPurchasedObjectName = o.GetName();
						GlobalMethods.FixCharacters(ref _strPurchasedObjectName, false);
						
						_iPurchasedObjectID = o.GetId();
						_eInventory = InventoryItemType.Equipement;
					}
					GUILayout.EndArea();
				}
				i++;
			}
		}
	}

	/// <summary>
	/// Food cards use the same layout and buy rules as equipment, plus a bonus value formatted by
	/// the GUI manager: energy if the food gives energy, otherwise morale.
	/// </summary>
	private void RenderShopFood()
	{
		if (_ShopFood.Count > 0)
		{
			int i = 0;
			foreach(KeyValuePair<int, object> kvp in _ShopFood)
			{
				_rHelper06.x = (_rHelper06.width + 20) * i;
				
				CFood o = (CFood)kvp.Value;

				if (_tsItembar.IsOnScreen(_rHelper06))
				{
					GUI.DrawTexture(_rHelper06, (o.IsPromotion()) ? m_2txtItemPromoWindow[_languageManager.GetLanguageIndex()] : m_2txtItemWindow, ScaleMode.StretchToFill);
					GUILayout.BeginArea(_rHelper06);

					string strItemName = o.GetName();
					GlobalMethods.FixCharacters(ref strItemName, false);

					GUI.Label(_rHelper09, strItemName, "item_name");
					if (o.GetThumb() != null)
						GUI.Label(_rHelper07, o.GetThumb(), "item");

					GUIStyle gs;
					if (o.GetEnergy() > 0)
					{
						GUI.DrawTexture(_rHelper10, m_2txtEnergyIcon);
						GUI.Label(_rHelper11, _guiManager.FormatBonus(o.GetEnergy().ToString(), out gs), gs);
					}
					else if (o.GetMoral() > 0)
					{
						GUI.DrawTexture(_rHelper10, m_2txtMoralsIcon);
						GUI.Label(_rHelper11, _guiManager.FormatBonus(o.GetMoral().ToString(), out gs), gs);
					}

					if (o.GetCredits() > 0)
					{
						_gcHelper.text = "" + o.GetCredits();
						_gcHelper.image = m_2txtCreditIcon;
					}
					else
					{
						_gcHelper.text = "" + o.GetRanchs();
						_gcHelper.image = m_2txtRanchIcon;
					}
					if(GUI.Button(_rHelper08, _gcHelper, "button_green") && !_bShowPurchase && !_bShowConfirmation)
					{	//BUY
						_bEnoughMoney = (o.GetCredits() > 0) ? _gameManager.UserAccount.GetCredits() >= o.GetCredits() : _gameManager.UserAccount.GetRanchs() >= o.GetRanchs();
						
						_bShowConfirmation = true;
						
						_eInventory = InventoryItemType.Food;
						_iPurchasedObjectID = o.GetId();

						_strPurchasedObjectName = o.GetName();
						GlobalMethods.FixCharacters(ref _strPurchasedObjectName, false);
					}
					GUILayout.EndArea();
				}
				i++;
			}
		}
	}
	
	/// <summary>
	/// Building cards from _ShopBuildings, skipping entries that report IsDecoration; i counts only
	/// the buildings shown. The id stored for OnBuy is GetIDBuilding.
	/// </summary>
	private void RenderShopBuildings()
	{
		if (_ShopBuildings.Count > 0)
		{
			int i = 0;
			foreach (KeyValuePair<int, CBuilding> kvp in _ShopBuildings)
			{
				CBuilding o = kvp.Value;
				if (!o.IsDecoration())
				{
					_rHelper06.x = (_rHelper06.width + 20) * i;

					if (_tsItembar.IsOnScreen(_rHelper06))
					{
						GUI.DrawTexture(_rHelper06, (o.IsPromotion()) ? m_2txtItemPromoWindow[_languageManager.GetLanguageIndex()] : m_2txtItemWindow, ScaleMode.StretchToFill);
						GUILayout.BeginArea(_rHelper06);

						string strItemName = o.GetName();
						GlobalMethods.FixCharacters(ref strItemName, false);

						GUI.Label(_rHelper09, strItemName, "item_name");
						GUI.Label(_rHelper07, o.GetImage(), "item");
						if (o.GetCreditsAsInt() > 0)
						{
							_gcHelper.text = "" + o.GetCredits();
							_gcHelper.image = m_2txtCreditIcon;
						}
						else
						{
							_gcHelper.text = "" + o.GetRanchs();
							_gcHelper.image = m_2txtRanchIcon;
						}
						if(GUI.Button(_rHelper08, _gcHelper, "button_green") && !_bShowPurchase && !_bShowConfirmation)
						{	//BUY
							_bEnoughMoney = (o.GetCreditsAsInt() > 0) ? _gameManager.UserAccount.GetCredits() >= o.GetCreditsAsInt() : _gameManager.UserAccount.GetRanchs() >= o.GetRanchsAsInt();
							
							_bShowConfirmation = true;
							
							_eInventory = InventoryItemType.Buildings;
							_iPurchasedObjectID = o.GetIDBuilding();

							_strPurchasedObjectName = o.GetName();
							GlobalMethods.FixCharacters(ref _strPurchasedObjectName, false);
						}
						GUILayout.EndArea();
					}
					i++;
				}
			}
		}
	}
	
	/// <summary>
	/// Decoration cards from _ShopDecorations, showing only entries that report IsDecoration. The
	/// stored id is GetID, and the stored name is the already converted item name.
	/// </summary>
	private void RenderShopDecoration()
	{
		if (_ShopDecorations.Count > 0)
		{
			int i = 0;
			foreach(KeyValuePair<int, CBuilding> kvp in _ShopDecorations)
			{
				CBuilding o = kvp.Value;
				if (o.IsDecoration())
				{
					_rHelper06.x = (_rHelper06.width + 20) * i;

					if (_tsItembar.IsOnScreen(_rHelper06))
					{
						GUI.DrawTexture(_rHelper06, (o.IsPromotion()) ? m_2txtItemPromoWindow[_languageManager.GetLanguageIndex()] : m_2txtItemWindow, ScaleMode.StretchToFill);
						GUILayout.BeginArea(_rHelper06);

						string strItemName = o.GetName();
						GlobalMethods.FixCharacters(ref strItemName, false);

						GUI.Label(_rHelper09, strItemName, "item_name");
						if (o.GetImage() != null)
							GUI.Label(_rHelper07, o.GetImage(), "item");
						if (o.GetCreditsAsInt() > 0)
						{
							_gcHelper.text = "" + o.GetCredits();
							_gcHelper.image = m_2txtCreditIcon;
						}
						else
						{
							_gcHelper.text = "" + o.GetRanchs();
							_gcHelper.image = m_2txtRanchIcon;
						}
						if(GUI.Button(_rHelper08, _gcHelper, "button_green") && !_bShowPurchase && !_bShowConfirmation)
						{	//BUY
							_bEnoughMoney = (o.GetCreditsAsInt() > 0) ? _gameManager.UserAccount.GetCredits() >= o.GetCreditsAsInt() : _gameManager.UserAccount.GetRanchs() >= o.GetRanchsAsInt();
							
							_bShowConfirmation = true;
							
							_eInventory = InventoryItemType.Decorations;
							_iPurchasedObjectID = o.GetID();
							_strPurchasedObjectName = strItemName;
						}
						GUILayout.EndArea();
					}
					i++;
				}
			}
		}
	}

	/// <summary>
	/// Server reply to a horse purchase. An "error" field shows a dialog and closes the flow.
	/// Otherwise the account recovers the horse from the same message, the price is deducted, any
	/// mission in the reply is shown, the horse leaves the shop list and the result popup opens.
	/// </summary>
	private void OnBuyHorse(ref JSONInStream a_rstrServerJsonMsg)
	{
		string strValue = string.Empty;
		a_rstrServerJsonMsg.ContentOptional("error", ref strValue);
		
		if(strValue != string.Empty)
		{
			strValue += ". " + _languageManager.GetWording("boutique14");
			_gameManager.ShowDialog(strValue, false, "competition", false);
			_bWasPurchaseSuccessful = false;
			//OPEN HORSE CONFIRMATION
			_bShowBuyHorseConfirmation = false;
			_bShowPurchase = false;
			_bAttemptingToBuy = false;
		}
		else
		{
			//* Recovering and (if user is beginner tutorial) updating the roster. No best horse id or path because the user is obliged
			//* to add it directly to its roster
			_gameManager.UserAccount.RecoverHorses(ref a_rstrServerJsonMsg, HorseRecoveringSource.ToAddToStable, -1);

			// The -1 check and the reset below keep the price from being deducted twice for one
			// purchase.
			if (_iPriceOfHorse != -1)
			{
				if (_strCurrency == "ranch")
					_gameManager.UserAccount.AddRanchs(-_iPriceOfHorse);
				else if (_strCurrency == "credits")
					_gameManager.UserAccount.AddCredits(-_iPriceOfHorse);
			}

			_iPriceOfHorse = -1;

			// A "mission" object in the reply carries "mis_id". An id that does not parse leaves
			// 0, and GetMission then decides whether any mission is shown.
			IJSONFieldValue tmpJSONValue = a_rstrServerJsonMsg.node.GetField("mission");
			if(tmpJSONValue!=null)
			{
				JSONObjectFieldValue tmpJSONObjectValue=(JSONObjectFieldValue)tmpJSONValue;
				JSONNode tmpJSONMissionNode=tmpJSONObjectValue.value;
				JSONInStream tmpJSONMission=new JSONInStream(tmpJSONMissionNode);
				string strMissionID;
				tmpJSONMission.Content("mis_id", out strMissionID);
				int iMissionId = -1;
				int.TryParse(strMissionID, out iMissionId);
				CMission mission = null;
				if(_gameManager.UserAccount.GetMission(ref mission, iMissionId)) //!CAUTION : might be wrong id!!!
				{
					_gameManager.ShowMission(ref mission);
				}
			}
			
			_bWasPurchaseSuccessful = true;
			//OPEN HORSE CONFIRMATION
			_bShowBuyHorseConfirmation = false;
			_bShowPurchase = true;
			_bAttemptingToBuy = false;

			// Removing the bought horse shrinks the icon array to match; because all icons share
			// one texture, dropping the last one is enough. The selection goes back to the first
			// horse, and both scroll ranges are recomputed.
			if (_ShopHorses.ContainsKey(_iPurchasedObjectID))
			{
				_ShopHorses.Remove(_iPurchasedObjectID);
				// the grid and the picture follow the horses left
				System.Array.Resize(ref _rg2txtHorseIcon, _ShopHorses.Count);
				_iSelectedHorse = 0;
				_SelectedHorse = null;
				UpdateNumberOfItems(_ShopHorses.Count);
				UpdateHorsesOnSaleHeight(_ShopHorses.Count);
			}

			//* Update slots array for the Ranch related UpdateUI
			_gameManager.UserAccount.UpdateSlotsArray();
            
			//* To avoid bug when clicking on purchase bought horse
			_gameManager.UserAccount.SetSelectedHorse(_gameManager.UserAccount.GetNumberOfHorses() - 1);

			// The analytics event records the currency and the index of the newest horse.
			Dictionary<string, string> parameters = new Dictionary<string, string>();
			parameters.Add("Currency", _strCurrency);
			parameters.Add("Slot used", (_gameManager.UserAccount.GetNumberOfHorses() - 1).ToString());
			FlurryAndroid.logEvent("BOUGHT_HORSE", parameters);
		}
	}
	
	/// <summary>
	/// Server reply to a non-horse purchase. "ok" applies the purchase locally according to
	/// _eInventory; "ranch" or "credits" set the not-enough-money text; any other value leaves the
	/// result text as it was. A mission in the reply is shown in every case, then the confirmation
	/// closes and the result popup opens.
	/// </summary>
	private void OnBuy(ref JSONInStream a_rstrServerJsonMsg)
	{
		string strValue = string.Empty;
		
		a_rstrServerJsonMsg.Content("result", out strValue);
		_bWasPurchaseSuccessful = false;	// any result but "ok" is a failure
		
		if (strValue == "ok")
		{
			switch (_eInventory)
			{
				case InventoryItemType.Buildings: //BUY BUILDING
					// Looks up the bought building by the stored id; the id must be a key of
					// _ShopBuildings, or the indexer throws.
					CBuilding b = _ShopBuildings[_iPurchasedObjectID];

					Dictionary<string, string> parameters1 = new Dictionary<string, string>();
					parameters1.Add("Building", b.GetName());
					parameters1.Add("Date of first app launch", _gameManager.UserAccount.GetReformatedSuscribeDate());
					FlurryAndroid.logEvent("BOUGHT_BUILDING", parameters1);

					b.SetRecentlyPurchased(true);
					// The price is taken in credits if the building has a credit price, otherwise
					// in ranchs, as the card showed.
					if (b.GetCreditsAsInt() > 0)
						_gameManager.UserAccount.AddCredits(-b.GetCreditsAsInt());
					else
						_gameManager.UserAccount.AddRanchs(-b.GetRanchsAsInt());
					
					CBuilding newField = null;

					if (!b.IsDecoration())
					{
						// Building id 17 goes through the map field counter. Every other
						// non-decoration building leaves the shop after one purchase, while
						// entries reporting IsDecoration stay.
						if(b.GetIDBuilding() == 17)
						{
							_gameManager.UserAccount.IncrementNumberOfFieldsInMap();
							if (_gameManager.UserAccount.GetNumberOfFieldsInMap() == 3)		//the third field: the player cannot buy more
							{
								_ShopBuildings.Remove(_iPurchasedObjectID);
							}
							else		//fewer than 3 fields: the shop keeps its field and a copy is placed
							{
								newField = new CBuilding(ref _serverListenerManager);
								newField.CopyField (ref b);
								newField.SetRecentlyPurchased(true);
							}
						}
						else		
						{
							_ShopBuildings.Remove(_iPurchasedObjectID);
						}
					}
					
					// The game manager receives both the id and the object of the building to
					// place, then MonRanch is loaded; the copy is used when one was made.
					if (newField == null)
					{
						_gameManager.SetBuildingToPlace(b.GetID());
						_gameManager.SetBuildingToPlace(ref b); //RECENTLY BOUGHT BUILDING
					}
					else
					{
						_gameManager.SetBuildingToPlace(newField.GetID());
						_gameManager.SetBuildingToPlace(ref newField); //RECENTLY BOUGHT BUILDING
					}
					_gameManager.LoadLevel("MonRanch");
					break;
					
				case InventoryItemType.Collections:
					break;
					
				case InventoryItemType.Decorations: //BUY DECORATION
					CBuilding d = _ShopDecorations[_iPurchasedObjectID];

					Dictionary<string, string> parameters2 = new Dictionary<string, string>();
					parameters2.Add("Decoration", d.GetName());
				   FlurryAndroid.logEvent("BOUGHT_DECORATION", parameters2);

					// Decorations stay in the shop. A copy marked as recently purchased is placed,
					// and the price is taken from the copy.
					CBuilding newD = new CBuilding(ref _serverListenerManager);
					newD.CopyField(ref d);
					newD.SetRecentlyPurchased(true);
					_gameManager.SetBuildingToPlace(ref newD); //RECENTLY BOUGHT
					_gameManager.SetBuildingToPlace(newD.GetID());
					_gameManager.LoadLevel("MonRanch");

					if (d.GetCreditsAsInt() > 0)
						_gameManager.UserAccount.AddCredits(-newD.GetCreditsAsInt());
					else
						_gameManager.UserAccount.AddRanchs(-newD.GetRanchsAsInt());
					break;
					
				case InventoryItemType.Food:	//BUY FOOD
					CFood f = (CFood)_ShopFood[_iPurchasedObjectID];

					Dictionary<string, string> parameters3 = new Dictionary<string, string>();
					parameters3.Add("Food", f.GetName());
					FlurryAndroid.logEvent("BOUGHT_FOOD", parameters3);

					// Owned food is stacked: an existing entry gets one more, otherwise the shop
					// object itself is added with a count of 1.
					if (_InventoryFood.ContainsKey(_iPurchasedObjectID))
					{
						CFood foodAdded = (CFood)_InventoryFood[_iPurchasedObjectID];
						foodAdded.SetNb(foodAdded.GetNb()+1);
					}
					else
					{
						f.SetNb(1);
						_InventoryFood.Add(f.GetId(), f);
					}

					if (f.GetCredits() > 0)
						_gameManager.UserAccount.AddCredits(-f.GetCredits());
					else
						_gameManager.UserAccount.AddRanchs(-f.GetRanchs());
					break;
					
				case InventoryItemType.Trophies:
					break;
					
				case InventoryItemType.Equipement:	//BUY EQUIPMENT
					CEquipment e = (CEquipment)_ShopEquipment[_iPurchasedObjectID];

					Dictionary<string, string> parameters4 = new Dictionary<string, string>();
					parameters4.Add("Equipement", e.GetName());
					FlurryAndroid.logEvent("BOUGHT_EQUIPMENT", parameters4);

					// An owned item gets one more in its count and its available count. A new item
					// is added to the inventory and, when the account reports its upper-cased type
					// exists, also to the by-type list with both counts set to 1.
					if (_InventoryEquipment.ContainsKey(_iPurchasedObjectID))
					{
						CEquipment unEquipementAdd = (CEquipment)_InventoryEquipment[_iPurchasedObjectID];
						unEquipementAdd.SetNb(unEquipementAdd.GetNb()+1);
						unEquipementAdd.SetAvailables(unEquipementAdd.GetAvailables()+1);
					}
					else
					{
						_InventoryEquipment.Add(e.GetId(), e);
						string eType= e.GetLabel().ToUpper();
						bool eTypeExists = _gameManager.UserAccount.GetInventoryEquipementsByType(eType, ref _InventoryEquipmentByType);
						if(eTypeExists)
						{
							e.SetNb(1);
							e.SetAvailables(1);
							_InventoryEquipmentByType.Add(e.GetId(), e);
						}
					}

					if (e.GetCredits() > 0)
						_gameManager.UserAccount.AddCredits(-e.GetCredits());
					else
						_gameManager.UserAccount.AddRanchs(-e.GetRanchs());
					break;
			}
			// Set only after the switch, so an "ok" reply counts as success for every branch,
			// including the empty Collections and Trophies cases.
			_bWasPurchaseSuccessful = true;
		}
		else if (strValue == "ranch")
		{
			_strPurchasedResult1 = _languageManager.GetWording("boutique_erreur_message_ranchs_insuffisants") + "\n";
			_strPurchasedResult2 = string.Empty;
			_bWasPurchaseSuccessful = false;
		}
		else if (strValue == "credits")
		{
			_strPurchasedResult1 = _languageManager.GetWording("boutique_erreur_message_credits_insuffisants") + "\n";
			_strPurchasedResult2 = string.Empty;
			_bWasPurchaseSuccessful = false;
		}

		// ! HARD CODED
		IJSONFieldValue tmpJSONValue = a_rstrServerJsonMsg.node.GetField("mission");
		// Mission handling runs for every reply. On a failed purchase it replaces the result text
		// and clears the name, so the popup shows only the mission message.
		if (tmpJSONValue != null)
		{
			JSONObjectFieldValue tmpJSONObjectValue = (JSONObjectFieldValue)tmpJSONValue;
			JSONNode tmpJSONMissionNode = tmpJSONObjectValue.value;
			JSONInStream tmpJSONMission = new JSONInStream(tmpJSONMissionNode);
			string strMissionID;
			tmpJSONMission.Content("mis_id", out strMissionID);
			int iMissionId = -1;
			int.TryParse(strMissionID, out iMissionId);
			CMission mission = null;
			if (_gameManager.UserAccount.GetMission(ref mission, iMissionId)) //!CAUTION : might be wrong id!!!
			{
				_gameManager.ShowMission(ref mission);
			}

			if (!_bWasPurchaseSuccessful)
			{
				_strPurchasedResult1 = "Tu as des nouvelles missions à accomplir. Visite la Club House pour les voir ou essaie à nouveau";
				_strPurchasedResult2 = string.Empty;
				_strPurchasedObjectName = string.Empty;
			}
		}

		// Closing the confirmation and then clearing _bAttemptingToBuy lets a new purchase start
		// once no popup is open.
		_bShowConfirmation = false;


		//OPEN PURCHASE CONFIRMATION
		if (!GameObject.Find("_tutorial_manager"))
		{
			// The result popup is skipped when a scene object named _tutorial_manager exists.
			_bShowPurchase = true;
		}
		_bAttemptingToBuy = false;
	}

	/// <summary>
	/// Sets the id OnBuy uses as the shop key; together with the two setters below it fills the
	/// same state a buy button would.
	/// </summary>
	public void SetPurchasedObjectId(int objectId)
	{
		_iPurchasedObjectID = objectId;
	}

	/// <summary>
	/// Sets the type that selects the branch in OnBuy.
	/// </summary>
	public void SetPurchasedObjectType(InventoryItemType objectType)
	{
		_eInventory = objectType;
	}

	/// <summary>
	/// Sets the name shown by the confirmation and result popups.
	/// </summary>
	public void SetPurchasedObjectName(string objectName)
	{
		_strPurchasedObjectName = objectName;
	}
}

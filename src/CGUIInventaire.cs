/*
 * Shows the player's inventory screen. A sidebar of six category buttons picks equipment, food,
 * buildings, decorations, trophies or collections, and a scrolling item bar draws one card per
 * item in that category. Start reads every inventory dictionary from the user account once and
 * registers the sell and horse-equipment callbacks with the server listener. Update and the
 * sidebar keep the item count, header title and scroll range in step with the chosen category and
 * tab. Selling runs through shared fields: a card's sell button records the item, its kind and its
 * id; OnGUI opens the confirmation window, which starts the server request; OnSell then applies
 * the reply to the local dictionaries and the ranch balance.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

using GLE_JSON;

/// <summary>
/// Start finds objects named _game_manager, _language_manager and _serverListener_manager by name
/// and uses them without null checks, so the scene must contain all three.
/// </summary>
public class CGUIInventaire : MonoBehaviour
{
	private CGameManager	_gameManager			= null;
	private CGUIManager		_guiManager				= null;
	private CServerListenerManager _serverListenerManager = null;
	private CLanguageManager	_languageManager		= null;
	
	/// <summary>
	/// Narrow column at the right edge of the screen. SidebarContent fills it with the six category
	/// buttons.
	/// </summary>
	private CTouchScroll	_tsSidebar				= null;
	
	[SerializeField]
	private Texture2D		m_2txtSidebar			= null;
	
	/// <summary>
	/// Strip of item cards filled by ItembarContent. UpdateNumberOfItems sets its scroll limit from
	/// the current item count.
	/// </summary>
	private CTouchScroll	_tsItembar				= null;
	
	private CSoundManager	_soundManager			= null;
	
	/// <summary>
	/// GUI width and height from the GUI manager. Start centres the window, dialog and item bar on
	/// these values.
	/// </summary>
	private int				_iWidth					= 0;
	private int				_iHeight				= 0;
	
	[SerializeField]
	private Texture2D		m_2txtBackground		= null;
	[SerializeField]
	private Texture2D		m_2txtOccluder			= null;
	[SerializeField]
	private Texture2D		m_2txtConfirmationWindow	= null;
	[SerializeField]
	private Texture2D		m_2txtTransparentWindow	= null;
	[SerializeField]
	private Texture2D[]		m_2txtCorner			= null;
	[SerializeField]
	private Texture2D		m_2txtCheck				= null;
	[SerializeField]
	private Texture2D		m_2txtItemWindow		= null;
	
	[SerializeField]
	private Texture2D		m_2txtRanchIcon			= null;
	[SerializeField]
	private Texture2D		m_2txtEnergyIcon		= null;
	[SerializeField]
	private Texture2D		m_2txtMoralsIcon		= null;
	
	[SerializeField]
	private Texture2D		m_2txtGift				= null;
	[SerializeField]
	private Texture2D		m_2txtGiftOff			= null;
	
	/// <summary>
	/// Layout rectangles, all set in Start. _rHelper04 and _rHelper05 are drawn inside the group
	/// opened on _rHelper03, and _rHelper07 to _rHelper18 inside a card area, so their coordinates
	/// are relative to those parents.
	/// </summary>
	private Rect			_rHelper00				= new Rect();
	private Rect			_rHelper01				= new Rect();
	private Rect			_rHelper01c				= new Rect();

	private Rect			_rHelper02b				= new Rect();

	private Rect			_rHelper02				= new Rect();
	private Rect			_rHelper03				= new Rect();
	private Rect			_rHelper04				= new Rect();
	
	/// <summary>
	/// Rectangle of one 240 by 320 item card. Every render method rewrites its x for each card, so
	/// its value between frames is whatever the last card left.
	/// </summary>
	private Rect			_rHelper05				= new Rect();
	private Rect			_rHelper06				= new Rect();
	
	private Rect			_rHelper07				= new Rect();
	private Rect			_rHelper08				= new Rect();
	private Rect			_rHelper09				= new Rect();
	private Rect			_rHelper10				= new Rect();
	private Rect			_rHelper11				= new Rect();
	private Rect			_rHelper12				= new Rect();
	private Rect			_rHelper12b				= new Rect();
	private Rect			_rHelper13				= new Rect();
	private Rect			_rHelper13b				= new Rect();
	private Rect			_rHelper14				= new Rect();
	private Rect			_rHelper15				= new Rect();
	private Rect			_rHelper16				= new Rect();
	private Rect			_rHelper17				= new Rect();
	
	private Rect			_rHelper18				= new Rect();
	
	/// <summary>
	/// Sell confirmation dialog. _rHelper40, _rHelper41 and _rHelper43 are drawn inside the group
	/// on _rHelper39, and _rHelper42 places the close button at its top-right corner.
	/// </summary>
	private Rect			_rHelper39				= new Rect();
	private Rect			_rHelper40				= new Rect();
	private Rect			_rHelper41				= new Rect();
	private Rect			_rHelper42				= new Rect();
	private Rect			_rHelper43				= new Rect();
	
	/// <summary>
	/// Reused each frame for the sell-price buttons: text and image are overwritten just before
	/// each button is drawn.
	/// </summary>
	private GUIContent		_gcHelper				= null;
	
	/// <summary>
	/// One texture array per language, picked by GetSidebarButton. Each array needs entries 0 to 5,
	/// one for each sidebar button.
	/// </summary>
	[SerializeField]
	private Texture2D[]		_2txtSidebarButtons_FR		= null;
	[SerializeField]
	private Texture2D[]		_2txtSidebarButtons_EN		= null;
	[SerializeField]
	private Texture2D[]		_2txtSidebarButtons_DE		= null;
	[SerializeField]
	private Texture2D[]		_2txtSidebarButtons_ES		= null;
	[SerializeField]
	private Texture2D[]		_2txtSidebarButtons_IT		= null;
	
	/// <summary>
	/// Current category, as set by SidebarContent: 0 equipment, 1 food, 2 buildings, 3 decorations,
	/// 4 trophies, 5 collections.
	/// </summary>
	private int				_iScreenLevel			= 0;
	/// <summary>
	/// Equipment tab (0 to 5) when the category is 0, or the index of the collection when it is 5.
	/// It starts at -1, so no tab is selected until a sidebar button sets it to 0.
	/// </summary>
	private int				_iScreenSublevel		= -1;
	/// <summary>
	/// Last sublevel Update has acted on. Update compares against it so that a tab change plays its
	/// click and recounts items only once.
	/// </summary>
	private int				_iPreviousScreenSublevel = -1;
	
	/// <summary>
	/// Count shown in the header and used by UpdateNumberOfItems to size the scroll range. For
	/// collections it counts the extra reward card.
	/// </summary>
	private int				_iNumberOfItems			= 0;
	
	/// <summary>
	/// Start splits _InventoryBuildings by IsDecoration into these two counts. OnSell decrements
	/// the decoration count after a sale.
	/// </summary>
	private int				_iNumberOfBuildings		= 0;
	private int				_iNumberOfDecorations	= 0;
	
	/// <summary>
	/// Header values for the selected collection. Start, Update and the collection tab change
	/// refresh them together.
	/// </summary>
	private int				_iSelectedCollectionDiscoveredCards	= 0;
	private int				_iSelectedCollectionCards			= 0;
	
	private string			_strTitle				= string.Empty;
	private string			_strSelectedCollectionName = string.Empty;
	
	/// <summary>
	/// Labels for the six equipment tabs, and "1" to "n" for the collection tabs.
	/// </summary>
	private string[]		_rgstrTabs				= null;
	private string[]		_rgstrCollectionsTabs	= null;
	private int				_iNumberOfCollections	= 0;
	
	/// <summary>
	/// OnSell indexes these dictionaries with _iObjectSoldID, so each key must be the id the render
	/// methods record when a sell button is pressed.
	/// </summary>
	private Dictionary<int, object>	_InventoryEquipment = new Dictionary<int, object>();
	private Dictionary<int, object>	_InventoryFood		= new Dictionary<int, object>();
	private Dictionary<int, CBuilding>	_InventoryBuildings	= new Dictionary<int, CBuilding>();
	private Dictionary<int, object>	_InventoryTrophies	= new Dictionary<int, object>();
	private Dictionary<int, object>	_InventoryCollections = new Dictionary<int, object>();
	
	/// <summary>
	/// Subsets of the equipment filled by type label. When the last copy of an item sells, OnSell
	/// removes it from _InventoryEquipment and from the matching subset here.
	/// </summary>
	private Dictionary<int, object>	_InventorySeat		= new Dictionary<int, object>();
	private Dictionary<int, object>	_InventoryCarpet	= new Dictionary<int, object>();
	private Dictionary<int, object>	_InventoryMane		= new Dictionary<int, object>();
	private Dictionary<int, object>	_InventoryLegs		= new Dictionary<int, object>();
	private Dictionary<int, object>	_InventoryHead		= new Dictionary<int, object>();
	private Dictionary<int, object>	_InventoryBridle	= new Dictionary<int, object>();
	
	/// <summary>
	/// Kind of the item awaiting sale. GUISellConfirmation and OnSell both branch on it, so it must
	/// not change between the button press and the server reply.
	/// </summary>
	private InventoryItemType	_eInventory				= InventoryItemType.Undefined;
	
	/// <summary>
	/// Ranch collision grid from the game manager. Removing a decoration from the map passes it by
	/// ref to CalculateCollision.
	/// </summary>
	private bool[,]			_abMapCollision			= null;

	/// <summary>
	/// Id of the item awaiting sale, set together with _eInventory and one of the *ToSell fields
	/// below.
	/// </summary>
	private int	_iObjectSoldID							= -1;
	
	// sell infos
	private bool			_bShowSellConfirmation	= false;
	
	/// <summary>
	/// The item the confirmation window shows and sells. Only the field matching _eInventory is
	/// read.
	/// </summary>
	private CEquipment		_EquipmentToSell		= null;
	private CFood			_FoodToSell				= null;
	private CBuilding		_DecorationToSell		= null;
	
	/// <summary>
	/// Language indexes 0 to 4 pick the _FR, _EN, _DE, _ES and _IT arrays. Any other index falls
	/// back to _FR.
	/// </summary>
	private Texture2D GetSidebarButton(int a_iIndex)
	{
		switch(_languageManager.GetLanguageIndex())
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
	/// Gets the managers and layout, loads every inventory dictionary, counts buildings against
	/// decorations, and builds the two scroll areas. It ends with equipment tab 0 (seats) as the
	/// count shown.
	/// </summary>
	void Start()
	{

		_gameManager = GameObject.Find("_game_manager").GetComponent<CGameManager>();

		_languageManager = GameObject.Find("_language_manager").GetComponent<CLanguageManager>();
		
		// These six labels line up with sublevels 0 to 5 in Update and ItembarContent and with the
		// six equipment types loaded below.
		_rgstrTabs = new string[] {_languageManager.GetWording("object_type_selle"), _languageManager.GetWording("object_type_tapis"),
					_languageManager.GetWording("object_type_criniere"), _languageManager.GetWording("object_type_jambes"),
					_languageManager.GetWording("object_type_tete"), _languageManager.GetWording("object_type_bridon") };

		_iScreenLevel = _gameManager.GetScreenLevel();
		_abMapCollision = _gameManager.GetMapCollision();
		
		_guiManager = _gameManager.GetGUIManager();
		
		_iWidth = _guiManager.GetGUIWidth();
		_iHeight = _guiManager.GetGUIHeight();
		
		_soundManager = _gameManager.GetSoundManager();
		// The sound manager is enabled here before its first PlaySound call.
		_soundManager.enabled = true;
		
		_soundManager.PlaySound();

		_serverListenerManager = GameObject.Find("_serverListener_manager").GetComponent<CServerListenerManager>();

		// Sale and equipment replies come back through these callbacks. OnDestroy removes the same
		// methods.
		_serverListenerManager.AddToSellNotifier(new DServerSubmitNotifier(OnSell));
		_serverListenerManager.AddToUpdateEquipementNotifier(new DServerSubmitNotifier(OnUpdateHorseEquipment));
		
		_rHelper00 = _guiManager.FixBackground(0.555f);
		_rHelper01c = new Rect(0, 0, _iWidth, _iHeight);
		_rHelper02 = new Rect(_iWidth - 100, _iHeight - 100, 80, 80);
		_rHelper02b = new Rect(_rHelper01c.width - 100, _rHelper01c.height - 100, 80, 80);
		_rHelper03 = new Rect(0.5f * _iWidth - 448, 0.5f * _iHeight - 200, 796, 460);
		_rHelper04 = new Rect(0, 0, 185, 139);
		_rHelper05 = new Rect(210, 30, 500, 50);
		_rHelper06 = new Rect(0, 0, 240, 320);
		_rHelper07 = new Rect(10, 70, 220, 140);
		_rHelper01 = new Rect(10, 70, 220, 200);
		_rHelper08 = new Rect(10, _rHelper06.height - 55, 220, 50);
		_rHelper09 = new Rect(10, _rHelper06.height - 110, 220, 50);
		_rHelper10 = new Rect(_rHelper06.width - 80, _rHelper06.height - 170, 70, 50);
		_rHelper11 = new Rect(20, 10, 200, 50);
		_rHelper12 = new Rect(10, 130, 70, 70);
		_rHelper13 = new Rect(50, 170, 40, 30);
		_rHelper12b = new Rect(10, 60, 70, 70);
		_rHelper13b = new Rect(50, 90, 40, 30);
		_rHelper14 = new Rect(_rHelper01.xMax - 60, _rHelper01.y, 60, 60);
		_rHelper15 = new Rect(_rHelper03.xMax - 260, _rHelper03.y + 10, 250, 100);
		_rHelper16 = new Rect(_rHelper03.xMax - 260, _rHelper03.y + 10, 250, 50);
		_rHelper17 = new Rect(56, 243, 128, 55);
		_rHelper18 = new Rect(0.5f * _rHelper06.width - 64, 64, 127, 158);
		
		_rHelper39 = new Rect(0.5f * _iWidth - 230, 0.5f * _iHeight - 105, 460, 210);
		_rHelper40 = new Rect(0, 20, _rHelper39.width, 100);
		_rHelper41 = new Rect(_rHelper39.width - 170, _rHelper39.height - 80, 150, 60);
		_rHelper42 = new Rect(_rHelper39.xMax, _rHelper39.y, 64, 64);
		_rHelper43 = new Rect(35, 65, 126, 126);
		
		_gcHelper = new GUIContent(string.Empty, m_2txtOccluder);
		
		// Each call fills the field's dictionary through ref. Later sales edit these local copies.
		_gameManager.UserAccount.GetInventoryEquipment(ref _InventoryEquipment);
		_gameManager.UserAccount.GetInventoryFood(ref _InventoryFood);
		_gameManager.UserAccount.GetBuildings(ref _InventoryBuildings);
		_gameManager.UserAccount.GetInventoryTrophies(ref _InventoryTrophies);
		_gameManager.UserAccount.GetInventoryCollections(ref _InventoryCollections);

		_gameManager.UserAccount.GetInventoryEquipementsByType("SELLE", ref _InventorySeat);
		_gameManager.UserAccount.GetInventoryEquipementsByType("TAPIS", ref _InventoryCarpet);
		_gameManager.UserAccount.GetInventoryEquipementsByType("CRINIERE", ref _InventoryMane);
		_gameManager.UserAccount.GetInventoryEquipementsByType("JAMBES", ref _InventoryLegs);
		_gameManager.UserAccount.GetInventoryEquipementsByType("TETE", ref _InventoryHead);
		_gameManager.UserAccount.GetInventoryEquipementsByType("BRIDON", ref _InventoryBridle);
		
		_iNumberOfCollections = _gameManager.UserAccount.GetNumberOfCollections();

		// Each collection gets a tab labelled with its 1-based position. The header is loaded here
		// from collection 0: _iScreenSublevel is still -1, and Mathf.Max clamps it to 0.
		if(_iNumberOfCollections > 0)
		{
			_rgstrCollectionsTabs = new string[_iNumberOfCollections];
			
			for(int i = 0; i < _iNumberOfCollections; i++)
			{
				_rgstrCollectionsTabs[i] = (i + 1).ToString();
			}
			
			CCollection col = (CCollection)_InventoryCollections.ElementAt(Mathf.Max(_iScreenSublevel, 0)).Value;
			_iSelectedCollectionCards = col.GetNumberOfCardsInCollection();
			_iSelectedCollectionDiscoveredCards = col.GetDiscoveredCards();
			_strSelectedCollectionName = col.GetCollectionMsg();
		}
		
		// Buildings and decorations share one dictionary. Only these two counters tell how many of
		// each there are.
		foreach (var b in _InventoryBuildings)
		{
			CBuilding building = b.Value;
			if(building.IsDecoration())
				_iNumberOfDecorations++;
			else
				_iNumberOfBuildings++;
		}
		
		// The sidebar content is 300 units taller than its view, so the six buttons can scroll.
		_tsSidebar = new CTouchScroll(new Rect(_iWidth - 125, 115, 118, _iHeight - 230), new Rect(0, 0, 118, _iHeight - 230 + 300), false, true, 0, Vector2.zero);

		_tsSidebar.SetBackground(m_2txtSidebar);
		
		_tsSidebar._touchscrollDelegate = SidebarContent;
		
		// The item bar starts with 1216 units of content in a 716-unit view. UpdateNumberOfItems
		// below sets its actual limit from the item count.
		_tsItembar = new CTouchScroll(new Rect(0.5f * _iWidth - 408, 0.5f * _iHeight - 70, 716, 330),
			new Rect(0.5f * _iWidth - 408, 0.5f * _iHeight - 70, 1216, 330), true, false, 14, Vector2.zero);
		
		_tsItembar._touchscrollDelegate = ItembarContent;
		
		// Picks the singular or plural header wording from the seat count, since seats are shown
		// first.
		if(_InventorySeat.Count == 1)
		{
			_strTitle = _languageManager.GetWording("inventaire2");
		}
		else
		{
			_strTitle = _languageManager.GetWording("inventaire3");
		}
		
		UpdateNumberOfItems(_InventorySeat.Count);
	}
	
	/// <summary>
	/// Unregisters both callbacks so the listener stops calling this component once it is gone,
	/// then asks Unity to unload assets no longer referenced.
	/// </summary>
	void OnDestroy()
	{
		_serverListenerManager.RemoveFromSellNotifier(new DServerSubmitNotifier(OnSell));
		_serverListenerManager.RemoveFromUpdateEquipementNotifier(new DServerSubmitNotifier(OnUpdateHorseEquipment));

		Resources.UnloadUnusedAssets();
	}
	
	/// <summary>
	/// The SelectionGrid calls in OnGUI only write _iScreenSublevel. This method notices the change
	/// and updates the sound, header and item count once.
	/// </summary>
	void Update()
	{
		if(_iScreenLevel == 5)
		{
			if(_iNumberOfCollections > 0 && _iScreenSublevel != _iPreviousScreenSublevel)
			{
				_soundManager.PlayClickSound();
				
				// ElementAt walks the dictionary in enumeration order, so tab i shows the i-th
				// collection in that order.
				CCollection col = (CCollection)_InventoryCollections.ElementAt(_iScreenSublevel).Value;
			
				_iSelectedCollectionCards = col.GetNumberOfCardsInCollection();
				_iSelectedCollectionDiscoveredCards = col.GetDiscoveredCards();
				_strSelectedCollectionName = col.GetCollectionMsg();
				// The count is one more than the cards because RenderInventoryCollections draws a
				// reward card after the last card.
				UpdateNumberOfItems(col.GetNumberOfCardsInCollection() + 1);
				
				_tsItembar.ResetPosition();
				
				_iPreviousScreenSublevel = _iScreenSublevel;
			}
		}
		else
		{	// other inventory categories start at 0
			if(_iScreenLevel == 0 && _iScreenSublevel != _iPreviousScreenSublevel)
			{
				_soundManager.PlayClickSound();
				
				switch(_iScreenSublevel)
				{
				case 0:
					UpdateNumberOfItems(_InventorySeat.Count);
					break;
				
				case 1:
					UpdateNumberOfItems(_InventoryCarpet.Count);
					break;
				
				case 2:
					UpdateNumberOfItems(_InventoryMane.Count);
					break;
				
				case 3:
					UpdateNumberOfItems(_InventoryLegs.Count);
					break;
				
				case 4:
					UpdateNumberOfItems(_InventoryHead.Count);
					break;
				
				case 5:
					UpdateNumberOfItems(_InventoryBridle.Count);
					break;
				
				default:
					break;
				}
				_iPreviousScreenSublevel = _iScreenSublevel;
			}
		}
	}
	
	/// <summary>
	/// Draws the background, the header window, the back button, the tabs and the sell dialog
	/// between FixGUIStart and FixGUIEnd. The two touch-scroll areas are drawn after FixGUIEnd.
	/// </summary>
	void OnGUI()
	{
		GUI.skin = _gameManager.GetGUISkin();
		_guiManager.FixGUIStart();
		
		GUI.DrawTexture(_rHelper00, m_2txtBackground);
		
		GUI.DrawTexture(_rHelper03, m_2txtTransparentWindow);
		
		// Equipment tabs are hidden while the sell dialog is open, so the category cannot change
		// under a pending sale.
		if(_iScreenLevel == 0 && !_bShowSellConfirmation)
		{
			_iScreenSublevel = GUI.SelectionGrid(_rHelper15, _iScreenSublevel, _rgstrTabs, 3, "tab_white");
		}
		
		GUI.BeginGroup(_rHelper03);
		
		if(_iScreenLevel != 5)
		{	
			// Example: 4 seats with title inventaire3 give the header "4 " followed by that
			// wording.
			GUI.Label(_rHelper05, _iNumberOfItems.ToString() + " " + _strTitle, "label_dark");
		}
		else
		{
			if(_iNumberOfCollections == 0)
			{
				GUI.Label(_rHelper05, _languageManager.GetWording("inventaire_label_pas_collection"), "label_dark");
			}
			else
			{
				GUI.Label(_rHelper05, _strSelectedCollectionName + "  " + _iSelectedCollectionDiscoveredCards + "/" + _iSelectedCollectionCards, "label_dark");
			}
		}
		
		// m_2txtCorner is indexed by language index, so it needs one texture for each index the
		// language manager can return.
		GUI.DrawTexture(_rHelper04, m_2txtCorner[_languageManager.GetLanguageIndex()]);
		GUI.EndGroup();
		
		if(GUI.Button(_rHelper02, _languageManager.GetWording("interface_retour"), "option_button"))
		{
			_soundManager.PlayClickSound();
			
			// Leaving loads the MainMenu scene, which destroys this component and runs OnDestroy.
			_gameManager.LoadLevel("MainMenu");
		}
		
		if(_iScreenLevel == 5 && _iNumberOfCollections > 0)
		{
			_iScreenSublevel = GUI.SelectionGrid(_rHelper16, _iScreenSublevel, _rgstrCollectionsTabs, 3, "tab_white");
		}
		
		if(_bShowSellConfirmation)
		{
			// Shown every frame while _bShowSellConfirmation is true. GUISellConfirmation clears
			// the flag to close it.
			GUI.Window(13263, _rHelper01c, GUISellConfirmation, string.Empty, "flat_button");
		}
		
		_guiManager.FixGUIEnd();
		
		_tsSidebar.OnGUI();
		_tsItembar.OnGUI();
	}
	
	/// <summary>
	/// Does nothing when the count has not changed. Otherwise it sets the scroll limit to 50 plus
	/// 260 (card width 240 plus a 20 gap) for each item beyond the third, then rewinds the bar.
	/// Example: 5 items give 50 + 260 × 2 = 570, while 0 to 3 items give 50.
	/// </summary>
	private void UpdateNumberOfItems(int a_numberOfItems)
	{
		if(_iNumberOfItems != a_numberOfItems)
		{
			_tsItembar.SetScrollMin(50 + (20 + (int)_rHelper06.width) * Mathf.Clamp(a_numberOfItems - 3, 0, 10000), 0);
			_tsItembar.ResetPosition();
			_iNumberOfItems = a_numberOfItems;
		}
	}

	/// <summary>
	/// Each button sets the category, resets the tab to 0, updates the count and picks the singular
	/// or plural title: the singular wording for 0 or 1 items, the plural above 1.
	/// </summary>
	private void SidebarContent()
	{
		if(GUILayout.Button(GetSidebarButton(0), "sidebar_icon", GUILayout.Width(98), GUILayout.Height(93)))
		{
			_soundManager.PlayClickSound();
			
			_iScreenLevel = 0;
			_iScreenSublevel = 0;
			
			// Update only reacts to tab changes while the category is 0, so the seat count is set
			// here directly.
			UpdateNumberOfItems(_InventorySeat.Count);
			
			if(_InventorySeat.Count > 1)
			{
				_strTitle = _languageManager.GetWording("inventaire3");
			}
			else
			{
				_strTitle = _languageManager.GetWording("inventaire2");
			}
		}
		
		if(GUILayout.Button(GetSidebarButton(1), "sidebar_icon", GUILayout.Width(98), GUILayout.Height(93)))
		{
			_soundManager.PlayClickSound();
			
			_iScreenLevel = 1;
			_iScreenSublevel = 0;

			UpdateNumberOfItems(_InventoryFood.Count);
			
			if(_InventoryFood.Count > 1)
			{
				_strTitle = _languageManager.GetWording("inventaire5");
			}
			else
			{
				_strTitle = _languageManager.GetWording("inventaire4");
			}
		}
		
		if(GUILayout.Button(GetSidebarButton(2), "sidebar_icon", GUILayout.Width(98), GUILayout.Height(93)))
		{
			_soundManager.PlayClickSound();
			
			_iScreenLevel = 2;
			_iScreenSublevel = 0;
			
			// Buildings and decorations use the counters from Start, not the size of
			// _InventoryBuildings, which holds both.
			UpdateNumberOfItems(_iNumberOfBuildings);
			
			if(_iNumberOfBuildings > 1)
			{
				_strTitle = _languageManager.GetWording("inventaire7");
			}
			else
			{
				_strTitle = _languageManager.GetWording("inventaire6");
			}
		}

		if(GUILayout.Button(GetSidebarButton(3), "sidebar_icon", GUILayout.Width(98), GUILayout.Height(93)))
		{
			_soundManager.PlayClickSound();
			
			_iScreenLevel = 3;
			_iScreenSublevel = 0;
			
			UpdateNumberOfItems(_iNumberOfDecorations);
			
			if(_iNumberOfDecorations > 1)
			{
				_strTitle = _languageManager.GetWording("inventaire9");
			}
			else
			{
				_strTitle = _languageManager.GetWording("inventaire8");
			}
		}
		
		if(GUILayout.Button(GetSidebarButton(4), "sidebar_icon", GUILayout.Width(98), GUILayout.Height(93)))
		{
			_soundManager.PlayClickSound();
			
			_iScreenLevel = 4;
			_iScreenSublevel = 0;
			
			UpdateNumberOfItems(_InventoryTrophies.Count);
			
			if(_InventoryTrophies.Count > 1)
			{
				_strTitle = _languageManager.GetWording("inventaire11");
			}
			else
			{
				_strTitle = _languageManager.GetWording("inventaire10");
			}
		}
		
		if(GUILayout.Button(GetSidebarButton(5), "sidebar_icon", GUILayout.Width(98), GUILayout.Height(93)))
		{
			_soundManager.PlayClickSound();
			
			_iScreenLevel = 5;
			_iScreenSublevel = 0;
			_iPreviousScreenSublevel = -1;	// the header follows collection 0 again
		
			if(_iNumberOfCollections > 0)
			{
				// Collection 0 is selected. The count includes its reward card; the header is then
				// refreshed by Update because the previous sublevel was reset.
				CCollection col = (CCollection)_InventoryCollections.ElementAt(_iScreenSublevel).Value;
			
				UpdateNumberOfItems(col.GetNumberOfCardsInCollection() + 1);
			
				if(_iNumberOfCollections > 1)
				{
					_strTitle = _languageManager.GetWording("inventaire13");
				}
				else
				{
					_strTitle = _languageManager.GetWording("inventaire12");
				}
			}
			else
			{
				_strTitle = _languageManager.GetWording("inventaire12");
				// With no collections, the count drops to 0 and the header shows the no-collection
				// wording.
				UpdateNumberOfItems(0);
			}
		}
	}

	/// <summary>
	/// Chooses what to draw from the category and, for equipment, the tab. Unknown values draw
	/// nothing.
	/// </summary>
	private void ItembarContent()
	{
		switch(_iScreenLevel)
		{
			case 0:
				switch(_iScreenSublevel)
				{
					case 0:
						RenderInventoryEquipment(_InventorySeat);
						break;
					
					case 1:
						RenderInventoryEquipment(_InventoryCarpet);
						break;
					
					case 2:
						RenderInventoryEquipment(_InventoryMane);
						break;
					
					case 3:
						RenderInventoryEquipment(_InventoryLegs);
						break;
					
					case 4:
						RenderInventoryEquipment(_InventoryHead);
						break;
					
					case 5:
						RenderInventoryEquipment(_InventoryBridle);
						break;
					
					default:
						break;
				}
				break;
			
			case 1:
				RenderInventoryFood();
				break;
			
			case 2:
				RenderInventoryBuildings();
				break;
			
			case 3:
				RenderInventoryDecoration();
				break;
			
			case 4:
				RenderInventoryTrophies();
				break;
			
			case 5:
				RenderInventoryCollections();
				break;
			
			default:
				break;
		}
	}
	
	/// <summary>
	/// Draws one card per equipment item with its name, thumbnail, quantity, an equip button and a
	/// sell button priced in ranchs. Cards are placed by position in the dictionary, not by id.
	/// </summary>
	private void RenderInventoryEquipment(Dictionary<int, object> a_dictionary)
	{
		if(a_dictionary.Count > 0)
		{
			int elements = 0;
			
			foreach (var e in a_dictionary)
			{
				// Card n starts at x = 260 × n. Example: the fourth item (n = 3) sits at x = 780.
				_rHelper06.x = (_rHelper06.width  + 20) * elements;
				
				// Off-screen cards are skipped, but elements still counts them, so later cards
				// keep their positions.
				if(_tsItembar.IsOnScreen(_rHelper06))
				{
					GUI.DrawTexture(_rHelper06, m_2txtItemWindow);
					GUILayout.BeginArea(_rHelper06);
					
					CEquipment equipment = (CEquipment) e.Value;
					
					string equipName = equipment.GetName();

					GlobalMethods.FixCharacters(ref equipName, false);

					GUI.Label(_rHelper11, equipName, "item_name");
					
					if(equipment.GetThumb() != null)
						GUI.Label(_rHelper07, equipment.GetThumb(), "item");
					
					GUI.Label(_rHelper10, "x" + equipment.GetNb(), "item_quantity");
					
					if(GUI.Button(_rHelper08, _languageManager.GetWording("inventaire_bouton_equiper"), "button_green"))
					{
						// Equip leaves for the Ecurie scene and sets screen level 1 on the game
						// manager.
						_gameManager.LoadLevel("Ecurie");
						_gameManager.SetScreenLevel(1);
					}
					
					_gcHelper.text = _languageManager.GetWording("specs1") + " " + equipment.GetRanchs();
					_gcHelper.image = m_2txtRanchIcon;
					
					// Pressing sell only records the item and opens the dialog. Nothing is sent
					// until the dialog's sell button is pressed.
					if(GUI.Button(_rHelper09, _gcHelper, "button_green"))
					{
						_bShowSellConfirmation = true;
						
						_EquipmentToSell = equipment;
						
						_eInventory = InventoryItemType.Equipement;
						_iObjectSoldID = equipment.GetId();
					}
					
					GUILayout.EndArea();
				}
				elements++;
			}
		}
	}
	
	/// <summary>
	/// Window contents for the sell dialog. It covers the screen with the occluder, then shows
	/// either a refusal or the item with a sell button that starts the server request.
	/// </summary>
	private void GUISellConfirmation(int a_windowID)
	{
		GUI.DrawTexture(_rHelper01c, m_2txtOccluder, ScaleMode.ScaleAndCrop);
		GUI.DrawTexture(_rHelper39, m_2txtConfirmationWindow);
		
		if(GUI.Button(_rHelper42, string.Empty, "close_button"))
		{
			_bShowSellConfirmation = false;
		}
		
		GUI.BeginGroup(_rHelper39);
		
		// A decoration placed on the map cannot be sold from here. The player only gets a message
		// and an OK button.
		if(_eInventory == InventoryItemType.Decorations && _DecorationToSell.IsInMap())
		{		
			GUI.Label(_rHelper40, _languageManager.GetWording("inventaire14"), "dialog_normal");
			if(GUI.Button(_rHelper41, _languageManager.GetWording("interface_ok"), "button_green"))
			{	
				_bShowSellConfirmation = false;
			}
		}
		else
		{	
			GUI.Label(_rHelper40, _languageManager.GetWording("inventaire15"), "dialog_normal");
			
			if(_eInventory == InventoryItemType.Food)
			{
				GUI.Label(_rHelper43, _FoodToSell.GetThumb(), "item_button");
			}
			
			if(_eInventory == InventoryItemType.Equipement)
			{
				GUI.Label(_rHelper43, _EquipmentToSell.GetThumb(), "item_button");
			}
			
			if(_eInventory == InventoryItemType.Decorations)
			{
				GUI.Label(_rHelper43, _DecorationToSell.GetImage(), "item_button");
			}
			
			if(GUI.Button(_rHelper41, _languageManager.GetWording("inventaire_bouton_vendre"), "button_green"))
			{
				if(_eInventory == InventoryItemType.Food)
				{
					StartCoroutine(_serverListenerManager.OnTrySell(_FoodToSell.GetId(), _FoodToSell.GetOType()));
					_bShowSellConfirmation = false;
				}

				if(_eInventory == InventoryItemType.Equipement)
				{
					// if we have to sell the last object, we need to remove it from the horse's equipment
					if(_EquipmentToSell.GetAvailables() == 0)
					{
						// Only the first horse found using the item is sent the unequip request
						// (value -1). The loop stops there.
						foreach (KeyValuePair<int, object> kvp in _gameManager.UserAccount.GetHorses())
						{
							CHorse horse = (CHorse) kvp.Value;
							
							if(horse.IsUsingEquipment(ref _EquipmentToSell))
							{
								StartCoroutine(_serverListenerManager.OnTryUpdateHorseEquipment(horse.GetID(), _EquipmentToSell.GetFrenchLabel(), -1));
								break;
							}
						}
					}
					
					// The sell request goes out right after the unequip request. Each runs as its
					// own coroutine.
					StartCoroutine(_serverListenerManager.OnTrySell(_iObjectSoldID, _EquipmentToSell.GetOType()));
					_bShowSellConfirmation = false;
				}
				
				if(_eInventory == InventoryItemType.Decorations)
				{
					// The decoration's id and type come from the building itself, matching the key
					// OnSell removes.
					StartCoroutine(_serverListenerManager.OnTrySell(_DecorationToSell.GetID(), _DecorationToSell.GetOTypeAsInt()));
					_bShowSellConfirmation = false;
				}
			}
		}

		GUI.EndGroup();
		
		// The back button inside the dialog closes it and leaves for MainMenu, like the main back
		// button.
		if(GUI.Button(_rHelper02b, _languageManager.GetWording("interface_retour"), "option_button"))
		{
			_bShowSellConfirmation = false;
			_gameManager.LoadLevel("MainMenu");
		}
	}
	
	/// <summary>
	/// Draws food cards like equipment cards, adding energy and moral bonuses. Its use button opens
	/// the Ecurie scene at screen level 6.
	/// </summary>
	private void RenderInventoryFood()
	{
		if(_InventoryFood.Count > 0)
		{
			int elements = 0;
						
			foreach (var f in _InventoryFood)
			{
				_rHelper06.x = (_rHelper06.width  + 20) * elements;
				
				if(_tsItembar.IsOnScreen(_rHelper06))
				{
					GUI.DrawTexture(_rHelper06, m_2txtItemWindow);
					GUILayout.BeginArea(_rHelper06);
					
					CFood food = (CFood) f.Value;
					
					string foodName = food.GetName();
					GlobalMethods.FixCharacters(ref foodName, false);
					
					GUI.Label(_rHelper11, foodName, "item_name");
					
					if(food.GetThumb() != null)
						GUI.Label(_rHelper07, food.GetThumb(), "item");
					
					GUI.Label(_rHelper10, "x" + food.GetNb(), "item_quantity");
					
					if(GUI.Button(_rHelper08, _languageManager.GetWording("inventaire_bouton_utiliser"), "button_green"))
					{
						_gameManager.LoadLevel("Ecurie");
						_gameManager.SetScreenLevel(6);
					}
					
					// Only positive bonuses are drawn. Energy goes in the upper slot (y 60) and
					// moral in the lower slot (y 130); FormatBonus returns the style to draw each
					// one with.
					if(food.GetEnergy() > 0)
					{
						GUI.DrawTexture(_rHelper12b, m_2txtEnergyIcon);
						GUIStyle gsHelper;
						GUI.Label(_rHelper13b, _guiManager.FormatBonus(food.GetEnergy().ToString(), out gsHelper), gsHelper);
					}
					
					if(food.GetMoral() > 0)
					{
						GUI.DrawTexture(_rHelper12, m_2txtMoralsIcon);
						GUIStyle gsHelper;
						GUI.Label(_rHelper13, _guiManager.FormatBonus(food.GetMoral().ToString(), out gsHelper), gsHelper);
					}
					
					// Unlike the other cards, food builds a new GUIContent on each draw. The label
					// is the sell-price wording followed by the ranch amount.
					GUIContent gcSellText = new GUIContent(_languageManager.GetWording("inventaire_bouton_vendre_tarif") + food.GetRanchs(), m_2txtRanchIcon);
					
					if(GUI.Button(_rHelper09, gcSellText, "button_green"))
					{
						_iObjectSoldID = food.GetId();
						_eInventory = InventoryItemType.Food;
						_bShowSellConfirmation = true;
						_FoodToSell = food;
					}
					
					GUILayout.EndArea();
				}
				elements++;
			}
		}
	}
	
	/// <summary>
	/// Draws only non-decoration buildings. These cards have no sell button; a check mark shows
	/// when the building is on the map.
	/// </summary>
	private void RenderInventoryBuildings()
	{
		if(_InventoryBuildings.Count > 0)
		{
			int elements = 0;
			
			foreach (var b in _InventoryBuildings)
			{
				CBuilding building = b.Value;
				
				if(building.IsDecoration() == false)
				{
					// elements counts only the buildings drawn, so decorations leave no gaps
					// between cards.
					_rHelper06.x = (_rHelper06.width  + 20) * elements;
					
					if(_tsItembar.IsOnScreen(_rHelper06))
					{
						GUI.DrawTexture(_rHelper06, m_2txtItemWindow);
						GUILayout.BeginArea(_rHelper06);
						
						string buildingName = building.GetName();
						GlobalMethods.FixCharacters(ref buildingName, false);
						
						GUI.Label(_rHelper11, buildingName, "item_name");
						
						if(building.GetImage() != null)
							GUI.Label(_rHelper01, building.GetImage(), "item");
						
						if(building.IsInMap())
						{
							GUI.Label(_rHelper14, m_2txtCheck, "flat_button");
						}
						
						GUILayout.EndArea();
					}
					elements++;
				}
			}
		}
	}
	
	/// <summary>
	/// Draws decorations with a sell button and either a remove or a place button, depending on
	/// whether the decoration is on the map.
	/// </summary>
	private void RenderInventoryDecoration()
	{
		if(_InventoryBuildings.Count > 0)
		{
			int elements = 0;
			
			foreach (var b in _InventoryBuildings)
			{
				CBuilding building = b.Value;
				
				if(building.IsDecoration() == true)
				{
					_rHelper06.x = (_rHelper06.width  + 20) * elements;
					
					if(_tsItembar.IsOnScreen(_rHelper06))
					{
						GUI.DrawTexture(_rHelper06, m_2txtItemWindow);
						GUILayout.BeginArea(_rHelper06);
						
						string decoName = building.GetName();
						GlobalMethods.FixCharacters(ref decoName, false);
						
						GUI.Label(_rHelper11, decoName, "item_name");
						
						if(building.GetImage() != null)
							GUI.Label(_rHelper07, building.GetImage(), "item");
						
						// The shown price is half the ranch value, rounded away from zero, the
						// same formula OnSell uses to credit the sale. Example: 75 ranchs show
						// 37.5 rounded up to 38.
						_gcHelper.text = _languageManager.GetWording("specs1") + " "+ ((int)System.Math.Round(0.5f * building.GetRanchsAsInt(), 0, System.MidpointRounding.AwayFromZero)).ToString();
						_gcHelper.image = m_2txtRanchIcon;
						
						if(GUI.Button(_rHelper09, _gcHelper, "button_green"))
						{
							_iObjectSoldID = building.GetID();
							_eInventory = InventoryItemType.Decorations;
							_bShowSellConfirmation = true;
							_DecorationToSell = building;
						}
						
						if(building.IsInMap())
						{
							GUI.Label(_rHelper14, m_2txtCheck, "flat_button");

							if(GUI.Button(_rHelper08, _languageManager.GetWording("inventaire_bouton_enlever"), "button_green"))
							{
								// Removing clears the map position, recomputes the collision grid
								// with the removal flag, then saves the building and the map
								// changes.
								building.SetMap(0);
								building.CalculateCollision(ref _abMapCollision, true);
								_gameManager.UserAccount.SaveMapBuildingModification(ref building);
								_gameManager.UserAccount.SaveMapBuildingChanges();
							}
						}
						else
						{
							if(GUI.Button(_rHelper08, _languageManager.GetWording("inventaire_bouton_placer"), "button_green"))
							{
								// Both overloads are called, so the ranch scene gets the id and
								// the building reference before it loads.
								_gameManager.SetBuildingToPlace(building.GetID());
								_gameManager.SetBuildingToPlace(ref building);
								_gameManager.LoadLevel("MonRanch");
							}
						}
						
						GUILayout.EndArea();
					}
					elements++;
				}
			}
		}
	}
	
	/// <summary>
	/// Draws trophy cards with name and image only. Trophies cannot be equipped or sold here.
	/// </summary>
	private void RenderInventoryTrophies()
	{
		if(_InventoryTrophies.Count > 0)
		{
			int elements = 0;
			
			foreach (var t in _InventoryTrophies)
			{
				_rHelper06.x = (_rHelper06.width  + 20) * elements;
				
				if(_tsItembar.IsOnScreen(_rHelper06))
				{
					GUI.DrawTexture(_rHelper06, m_2txtItemWindow);
					GUILayout.BeginArea(_rHelper06);
					
					CTrophy trophy = (CTrophy) t.Value;
					
					string trophyName = trophy.GetName();
					GlobalMethods.FixCharacters(ref trophyName, false);
					
					GUI.Label(_rHelper11, trophyName, "item_name");

					if(trophy.GetImage() != null)
						GUI.Label(_rHelper07, trophy.GetImage(), "item");
					
					GUILayout.EndArea();
				}
				elements++;
			}
		}
	}
	
	/// <summary>
	/// Draws one card per card of the selected collection, then a reward card after the last one.
	/// The collection is picked by position, as in Update.
	/// </summary>
	private void RenderInventoryCollections()
	{	
		if(_iNumberOfCollections > 0)
		{
			// _iScreenSublevel must be a valid collection index here. SidebarContent sets it to 0
			// before this category is shown.
			CCollection col = (CCollection)_InventoryCollections.ElementAt(_iScreenSublevel).Value;
			
			int iNumberOfCards = col.GetNumberOfCardsInCollection();
			
			if(iNumberOfCards >= 0)
			{
				for(int i = 0; i < iNumberOfCards; i++)
				{	
					_rHelper06.x = (_rHelper06.width  + 20) * i;
					GUI.DrawTexture(_rHelper06, m_2txtItemWindow);
					
					if(_tsItembar.IsOnScreen(_rHelper06))
					{
						GUILayout.BeginArea(_rHelper06);
						
						string cardName = col.GetNameOfCard(i);
					
						GlobalMethods.FixCharacters(ref cardName, false);
					
						GUI.Label(_rHelper11, cardName, "item_name");
						
						if(col.GetImageOfCard(i) != null)
							GUI.Label(_rHelper07, col.GetImageOfCard(i), "item");
						
						GUILayout.EndArea();
					}
				}

				// The reward card sits one slot past the last card. Example: with 6 cards it sits
				// at x = 260 × 6 = 1560.
				_rHelper06.x = (_rHelper06.width  + 20) * iNumberOfCards;
				
				if(_tsItembar.IsOnScreen(_rHelper06))
				{ 
					GUI.DrawTexture(_rHelper06, m_2txtItemWindow);
					GUILayout.BeginArea(_rHelper06);
					
					string gainName = col.GetGainGift();
					
					GlobalMethods.FixCharacters(ref gainName, false);
					
					GUI.Label(_rHelper11, gainName, "item_name");
					
					if(col.GetGainImage() != null)
						GUI.Label(_rHelper07, col.GetGainImage(), "item");
					else
					{
						// With no reward image, a gift icon shows instead: the on texture once
						// GetGainWin is true, the off texture otherwise.
						GUI.DrawTexture(_rHelper18, col.GetGainWin() ? m_2txtGift : m_2txtGiftOff);
					}
					
					string gainComp = col.GetGainGift();
					
					// For ranch and credit rewards, the label is "+ " and the text of the reward
					// string before its first space. Reward types other than the four cases draw
					// no label.
					switch(col.GetGainType())
					{
						case "ranch":
							GUI.Label(_rHelper17, "+ " + GlobalMethods.FindSubstringBeforeFirstSpace(ref gainComp), "ranch_bonus_small");
							break;
						case "credits":
							GUI.Label(_rHelper17, "+ " + GlobalMethods.FindSubstringBeforeFirstSpace(ref gainComp), "credit_bonus_small");
							break;
						case "reward":
							GUI.Label(_rHelper17, _languageManager.GetWording("inventaire_label_recompense_trophee"), "label_dark");
							break;
						case "object":
							GUI.Label(_rHelper17, string.Empty, "label_dark");
							break;
					}
					
					GUILayout.EndArea();
				}
			}
		}
	}
	
	/// <summary>
	/// Server reply to OnTrySell. On "ok" it updates the dictionaries for the kind in _eInventory
	/// and credits the ranchs; any other result only logs a warning. A mission in the reply is
	/// handled either way.
	/// </summary>
	private void OnSell(ref JSONInStream a_rstrServerJsonMsg)
	{
		string strHelper = string.Empty;
		string strError = string.Empty;
		
		a_rstrServerJsonMsg.Content("result", out strHelper);
		a_rstrServerJsonMsg.Content("error", out strError);
		
		if(strHelper == "ok")
		{
			int iRanchsWon = 0;
			
			// Each case logs a sale event with the item name before changing local state.
			switch(_eInventory)
			{
				case InventoryItemType.Decorations:
				CBuilding cBuilding =  _InventoryBuildings[_iObjectSoldID];
				
				Dictionary<string, string> paramBuilding = new Dictionary<string, string>();
				paramBuilding.Add("Decoration", cBuilding.GetName());
				FlurryAndroid.logEvent("SOLD_DECORATION", paramBuilding);
				
				iRanchsWon = cBuilding.GetRanchsAsInt();
				// Decorations pay half their ranch value, rounded away from zero, matching the
				// price shown on the card.
				iRanchsWon = (int)System.Math.Round(0.5f * iRanchsWon, 0, System.MidpointRounding.AwayFromZero);
				
				_iNumberOfDecorations--;
				
				_InventoryBuildings.Remove(_iObjectSoldID);
				
				UpdateNumberOfItems(_iNumberOfDecorations);
				
				break;

				case InventoryItemType.Food:
				CFood cFood = (CFood)_InventoryFood[_iObjectSoldID];
				
				Dictionary<string, string> paramFood = new Dictionary<string, string>();
				paramFood.Add("Food", cFood.GetName());
				FlurryAndroid.logEvent("SOLD_FOOD", paramFood);
				
				iRanchsWon = cFood.GetRanchs();
				
				// Food with id 171 is counted through the account's food total rather than its own
				// count. The card count drops only when that total reaches 0.
				if(cFood.GetId() == 171)
				{
					_gameManager.UserAccount.UpdateFood(_gameManager.UserAccount.GetFood() - 1);
					
					if(_gameManager.UserAccount.GetFood() <= 0)
						UpdateNumberOfItems(_iNumberOfItems - 1);
				}
				else
				{
					int iNumber = cFood.GetNb();
					
					// Other food loses one copy. The card is removed only when the last copy
					// sells.
					if(iNumber > 1)
					{
						cFood.SetNb(iNumber - 1);
					}
					else
					{
						_InventoryFood.Remove(_iObjectSoldID);
						UpdateNumberOfItems(_iNumberOfItems - 1);
					}
				}
				
				break;
				
				case InventoryItemType.Equipement:
				CEquipment cEquipment = (CEquipment)_InventoryEquipment[_iObjectSoldID];
				
				Dictionary<string, string> paramEquipement = new Dictionary<string, string>();
				paramEquipement.Add("Equipement", cEquipment.GetName());
				FlurryAndroid.logEvent("SOLD_EQUIPMENT", paramEquipement);
				
				int iNumberOwned = cEquipment.GetNb();
				iRanchsWon = cEquipment.GetRanchs();
				
				// With more than one copy, both the available and owned counts drop by one.
				// Otherwise the item leaves the full dictionary and its type subset.
				if(iNumberOwned > 1)
				{
					cEquipment.SetAvailables(cEquipment.GetAvailables() - 1);
					cEquipment.SetNb(iNumberOwned - 1);
				}
				else
				{
					_InventoryEquipment.Remove(_iObjectSoldID);
					
					// The uppercased type label decides which tab subset to update. A label
					// outside the six cases leaves every subset unchanged.
					switch(cEquipment.GetFrenchLabel().ToUpper())
					{
						case "SELLE":
							_InventorySeat.Remove(_iObjectSoldID);
							break;
						case "TAPIS":
							_InventoryCarpet.Remove(_iObjectSoldID);
							break;
						case "CRINIERE":
							_InventoryMane.Remove(_iObjectSoldID);
							break;
						case "JAMBES":
							_InventoryLegs.Remove(_iObjectSoldID);
							break;
						case "TETE":
							_InventoryHead.Remove(_iObjectSoldID);
							break;
						case "BRIDON":
							_InventoryBridle.Remove(_iObjectSoldID);
							break;
					}
					
					UpdateNumberOfItems(_iNumberOfItems - 1);
				}
				
				break;
				
				case InventoryItemType.Buildings:
				case InventoryItemType.Trophies:
				case InventoryItemType.Collections:
//				no cash
				break;
			}

			// iRanchsWon stays 0 for buildings, trophies and collections, so those kinds add
			// nothing.
			_gameManager.UserAccount.AddRanchs(iRanchsWon);
		}
		else
		{
			Debug.LogWarning("could not sell");
		}

		// handle mission
		strHelper = string.Empty;
		
		// The mission object is optional in the reply. When present, its mis_id is parsed and the
		// matching account mission, if any, is shown.
		IJSONFieldValue ifvHelper = a_rstrServerJsonMsg.node.GetField("mission");
		
		if(ifvHelper != null )
		{
			JSONObjectFieldValue tObjectFieldValue = (JSONObjectFieldValue)ifvHelper;
			JSONNode tJsonNode = tObjectFieldValue.value;
			JSONInStream tJsonInStream = new JSONInStream(tJsonNode);
			
			string strMissionID;
			tJsonInStream.Content("mis_id", out strMissionID);
			
			int iMissionID = -1;
			// If mis_id is missing or not a number, TryParse leaves iMissionID at 0 and the
			// account lookup uses 0.
			int.TryParse(strMissionID, out iMissionID);

			CMission cMissionHelper = null;
			
			if(_gameManager.UserAccount.GetMission(ref cMissionHelper, iMissionID))
			{
				_gameManager.ShowMission(ref cMissionHelper);
			}
		}
	}
	
	/// <summary>
	/// Server reply to OnTryUpdateHorseEquipment. A result of 1 passes the whole message to the
	/// account to apply the new equipment; anything else logs an error.
	/// </summary>
	public void OnUpdateHorseEquipment(ref JSONInStream a_rstrServerJsonMsg)
	{
		int iHelper = 0;
		a_rstrServerJsonMsg.Content("result", out iHelper);
		
		if(iHelper == 1)
		{
			_gameManager.UserAccount.UpdateHorseEquipment(ref a_rstrServerJsonMsg);
		}
		else
		{
			Debug.LogError("Could not change equipment");
		}
	}
}

/*
 * Keeps the client-side model of the signed-in player's account: it turns server JSON replies into
 * id-keyed dictionaries of activities, inventory, shop stock, missions, notifications, news,
 * cellpasses and unlock requirements, and counts down horse and building timers locally between
 * replies. Each Recover method reads one field or object from a JSONInStream, and several of them
 * insert with Dictionary.Add, so ResetSession and the Reset*Dictionaries methods must empty the
 * maps before the same data is recovered again. Map edits are queued by
 * SaveMapBuildingModification and sent as one batch by SaveMapBuildingChanges. Guest accounts are
 * upgraded through an IMGUI popup drawn by GuestPopupContent; it sends the form through the server
 * manager, and OnAccountTransform hands the reply back through the stored callback to the popup's
 * result page.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class CUserAccount : CUser
{
	/// <summary>
	/// Seconds collected since the last countdown pass in Update, including any stored sleep time;
	/// it is reset to zero after each pass, so the fractional remainder is dropped.
	/// </summary>
	private float fTimer = 0.0f;

    /// <summary>
    /// Only SetAsGuest writes this flag, and nothing in the class clears it, so once set it stays
    /// true for the life of the object, even across ResetSession.
    /// </summary>
    private bool isAGuestAccount = false;
    /// <summary>
    /// Also a one-way flag: SetGuestDisclaimerAsDisplayed turns it on and nothing here turns it
    /// off.
    /// </summary>
    private bool displayedGuestDisclaimer = false;

    /// <summary>
    /// Stored by TransformGuestAccount and invoked by OnAccountTransform without a null check, so a
    /// transformation request has to go out through TransformGuestAccount before its reply is
    /// handled.
    /// </summary>
    private Action<bool, string> onTranformReturnAction;
	
	// I - Variables
	// 1 - Grcations
	private int _iSkipFactor = 55;
	/// <summary>
	/// Default until RecoverVars replaces it with the server's "breeding_reward" value.
	/// </summary>
	private int _iBreedingReward = 5000;
	/// <summary>
	/// Base slot count; GetAvailableHorseSlots adds _iExtraHorses to it and subtracts the horses
	/// already owned.
	/// </summary>
	private int _iNumberOfHorseSlots = 2;
    /// <summary>
    /// Filled in the constructor from language-specific resource folders and drawn side by side on
    /// the first page of the guest popup, so index order sets the on-screen order.
    /// </summary>
    private Texture2D[] guestPopupIcon = new Texture2D[3];
    /// <summary>
    /// Computed once, when the object is built, from the screen size at that moment: a box 70% of
    /// the width and height, inset 15% on each side, e.g. 153.6, 115.2, 716.8, 537.6 on a 1024x768
    /// screen; later resolution changes do not update it.
    /// </summary>
    private Rect popUpRect = new Rect(0.15f * Screen.width, 0.15f * Screen.height, 0.7f * Screen.width, 0.7f * Screen.height);

	// 2 - Jackpot
	private int _iNumberOfJackpotImages = 0;
	/// <summary>
	/// Textures keyed by their image URL; AddJackpotImage inserts with Add, so the same URL stored
	/// twice throws.
	/// </summary>
	private Dictionary<string, object> _JackpotImages = new Dictionary<string, object>();
	
	// 3 - Inventory
	/* 3 - 1 - Food */ 
	// 3 - 2 - Equipement
	private Dictionary<string, Dictionary<int, object>> _InventoryEquipmentByType = new Dictionary<string, Dictionary<int, object> >();
	/// <summary>
	/// Flat id-to-item view of every owned equipment item, used by UpdateHorseEquipment to find an
	/// item from the id in a server reply.
	/// </summary>
	private Dictionary<int, object> _InventoryEquipment = new Dictionary<int, object>();
	/// <summary>
	/// Filled by RecoverActivities with keys taken from each activity's server id, while
	/// GetActivityId and GetActivity look entries up with an ActivityType cast to int, so a lookup
	/// finds an entry only when the two numbers are equal.
	/// </summary>
	private Dictionary<int, object> _Activities = new Dictionary<int, object>();

	/// <summary>
	/// Set by the matching Recover methods to the length of the server list and zeroed when the
	/// list is absent; the trophy count includes entries that were skipped as already known.
	/// </summary>
	private int _iNumberOfCereals = 0;
	private int _iNumberOfGifts = 0;
	private int _iNumberOfTrophies = 0;
	
	/// <summary>
	/// Owned food keyed by the numeric id; UpdateFood also creates, updates or removes entry 171 in
	/// this map from the food level.
	/// </summary>
	private Dictionary<int, object> _InventoryFood = new Dictionary<int, object>();
	private Dictionary<int, object> _InventoryTrophies = new Dictionary<int, object>();
	/// <summary>
	/// Collections keyed by "collection_id"; RecoverInventoryCollections updates existing entries
	/// in place and adds only new ones.
	/// </summary>
	private Dictionary<int, object> _InventoryCollections = new Dictionary<int, object>();

	// 4 - Shop
	private Dictionary<int, object> _EquipementsInShop = new Dictionary<int, object>();
	/// <summary>
	/// Shop catalogues filled by the RecoverShop methods with Dictionary.Add and emptied together
	/// by ResetShopDictionaries.
	/// </summary>
	private Dictionary<int, object> _FoodInShop = new Dictionary<int, object>();
	private Dictionary<int, CBuilding> _BuildingsInShop = new Dictionary<int, CBuilding>();
	private Dictionary<int, CBuilding> _DecorationsInShop = new Dictionary<int, CBuilding>();
	
	// 5 - Missions
	private Dictionary<int, object> _Missions = new Dictionary<int, object>();

	// 6 - Notifications
	private Dictionary<int, object> _Notifications = new Dictionary<int, object>();
	
	// 7 - Cereals
	private Dictionary<int, object> _Cereals = new Dictionary<int, object>();
	
	// 8 - Gifts
	private Dictionary<int, object> _Gifts = new Dictionary<int, object>();
	
	// 9 - Trophies
	
	// 10 - Map modifications
	protected Dictionary<int, object> MyModifiedBuildings = new Dictionary<int, object>();
	private int _iNumberOfNews = 0;
	/// <summary>
	/// News keyed by position in the last "news" list, 0 to n-1, because RecoverNews clears it and
	/// reinserts by index.
	/// </summary>
	private Dictionary<int, object> _News = new Dictionary<int, object>();
	/// <summary>
	/// Both cellpass maps hold boxed SCellpass values keyed by "cps_id", one map per currency.
	/// </summary>
	private Dictionary<int, object> _CellpassRanchs = new Dictionary<int, object>();
	private Dictionary<int, object> _CellpassCredits = new Dictionary<int, object>();
    private int _iNumberOfCellpassRanch = 0;
    private int _iNumberOfCellpassCredits = 0;
	/// <summary>
	/// Keyed by position in the server's "unlock_horses" list; GetUnlockRequiriments reads the
	/// entry whose index equals _iExtraHorses, so entry 0 applies while there are no extra horses,
	/// entry 1 once there is one, and so on.
	/// </summary>
	private Dictionary<int, object> _UnlockHorses = new Dictionary<int, object>();
    private int _iNumberOfUnlockHorses = 0;
	/// <summary>
	/// A value type stored boxed in _UnlockHorses, so reading it back needs the unboxing cast used
	/// in GetUnlockRequiriments.
	/// </summary>
	private struct SUnlockHorse
    {
        public int Credits;
        public int Friends;
    }
    // Handling guest users
    private string userEmail = string.Empty; // temp variable for saving and later transforming
    /// <summary>
    /// Bound to the two password fields of the guest form; after a successful transformation
    /// ResetUserSession writes userEmail and password to PlayerPrefs for the next automatic login.
    /// </summary>
    private string password = string.Empty;
    private string passwordConfirm = string.Empty;
    /// <summary>
    /// Switches the popup to its result page; transformCallBackFunction sets it and the OK button
    /// clears it again after a failure.
    /// </summary>
    private bool displayServerAnswer = false;
    /// <summary>
    /// Chooses the form page over the introduction page while no server answer is being shown.
    /// </summary>
    private bool displayTransformationForm = false;
    /// <summary>
    /// The success flag and message from the last transformation reply, read when the user presses
    /// OK on the result page.
    /// </summary>
    private bool transformationSuccess = false;
    private string transformationCallbackMessage = string.Empty;
	
		
	/// <summary>
	/// Registers OnUpdateMail and OnAccountTransform with the server manager so replies to mail
	/// updates and account transformations come back to this object; the popup icons are loaded
	/// from the folder named by the "language" player preference.
	/// </summary>
	public CUserAccount(ref CServerListenerManager rServerManager) : base(ref rServerManager)
	{
		/** Initialize variables */
		_iSelectedHorse = 0;

        // add the ability for the user to update their info
        _serverManager.AddToUpdateMailNotifier(new DServerSubmitNotifier(this.OnUpdateMail));

        // add the ability for the user to transform their account to a full one
        _serverManager.AddToTransformationNotifier(new DServerSubmitNotifier(this.OnAccountTransform));
        guestPopupIcon[0] = Resources.Load<Texture2D>("Textures/GUI/Icons/" + PlayerPrefs.GetString("language") + "/icon_sailllie");
        guestPopupIcon[1] = Resources.Load<Texture2D>("Textures/GUI/Icons/" + PlayerPrefs.GetString("language") + "/icon_boutique");
        guestPopupIcon[2] = Resources.Load<Texture2D>("Textures/GUI/Icons/" + PlayerPrefs.GetString("language") + "/icon_amis");
	}

    /// <summary>
    /// Runs only when the garbage collector finalizes the object; the newly built delegates still
    /// remove the ones added in the constructor, because delegate equality compares target and
    /// method rather than instance.
    /// </summary>
    ~CUserAccount()
    {
        _serverManager.RemoveFromUpdateMailNotifier(new DServerSubmitNotifier(this.OnUpdateMail));
        _serverManager.RemoveFromTransformationNotifier(new DServerSubmitNotifier(this.OnAccountTransform));
    }

    #region Guests
    public bool IsGuest
    {
        get
        {
            return isAGuestAccount;
        }
    }

    public void SetAsGuest()
    {
        isAGuestAccount = true;
    }
    public bool GuestDisclaimerDisplayed
    {
        get { return displayedGuestDisclaimer; }
    }

    public void SetGuestDisclaimerAsDisplayed()
    {
        displayedGuestDisclaimer = true;
    }

    /// <summary>
    /// Returns the rectangle sized at construction, so the caller draws the guest window with the
    /// screen proportions that held then.
    /// </summary>
    public Rect GuestPopupRect
    {
        get { return popUpRect; }
    }
    #endregion

	/*
	 *  Variables
	 */
	
	// 1 - Globals
	public int GetSkipFactor()
	{
		return _iSkipFactor;
	}

	public int GetBreedingReward()
	{
		return _iBreedingReward;
	}

	/// <summary>
	/// Drives all local countdowns; it adds the frame's Time.deltaTime plus any time stored in
	/// GlobalMethods.g_fSleepTime, then zeroes that global so the same stored time is not counted
	/// twice.
	/// </summary>
	public void Update()
	{
        fTimer += Time.deltaTime + GlobalMethods.g_fSleepTime;
        GlobalMethods.g_fSleepTime = 0f;
        // Countdowns run only once at least 10 seconds have collected, and each pass subtracts the
        // whole seconds elapsed: with fTimer at 10.7, (int)fTimer is 10, a cooldown of 25 becomes
        // 15 and one of 7 would go to -3 and is set to 0.
        float UPDATE_INTERVAL = 10.0f;
		if(fTimer > UPDATE_INTERVAL)
		{
			{
			    foreach (KeyValuePair<int, object> pair in _Horses)
			    {
			        CHorse horse = (CHorse)pair.Value;

			        {
			            // Only horses that UpdateHorseActivity flagged and whose activity cooldown
			            // is still positive are counted down; the flag is cleared when the
			            // cooldown reaches zero.
			            if (horse.NeedsAvailibilityUpdate() && horse.GetActivityCooldown() > 0)
			            {
			                int iNewCooldown = horse.GetActivityCooldown() - (int)fTimer;
			                if (iNewCooldown <= 0)
			                {
			                    horse.SetActivityCooldown(0);
			                    horse.SetNeedsAvailibilityUpdate(false);

			                    // @HACK - There seems to be no way to actually know if a horse has completed it's jackpot
			                    // so we'll just assume that if it isn't in some specific activities it isn't doing something
			                    // else than a jackpot thing
			                    string strActivity = horse.GetActivityString();
			                    // Equals here is an ordinal, case-sensitive comparison, so these
			                    // strings must match the server's activity text exactly, accents
			                    // and brackets included.
			                    if (strActivity.Equals("Détente (Balade)") ||
			                        strActivity.Equals("Détente (Pré)") ||
			                        strActivity.Equals("Détente (Ecurie)"))
			                    {
			                        horse.SetPendingJackpot(true);
			                    }
			                }
			                else
			                {
			                    horse.SetActivityCooldown(iNewCooldown);
			                }
			            }

			            // Same countdown for healing: clamped at zero, and the flag is dropped
			            // when it ends so later passes skip the horse.
			            if (horse.NeedsHealingUpdate() && horse.GetHealingCooldown() > 0)
			            {
			                int iNewCooldown = horse.GetHealingCooldown() - (int)fTimer;
			                if (iNewCooldown <= 0)
			                {
			                    horse.SetHealingCooldown(0);
			                    horse.SetNeedsHealingUpdate(false);
			                }
			                else
			                {
			                    horse.SetHealingCooldown(iNewCooldown);
			                }
			            }
			        }
			    }
			}
			
			{
			    foreach (KeyValuePair<int, CBuilding> pair in _Buildings)
			    {
			        CBuilding building = pair.Value;
			        // Only buildings whose type id is 17 and which hold a cereal have their cereal
			        // end timer counted down; other buildings skip this block.
			        if (building.GetIDBuilding() == 17 && building.GetCereal() != null)
			        {
			            if (building.GetCerealEnd() > 0)
			            {
			                int iNewCerealEnd = building.GetCerealEnd() - (int)fTimer;
			                if (iNewCerealEnd <= 0)
			                {
			                    building.SetCerealEnd(0);
			                }
			                else
			                {
			                    building.SetCerealEnd(iNewCerealEnd);
			                }
			            }
			        }

                    // A building that is not yet available and still has time left is counted down
                    // the same way; at zero its timer stays 0.
                    if (!building.IsAvailable() && building.GetAvailable() > 0)
                    {
                        int iNewAvailable = building.GetAvailable() - (int)fTimer;
                        if (iNewAvailable <= 0)
                        {
                            building.SetAvailable(0);
                        }
                        else
                        {
                            building.SetAvailable(iNewAvailable);
                        }
                    }
			    }
			}
			
		    // Reset only after a pass, so a shorter gap keeps adding up across frames until it
		    // passes the interval.
		    fTimer = 0.0f;
		}
	}

	public int GetNumberOfHorseSlots()
	{
		return _iNumberOfHorseSlots;
	}

	public void SetNumberOfHorseSlots(int number)
	{
		_iNumberOfHorseSlots = number;
	}
	
	/// <summary>
	/// Leaves credits and friends unchanged when no entry exists for the current number of extra
	/// horses, so the values the caller passes in serve as the default.
	/// </summary>
	public void GetUnlockRequiriments(ref int credits, ref int friends)
	{
		if (_UnlockHorses.ContainsKey(_iExtraHorses)) 
		{
			SUnlockHorse unlockData = (SUnlockHorse)_UnlockHorses[_iExtraHorses];
			credits = unlockData.Credits;
			friends = unlockData.Friends;
		}
	}
	
	/// <summary>
	/// Free slots: base slots plus extra horses minus owned horses, e.g. 2 + 1 - 2 = 1.
	/// </summary>
	public int GetAvailableHorseSlots()
	{
		return _iNumberOfHorseSlots + _iExtraHorses - _iNumberOfHorses;
	}

	/// <summary>
	/// Removes the selected horse and closes the gap in _rgiHorsesIDs by shifting later ids down
	/// one place; with ids [4, 9, 7] and slot 0 selected the array becomes [9, 7, 7], the last slot
	/// keeping its old value, and the selection returns to slot 0.
	/// </summary>
	public void RemoveSelectedHorse()
	{
		int selectedHorseId = SlotToID(_iSelectedHorse);
		
		if (_Horses.ContainsKey(selectedHorseId))
		{
			for (int i = _iSelectedHorse; i < _rgiHorsesIDs.Length-1; ++i)
			{
				_rgiHorsesIDs[i] = _rgiHorsesIDs[i+1];
			}
			
			_Horses.Remove(selectedHorseId);
			_iNumberOfHorses--;
			_iSelectedHorse = 0;
		}
	}
	
	/// <summary>
	/// Sends every queued map edit in one request and then empties the queue, so each change is
	/// sent once; with nothing queued it returns without contacting the server.
	/// </summary>
	public void SaveMapBuildingChanges(bool fromBuyingBuilding = false)
	{
		if (MyModifiedBuildings.Count == 0)
		{
			return;
		}
		
		CModifiedBuildings newForm = new CModifiedBuildings();
		    foreach (KeyValuePair<int, object> pair in MyModifiedBuildings)
		    {
		        CModifiedBuilding modified_building = (CModifiedBuilding)pair.Value;
		        newForm.Buildings.Add(modified_building);
		    }
		
		
		// The whole batch is serialized as one CModifiedBuildings object; for a purchase the text
		// "buildings" is rewritten to "building" through GlobalMethods.ReplaceOnString before it
		// goes to the add-building request instead of the map-update request.
		string formData = JSONSerializer.Serialize<CModifiedBuildings>(newForm);
		
		if (fromBuyingBuilding)
		{
			GlobalMethods.ReplaceOnString(ref formData, "buildings", "building");
			_serverManager.OnTryAddBuilding(formData);
		}
		else
		{
		    _serverManager.OnTryUpdateMapBuilding(formData);
		}

		newForm.Buildings.Clear();
		MyModifiedBuildings.Clear();
	}
	
	/// <summary>
	/// Queues the building's current direction, map and position under its instance id; a building
	/// moved several times before a save keeps one entry holding its latest state, with the
	/// position written as "x,y", e.g. 12 and 7 give "12,7".
	/// </summary>
	public void SaveMapBuildingModification(ref CBuilding building)
	{
		int id = building.GetID();
		
		if (MyModifiedBuildings.ContainsKey(id))
		{
			CModifiedBuilding modified_building = (CModifiedBuilding)MyModifiedBuildings[id];
			
			modified_building.direction = building.GetDirection();
			modified_building.location = building.GetLocationX() + "," + building.GetLocationY();
			
			modified_building.map = building.GetMap();
		}
		else
		{
			CModifiedBuilding modified_building = new CModifiedBuilding();
			modified_building.id = id;
			modified_building.direction = building.GetDirection();
			modified_building.map = building.GetMap();
			modified_building.location = building.GetLocationX() + "," + building.GetLocationY();
			MyModifiedBuildings.Add(id, modified_building);
		}
	}
	
	
	/// <summary>
	/// Replaces a building with its upgraded version from the server's "building" object; the old
	/// building's tile position is read before the old one is removed and is put on the new object,
	/// so the upgrade stays on the same tiles whatever the reply holds.
	/// </summary>
	public void UpgradeBuilding(ref JSONInStream jsonServerMsg, int buildingToUpdateId)
	{
		CBuilding upgradedBuilding = null;
		GetBuilding(buildingToUpdateId, ref upgradedBuilding);

		// Save the tiles on which the previous building were found
		int x = upgradedBuilding.GetLocationX();
		int y = upgradedBuilding.GetLocationY();
		
		upgradedBuilding.SetMap(0);
		RemoveBuildingFromUserAccount(buildingToUpdateId);
		
		int tmp;
		string strTmp;
		
		CBuilding upgradedBuildingDescr = null;
		jsonServerMsg.Start("building");
		jsonServerMsg.Content("id", out tmp);
		
		// The new instance id must not already be in _Buildings, since the rebuilt object is
		// inserted with Dictionary.Add at the end; the old building was already removed before
		// this check.
		if (GetBuilding(tmp, ref upgradedBuildingDescr))
		{
			Debug.LogError("Error in CUserAccount::UpgradeBuilding, building shouldn't exist");
			return;
		}
		else
		{
			upgradedBuildingDescr = new CBuilding(ref _serverManager);
			upgradedBuildingDescr.SetID(tmp);
		}
		
		jsonServerMsg.Content("id_building", out strTmp);
		upgradedBuildingDescr.SetIDBuilding(ref strTmp);
		
		jsonServerMsg.Content("nom", out strTmp);
		upgradedBuildingDescr.SetName(ref strTmp);

        // strTmp is cleared first so that, if ContentOptional leaves it unchanged when "level" is
        // missing, the building name read just before is not reused as the level.
        strTmp = string.Empty;
        jsonServerMsg.ContentOptional("level", ref strTmp);
		upgradedBuildingDescr.SetLevel(ref strTmp);

	    upgradedBuildingDescr.SetLocationX(x);
	    upgradedBuildingDescr.SetLocationY(y);

	    jsonServerMsg.Content("direction", out strTmp);
		upgradedBuildingDescr.SetDirection(ref strTmp);
		
		jsonServerMsg.Content("map", out tmp);
		upgradedBuildingDescr.SetMap(tmp);
		
		jsonServerMsg.Content("size", out strTmp);
		upgradedBuildingDescr.SetSize(ref strTmp);
		
		// The optional "update" object describes the next upgrade; its numeric fields come as
		// strings and go through int.TryParse, so "3" gives 3 and text that is not a number gives
		// 0.
		if (jsonServerMsg.StartListOptional("update") != null)
		{
			CBuildingUpdate update = new CBuildingUpdate();
			jsonServerMsg.Content("nom", out strTmp); 						update._strName = strTmp;
			jsonServerMsg.Content("id_building", out strTmp);				int.TryParse(strTmp, out tmp);		update._iBuildingId = tmp;
			jsonServerMsg.Content("level", out strTmp);						int.TryParse(strTmp, out tmp);		update._iLevel = tmp;
			jsonServerMsg.Content("price", out strTmp);						int.TryParse(strTmp, out tmp);		update._iRanchs = tmp;
			jsonServerMsg.Content("credits", out strTmp);					int.TryParse(strTmp, out tmp); 		update._iCredits = tmp;
			jsonServerMsg.Start("infos");
	        strTmp = string.Empty;
	        jsonServerMsg.ContentOptional("label", ref strTmp);             update._strLabelInfo = strTmp;
			jsonServerMsg.ContentOptional("value", ref strTmp);				int.TryParse(strTmp, out tmp);		update._iValueInfo = tmp;
			jsonServerMsg.End();
			jsonServerMsg.Content("image", out strTmp);
			jsonServerMsg.Content("nb_orientation", out tmp);				update._iNbOrientations = tmp;
			upgradedBuildingDescr.SetUpdate(ref update);

	        // Upgrade images are read only in HD mode: nb_orientation 2 reads image_hd1 into index
	        // 0 and image_hd2 into index 1.
	        if (_serverManager.IsUsingHD())
			{
				for (int i=0; i < update._iNbOrientations; ++i)
				{
					string baseName = "image_hd" + (i + 1);
					jsonServerMsg.Content(baseName, out strTmp);
					upgradedBuildingDescr.SetUpdateImageHD(ref strTmp, i);
				}
			}
			jsonServerMsg.End();
		}
		
		jsonServerMsg.Content("type", out strTmp); 				upgradedBuildingDescr.SetOType(ref strTmp);
		jsonServerMsg.Content("price", out strTmp); 			upgradedBuildingDescr.SetRanchs(ref strTmp);
		jsonServerMsg.Content("credits", out strTmp); 			upgradedBuildingDescr.SetCredits(ref strTmp);
		jsonServerMsg.Content("available", out tmp); 			upgradedBuildingDescr.SetAvailable(tmp);

		jsonServerMsg.ContentOptional("deco", ref tmp);
		// Only a "deco" value of exactly 1 marks the building as a decoration; any other value
		// marks it as a normal building.
		if(tmp == 1)
		{
			upgradedBuildingDescr.MarkAsDecoration(true);
		}
		else
		{
			upgradedBuildingDescr.MarkAsDecoration(false);
		}
		
		if (jsonServerMsg.StartListOptional("infos") != null)
		{
			strTmp = string.Empty;
			jsonServerMsg.ContentOptional("label", ref strTmp); 		upgradedBuildingDescr.SetInfoLabel(ref strTmp);
			jsonServerMsg.ContentOptional("value", ref strTmp); 		upgradedBuildingDescr.SetInfoValue(ref strTmp);
			jsonServerMsg.ContentOptional("current", ref strTmp); 		upgradedBuildingDescr.SetInfoCurrent(ref strTmp);
			jsonServerMsg.End();
		}
		
		// The optional "cereal" object gives the building a cereal whose "end" value is what
		// Update later counts down for type 17 buildings.
		if (jsonServerMsg.StartListOptional("cereal") != null)
		{
			CCereal cereal = new CCereal(ref _serverManager);
			jsonServerMsg.Content("type", out strTmp); 				cereal.SetOType(ref strTmp);
			jsonServerMsg.Content("name", out strTmp); 				cereal.SetName(ref strTmp);
			jsonServerMsg.Content("balls", out strTmp); 			cereal.SetBalls(ref strTmp);
			jsonServerMsg.Content("end", out tmp); 					cereal.SetEnd(tmp);
			jsonServerMsg.Content("view", out tmp); 				cereal.SetView(tmp);
			upgradedBuildingDescr.SetCereal(ref cereal);
			jsonServerMsg.End();
		}
		
		jsonServerMsg.Content("nb_orientation", out tmp); 			upgradedBuildingDescr.SetNbOfOrientations(tmp);
		// Main images are read for every orientation whether or not HD is in use, keys image_hd1
		// to image_hdN going to indexes 0 to N-1.
		for (int i=0; i < upgradedBuildingDescr.GetNbOfOrientations(); ++i)
		{
			string baseName = "image_hd" + (i + 1);
            jsonServerMsg.Content(baseName, out strTmp);
			upgradedBuildingDescr.SetImageHD(strTmp, i);
		}
		
		// Inserted before the final End, which closes the "building" object opened at the top.
		_Buildings.Add(upgradedBuildingDescr.GetID(), upgradedBuildingDescr);
		jsonServerMsg.End(); // building
	}
	
	/// <summary>
	/// These getters hand out the live dictionaries rather than copies, so callers see later
	/// recoveries and any change they make lands in the account itself.
	/// </summary>
	public void GetRanchCellPass (ref Dictionary<int, object> dictionary)
	{
		dictionary = _CellpassRanchs;
	}
	
	public void GetCreditCellPass (ref Dictionary<int, object> dictionary)
	{
		dictionary = _CellpassCredits;
	}
	
	/// <summary>
	/// Returns false and leaves jackpot unchanged when the selected slot maps to no owned horse.
	/// </summary>
	public bool GetJackpotOfSelectedHorse(ref CJackpot jackpot)
	{
		int selectedHorseId = SlotToID(_iSelectedHorse);
		
		if (_Horses.ContainsKey(selectedHorseId))
		{
			CHorse horse = (CHorse)_Horses[selectedHorseId];
			horse.GetJackpot(ref jackpot);
			return true;
		}
		
		return false;
	}	
	
	/// <summary>
	/// The texture is stored here only when LoadImage reports success; the descriptor carries this
	/// account and the Jackpot object type with the request.
	/// </summary>
	public void AddImageToJackpot(ref string imageURL)
	{
		CDownloadDescriptor desc = new CDownloadDescriptor(this, enumObjectType.Jackpot);
		Texture2D texture = null;
		if (_serverManager.LoadImage(ref texture, ref imageURL, ref desc))
		{
			AddJackpotImage(ref imageURL, ref texture);
		}
	}
	
	/// <summary>
	/// Dictionary.Add throws if the URL is already stored, so each image URL may be added only once
	/// per session.
	/// </summary>
	public void AddJackpotImage(ref string url, ref Texture2D texture)
	{
		_JackpotImages.Add(url, texture);
	}
	
	public void GetInventoryEquipment(ref Dictionary<int, object> equipment)
	{
		equipment = _InventoryEquipment;
	}

	/// <summary>
	/// Returns false and leaves equipment untouched when the id is not owned.
	/// </summary>
	public bool GetInventoryEquipmentItem(int itemId, ref CEquipment equipment)
	{
		if (_InventoryEquipment.ContainsKey(itemId))
		{
			equipment = (CEquipment)_InventoryEquipment[itemId];
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Looks up one label's item map; returns false for a label the last equipment recovery did not
	/// create.
	/// </summary>
	public bool GetInventoryEquipementsByType(string label, ref Dictionary<int, object> equipements)
	{
		if (_InventoryEquipmentByType.ContainsKey(label))
		{
			equipements = _InventoryEquipmentByType[label];
			return true;
		}
		
		return false;
	}
	
	public void GetInventoryFood(ref Dictionary<int, object> food)
	{
		food = _InventoryFood;
	}
	
	public void GetInventoryTrophies(ref Dictionary<int, object> trophies)
	{
		trophies = _InventoryTrophies;
	}
	
	public void GetInventoryCollections(ref Dictionary<int, object> collections)
	{
		collections = _InventoryCollections;
	}
	
	public int GetNumberOfCollections()
	{
		return _InventoryCollections.Count;
	}
	
	public void GetHorses(ref Dictionary<int, object> horses)
	{
		horses = _Horses;
	}
	
	public void GetCereals(ref Dictionary<int, object> cereals)
	{
		cereals = _Cereals;
	}
	
	public void GetGifts(ref Dictionary<int, object> gifts)
	{
		gifts = _Gifts;
	}

	/// <summary>
	/// Merges the "food" list into _InventoryFood: an item already known by its numeric id is
	/// refreshed in place, a new one is created, and items missing from the reply are kept; an id
	/// that is not a number parses to 0.
	/// </summary>
	public void RecoverInventoryFood(ref JSONInStream jsonServerMsg)
	{
		string strTmp;
		int tmp;
		   		
		JSONListFieldValue food = (JSONListFieldValue)jsonServerMsg.node.GetField("food");
		if (food == null)
		{
			return;
		}
		
		int numberOfItems = food.value.Count;
		for (int i=0; i < numberOfItems; ++i)
		{
			JSONObjectFieldValue objInList = (JSONObjectFieldValue)(food.value[i]);
			JSONNode obj = objInList.value;
			JSONInStream jsonFoods = new JSONInStream(obj);
			jsonFoods.Content("id", out strTmp);
			int foodId;
			
			int.TryParse(strTmp, out foodId);
			
			CFood foodDescr = null;
			if (_InventoryFood.ContainsKey(foodId))
			{
				foodDescr = (CFood)_InventoryFood[foodId];
			}
			else
			{
				foodDescr = new CFood(ref _serverManager);
			}
			
			foodDescr.SetId(ref strTmp);
			
		    jsonFoods.Content("type", out strTmp);      foodDescr.SetType(ref strTmp);
		    jsonFoods.Content("nom", out strTmp);       foodDescr.SetName(ref strTmp);
		    jsonFoods.Content("price", out tmp);        foodDescr.SetRanchs(tmp);
		    jsonFoods.Content("nb", out strTmp);        foodDescr.SetNb(ref strTmp);
		    jsonFoods.Content("thumb", out strTmp);     foodDescr.SetThumb(strTmp);
		    jsonFoods.Content("moral", out strTmp);     foodDescr.SetMoral(ref strTmp);
			strTmp = string.Empty;
		    // "energie" is optional, so strTmp is emptied first so that, if the field is missing,
		    // the "moral" text is not passed to SetEnergy.
		    jsonFoods.ContentOptional("energie", ref strTmp);  foodDescr.SetEnergy(ref strTmp);
			
			// Added only when new; a refreshed item is already the object held in the map.
			if (!_InventoryFood.ContainsKey(foodDescr.GetId()))
			{
				_InventoryFood.Add(foodDescr.GetId(), foodDescr);
			}
		}
	} 
	
    /// <summary>
    /// Rebuilds the cereal count from the "cereals" list and adds each cereal with Dictionary.Add,
    /// so _Cereals must be emptied first (ResetSession does this) when the same ids can come back;
    /// a missing list zeroes the count but keeps the stored cereals.
    /// </summary>
    public void RecoverCereals(ref JSONInStream jsonServerMsg)
    {
	    string strTmp;

        JSONListFieldValue cereals = (JSONListFieldValue)jsonServerMsg.node.GetField("cereals");
        if (cereals == null)
        {
			_iNumberOfCereals = 0;
            return;
        }

        _iNumberOfCereals = cereals.value.Count;
        for (int i = 0; i < _iNumberOfCereals; ++i)
        {
            JSONObjectFieldValue objInList = (JSONObjectFieldValue)(cereals.value[i]);
            JSONNode obj = objInList.value;
            var jsonCereal = new JSONInStream(obj);

			CCereal cerealDescr = new CCereal(ref _serverManager);

            jsonCereal.Content("id", out strTmp);
			cerealDescr.SetID(ref strTmp);
			
			jsonCereal.Content("name", out strTmp);
			cerealDescr.SetName(ref strTmp);

            // "image_hd" is optional, while image_hd1, image_hd2 and image_hd3 are required and go
            // to indexes 1, 2 and 3.
            strTmp = string.Empty;
            jsonCereal.ContentOptional("image_hd", ref strTmp);
			cerealDescr.SetImage(ref strTmp);

		    jsonCereal.Content("image_hd1", out strTmp);
			cerealDescr.SetImageHD(ref strTmp, 1);
			
		    jsonCereal.Content("image_hd2", out strTmp);
			cerealDescr.SetImageHD(ref strTmp, 2);
			
		    jsonCereal.Content("image_hd3", out strTmp);
			cerealDescr.SetImageHD(ref strTmp, 3);
			
		    jsonCereal.Content("ranch", out strTmp);
			cerealDescr.SetRanchs(ref strTmp);
			
			jsonCereal.Content("credits", out strTmp);
			cerealDescr.SetCredits(ref strTmp);
			
			jsonCereal.Content("time", out strTmp);
			cerealDescr.SetTime(ref strTmp);
			
		    jsonCereal.Content("balls", out strTmp);
			cerealDescr.SetBalls(ref strTmp);
			
			_Cereals.Add(cerealDescr.GetID(), cerealDescr);
        }
    }
	
	/// <summary>
	/// Adds trophies keyed by "rew_id" and skips ids already held, so repeated calls only add new
	/// trophies; the count still covers every list element.
	/// </summary>
	public void RecoverInventoryTrophies(ref JSONInStream jsonServerMsg)
	{
		string strTmp;
		
		JSONListFieldValue trophies = (JSONListFieldValue)jsonServerMsg.node.GetField("trophies");
		if (trophies == null)
		{
			_iNumberOfTrophies = 0;
			return;
		}
		
		_iNumberOfTrophies = trophies.value.Count;
		for (int i=0; i < _iNumberOfTrophies; ++i)
		{
			JSONObjectFieldValue objInList = (JSONObjectFieldValue)(trophies.value[i]);
			JSONNode obj = objInList.value;
			JSONInStream jsonTrophies = new JSONInStream(obj);
			
			jsonTrophies.Content("rew_id", out strTmp);
			int trophyId;
			int.TryParse(strTmp, out trophyId);
			
			if (_InventoryTrophies.ContainsKey(trophyId))
			{
				continue;
			}
			
			CTrophy trophyDescr = new CTrophy(ref _serverManager);
			
			trophyDescr.SetId(ref strTmp);
			
			jsonTrophies.Content("rew_name", out strTmp);
			trophyDescr.SetName(ref strTmp);
			
			jsonTrophies.Content("rew_icon", out strTmp);
			trophyDescr.SetImage(ref strTmp);
			
			
			_InventoryTrophies.Add(trophyDescr.GetId(), trophyDescr);
		}
	}
	
	/// <summary>
	/// Gifts are inserted with Dictionary.Add, so a repeated id throws unless _Gifts was cleared
	/// before, as ResetSession does.
	/// </summary>
	public void RecoverGifts(ref JSONInStream jsonServerMsg)
	{
		string strTmp;
		
		JSONListFieldValue gifts = (JSONListFieldValue)jsonServerMsg.node.GetField("gifts");
		if (gifts == null)
		{
			_iNumberOfGifts = 0;
			return;
		}
		
		_iNumberOfGifts = gifts.value.Count;
		for (int i=0; i < _iNumberOfGifts; ++i)
		{
			JSONObjectFieldValue objInList = (JSONObjectFieldValue)(gifts.value[i]);
			JSONNode obj = objInList.value;
			JSONInStream jsonGifts = new JSONInStream(obj);
			
			CGift giftDescr = new CGift(ref _serverManager);
			
			jsonGifts.Content("id", out strTmp);
			giftDescr.SetId(ref strTmp);
			
			jsonGifts.Content("name", out strTmp);
			giftDescr.SetName(ref strTmp);
			
			jsonGifts.Content("image", out strTmp);
			giftDescr.SetImage(ref strTmp);
			
			
			_Gifts.Add(giftDescr.GetId(), giftDescr);
		}
	}
	
	/// <summary>
	/// Reads the "collections" object, whose field names are the keys of each collection; each one
	/// is entered by name, read, and closed with End, and the outer End at the close leaves the
	/// stream where it started.
	/// </summary>
	public void RecoverInventoryCollections(ref JSONInStream jsonServerMsg)
	{
		string strTmp;
		int tmp;
		
		if (jsonServerMsg.StartListOptional("collections") != null)
		{
			int numberOfCollections = jsonServerMsg.node.GetFieldCount();
			// The card count is fixed at 5, so each "cards" list needs at least five entries and
			// any further entries are ignored.
			int maxCardsAvailable = 5;
			for (int i=0; i < numberOfCollections; ++i)
			{
				string collectionId = jsonServerMsg.node.fields_[i].name;
				jsonServerMsg.Start(collectionId);
				
				jsonServerMsg.Content("collection_id", out strTmp);
				
				CCollection collectionDescr = null;
				int newCollectionId;
				int.TryParse(strTmp, out newCollectionId);
				
				// An existing collection object is refreshed in place, which keeps references held
				// elsewhere valid.
				if (_InventoryCollections.ContainsKey(newCollectionId))
				{
					collectionDescr = (CCollection)_InventoryCollections[newCollectionId];
				}
                else
                {
                    collectionDescr = new CCollection(ref _serverManager);
                }
			
				collectionDescr.SetId(ref strTmp);
                jsonServerMsg.Content("collection", out strTmp);        collectionDescr.SetCollectionMsg(ref strTmp);
                jsonServerMsg.Content("nombre", out tmp);               collectionDescr.SetDiscoveredCards(tmp);
				// With no "cards" list the collection is closed with End before continue, so the
				// stream stays level; a collection first seen without cards is not added to the
				// inventory.
				JSONListFieldValue cards = (JSONListFieldValue)jsonServerMsg.node.GetField("cards");
				if (cards == null)
				{	
					jsonServerMsg.End();
					continue;
				}
				
				for (int j=0; j < maxCardsAvailable; ++j)
				{
					JSONObjectFieldValue objInList = (JSONObjectFieldValue)(cards.value[j]);
					JSONNode obj = objInList.value;
					JSONInStream jsonCollectionCard = new JSONInStream(obj);
					
					jsonCollectionCard.Content("name", out strTmp);
					collectionDescr.SetNameOfCard(j, ref strTmp);
					
					jsonCollectionCard.Content("thumb", out strTmp);
					collectionDescr.SetThumbOfCard(j, ref strTmp);
					
					strTmp = string.Empty;
					jsonCollectionCard.ContentOptional("image", ref strTmp);
					collectionDescr.SetImageOfCard(j, ref strTmp);
				}
			
				// The reward for completing the collection comes from the nested "gain" object,
				// which is closed before the collection itself.
				jsonServerMsg.Start("gain");
				jsonServerMsg.Content("type", out strTmp);	collectionDescr.SetGainType(ref strTmp);
				jsonServerMsg.Content("win", out tmp);		collectionDescr.SetGainWin(tmp);
				jsonServerMsg.Content("gift", out strTmp);	collectionDescr.SetGainGift(ref strTmp);
				jsonServerMsg.Content("image", out strTmp);	collectionDescr.SetGainImage(ref strTmp);
				jsonServerMsg.End();
					
				if (!_InventoryCollections.ContainsKey(collectionDescr.GetId()))
				{
					_InventoryCollections.Add(collectionDescr.GetId(), collectionDescr);
				}
				
				jsonServerMsg.End();
			}	
			jsonServerMsg.End();
		}
	}
	
	/// <summary>
	/// Activities are cleared here too, so RecoverActivities can insert its fixed set again without
	/// duplicate keys.
	/// </summary>
	public void ResetInventoryDictionaries()
	{
		_Activities.Clear();
		_InventoryEquipmentByType.Clear();
		_InventoryEquipment.Clear();
		_InventoryFood.Clear();
		_InventoryCollections.Clear();
		_InventoryTrophies.Clear();
	}
	
	/// <summary>
	/// Sets the manger's food level: the first building with a type id from 13 to 16 bounds
	/// foodAmount to its info value, e.g. 120 against a capacity of 100 gives 100 and -5 gives 0;
	/// with no such building the level is 0.
	/// </summary>
	public void UpdateFood(int foodAmount)
	{
		int mangerLevel = 0;
		
	    foreach (KeyValuePair<int, CBuilding> pair in _Buildings)
	    {
	        CBuilding building = pair.Value;
	        if (building.GetIDBuilding() >= 13 && building.GetIDBuilding() <= 16)
	        {
				mangerLevel = Mathf.Clamp(foodAmount, 0, building.GetInfoValueInt());
				// Stores the clamped level on the building, and the loop stops at the first match
				// so later matching buildings keep their old values.
				building.SetInfoCurrent(mangerLevel);
				break;
	        }
			
			mangerLevel = 0;
	    }
		
		// The same level is mirrored into _iFood and into the count of food item 171.
		_iFood = mangerLevel;
		
		// Food item 171 follows the level: its count is updated while the level is positive, it is
		// removed at zero, and it is created with fixed values when missing and the level is
		// positive.
		if (_InventoryFood.ContainsKey(171))
		{
			if (mangerLevel > 0)
			{
				CFood balls = (CFood)_InventoryFood[171];
				balls.SetNb(mangerLevel);
			}
			else
			{
				_InventoryFood.Remove(171);
			}
		}
		else if (mangerLevel > 0)
		{
			CFood balls = new CFood(ref _serverManager);
			
			string tmp = "171";
			balls.SetId(ref tmp);
			tmp = "1";
			balls.SetType(ref tmp);
			tmp = "Balle";
			balls.SetName(ref tmp);
			balls.SetRanchs(0);
			balls.SetNb(mangerLevel);
			tmp = "http://www.preprod.example/2012-08-ranch/assets/img/food/136440189151531ee336d70.png";
			balls.SetThumb(tmp);
			tmp = "10";
			balls.SetMoral(ref tmp);
			tmp = "1";
			balls.SetEnergy(ref tmp);
			
			_InventoryFood.Add(balls.GetId(), balls);
		}
	}
	
	/// <summary>
	/// Returns -1 when the selected slot has no horse.
	/// </summary>
	public int GetSelectedHorseActivityId()
	{
		int selectedHorseId = SlotToID(_iSelectedHorse);
		
		if (_Horses.ContainsKey(selectedHorseId))
		{
			CHorse horse = (CHorse)_Horses[selectedHorseId];
			return horse.GetActivityId();
		}
		
		return -1;
	}
	
	/// <summary>
	/// Looks the activity up by the enum's integer value; -1 means no entry with that key.
	/// </summary>
	public int GetActivityId(ActivityType activity)
	{
		int nIdx = (int)activity;
		
		if (_Activities.ContainsKey(nIdx))
		{
			CActivity act = (CActivity)_Activities[nIdx];
			return act.GetId();
		}

		return -1;
	}
	
	/// <summary>
	/// Every out value is assigned on both paths; a missing activity gives empty strings and -1 for
	/// the attribute.
	/// </summary>
	public void GetActivity(ActivityType activity, out string tempo, out string type, out string energy, out int particularAttribute, out string intensity)
	{
		int nIdx = (int)activity;
		
		if (_Activities.ContainsKey(nIdx))
		{
			CActivity act = (CActivity)_Activities[nIdx];
			tempo = act.GetTempo();
			type = act.GetOType();
			energy = act.GetEnergy();
			particularAttribute = act.GetParticularAttribute();
			intensity = act.GetIntensity();
		}
		else
		{
			tempo = string.Empty;
			type = string.Empty;
			energy = string.Empty;
			particularAttribute = -1;
			intensity = string.Empty;
		}
	}
	
	/// <summary>
	/// Refreshes one horse from a reply object: stats, skills, activity, jackpot slot and cooldowns
	/// are read in the order the object is laid out; for an unknown horse an error is logged, and
	/// End is still called on both paths so the stream stays level.
	/// </summary>
	public void UpdateHorseActivity(ref JSONInStream jsonServerMsg)
	{
		string strTmp;
		int tmp;
	
		jsonServerMsg.Content("id", out strTmp);
		
		int idHorse;
		int.TryParse(strTmp, out idHorse);
		
		if (_Horses.ContainsKey(idHorse))
		{
			CHorse horse = (CHorse)_Horses[idHorse];
			
			// The age arrives as a number and is turned into text because SetAge takes a string.
			jsonServerMsg.Content("age", out tmp);
			strTmp = tmp.ToString();
			horse.SetAge(ref strTmp);
			
			jsonServerMsg.Content("gender", out strTmp);	horse.SetGender(ref strTmp);
			jsonServerMsg.Content("gender_id", out strTmp);	horse.SetGenderID(ref strTmp);		
			jsonServerMsg.Content("energy", out strTmp);	horse.SetEnergy(ref strTmp);		
			jsonServerMsg.Content("morale", out strTmp);	horse.SetMorals(ref strTmp);		
			jsonServerMsg.Content("level", out tmp);		horse.SetLevel(tmp);		
			
			// Skill values come from the nested "competences" object, while the top-level "jump",
			// "dressage", "speed" and "stamina" fields are read separately as strings into other
			// setters.
			jsonServerMsg.Start("competences");
				jsonServerMsg.Content("speed", out tmp);	horse.SetCompetencesInSpeed(tmp);
				jsonServerMsg.Content("stamina", out tmp);	horse.SetCompetencesInStamina(tmp);
				jsonServerMsg.Content("jump", out tmp);		horse.SetCompetencesInJump(tmp);
				jsonServerMsg.Content("dressage", out tmp);	horse.SetCompetencesInDressage(tmp);
			jsonServerMsg.End();
			
			jsonServerMsg.Content("jump", out strTmp);		horse.SetJump(ref strTmp);			
			jsonServerMsg.Content("dressage", out strTmp);	horse.SetTraining(ref strTmp);			
			jsonServerMsg.Content("speed", out strTmp);		horse.SetSpeed(ref strTmp);			
			jsonServerMsg.Content("stamina", out strTmp);	horse.SetStamina(ref strTmp);			
			jsonServerMsg.Content("ranch", out tmp);		horse.SetRanchs(ref tmp);
			
			// Both optional activity fields are emptied first so that, if a field is missing, the
			// horse receives an empty string rather than text from an earlier field.
			strTmp = string.Empty;
			jsonServerMsg.ContentOptional("activity", ref strTmp);	horse.SetActivityString(ref strTmp);
			
			strTmp = string.Empty;
			jsonServerMsg.ContentOptional("activity_id", ref strTmp);
			horse.SetActivityId(ref strTmp);
			
			// A "slot" object is the jackpot result: the pending jackpot flag is cleared and, when
			// present, the "icons" list must hold at least three strings for indexes 0 to 2.
			if (jsonServerMsg.StartListOptional("slot") != null)
			{
				horse.SetPendingJackpot(false);
				if (jsonServerMsg.IsValidList("icons"))
				{
					JSONListFieldValue icons = (JSONListFieldValue)jsonServerMsg.node.GetField("icons");
					
					JSONStringFieldValue icon0 = (JSONStringFieldValue)(icons.value[0]); string textureURL = icon0.value; horse.SetJackpotSlotImage(ref textureURL, 0);
					JSONStringFieldValue icon1 = (JSONStringFieldValue)(icons.value[1]); 		textureURL = icon1.value; horse.SetJackpotSlotImage(ref textureURL, 1);
					JSONStringFieldValue icon2 = (JSONStringFieldValue)(icons.value[2]); 		textureURL = icon2.value; horse.SetJackpotSlotImage(ref textureURL, 2);
				}

				jsonServerMsg.Content("result", out strTmp);
				CJackpotResult result = new CJackpotResult(ref _serverManager);
				result.SetResult(ref strTmp);
				
				// Only the exact text "win" counts as a win; anything else records a loss, and the
				// result object is stored on the horse either way.
				if (strTmp == "win")
				{
					horse.SetJackpotResult(true);
					jsonServerMsg.Start("win");
						jsonServerMsg.Content("name", out strTmp);      result.SetName(ref strTmp);
						jsonServerMsg.Content("type", out strTmp);      result.SetWinType(ref strTmp);
						// A won horse is parsed from the nested "value" object; "replay" leaves
						// the pending flag false; "balls", "ranch" and "collection" read "gain"
						// and a numeric "value"; other types read nothing more.
						switch (strTmp)
						{
							case "horse":
					            jsonServerMsg.Start("value");
					                CHorse outHorse = new CHorse(ref _serverManager);
                                    RecoverHorseWonInJackpot(ref jsonServerMsg, ref outHorse);
                                    result.SetHorse(ref outHorse);
								jsonServerMsg.End();
							break;
			
							case "replay":
								horse.SetPendingJackpot(false);
							break;
			
							case "balls":
							case "ranch":
							case "collection":
								jsonServerMsg.Content("gain", out strTmp);      result.SetGain(ref strTmp);
								jsonServerMsg.Content("value", out tmp);        result.SetValue(tmp);
							break;
						}
						
						strTmp = string.Empty;
						jsonServerMsg.ContentOptional("image", ref strTmp);
						result.SetImage(ref strTmp);
					jsonServerMsg.End();
				}
				else
				{
					horse.SetJackpotResult(false);
				}

				horse.SetJackpotResult(ref result);
				jsonServerMsg.End();
			}
			
			// A positive activity or healing cooldown flags the horse for Update; the two lines
			// after the block then set both flags whatever the values, and Update still acts only
			// where the cooldown is above zero.
			jsonServerMsg.Start("cooldowns");
				jsonServerMsg.Content("activity", out tmp);		horse.SetActivityCooldown(tmp);
				if(tmp > 0)
				{
					horse.SetNeedsAvailibilityUpdate(true);
				}
				jsonServerMsg.Content("healing", out tmp);		horse.SetHealingCooldown(tmp);
				if(tmp > 0)
				{
					horse.SetNeedsHealingUpdate(true);
				}
				jsonServerMsg.Content("competition", out tmp);	horse.SetCompetitionCooldown(tmp);
				jsonServerMsg.Content("breeding", out tmp);		horse.SetBreedingCooldown(tmp);
			jsonServerMsg.End();
			horse.SetNeedsAvailibilityUpdate(true);
			horse.SetNeedsHealingUpdate(true);
		}
		else
		{
			Debug.LogError("Horse to be updated not found");
		}
		
		jsonServerMsg.End();
	}
	
	/// <summary>
	/// Reads a fixed shape of activities: "detente", "training" and "lessons" have 3, 4 and 4
	/// groups with 3 variants each, while "healings" is a flat list of 2, giving 9 + 12 + 2 + 12 =
	/// 35 activities, each inserted with Dictionary.Add by its id.
	/// </summary>
	public void RecoverActivities(ref JSONInStream jsonServerMsg)
	{
		string strTmp = string.Empty;
		int tmp = 0;
		
		string[] activityTypes = {"detente", "training", "healings", "lessons"};
		int[] nActivities = {3, 4, 2, 4};
		int nbActivityType = 3;
		
		for (int i=0; i < 4; ++i)
		{
			// Index 2 is "healings", the only group without variants, so it uses the GetActivity
			// overload without a variant index and reads "morale" directly as text.
			if (i == 2)
			{
				for (int j=0; j < nActivities[i]; ++j)
				{
					CActivity activity = new CActivity();
					jsonServerMsg.GetActivity(activityTypes[i], j, "id", out strTmp);		activity.SetId(ref strTmp);
					jsonServerMsg.GetActivity(activityTypes[i], j, "type", out strTmp);		activity.SetType(ref strTmp);
					jsonServerMsg.GetActivity(activityTypes[i], j, "tempo", out strTmp);	activity.SetTempo(ref strTmp);
					// Energy is read as a number and turned into text because SetEnergy takes a
					// string.
					jsonServerMsg.GetActivity(activityTypes[i], j, "energy", out tmp); 		strTmp = tmp.ToString();		activity.SetEnergy(ref strTmp);
					jsonServerMsg.GetActivity(activityTypes[i], j, "morale", out strTmp);	activity.SetParticularAttribute(ref strTmp);
					_Activities.Add(activity.GetId(), activity);	
				}
			}
			else
			{
				for (int j=0; j < nActivities[i]; ++j)
				{
					for (int k=0; k < nbActivityType; ++k)
					{
						CActivity activity = new CActivity();
						jsonServerMsg.GetActivity(activityTypes[i], j, k, "id", out strTmp);		activity.SetId(ref strTmp);
						jsonServerMsg.GetActivity(activityTypes[i], j, k, "type", out strTmp);		activity.SetType(ref strTmp);
						jsonServerMsg.GetActivity(activityTypes[i], j, k, "lib", out strTmp);		activity.SetIntensity(ref strTmp);
						jsonServerMsg.GetActivity(activityTypes[i], j, k, "tempo", out strTmp);	activity.SetTempo(ref strTmp);
						jsonServerMsg.GetActivity(activityTypes[i], j, k, "energy", out tmp); 		strTmp = tmp.ToString();		activity.SetEnergy(ref strTmp);
						
						if (activityTypes[i] == "detente")
						{
							jsonServerMsg.GetActivity(activityTypes[i], j, k, "morale", out tmp); 		strTmp = tmp.ToString();		activity.SetParticularAttribute(ref strTmp);
						}
						else if (activityTypes[i] == "training")
						{
							// The training attribute depends on the group: group 0 reads "speed",
							// 1 "stamina", 2 "jump" and 3 "dressage", matching the four training
							// groups in nActivities.
							if (j == 0)
							{
								jsonServerMsg.GetActivity(activityTypes[i], j, k, "speed", out tmp);
							}
							else if (j == 1)
							{
								jsonServerMsg.GetActivity(activityTypes[i], j, k, "stamina", out tmp);
							}
							else if (j == 2)
							{
								jsonServerMsg.GetActivity(activityTypes[i], j, k, "jump", out tmp);
							}
							else if (j == 3)
							{
								jsonServerMsg.GetActivity(activityTypes[i], j, k, "dressage", out tmp);
							}
							
							activity.SetParticularAttribute(tmp);
							
						}
						else if (activityTypes[i] == "lessons")
						{
							jsonServerMsg.GetActivity(activityTypes[i], j, k, "ranch", out tmp); 		strTmp = tmp.ToString();		activity.SetParticularAttribute(ref strTmp);
						}
						
						_Activities.Add(activity.GetId(), activity);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Maps each ActivityType to a fixed label and gives "no activity" for any other value, so
	/// adding an enum member without a case here falls through to that default.
	/// </summary>
	public string GetActivityString(ActivityType activity)
	{
		switch(activity)
		{
			case ActivityType.LightWalk: return "Balade Rapide";
			case ActivityType.NormalWalk: return "Balade Moyen";
			case ActivityType.LongWalk: return "Balade Long";
			case ActivityType.LightMeadow: return "Pre Rapide";
			case ActivityType.NormalMeadow: return "Pre Moyen";
			case ActivityType.LongMeadow: return "Pre Long";
			case ActivityType.LightStable: return "Ecurie Rapide";
			case ActivityType.NormalStable: return "Ecurie Moyen";
			case ActivityType.LongStable: return "Ecurie Long";
			case ActivityType.LightSpeedTraining: return "Entrainer Vitesse Leger";
			case ActivityType.NormalSpeedTraining: return "Entrainer Vitesse Normal";
			case ActivityType.IntensifSpeedTraining: return "Entrainer Vitesse Intensif";
			case ActivityType.LightStaminaTraining: return "Entrainer Endurance Leger";
			case ActivityType.NormalStaminaTraining: return "Entrainer Endurance Normal";
			case ActivityType.IntensifStaminaTraining: return "Entrainer Endurance Intensif";
			case ActivityType.LightJumpTraining: return "Entrainer Saut Leger";
			case ActivityType.NormalJumpTraining: return "Entrainer Saut Normal";
			case ActivityType.IntensifJumpTraining: return "Entrainer Saut Intensif";
			case ActivityType.LightTrainingTraining: return "Entrainer Dressage Leger";
			case ActivityType.NormalTrainingTraining: return "Entrainer Dressage Normal";
			case ActivityType.IntensifTrainingTraining: return "Entrainer Dressage Intensif";
			case ActivityType.Cleaining: return "Soins Lavage";
			case ActivityType.Brushing: return "Soins Brossage";
			case ActivityType.LightSpeedLessons: return "Cours Vitesse Rapide";
			case ActivityType.NormalSpeedLessons: return "Cours Vitesse Normal";
			case ActivityType.HardSpeedLessons: return "Cours Vitesse Long";
			case ActivityType.LightStaminaLessons: return "Cours Endurance Rapide";
			case ActivityType.NormalStaminaLessons: return "Cours Endurance Normal";
			case ActivityType.HardStaminaLessons: return "Cours Endurance Long";
			case ActivityType.LightJumpLessons: return "Cours Saut Rapide";
			case ActivityType.NormalJumpLessons: return "Cours Saut Normal";
			case ActivityType.HardJumpLessons: return "Cours Saut Long";
			case ActivityType.LightTrainingLessons: return "Cours Dressage Rapide";
			case ActivityType.NormalTrainingLessons: return "Cours Dressage Moyen";
			case ActivityType.HardTrainingLessons: return "Cours Dressage Long";
			default: return "no activity";
		}
	}
	
	/// <summary>
	/// Walks the labels of the "equipement" object: "labels_vo" is skipped, a label without a list
	/// still gets an empty map, a known item only has its count refreshed, and a new item is fully
	/// read and stored in both the label map and the flat map.
	/// </summary>
	public void RecoverInventoryEquipment(ref JSONInStream jsonServerMsg)
	{
		string strTmp = string.Empty;
		int tmpint = 0;
		
		int numberOfLabels = jsonServerMsg.Start("equipement").node.GetFieldCount();
		for (int i=1; i < numberOfLabels; ++i) // Bug on server-side : first item is not part of the list
		{
			string labelFromList = jsonServerMsg.node.fields_[i].name;
			
			if (labelFromList == "labels_vo")
			{
				continue;
			}
			
			JSONListFieldValue equipements = (JSONListFieldValue)jsonServerMsg.node.GetField(labelFromList);
			if (equipements == null)
			{	
				if (!_InventoryEquipmentByType.ContainsKey(labelFromList))
				{
					_InventoryEquipmentByType.Add(labelFromList, new Dictionary<int, object>());
				}
				
				continue;
			}

			int numberOfItems = equipements.value.Count;
			
			Dictionary<int, object> labelEquipment;
			
			if (_InventoryEquipmentByType.ContainsKey(labelFromList))
			{
				labelEquipment = _InventoryEquipmentByType[labelFromList];
			}
			else
			{
				labelEquipment = new Dictionary<int, object>();
			}
			
			for (int j=0; j < numberOfItems; ++j)
			{
				JSONObjectFieldValue objInList = (JSONObjectFieldValue)(equipements.value[j]);
				JSONNode obj = objInList.value;
				JSONInStream jsonEquipements = new JSONInStream(obj);
				
				jsonEquipements.Content("id", out strTmp);
				
				CEquipment equipmentDescr;
				int equipementId;
				
				int.TryParse(strTmp, out equipementId);
				
				// For an already-known item only "nb" is read, and availability is recomputed from
				// the new count against the horses that wear it.
				if (labelEquipment.ContainsKey(equipementId))
				{
					equipmentDescr = (CEquipment)labelEquipment[equipementId];
					jsonEquipements.Content("nb", out strTmp);		equipmentDescr.SetNb(ref strTmp);
					ComputeAvailableEquipment(ref equipmentDescr);
				}
				else
				{
					equipmentDescr = new CEquipment(ref _serverManager);
					equipmentDescr.SetId(ref strTmp);

					jsonEquipements.Content("type", out strTmp);	equipmentDescr.SetType(ref strTmp);
					if (equipmentDescr.GetOType() == 3) // Saddle, uses different sub keys !
					{
						jsonEquipements.Content("acc_type_id", out strTmp);		equipmentDescr.SetLabelId(ref strTmp);
					}
					jsonEquipements.Content("type2", out strTmp);	equipmentDescr.SetLabel(ref strTmp);
					jsonEquipements.Content("name", out strTmp);	equipmentDescr.SetName(ref strTmp);
					
					jsonEquipements.Content("nb", out strTmp);		equipmentDescr.SetNb(ref strTmp);
					ComputeAvailableEquipment(ref equipmentDescr);								

					jsonEquipements.Content("price", out tmpint);	equipmentDescr.SetRanchs(tmpint);
					jsonEquipements.Content("image", out strTmp);	equipmentDescr.SetImage(strTmp);
		            jsonEquipements.Content("thumb", out strTmp);	equipmentDescr.SetThumb(strTmp);

		            // HD images are read only in HD mode; a missing "image_hd" is logged, and a
		            // non-empty "thumb_hd" replaces the thumbnail read above.
		            if (_serverManager.IsUsingHD())
					{
						strTmp = string.Empty;
						jsonEquipements.ContentOptional("image_hd", ref strTmp);
						if(!string.IsNullOrEmpty(strTmp))
						{
							if (equipmentDescr.GetOType() == 3) // Saddle, uses different sub keys !
							{
							   if (equipmentDescr.GetLabelId() != 3) // saddle needs to be saddle ;)
							   {
									// strTmp is non-empty here, so reading its last character is
									// in range; for these items a value ending in '/' is not
									// stored.
									if (!((strTmp[strTmp.Length - 1]).Equals('/')))
									{
										equipmentDescr.SetImageHD(strTmp);
									}
							   }
							   else
							   {
									equipmentDescr.SetImageHD(strTmp);
							   }
							}
							else
							{
							    equipmentDescr.SetImageHD(strTmp);
							}
						}
						else
						{
							Debug.Log("Equipment does not have HD " + equipmentDescr.GetName() + " " + equipmentDescr.GetId());
						}
						
						strTmp = string.Empty;
						jsonEquipements.ContentOptional("thumb_hd", ref strTmp);
						if (strTmp != string.Empty)
						{
							equipmentDescr.SetThumb(strTmp);
						}
					}
			
	            	JSONListFieldValue equipmentDeclinations = jsonEquipements.StartListOptional("declinations");
					if (equipmentDeclinations != null)
		            {
		                int count = jsonEquipements.Count;
		                for (int k = 0; k < count; ++k)
		                {
							if (_serverManager.IsUsingHD())
							{
								continue;
							}
							
							jsonEquipements.Content(k, out strTmp);
						}
						jsonEquipements.End();
		            }
		
					// Both inserts are guarded so an item repeated within one reply is added once,
					// and the same object goes into both maps.
					if (!labelEquipment.ContainsKey(equipmentDescr.GetId()))
					{
						labelEquipment.Add(equipmentDescr.GetId(), equipmentDescr);
					}

					if (!_InventoryEquipment.ContainsKey(equipmentDescr.GetId()))
					{
						_InventoryEquipment.Add(equipmentDescr.GetId(), equipmentDescr);
					}
				}
			}
			
			// A new label map is registered after it has been filled; an existing one was filled
			// in place and needs no insert.
			if (!_InventoryEquipmentByType.ContainsKey(labelFromList))
			{
				_InventoryEquipmentByType.Add(labelFromList, labelEquipment);
			}
		}
		
		jsonServerMsg.End();
	}

	/// <summary>
	/// Availability is the owned count minus the horses wearing the item: 3 owned with 2 horses
	/// wearing it leaves 1.
	/// </summary>
	public void ComputeAvailableEquipment(ref CEquipment equipement)
	{
		int nbEquipToRemove = 0;
		
		foreach (KeyValuePair<int, object> pair in _Horses)
		{
			CHorse horse = (CHorse)pair.Value;
			
			if (horse.IsUsingEquipment(ref equipement))
			{
				nbEquipToRemove += 1;
			}
		}
			
		equipement.SetAvailables(equipement.GetNb() - nbEquipToRemove);
	}
	
	/// <summary>
	/// Gives one unit back to each item the selected horse wears under six labels; each label must
	/// already exist in _InventoryEquipmentByType, because the indexer throws for a missing key.
	/// </summary>
	public void ReleaseEquipment()
	{
		CHorse selectedHorse = GetSelectedHorseObject();
		
		if (_InventoryEquipmentByType["SELLE"].ContainsKey(selectedHorse.GetSeatID()))
		{
			CEquipment equipment = (CEquipment)_InventoryEquipmentByType["SELLE"][selectedHorse.GetSeatID()];
			equipment.SetAvailables(equipment.GetAvailables()+1);
		}
		
		if (_InventoryEquipmentByType["TAPIS"].ContainsKey(selectedHorse.GetCarpetID()))
		{
			CEquipment equipment = (CEquipment)_InventoryEquipmentByType["TAPIS"][selectedHorse.GetCarpetID()];
			equipment.SetAvailables(equipment.GetAvailables()+1);
		}
		
		if (_InventoryEquipmentByType["CRINIERE"].ContainsKey(selectedHorse.GetManeID()))
		{
			CEquipment equipment = (CEquipment)_InventoryEquipmentByType["CRINIERE"][selectedHorse.GetManeID()];
			equipment.SetAvailables(equipment.GetAvailables()+1);
		}
		
		if (_InventoryEquipmentByType["JAMBES"].ContainsKey(selectedHorse.GetLegsID()))
		{
			CEquipment equipment = (CEquipment)_InventoryEquipmentByType["JAMBES"][selectedHorse.GetLegsID()];
			equipment.SetAvailables(equipment.GetAvailables()+1);
		}
		
		if (_InventoryEquipmentByType["TETE"].ContainsKey(selectedHorse.GetHeadID()))
		{
			CEquipment equipment = (CEquipment)_InventoryEquipmentByType["TETE"][selectedHorse.GetHeadID()];
			equipment.SetAvailables(equipment.GetAvailables()+1);
		}
		
		if (_InventoryEquipmentByType["BRIDON"].ContainsKey(selectedHorse.GetBridleID()))
		{
			CEquipment equipment = (CEquipment)_InventoryEquipmentByType["BRIDON"][selectedHorse.GetBridleID()];
			equipment.SetAvailables(equipment.GetAvailables()+1);
		}
	}
	
	/// <summary>
	/// Moves one unit of availability within a label: the newly worn item loses one and the item
	/// taken off gains one, so swapping item 12 for 15 gives 15 -1 and 12 +1, while taking 12 off
	/// (new id -1) only gives 12 +1.
	/// </summary>
	public void UpdateAvailableInventoryEquipment(string label, int equipementId, int newEquipementId)
	{
		if (_InventoryEquipmentByType.ContainsKey(label))
		{
			Dictionary<int, object> lookUp = _InventoryEquipmentByType[label];
			
		    foreach (KeyValuePair<int, object> pair in lookUp)
		    {
		        CEquipment equipment = (CEquipment)pair.Value;
		        int currEquipmentId = equipment.GetId();
		        int availables = equipment.GetAvailables();
		        
		        if ( currEquipmentId == newEquipementId)
				{
					equipment.SetAvailables(availables - (1));
				}
				else if ( currEquipmentId == equipementId)
				{
					equipment.SetAvailables(availables + 1);
				}
		    } 
		}		
	}
						
	/// <summary>
	/// Applies one equipment change from a reply: the horse must exist, an equipment id the
	/// inventory does not hold becomes -1 for an empty slot, and the lower-case "type" text picks
	/// the slot and the upper-case label used for availability.
	/// </summary>
	public void UpdateHorseEquipment(ref JSONInStream jsonServerMsg)
	{	
		int tmpint;
		
		jsonServerMsg.Content("horse", out tmpint);
		
		if ( ! _Horses.ContainsKey(tmpint))
		{
			Debug.LogError("horse to update equipment does not exist");
			return;
		}
			
		CHorse horse = (CHorse)_Horses[tmpint];
		
		int idEquipment;
		CEquipment equipment = null;
		
		jsonServerMsg.Content("equipement", out idEquipment);
		if ( ! _InventoryEquipment.ContainsKey(idEquipment) )
		{
			idEquipment = -1;
		}
		else
		{
			equipment = ((CEquipment)_InventoryEquipment[idEquipment]);
		}
				
		string strType;
		jsonServerMsg.Content("type", out strType);
		
		switch(strType)
		{
			case "selle":
				UpdateAvailableInventoryEquipment("SELLE", horse.GetSeatID(), idEquipment);
				horse.SetSeatID(idEquipment);
				// The conditional keeps a null equipment from being read when the slot is emptied;
				// the texture is then cleared with an empty string.
				horse.UpdateSeatTexture((idEquipment == -1) ? string.Empty : equipment.GetURLImage());
			break;
			case "tapis":
				UpdateAvailableInventoryEquipment("TAPIS", horse.GetCarpetID(), idEquipment);
				horse.SetCarpetID(idEquipment);
				horse.UpdateCarpetTexture((idEquipment == -1) ? string.Empty : equipment.GetURLImage());
			break;
			case "criniere":
				UpdateAvailableInventoryEquipment("CRINIERE", horse.GetManeID(), idEquipment);
				horse.SetManeID(idEquipment);
				horse.UpdateManeTexture((idEquipment == -1) ? string.Empty : equipment.GetURLImage());
			break;
			case "jambes":
				UpdateAvailableInventoryEquipment("JAMBES", horse.GetLegsID(), idEquipment);
				horse.SetLegsID(idEquipment);
				horse.UpdateLegsTexture((idEquipment == -1) ? string.Empty : equipment.GetURLImage());
			break;
			case "tete":
				UpdateAvailableInventoryEquipment("TETE", horse.GetHeadID(), idEquipment);
				horse.SetHeadID(idEquipment);
				horse.UpdateHeadTexture((idEquipment == -1) ? string.Empty : equipment.GetURLImage());
			break;
			case "bridon":
				UpdateAvailableInventoryEquipment("BRIDON", horse.GetBridleID(), idEquipment);
				horse.SetBridleID(idEquipment);
				horse.UpdateBridleTexture((idEquipment == -1) ? string.Empty : equipment.GetURLImage());
			break;
		}
	}
	
	public int GetNumberOfNews()
	{
		return _News.Count;
	}
	
	/// <summary>
	/// The news getters take the list position used as key by RecoverNews and return an empty
	/// string, or null for the image, for a position that is not stored.
	/// </summary>
	public string GetNewsTitle(int newsId)
	{
		if (_News.ContainsKey(newsId))
		{
			CNew news = (CNew)_News[newsId];
			return news.GetTitle();
		}
		
		return string.Empty;
	}
	
	public string GetNewsCaption(int newsId)
	{
		if (_News.ContainsKey(newsId))
		{
			CNew news = (CNew)_News[newsId];
			return news.GetCaption();
		}
		
		return string.Empty;
	}
	
	public string GetNewsType(int newsId)
	{
		if (_News.ContainsKey(newsId))
		{
			CNew news = (CNew)_News[newsId];
			return news.GetOType();
		}
		
		return string.Empty;
	}
	
	public string GetNewsURL(int newsId)
	{
		if (_News.ContainsKey(newsId))
		{
			CNew news = (CNew)_News[newsId];
			return news.GetURL();
		}
		
		return string.Empty;
	}
	
	public string GetNewsButton(int newsId)
	{
		if (_News.ContainsKey(newsId))
		{
			CNew news = (CNew)_News[newsId];
			return news.GetButton();
		}
		
		return string.Empty;
	}
	
	public Texture2D GetNewsImage(int newsId)
	{
		if (_News.ContainsKey(newsId))
		{
			CNew news = (CNew)_News[newsId];
			return news.GetImage();
		}
		
		return null;
	}
	
	/// <summary>
	/// Ends the session's cached data: selection and blason flag are reset and every dictionary is
	/// cleared, while the numeric counters and the guest flags keep their values.
	/// </summary>
	public void ResetSession()
	{
		_iSelectedHorse = 0;
		_bStartedLoadingBlason = false;
			
		ResetUserDictionaries();
        ResetInventoryDictionaries();
        ResetShopDictionaries();

		_Cereals.Clear();
		_Gifts.Clear();
		_Notifications.Clear();
		_Missions.Clear();
		_News.Clear();
		_UnlockHorses.Clear();
		_JackpotImages.Clear();
		_CellpassRanchs.Clear();
		_CellpassCredits.Clear();
	}
	
	public void UpdateUserAccount(ref string usrBirthDate, bool optin1, bool optin2)
	{
		_serverManager.OnTryUpdateUserInfos(usrBirthDate, optin1, optin2);
	}

    /// <summary>
    /// Only forwards the request; the server's answer arrives at OnUpdateMail through the notifier
    /// registered in the constructor.
    /// </summary>
    public void UpdateMail(ref string newMail, ref string typedPassword)
    {
		_serverManager.OnTryUpdateMail(newMail, typedPassword);
    }

    /// <summary>
    /// The callback replaces any earlier one and is called once the reply reaches
    /// OnAccountTransform.
    /// </summary>
    public void TransformGuestAccount(string newEmail, string newPassword, string newPasswordConfirm, Action<bool, string> callBackFunction)
    {
        _serverManager.OnTryTransform(newEmail, newPassword, newPasswordConfirm);
        onTranformReturnAction = callBackFunction;
    }

    public void ChangePwd(ref string currentPwd, ref string newPwd, ref string newPwdConfirmation)
    {
        // Checked before any request: the new password must be non-empty, match its confirmation
        // and be at least 6 characters, so "abc12" is dropped without a request or any message.
        if (string.IsNullOrEmpty(newPwd) || newPwd != newPwdConfirmation || newPwdConfirmation.Length < 6)
        {
            return;
        }

        _serverManager.OnTryNewPwd(currentPwd, newPwd, newPwdConfirmation);
    }

    /// <summary>
    /// Shows the server's "errors" text when that field exists, otherwise its "result" text, in a
    /// dialog.
    /// </summary>
    private void OnUpdateMail(ref JSONInStream jsonServerMsg)
    {
        IJSONFieldValue errors = jsonServerMsg.node.GetField("errors");
        string strTmp = string.Empty;

        if (errors != null)
        {
            jsonServerMsg.ContentOptional("errors", ref strTmp);
        }
        else
        {
            jsonServerMsg.Content("result", out strTmp);

        }
		
		_serverManager.ShowDialog(strTmp);
    }

    /// <summary>
    /// Success means the reply has no "errors" field; on failure the first non-empty message among
    /// "usr_mail", "usr_pass" and "usr_pass2" is passed on, and GlobalMethods.FixCharacters adjusts
    /// the text before the callback receives it.
    /// </summary>
    private void OnAccountTransform(ref JSONInStream jsonServerMsg)
    {
        IJSONFieldValue errors = jsonServerMsg.node.GetField("errors");
        string strTmp = string.Empty;
        bool success = false;

        if (errors != null)
        {
            jsonServerMsg.Start("errors");
            jsonServerMsg.ContentOptional("usr_mail", ref strTmp);
            if (string.IsNullOrEmpty(strTmp))
            {
                jsonServerMsg.ContentOptional("usr_pass", ref strTmp);
            }
            if (string.IsNullOrEmpty(strTmp))
            {
                jsonServerMsg.ContentOptional("usr_pass2", ref strTmp);
            }
        }
        else
        {
            jsonServerMsg.Content("result", out strTmp);
            success = true;
        }

        Debug.Log(strTmp);
		GlobalMethods.FixCharacters(ref strTmp, false);
        onTranformReturnAction(success, strTmp);
    }

	/// <summary>
	/// Both values are required inside "vars" when it is present; without "vars" the defaults set
	/// on the fields stay.
	/// </summary>
	public void RecoverVars(ref JSONInStream jsonServerMsg)
	{
		IJSONFieldValue vars = jsonServerMsg.node.GetField("vars");
		
		if ( vars != null)
		{
			jsonServerMsg.Start("vars");
			int tmpint;
    		jsonServerMsg.Content("skip_price", out tmpint); _iSkipFactor = tmpint;
    		jsonServerMsg.Content("breeding_reward", out tmpint); _iBreedingReward = tmpint;
			jsonServerMsg.End();
		}
	}
	
	/// <summary>
	/// Replaces all news on each call, so positions are always 0 to n-1; a missing list leaves the
	/// map empty, while _iNumberOfNews keeps its previous value.
	/// </summary>
	public void RecoverNews(ref JSONInStream jsonServerMsg)
	{
		_News.Clear();
		JSONListFieldValue newsList = (JSONListFieldValue)jsonServerMsg.node.GetField("news");
		
		if ( newsList != null )
		{
			_iNumberOfNews = newsList.value.Count;
			for (int i = 0; i < _iNumberOfNews; ++i)
			{
				CNew currNews = new CNew(ref _serverManager);
				
				JSONObjectFieldValue objInList = (JSONObjectFieldValue)(newsList.value[i]);
				JSONNode obj = objInList.value;

				JSONInStream jsonNews = new JSONInStream(obj);

				string strTmp;
				jsonNews.Content("title", out strTmp);       Debug.Log(strTmp); currNews.SetTitle(ref strTmp);
				jsonNews.Content("caption", out strTmp);     Debug.Log(strTmp); currNews.SetCaption(ref strTmp);
				jsonNews.Content("image_hd", out strTmp);    Debug.Log(strTmp); currNews.SetImage(ref strTmp);
				jsonNews.Content("type", out strTmp);        Debug.Log(strTmp); currNews.SetType(ref strTmp);
		        strTmp = string.Empty;
				jsonNews.ContentOptional("link", ref strTmp);      Debug.Log(strTmp); currNews.SetURL(ref strTmp);
		        strTmp = string.Empty;
				jsonNews.ContentOptional("button", ref strTmp);    Debug.Log(strTmp); currNews.SetButton(ref strTmp);
				
				_News.Add(i, currNews);
			}
		}
	}
	
	/// <summary>
	/// Keys are list positions inserted with Dictionary.Add, so a second call without ResetSession
	/// throws on index 0.
	/// </summary>
	public void RecoverUnlockHorses(ref JSONInStream jsonServerMsg)
	{
		JSONListFieldValue unlockList = (JSONListFieldValue)jsonServerMsg.node.GetField("unlock_horses");
		if ( unlockList != null )
		{
			_iNumberOfUnlockHorses = unlockList.value.Count;

			for (int i = 0; i < _iNumberOfUnlockHorses; ++i)
			{
				JSONObjectFieldValue objInList = (JSONObjectFieldValue)(unlockList.value[i]);
				JSONNode obj = objInList.value;
				
				JSONInStream jsonUnlock = new JSONInStream(obj);
				
				int tmp;
				SUnlockHorse unlockRequirements = new SUnlockHorse();
				jsonUnlock.Content("credits", out tmp); unlockRequirements.Credits = tmp;
				jsonUnlock.Content("friends", out tmp); unlockRequirements.Friends = tmp;
				_UnlockHorses.Add(i, unlockRequirements);
			}
		}
	}
	
	/// <summary>
	/// Enters the "cellpass" object, reads the "credits" list and then the "ranch" list, and closes
	/// the object.
	/// </summary>
	public void RecoverCellpasses(ref JSONInStream jsonServerMsg)
	{
		jsonServerMsg.Start("cellpass");
			RecoverCellpasses(ref jsonServerMsg, "credits");
			RecoverCellpasses(ref jsonServerMsg, "ranch");
		jsonServerMsg.End();
	}
	
	/// <summary>
	/// Every field is optional and parsed with TryParse, so a missing or non-numeric value gives 0;
	/// since entries are keyed by "cps_id" through Dictionary.Add, each entry of one currency needs
	/// a distinct id.
	/// </summary>
	private void RecoverCellpasses(ref JSONInStream jsonServerMsg,string currency)
	{
		string strTmp;
		int tmp;
		float tmpfloat;
		
		JSONListFieldValue cellpassList = (JSONListFieldValue)jsonServerMsg.node.GetField(currency);
		if ( cellpassList == null)
		{
			return;
		}
	
		int count;

		if (currency == "credits")
		{
			_iNumberOfCellpassCredits = cellpassList.value.Count;
			count = _iNumberOfCellpassCredits;
		}
		else
		{
			_iNumberOfCellpassRanch = cellpassList.value.Count;
			count = _iNumberOfCellpassRanch;
		}
			
		for (int i= 0; i < count; ++i)
		{
			
			JSONObjectFieldValue objInList = (JSONObjectFieldValue)(cellpassList.value[i]);
			JSONNode obj = objInList.value;
			JSONInStream jsonCellpass = new JSONInStream(obj);
			SCellpass cellpassData = new SCellpass();
			
			strTmp = string.Empty;
			jsonCellpass.ContentOptional("cps_id", ref strTmp); int.TryParse(strTmp, out tmp); cellpassData.Id = tmp;
			strTmp = string.Empty;
			jsonCellpass.ContentOptional("cps_resource", ref strTmp); int.TryParse(strTmp, out tmp);  cellpassData.Resource = tmp;
			strTmp = string.Empty;
			jsonCellpass.ContentOptional("cps_price", ref strTmp); float.TryParse(strTmp, out tmpfloat);  cellpassData.Price = tmpfloat;
			strTmp = string.Empty;
			jsonCellpass.ContentOptional("cps_ranch", ref strTmp); int.TryParse(strTmp, out tmp);  cellpassData.Ranch = tmp;
			strTmp = string.Empty;
			jsonCellpass.ContentOptional("cps_credits", ref strTmp); int.TryParse(strTmp, out tmp);  cellpassData.Credits = tmp;
			strTmp = string.Empty;
			jsonCellpass.ContentOptional("cps_promo", ref strTmp); int.TryParse(strTmp, out tmp);  cellpassData.Promo = tmp;
			strTmp = string.Empty;
			jsonCellpass.ContentOptional("cps_itunes_product_id", ref strTmp); cellpassData.ITunesProductId = strTmp;
			
			if (currency == "credits")
			{
				_CellpassCredits.Add(cellpassData.Id, cellpassData);
			}
			else if (currency == "ranch")
			{
				_CellpassRanchs.Add(cellpassData.Id, cellpassData);
			}
		}
	}
	
	/// <summary>
	/// Reads the "friends" object, whose field names key each friend; every friend is entered,
	/// read, closed, and added by its parsed id, so a friend id already in _Friends throws.
	/// </summary>
	public void RecoverFriends(ref JSONInStream jsonServerMsg)
	{
		string strTmp;

		JSONObjectFieldValue friends = (JSONObjectFieldValue)jsonServerMsg.node.GetField("friends");
		if (friends == null)
		{
			return;
		}
		
		_iNumberOfFriends = jsonServerMsg.Start("friends").node.GetFieldCount();
		for (int i = 0; i < _iNumberOfFriends; ++i)
		{
			string currFriendId = jsonServerMsg.node.fields_[i].name;
			CUser newFriend = new CUser(ref _serverManager);
			
			jsonServerMsg.Start(currFriendId);

		    jsonServerMsg.Content("usr_id", out strTmp);		newFriend.SetId(ref strTmp);							
		    jsonServerMsg.Content("usr_pseudo", out strTmp);	newFriend.SetRanchName(ref strTmp);			
		    jsonServerMsg.Content("usr_blason", out strTmp);	newFriend.SetBlason(ref strTmp);						
		    jsonServerMsg.Content("usr_ranch", out strTmp);		newFriend.SetRanchs(ref strTmp);						
			strTmp = string.Empty;
		    jsonServerMsg.ContentOptional("usr_credits", ref strTmp);	newFriend.SetCredits(ref strTmp);						
		    jsonServerMsg.Content("usr_subscribe", out strTmp);	newFriend.SetSuscribeDate(ref strTmp);					
			
			jsonServerMsg.End();

			_Friends.Add(newFriend.GetID(), newFriend);
		}
		
		jsonServerMsg.End();
	}
	
	/// <summary>
	/// Sets the jackpot image count to the number of fields in the "jackpot" object and closes that
	/// object again.
	/// </summary>
	public void RecoverJackpot(ref JSONInStream jsonServerMsg)
	{		
    	_iNumberOfJackpotImages = jsonServerMsg.Start("jackpot").node.GetFieldCount();

		for (int i = 0; i < _iNumberOfJackpotImages; ++i)
		{		
			string id = jsonServerMsg.node.fields_[i].name;

			string url;
	        jsonServerMsg.Content(id, out url);
		}
		
		jsonServerMsg.End();
	}
	
	public int GetNumberOfNotifications()
	{
		return _Notifications.Count;
	}
	
	public void GetNotifications(ref Dictionary<int, object> notifications)
	{
		notifications = _Notifications;
	}
	
	public int GetNumberOfMissions()
	{
		return _Missions.Count;
	}
	
	public void GetMissions(ref Dictionary<int, object> missions)
	{
		missions = _Missions;
	}
	
	/// <summary>
	/// Returns false and leaves mission unchanged when the id is unknown.
	/// </summary>
	public bool GetMission(ref CMission mission, int missionId)
	{
		if (_Missions.ContainsKey(missionId))
		{
			mission = (CMission)_Missions[missionId];
			return true;
		}
		
		return false;
	}
	
	public void ClearMissions()
	{
		_Missions.Clear();
	}
	
	/// <summary>
	/// Handles two layouts: when the first field is "usr_mis_id" the stream already sits on one
	/// mission, so count is forced to 1 and no Start or End is issued; otherwise each field is a
	/// mission object entered by name.
	/// </summary>
	public void RecoverMissions(ref JSONInStream jsonServerMsg)
	{
		string strTmp;
		int tmp = 0; 
		
		int count = jsonServerMsg.Count;
		bool lookForAdditionnalStart = true;
		
		if (count > 0)
		{
			string name = jsonServerMsg.node.fields_[0].name;
			if (name == "usr_mis_id")
			{
				lookForAdditionnalStart = false;
				count = 1;
			}
		}
		
		for (int i=0; i < count; ++i)
		{
			string name = jsonServerMsg.node.fields_[i].name;
			
			if (lookForAdditionnalStart)
			{
				jsonServerMsg.Start(name);
			}
			
			jsonServerMsg.Content("mis_id", out strTmp);	int missionId;	int.TryParse(strTmp, out missionId);
			// A mission already known by "mis_id" is skipped, closing its object first so the
			// stream stays level.
			if (_Missions.ContainsKey(missionId))
			{
				if (lookForAdditionnalStart)
				{
					jsonServerMsg.End();
				}
				continue;
			}
				
			CMission mission = new CMission(ref _serverManager);
			
			mission.SetId(missionId);
			jsonServerMsg.Content("usr_mis_id", out strTmp);			mission.SetUsrMissionId(ref strTmp);
			jsonServerMsg.Content("mis_title", out strTmp);				mission.SetTitle(ref strTmp);
			jsonServerMsg.Content("mis_description", out strTmp);		mission.SetDescription(ref strTmp);
			jsonServerMsg.Content("mis_tip", out strTmp);				mission.SetTip(ref strTmp);
			strTmp = string.Empty;
			jsonServerMsg.ContentOptional("mis_conclusion", ref strTmp);	mission.SetConclusion(ref strTmp);
			
			if (jsonServerMsg.IsValidList("mis_rewards"))
			{
				JSONListFieldValue rewards = (JSONListFieldValue)jsonServerMsg.node.GetField("mis_rewards");
				int numberOfRewards = rewards.value.Count;
				for (int j = 0; j < numberOfRewards; ++j)
				{
					CReward currReward = new CReward(ref _serverManager);
					
					JSONObjectFieldValue objInList = (JSONObjectFieldValue)(rewards.value[j]);
					JSONNode obj = objInList.value;
					JSONInStream jsonReward = new JSONInStream(obj);

					jsonReward.Content("name", out strTmp);	currReward.SetName(ref strTmp);		
					jsonReward.Content("type", out strTmp);	currReward.SetType(ref strTmp);	
					
					// "ranch" and "credits" rewards use bundled icons; any other type takes its
					// optional "image" URL.
					if(currReward.GetOType() == "ranch")
					{
						Texture2D textReward = Resources.Load("Textures/GUI/Icons/icon_ranchs") as Texture2D;
						currReward.SetImage(ref textReward);
					}
					else if(currReward.GetOType() == "credits")
					{
						Texture2D textReward = Resources.Load("Textures/GUI/Icons/icon_credits") as Texture2D;
						currReward.SetImage(ref textReward);
					}
					else
					{
						strTmp = string.Empty;
						jsonReward.ContentOptional("image", ref strTmp);	currReward.SetImage(strTmp);				
					}
					
					strTmp = string.Empty;
					// TryParse yields 0 for a missing or non-numeric "money"; the amount goes to
					// credits for "credits" rewards and to ranchs for every other type, e.g. type
					// "credits" with "50" gives 50 credits.
					jsonReward.ContentOptional("money", ref strTmp);	int.TryParse(strTmp, out tmp);
					if (currReward.GetOType() == "credits")
						currReward.SetCredits(tmp);
					else
						currReward.SetRanchs(tmp);
					string type = currReward.GetOType();
					mission.AddReward(ref type, ref currReward);
				}
			}
			
			jsonServerMsg.Content("mis_character", out strTmp);				mission.SetCharacter(ref strTmp);
			jsonServerMsg.Content("mis_required", out strTmp);				mission.SetRequired(ref strTmp);
			jsonServerMsg.Content("mis_next", out strTmp);					mission.SetNext(ref strTmp);
			jsonServerMsg.Content("mis_typ_id", out strTmp);				mission.SetTypeID(ref strTmp);
			jsonServerMsg.Content("mis_typ_name", out strTmp);				mission.SetTypeName(ref strTmp);
			jsonServerMsg.Content("mis_chr_id", out strTmp);				mission.SetCharacterID(ref strTmp);			
			jsonServerMsg.Content("mis_chr_name", out strTmp);				mission.SetCharacterName(ref strTmp);
			jsonServerMsg.Content("mis_chr_picture", out strTmp);			mission.SetCharacterPicture(ref strTmp);
			jsonServerMsg.Content("mis_chr_thumb", out strTmp);				mission.SetCharacterThumb(ref strTmp);
			
			if (lookForAdditionnalStart)
			{
				jsonServerMsg.End();
			}
			
			_Missions.Add(mission.GetId(), mission);
		}
	}
	
	public void RecoverNotifications(ref JSONListFieldValue jsonListOfNotifs)
	{
		string strTmp = string.Empty;
		int numberOfNotificationToAdd = jsonListOfNotifs.value.Count;
		
		// At most the first 50 list entries are looked at, and entries skipped as already known
		// still count toward that limit.
		if(numberOfNotificationToAdd > 50)
			numberOfNotificationToAdd = 50;
    	for (int i = 0; i < numberOfNotificationToAdd; ++i)
		{
			CNotifications notif = new CNotifications(ref _serverManager);
				
			JSONObjectFieldValue objInList = (JSONObjectFieldValue)(jsonListOfNotifs.value[i]);
			JSONNode obj = objInList.value;
			JSONInStream jsonNotification = new JSONInStream(obj);

			jsonNotification.Content("id", out strTmp);			notif.SetId(ref strTmp);
			if(_Notifications.ContainsKey(notif.GetId()))
				continue;
			
			jsonNotification.Content("message", out strTmp);	notif.SetMessage(ref strTmp);
			jsonNotification.Content("type", out strTmp);		notif.SetOType(ref strTmp);
			strTmp = string.Empty;
			jsonNotification.ContentOptional("from", ref strTmp);		notif.SetFrom(ref strTmp);
			strTmp = string.Empty;
			jsonNotification.ContentOptional("from_name", ref strTmp);	notif.SetFromName(ref strTmp);
			jsonNotification.Content("image", out strTmp);		notif.SetImage(ref strTmp);
			strTmp = string.Empty;
			jsonNotification.ContentOptional("horse1", ref strTmp);		notif.SetHorse1(ref strTmp);
			strTmp = string.Empty;
			jsonNotification.ContentOptional("horse2", ref strTmp);		notif.SetHorse2(ref strTmp);
			
			_Notifications.Add(notif.GetId(), notif);
		}
	}
	
	public void GetShopHorses(ref Dictionary<int, object> horses)
	{
		horses = _HorsesInShop;
	}	
	
	public void GetShopEquipment(ref Dictionary<int, object> equipement)
	{
		equipement = _EquipementsInShop;
	}
	
	public void GetShopFood(ref Dictionary<int, object> food)
	{
		food = _FoodInShop;
	}
	
	public void GetShopBuildings(ref Dictionary<int, CBuilding> buildings)
	{
		buildings = _BuildingsInShop;
	}
	
	public void GetShopDecorations(ref Dictionary<int, CBuilding> decorations)
	{
		decorations = _DecorationsInShop;
	}

	/// <summary>
	/// Shop items are inserted with Dictionary.Add, so ResetShopDictionaries has to run before the
	/// same catalogue is recovered again.
	/// </summary>
	public void RecoverShopEquipment(ref JSONInStream jsonServerMsg)
	{
	    string strTmp;
	    int tmp;
		
	    JSONListFieldValue equipements = (JSONListFieldValue)jsonServerMsg.node.GetField("equipements");
	    if (equipements == null)
	    {
	        return;
	    }
	
		int count = equipements.value.Count;
	
		for (int i=0; i < count; ++i)
		{
			CEquipment currEquipement = new CEquipment(ref _serverManager);
			
			JSONObjectFieldValue objInList = (JSONObjectFieldValue)(equipements.value[i]);
			JSONNode obj = objInList.value;
			JSONInStream jsonEquipement = new JSONInStream(obj);
			
		    jsonEquipement.Content("id", out strTmp);          	currEquipement.SetId(ref strTmp);
		    jsonEquipement.Content("nom", out strTmp);         	currEquipement.SetName(ref strTmp);
		    jsonEquipement.Content("type", out strTmp);        	currEquipement.SetType(ref strTmp);
			if (currEquipement.GetOType() == 3) // Saddle, uses different sub keys !
			{
				jsonEquipement.Content("acc_type_id", out strTmp);		currEquipement.SetLabelId(ref strTmp);
			}
		    jsonEquipement.Content("type2", out strTmp);       	currEquipement.SetLabel(ref strTmp);
		    jsonEquipement.Content("price", out strTmp);       	currEquipement.SetRanchs(ref strTmp);
		    jsonEquipement.Content("credits", out strTmp);     	currEquipement.SetCredits(ref strTmp);
		    jsonEquipement.Content("image", out strTmp);       	currEquipement.SetImage(strTmp);
		    jsonEquipement.Content("thumb", out strTmp);       	currEquipement.SetThumb(strTmp);
		    jsonEquipement.Content("promo", out tmp);          	currEquipement.SetPromotion(tmp);
			
			_EquipementsInShop.Add(currEquipement.GetId(), currEquipement);
		}
	}	

	public void RecoverShopFood(ref JSONInStream jsonServerMsg)
	{
	    string strTmp;
	    int tmp;
		
		JSONListFieldValue food = (JSONListFieldValue)jsonServerMsg.node.GetField("food");
		if (food == null)
		{
			return;
		}
	
		int count = food.value.Count;
		for (int i=0; i < count; ++i)
		{
			CFood currFood = new CFood(ref _serverManager);
		
			JSONObjectFieldValue objInList = (JSONObjectFieldValue)(food.value[i]);
			JSONNode obj = objInList.value;
			JSONInStream jsonFood = new JSONInStream(obj);
	
		    jsonFood.Content("id", out strTmp);                currFood.SetId(ref strTmp);
		    jsonFood.Content("type", out strTmp);              currFood.SetType(ref strTmp);
		    jsonFood.Content("nom", out strTmp);               currFood.SetName(ref strTmp);
		    jsonFood.Content("price", out strTmp);             currFood.SetRanchs(ref strTmp);
		    jsonFood.Content("credits", out strTmp);           currFood.SetCredits(ref strTmp);
		    jsonFood.Content("thumb", out strTmp);             currFood.SetThumb(strTmp);
		    jsonFood.Content("moral", out strTmp);             currFood.SetMoral(ref strTmp);
		    jsonFood.Content("promo", out tmp);                currFood.SetPromotion(tmp);
			strTmp = string.Empty;
		    jsonFood.ContentOptional("energie", ref strTmp);             currFood.SetEnergy(ref strTmp);
			
			_FoodInShop.Add(currFood.GetId(), currFood);
		}
	}	
	
	public void RecoverShopBuildings(ref JSONInStream jsonServerMsg)
	{
		string strTmp;
		int tmp;

	    JSONListFieldValue buildings = (JSONListFieldValue)jsonServerMsg.node.GetField("buildings");
	    if (buildings == null)
	    {
	        return;
	    }
		
		int count = buildings.value.Count;
		for (int i=0; i < count; ++i)
		{
			CBuilding Building = new CBuilding(ref _serverManager);
		
			JSONObjectFieldValue objInList = (JSONObjectFieldValue)(buildings.value[i]);
			JSONNode obj = objInList.value;
			JSONInStream jsonBuilding = new JSONInStream(obj);
	
		    // The shop entry's id is used as both its instance id and its building type id.
		    jsonBuilding.Content("id", out strTmp);            Building.SetID(ref strTmp);			
		    Building.SetIDBuilding(ref strTmp);	
		    jsonBuilding.Content("nom", out strTmp);           Building.SetName(ref strTmp);
		    jsonBuilding.Content("level", out strTmp);         Building.SetLevel(ref strTmp);         
			
            // "location" must be a list of two numbers, x then y; values are truncated to int, so
            // 3.7 becomes 3.
            JSONListFieldValue location = (JSONListFieldValue)jsonBuilding.node.GetField("location");
            JSONNumberFieldValue x = (JSONNumberFieldValue)location.value[0];
		    Building.SetLocationX((int)(x.value));
            JSONNumberFieldValue y = (JSONNumberFieldValue)location.value[1];
		    Building.SetLocationY((int)(y.value));
		    jsonBuilding.Content("direction", out strTmp);     Building.SetDirection(ref strTmp);
		    jsonBuilding.Content("map", out tmp);      Building.SetMap(tmp);	
			
		    jsonBuilding.Content("nb_orientation", out tmp);   Building.SetNbOfOrientations(tmp);
			
			if (_serverManager.IsUsingHD())
			{
				jsonBuilding.Content("image_hd1", out strTmp);		Building.SetImageHD(strTmp, 1);
				for (int j=0; j < Building.GetNbOfOrientations(); ++j)
				{
					string baseName = "image_hd" + (j+1);
		            jsonBuilding.Content(baseName, out strTmp);      Building.SetImageHD(strTmp, j);
				}
			}
			
		    jsonBuilding.Content("size", out strTmp);          Building.SetSize(ref strTmp);

			// tmp is zeroed so a missing "deco" field marks the building as not a decoration.
			tmp = 0;
		    jsonBuilding.ContentOptional("deco", ref tmp);
			if (tmp == 1)
			{
				Building.MarkAsDecoration(true);
			}
			else
			{
				Building.MarkAsDecoration(false);
			}
			
			// The optional "update" object is read the same way as in UpgradeBuilding, upgrade
			// images being read only in HD mode.
			if (jsonBuilding.StartListOptional("update") != null)
			{
				CBuildingUpdate update = new CBuildingUpdate();
				jsonBuilding.Content("nom", out strTmp); 		update._strName = strTmp;
				jsonBuilding.Content("id_building", out strTmp);	int.TryParse(strTmp, out tmp);		update._iBuildingId = tmp;
				jsonBuilding.Content("level", out strTmp);			int.TryParse(strTmp, out tmp);		update._iLevel = tmp;
				jsonBuilding.Content("price", out strTmp);			int.TryParse(strTmp, out tmp);		update._iRanchs = tmp;
				jsonBuilding.Content("credits", out strTmp);		int.TryParse(strTmp, out tmp); 		update._iCredits = tmp;
				jsonBuilding.Start("infos");
		        strTmp = string.Empty;
		        jsonBuilding.ContentOptional("label", ref strTmp);           update._strLabelInfo = strTmp;
				jsonBuilding.ContentOptional("value", ref strTmp);			int.TryParse(strTmp, out tmp);		update._iValueInfo = tmp;
				jsonBuilding.End();
				Building.SetUpdate(ref update);
				jsonBuilding.Content("image", out strTmp);
				jsonBuilding.Content("nb_orientation", out tmp);			update._iNbOrientations = tmp;

		        if (_serverManager.IsUsingHD())
				{
					for (int k=0; k < update._iNbOrientations; ++k)
					{
						string baseName = "image_hd" + (k + 1);
						jsonBuilding.Content(baseName, out strTmp);
						Building.SetUpdateImageHD(ref strTmp, k);
					}
				}
				jsonBuilding.End();
			}
			
		    jsonBuilding.Content("type", out strTmp);          Building.SetOType(ref strTmp);
			jsonBuilding.Content("price", out strTmp);          Building.SetRanchs(ref strTmp);
			jsonBuilding.Content("credits", out strTmp);          Building.SetCredits(ref strTmp);
			
			jsonBuilding.Content("promo", out tmp);          Building.SetPromotion(tmp);
			
			_BuildingsInShop.Add(Building.GetID(), Building);
		}
	}	
	
	/// <summary>
	/// A decoration whose "size" is null is logged and skipped, so it never reaches the shop map.
	/// </summary>
	public void RecoverShopDecorations(ref JSONInStream jsonServerMsg)
	{
	    string strTmp;
	    int tmp = 0;

	    JSONListFieldValue decorations = (JSONListFieldValue)jsonServerMsg.node.GetField("decorations");
	    if (decorations == null)
	    {
	        return;
	    }
	
		int count = decorations.value.Count;
		for (int i=0; i < count; ++i)
		{
			CBuilding decoration = new CBuilding(ref _serverManager);
			
			JSONObjectFieldValue objInList = (JSONObjectFieldValue)(decorations.value[i]);
			JSONNode obj = objInList.value;
			JSONInStream jsonDecorations = new JSONInStream(obj);
			
		    jsonDecorations.Content("id", out strTmp);          decoration.SetID(ref strTmp);
		    jsonDecorations.Content("type", out strTmp);        decoration.SetOType(ref strTmp);
		    jsonDecorations.Content("nom", out strTmp);         decoration.SetName(ref strTmp);
			strTmp = string.Empty;
		    jsonDecorations.ContentOptional("level", ref strTmp);       decoration.SetLevel(ref strTmp);
		    jsonDecorations.Content("price", out strTmp);       decoration.SetRanchs(ref strTmp);
		    jsonDecorations.Content("credits", out strTmp);     decoration.SetCredits(ref strTmp);
		    jsonDecorations.Content("direction", out strTmp);   decoration.SetDirection(ref strTmp);
			
		    jsonDecorations.Content("size", out strTmp);
			if (strTmp == null)
			{
				Debug.LogError("size of " + decoration.GetName() + " is null");
				continue;
			}
			
			decoration.SetSize(ref strTmp);
			
			if (_serverManager.IsUsingHD())
			{
				for (int j=0; j < decoration.GetNbOfOrientations(); ++j)
				{
					string baseName = "image_hd" + (j+1);
		            jsonDecorations.Content(baseName, out strTmp);      decoration.SetImageHD(strTmp, j);
				}
			}
			
		    jsonDecorations.ContentOptional("deco", ref tmp);
			if (tmp == 1)
			{
				decoration.MarkAsDecoration(true);
			}
			else
			{
				decoration.MarkAsDecoration(false);
			}
			
			jsonDecorations.Content("promo", out tmp);          decoration.SetPromotion(tmp);
			
			
			_DecorationsInShop.Add(decoration.GetID(), decoration);
		}
	}

	/// <summary>
	/// Shop horses are cleared here as well, alongside the three catalogues this class fills.
	/// </summary>
	public void ResetShopDictionaries()
	{
		_DecorationsInShop.Clear();
		_EquipementsInShop.Clear();
		_BuildingsInShop.Clear();
		_FoodInShop.Clear();
		_HorsesInShop.Clear();
	}

    // Handling guest users
    public void GuestPopupContent(int id)
    {
        // Draws one of three pages and runs on every GUI event: the server answer page while
        // displayServerAnswer is set, otherwise the form when displayTransformationForm is set,
        // otherwise the introduction; the fields keep the page and typed text between calls.
        if(!displayServerAnswer)
        {
            if(!displayTransformationForm)
            {
                GUILayout.FlexibleSpace();
                GUILayout.Box(_languageManager.GetWording("guestPopup_page1_subtitle1"));

                GUILayout.BeginHorizontal();
                GUILayout.Box(guestPopupIcon[0], GUILayout.MaxWidth(popUpRect.width * 0.3f));
                GUILayout.Box(guestPopupIcon[1], GUILayout.MaxWidth(popUpRect.width * 0.3f));
                GUILayout.Box(guestPopupIcon[2], GUILayout.MaxWidth(popUpRect.width * 0.3f));
                GUILayout.EndHorizontal();

                GUILayout.BeginHorizontal();
                // Closes the popup through the object tagged "GUIManager" and turns the 3D menu
                // back on only when the loaded scene is "MainMenu".
                if (GUILayout.Button(_languageManager.GetWording("guestPopup_page1_button_left"), GUILayout.MinWidth(popUpRect.width * 0.4f)))
                {
                    GameObject.FindGameObjectWithTag("GUIManager").SendMessage("DisplayGuestWindow", false);
                    if (Application.loadedLevelName.Equals("MainMenu"))
                    {
                        GameObject.FindGameObjectWithTag("GUIManager").SendMessage("Set3DMenuActive", true);
                    }
                }
                GUILayout.FlexibleSpace();
                if (GUILayout.Button(_languageManager.GetWording("guestPopup_page1_button_right"), GUILayout.MinWidth(popUpRect.width * 0.4f)))
                {
                    displayTransformationForm = true;
                }
                GUILayout.EndHorizontal();
            }
            else
            {
                GUILayout.Box(_languageManager.GetWording("guestPopup_page2_subtitle1"));
                GUILayout.Box(_languageManager.GetWording("guestPopup_page2_subtitle2"));
                GUILayout.FlexibleSpace();
                
                GUILayout.BeginHorizontal();
                GUILayout.Label(_languageManager.GetWording("guestPopup_page2_fieldLabel_mail"), GUILayout.MinWidth(popUpRect.width * 0.3f));
                GUILayout.BeginVertical();
                GUILayout.FlexibleSpace();
                // TextField returns the edited text on each call, so assigning it back is what
                // keeps the typed email.
                userEmail = GUILayout.TextField(userEmail, GUILayout.MinWidth(popUpRect.width * 0.6f));
                GUILayout.FlexibleSpace();
                GUILayout.EndVertical();
                GUILayout.EndHorizontal();

                GUILayout.BeginHorizontal();
                GUILayout.Label(_languageManager.GetWording("guestPopup_page2_fieldLabel_password"), GUILayout.MinWidth(popUpRect.width * 0.3f));
                GUILayout.BeginVertical();
                GUILayout.FlexibleSpace();
                password = GUILayout.PasswordField(password, '*', GUILayout.MinWidth(popUpRect.width * 0.6f));
                GUILayout.FlexibleSpace();
                GUILayout.EndVertical();
                GUILayout.EndHorizontal();

                GUILayout.BeginHorizontal();
                GUILayout.Label(_languageManager.GetWording("guestPopup_page2_fieldLabel_passwordConfirm"), GUILayout.MinWidth(popUpRect.width * 0.3f));
                GUILayout.BeginVertical();
                GUILayout.FlexibleSpace();
                passwordConfirm = GUILayout.PasswordField(passwordConfirm, '*', GUILayout.MinWidth(popUpRect.width * 0.6f));
                GUILayout.FlexibleSpace();
                GUILayout.EndVertical();
                GUILayout.EndHorizontal();

                GUILayout.FlexibleSpace();
                GUILayout.BeginHorizontal();
                // Cancelling closes the popup and clears the form, so it opens empty on the
                // introduction page next time.
                if (GUILayout.Button(_languageManager.GetWording("guestPopup_page2_button_left"), GUILayout.MinWidth(popUpRect.width * 0.4f)))
                {
                    GameObject.FindGameObjectWithTag("GUIManager").SendMessage("DisplayGuestWindow", false);
                    password = string.Empty;
                    passwordConfirm = string.Empty;
                    userEmail = string.Empty;
                    displayTransformationForm = false;
                    if (Application.loadedLevelName.Equals("MainMenu"))
                    {
                        GameObject.FindGameObjectWithTag("GUIManager").SendMessage("Set3DMenuActive", true);
                    }
                }
                GUILayout.FlexibleSpace();

                // Sends the form and shows the loading indicator; transformCallBackFunction hides
                // it and switches to the answer page when the reply arrives.
                if (GUILayout.Button(_languageManager.GetWording("guestPopup_page2_button_right"), GUILayout.MinWidth(popUpRect.width * 0.4f)))
                {
                    TransformGuestAccount(userEmail, password, passwordConfirm, transformCallBackFunction);
                    GameObject.FindGameObjectWithTag("GUIManager").SendMessage("Loading", true);
                }
                GUILayout.EndHorizontal();
            }
        }
        else
        {
            GUILayout.BeginVertical();
            GUILayout.FlexibleSpace();
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            GUILayout.Label(transformationCallbackMessage, "label_dark");
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();
            GUILayout.FlexibleSpace();
            if (GUILayout.Button("OK"))
            {
                if (transformationSuccess) // Conversion success, reconnect (go to MainMenu)
                {
                    ResetUserSession();
                    GameObject.FindGameObjectWithTag("GUIManager").SendMessage("Loading", true);
                }
                else // Account Error, display form
                {
                    // After a failure OK returns to the form with the typed values kept so they
                    // can be corrected.
                    displayServerAnswer = false;
                }
            }
            GUILayout.EndVertical();
        }
    }

    /// <summary>
    /// Called through onTranformReturnAction from OnAccountTransform; it saves the outcome the
    /// answer page and its OK button read.
    /// </summary>
    private void transformCallBackFunction(bool successParameter, string message)
    {
        GameObject.FindGameObjectWithTag("GUIManager").SendMessage("Loading", false);
        displayServerAnswer = true;
        transformationCallbackMessage = message;
        transformationSuccess = successParameter;
        Debug.Log(successParameter + "," + message);
    }

    /// <summary>
    /// Saves the new email and password with autologin set to 1 in PlayerPrefs before logging out,
    /// so the next login can use the upgraded account without retyping.
    /// </summary>
    private void ResetUserSession()
    {
        GameObject.FindGameObjectWithTag("GUIManager").SendMessage("Loading", false);
        PlayerPrefs.SetString("saved_login", userEmail);
		PlayerPrefs.SetString("saved_password", password);
		PlayerPrefs.SetInt("autologin", 1);
        _gameManager.Logout();
    }
}

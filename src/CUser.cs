/*
 * Holds one player's account in memory and fills it from server JSON read through a JSONInStream
 * cursor. RecoverUser reads the "user" object into profile and currency fields, while
 * RecoverHorses and RecoverBuildings walk keyed lists into dictionaries indexed by id. Horses are
 * stored as plain objects in _Horses and cast to CHorse on every lookup. Most horse queries come
 * in pairs: one takes a horse id, the other uses the selected slot, which _rgiHorsesIDs maps to an
 * id through SlotToID. Every parser relies on Start and End calls pairing up exactly, since they
 * move the stream's current node down and back up.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Serves both the local player and friends: GetFriend casts the values of _Friends back to CUser,
/// so a friend is another instance of this class.
/// </summary>
public class CUser
{
    /// <summary>
    /// The ref only lets the constructor read the caller's variable. The field keeps the reference
    /// the variable held at this moment, so reassigning the caller's variable later has no effect
    /// on this user.
    /// </summary>
    public CUser(ref CServerListenerManager a_rServerManager) {
        _serverManager = a_rServerManager;
	}

	~CUser()
	{
	}

	//Set our shared resources.
	public void SetGameManager(CGameManager cGameManager)
	{
		_gameManager = cGameManager;
	}

	public void SetLanguageManager(CLanguageManager cLanguageManager)
	{
		_languageManager = cLanguageManager;
	}
	
	public void SetServerManager(ref CServerListenerManager a_rServerManager){_serverManager = a_rServerManager;}
	
	/// <summary>
	/// Counts the live entries in _Friends instead of reading a stored counter, so it always
	/// matches the dictionary.
	/// </summary>
	public int GetNumberOfFriends(){return _Friends.Count;}
	public int GetID(){return _iId;}
	public void SetId (int a_iId){_iId = a_iId;}
	/// <summary>
	/// TryParse writes 0 into _iId when parsing fails, so an input such as "abc" loses the previous
	/// id and returns false. RecoverUser ignores this result.
	/// </summary>
	public bool SetId (ref string a_strId){return int.TryParse(a_strId, out _iId);}

	public bool GetPub1(){return _bPub1;}
	/// <summary>
	/// Only the exact string "1" gives true. Values such as "true", " 1" or null all give false,
	/// and SetPub2 follows the same rule.
	/// </summary>
	public void SetPub1(string a_strValue){_bPub1 = (a_strValue == "1");}

	public bool GetPub2(){return _bPub2;}
	public void SetPub2(string a_strValue){_bPub2 = (a_strValue == "1");}

	public string GetBirthDate(){return _strBirthDate;}
	public void SetBirthDate(string a_strBirthDate){_strBirthDate = a_strBirthDate;}

	public string GetEmail(){return _strEmailAddres;}
	public void SetEmail(string a_strEmailAddres){_strEmailAddres = a_strEmailAddres;}

	public string GetSuscribeDate(){return _strRegistrationDate;}
	public void SetSuscribeDate(ref string a_strSuscribeDate){_strRegistrationDate = a_strSuscribeDate;}

	public string GetReformatedSuscribeDate(){return _strReformatedRegistrationDate;}
	public void SetReformatedSuscribeDate(ref string a_strReformatedSuscribeDate){_strReformatedRegistrationDate = a_strReformatedSuscribeDate;}
	
	public int GetFlashTutorialState(){return _iFlashTutorialState;}
	/// <summary>
	/// Unlike the TryParse setters, int.Parse throws on null or non-numeric text. Because
	/// RecoverUser calls this, a bad "usr_tuto" value aborts the parse while the stream is still
	/// inside "user", and the same holds for SetMobileTutorialState.
	/// </summary>
	public void SetFlashTutorialState(string a_strFlashState){_iFlashTutorialState= int.Parse(a_strFlashState);}
	
	public int GetMobileTutorialState(){return _iMobileTutorialState;}
	public void SetMobileTutorialState(string a_strMobileState){_iMobileTutorialState = int.Parse(a_strMobileState);}

	public int GetRanchID(){return _iRanchID;}
	public void SetRanchID(int a_iRanchID){_iRanchID = a_iRanchID;}

	public string GetRanchName(){return _strRanchName;}
	public void SetRanchName(ref string a_strRanchName){_strRanchName = a_strRanchName;}

	/// <summary>
	/// Loads the crest texture lazily. The first call sets the flag before LoadImage runs, and
	/// every later call just returns m_txt2Blason, which may still be null until the download fills
	/// it. The flag is never cleared in this class, so only the URL held at the first call is ever
	/// requested.
	/// </summary>
	public Texture2D GetBlason()
	{
		if(_bStartedLoadingBlason)
		{
			return m_txt2Blason;
		}
		else
		{
            _bStartedLoadingBlason = true; 
			// The descriptor ties the request to this user and to the Blason object type. It is
			// passed by ref together with the texture field and the URL field.
			CDownloadDescriptor downloadDescriptor = new CDownloadDescriptor(this,enumObjectType.Blason);
			// Both outcomes return the same field, so the bool from LoadImage does not change what
			// the caller receives.
			if(_serverManager.LoadImage(ref m_txt2Blason, ref _strBlasonURL, ref downloadDescriptor))
			{
				return m_txt2Blason;
			}
		}
		
		return m_txt2Blason;
	}
	
	public void SetBlason(Texture2D a_txt2Blason){this.m_txt2Blason = a_txt2Blason;}

	/// <summary>
	/// Both helpers take the URL by ref, so anything they rewrite also changes the caller's
	/// variable. The cleaned value is stored before GetBlason reads _strBlasonURL. Assigning the
	/// result of GetBlason back to m_txt2Blason writes the same field that GetBlason returns.
	/// </summary>
	public void SetBlason(ref string a_rstrBlasonURL)
	{
		GlobalMethods.ReplaceOnString(ref a_rstrBlasonURL, "\\", string.Empty);
		GlobalMethods.FixCharacters(ref a_rstrBlasonURL, true);
		_strBlasonURL = a_rstrBlasonURL;
		m_txt2Blason = GetBlason();
	}

	public int GetCredits(){return _iCredits;}
	public void SetCredits(int a_iCredits){_iCredits = a_iCredits;}
	/// <summary>
	/// A failed parse sets credits to 0 and returns false. RecoverUser ignores this result, so a
	/// malformed "usr_credits" leaves the player with 0 credits.
	/// </summary>
	public bool SetCredits(ref string a_rstrCredits){return Int32.TryParse(a_rstrCredits, out _iCredits);}
	/// <summary>
	/// Negative amounts subtract. No lower bound is enforced here, and default unchecked int
	/// arithmetic wraps on overflow.
	/// </summary>
	public void AddCredits(int a_iCredits){_iCredits += a_iCredits;}

	public int GetRanchs(){return _iRanchs;}
	public void SetRanchs(int a_iRanchs){_iRanchs = a_iRanchs;}
	/// <summary>
	/// Behaves like the credits setter: a failed parse gives 0 and returns false.
	/// </summary>
	public bool SetRanchs(ref string a_strRanchs){return Int32.TryParse(a_strRanchs, out _iRanchs);}
	public void AddRanchs(int a_iRanchs){_iRanchs += a_iRanchs;}

	public int GetFood(){return _iFood;}
	/// <summary>
	/// The TryParse result is discarded, so a non-numeric or null food value silently becomes 0.
	/// </summary>
	public void SetFood(ref string a_strFood){Int32.TryParse(a_strFood, out _iFood);}
	public void AddFood(int a_iFood){_iFood += a_iFood;}

	public int GetNumberOfBuilding() {return _iNumberOfBuildings;}

	public int GetNumberOfFieldsInMap() {return _iNumberOfFieldsInMap; }
	/// <summary>
	/// Only increments. ResetUserDictionaries sets this counter back to zero with the buildings.
	/// </summary>
	public void IncrementNumberOfFieldsInMap() {_iNumberOfFieldsInMap++; }
	
	/// <summary>
	/// Hands out the live dictionary rather than a copy, so a caller that adds or removes entries
	/// changes this user's buildings directly.
	/// </summary>
	public void GetBuildings(ref Dictionary<int, CBuilding> a_Buildings){a_Buildings = _Buildings;}

	/// <summary>
	/// Writes null to the out slot on a miss, so the caller never keeps an older building by
	/// mistake. Callers should test the returned bool.
	/// </summary>
	public bool GetBuilding(int a_iBuildingId, ref CBuilding a_rBuilding)
	{
		if(_Buildings.ContainsKey(a_iBuildingId))
		{
			a_rBuilding = _Buildings[a_iBuildingId];
			return true;
		}

		a_rBuilding = null;
		return false;
	}

	/// <summary>
	/// Leaves _iNumberOfBuildings alone, so after a removal GetNumberOfBuilding still reports the
	/// count from the last RecoverBuildings response.
	/// </summary>
	public bool RemoveBuildingFromUserAccount(int a_iBuildingId)
	{
		if(_Buildings.ContainsKey(a_iBuildingId))
		{
			_Buildings.Remove(a_iBuildingId);

			return true;
		}

		return false;
	}

	/// <summary>
	/// Clears friends, owned horses and buildings, and the count of fields among them. It leaves
	/// _HorsesInShop, _rgiHorsesIDs, _iSelectedHorse and every other counter untouched, so
	/// SlotToID keeps returning the old ids until a recovery or UpdateSlotsArray rewrites them.
	/// Calling it before a Main horse recovery matters, because that path uses Dictionary.Add,
	/// which throws on an id that is already present.
	/// Clearing _Buildings is also the only way to make RecoverBuildings reload buildings it would
	/// otherwise skip.
	/// </summary>
	public void ResetUserDictionaries()
	{
		_Friends.Clear();
		_Horses.Clear();
		_Buildings.Clear();
		_iNumberOfFieldsInMap = 0;
	}
	
	// -> Horses
	public Dictionary<int, object> GetHorses(){return _Horses;}
	
	// -> Selected horse related
	public int GetSelectedHorse(){return _iSelectedHorse;}
	
	/// <summary>
	/// Resolves the selected slot to an id through _rgiHorsesIDs. A slot that was never filled
	/// holds the array default 0, so the method returns null unless some horse really has id 0. A
	/// selected index outside 0 to 9 throws IndexOutOfRangeException.
	/// </summary>
	public CHorse GetSelectedHorseObject()
	{
		int iHorseId = this.SlotToID(_iSelectedHorse);
		
		if(_Horses.ContainsKey(iHorseId))
		{
			return (CHorse)_Horses[iHorseId];
		}
		
		return null;
	}

	/// <summary>
	/// The order matters because GetSelectedHorseObject reads _iSelectedHorse. Textures of the old
	/// horse are destroyed before the index changes, and the new horse's textures are created only
	/// afterwards. Selecting the slot that is already selected does no texture work at all, and a
	/// slot without a horse has no textures.
	/// </summary>
	public void SetSelectedHorse(int a_iSelectedHorse)
	{
		bool bCreateHorseTextures = false;

		if(_iSelectedHorse != a_iSelectedHorse)
		{
			if(GetSelectedHorseObject() != null)
				GetSelectedHorseObject().DestroyHorseTextures();
			bCreateHorseTextures = true;
		}
		
		_iSelectedHorse = a_iSelectedHorse;

		if(bCreateHorseTextures && GetSelectedHorseObject() != null)
		{
			GetSelectedHorseObject().CreateHorseTextures();
		}
	}

	/// <summary>
	/// Returns the raw slot entry, which is the same value as SlotToID(_iSelectedHorse) and 0 for a
	/// slot that was never filled.
	/// </summary>
	public int GetSelectedHorseId(){return _rgiHorsesIDs[_iSelectedHorse];}
	
	// -> Horse extra slot
	public int GetExtraHorses(){return _iExtraHorses;}
	/// <summary>
	/// A failed parse sets the extra-horse count to 0.
	/// </summary>
	public void SetExtraHorses(string a_strValue){Int32.TryParse(a_strValue, out _iExtraHorses);}
	public void SetExtraHorses(int a_iValue){_iExtraHorses = a_iValue;}
	public void AddExtraHorse(){_iExtraHorses++;}
	
	// -> Standard Horse behaviour
	public bool AddHorse (ref CHorse a_rHorse)
	{
		// Keeps _iNumberOfHorses equal to the dictionary count after an insert. It does not give
		// the horse a slot in _rgiHorsesIDs, so it cannot be selected until UpdateSlotsArray runs.
		// On a duplicate id the existing horse stays and false is returned after an error is
		// logged.
		int iID = a_rHorse.GetID();
		if(!_Horses.ContainsKey(iID))
		{
			_Horses.Add(iID, a_rHorse);
			_iNumberOfHorses = _Horses.Count;

			return true;
		}
		UnityEngine.Debug.LogError("Add horse failed: horse id already exists in the stable");
		return false;
	}
	public int GetNumberOfHorses(){return _iNumberOfHorses;}

	//Are we using the selected horse?
	public bool IsHorseAColt()
	{
		// Returns false both for a foal test that fails and for an empty or unknown selected slot,
		// so callers cannot tell the two cases apart.
		int iID = this.SlotToID(_iSelectedHorse);
		if(_Horses.ContainsKey(iID))
		{
			CHorse cHorse = (CHorse)_Horses[iID];
			return cHorse.IsHorseAColt();
		}
		
		return false;
	}
	public bool IsHorseAColt(int a_iHorseId)
	{
		if(_Horses.ContainsKey(a_iHorseId))
		{
			CHorse cHorse = (CHorse)_Horses[a_iHorseId];
			return cHorse.IsHorseAColt();
		}
		return false;
	}

	/// <summary>
	/// An id not found in _Horses counts as available, returning true. A known horse is available
	/// only when its activity cooldown is exactly 0, so any positive or negative cooldown gives
	/// false.
	/// </summary>
	public bool IsHorseAvailable(int a_iHorseId)
	{
		if(_Horses.ContainsKey(a_iHorseId))
		{
			CHorse cHorse = (CHorse)_Horses[a_iHorseId];
			if(cHorse.GetActivityCooldown() == 0)
			{
				return true;
			}
			
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Applies the same rule to the selected slot: if the slot maps to no known horse, the answer
	/// is true.
	/// </summary>
	public bool IsHorseAvailable()
	{
		int iID = this.SlotToID(_iSelectedHorse);
		if(_Horses.ContainsKey(iID))
		{
			CHorse cHorse = (CHorse)_Horses[iID];
			if(cHorse.GetActivityCooldown() == 0)
			{
				return true;
			}
			
			return false;
		}
		
		return true;
	}
	
	//How much time until using the selected horse again?
	public int GetActivityCooldown(int a_iHorseId)
	{
		// Returns -1 as a sentinel for an unknown id, while IsHorseAvailable treats that same id
		// as available. Callers must check for -1 before using the value as a time. The breeding,
		// competition and healing getters below follow the same -1 convention.
		if(_Horses.ContainsKey(a_iHorseId))
		{
			CHorse cHorse = (CHorse)_Horses[a_iHorseId];
			return cHorse.GetActivityCooldown();
		}
		return -1;
	}
	
	public int GetActivityCooldown()
	{
		int iID = this.SlotToID(_iSelectedHorse);
		if(_Horses.ContainsKey(iID))
		{
			CHorse cHorse = (CHorse)_Horses[iID];
			return cHorse.GetActivityCooldown();
		}
		return -1;

	}
	
	public int GetBreedingCooldown(int a_iHorseId)
	{
		if(_Horses.ContainsKey(a_iHorseId))
		{
			CHorse cHorse = (CHorse)_Horses[a_iHorseId];
			return cHorse.GetBreedingCooldown();
		}
		return -1;
	}
	
	public int GetBreedingCooldown()
	{
		int iID = this.SlotToID(_iSelectedHorse);
		if(_Horses.ContainsKey(iID))
		{
			CHorse cHorse = (CHorse)_Horses[iID];
			return cHorse.GetBreedingCooldown();
		}
		return -1;
	}

	public int GetCompetitionCooldown(int a_iHorseId)
	{
		if(_Horses.ContainsKey(a_iHorseId))
		{
			CHorse cHorse = (CHorse)_Horses[a_iHorseId];
			return cHorse.GetCompetitionCooldown();
		}
		return -1;
	}
	
	public int GetCompetitionCooldown()
	{
		int iID = this.SlotToID(_iSelectedHorse);
		if(_Horses.ContainsKey(iID))
		{
			CHorse cHorse = (CHorse)_Horses[iID];
			return cHorse.GetCompetitionCooldown();
		}
		return -1;
	}

	public int GetHealingCooldown(int a_iHorseId)
	{
		if(_Horses.ContainsKey(a_iHorseId))
		{
			CHorse cHorse = (CHorse)_Horses[a_iHorseId];
			return cHorse.GetHealingCooldown();
		}
		return -1;
	}
	
	public int GetHealingCooldown()
	{
		int iID = this.SlotToID(_iSelectedHorse);
		if(_Horses.ContainsKey(iID))
		{
			CHorse cHorse = (CHorse)_Horses[iID];
			return cHorse.GetHealingCooldown();
		}
		return -1;
	}
	
	//What is the nature of the activity?
	public string GetHorseActivityString (int a_iHorseId)
	{
		// A missing horse gives an empty string. So does a known horse whose "activity" field was
		// absent, because RecoverHorses stores an empty string in that case.
		if(_Horses.ContainsKey(a_iHorseId))
		{
			CHorse cHorse = (CHorse)_Horses[a_iHorseId];
			return cHorse.GetActivityString();
		}
		
		return string.Empty;
	}
	
	public string GetHorseActivityString()
	{
		int iID = this.SlotToID(_iSelectedHorse);
		if(_Horses.ContainsKey(iID))
		{
			CHorse cHorse = (CHorse)_Horses[iID];
			return cHorse.GetActivityString();
		}
		
		return string.Empty;
	}
	
	//What is the selected horse's name?
	public bool GetHorseName (int a_iHorseId, out string a_rstrName)
	{
		// The out parameter is always assigned, with an empty string on a miss. The returned bool
		// is the only way to tell an unknown horse from a horse with an empty name. Gender and
		// breed lookups below work the same way.
		if(_Horses.ContainsKey(a_iHorseId))
		{
			CHorse cHorse = (CHorse)_Horses[a_iHorseId];
			a_rstrName = cHorse.GetName();
			return true;
		}

		a_rstrName = string.Empty;
		return false;
	}
	public bool GetHorseName(out string a_rstrName)
	{
		int iID = this.SlotToID(_iSelectedHorse);
		if(_Horses.ContainsKey(iID))
		{
			CHorse cHorse = (CHorse)_Horses[iID];
			a_rstrName = cHorse.GetName();
			return true;
		}
		
		a_rstrName = string.Empty;
		return false;
	}

	//What is the selected horse's gender?
	public bool GetHorseGender(int a_iHorseId, out string a_rstrGender)
	{
		if(_Horses.ContainsKey(a_iHorseId))
		{
			CHorse cHorse = (CHorse)_Horses[a_iHorseId];
			a_rstrGender = cHorse.GetGender();
			return true;
		}
		a_rstrGender = string.Empty;
		return false;
	}
	public bool GetHorseGender(out string a_rstrGender)
	{
		int iID = this.SlotToID(_iSelectedHorse);
		if(_Horses.ContainsKey(iID))
		{
			CHorse cHorse = (CHorse)_Horses[iID];
			a_rstrGender = cHorse.GetGender();
			return true;
		}
		
		a_rstrGender = string.Empty;
		return false;
	}
	
	//What is the selected horse's breed?
	public bool GetHorseBreed(int a_iHorseId, out string a_rstrBreed)
	{
		if(_Horses.ContainsKey(a_iHorseId))
		{
			CHorse cHorse = (CHorse)_Horses[a_iHorseId];
			a_rstrBreed = cHorse.GetBreed();
			return true;
		}
		a_rstrBreed = string.Empty;
		return false;
	}	
	public bool GetHorseBreed(out string a_rstrBreed)
	{
		int iID = this.SlotToID(_iSelectedHorse);
		if(_Horses.ContainsKey(iID))
		{
			CHorse cHorse = (CHorse)_Horses[iID];
			a_rstrBreed = cHorse.GetBreed();
			return true;
		}
		
		a_rstrBreed = string.Empty;
		return false;
	}
	
	//How old is the selected horse?
	public int GetHorseAge(int a_iHorseId)
	{
		// Returns -1 when the id is not in _Horses. Level, energy, morale and the stat getters
		// that follow use the same sentinel.
		if(_Horses.ContainsKey(a_iHorseId))
		{
			CHorse cHorse = (CHorse)_Horses[a_iHorseId];
			return cHorse.GetAge();
		}
		return -1;
	}	
	
	public int GetHorseAge()
	{
		int iID = this.SlotToID(_iSelectedHorse);
		if(_Horses.ContainsKey(iID))
		{
			CHorse cHorse = (CHorse)_Horses[iID];
			return cHorse.GetAge();
		}
		
		return -1;
	}
	
	/// <summary>
	/// Does nothing at all for an id that is not in _Horses. There is no error and no return value.
	/// </summary>
	public void SetHorseAge(int a_iHorseId, int a_iNewAge)
	{
		if(_Horses.ContainsKey(a_iHorseId))
		{
			CHorse cHorse = (CHorse)_Horses[a_iHorseId];
			cHorse.SetAge(a_iNewAge);
		}
	}

	public int GetHorseLevel(int a_iHorseId)
	{
		if(_Horses.ContainsKey(a_iHorseId))
		{
			CHorse cHorse = (CHorse)_Horses[a_iHorseId];
			return cHorse.GetLevel();
		}
		return -1;
	}
	
	public int GetHorseLevel()
	{
		int iID = this.SlotToID(_iSelectedHorse);
		if(_Horses.ContainsKey(iID))
		{
			CHorse cHorse = (CHorse)_Horses[iID];
			return cHorse.GetLevel();
		}
		
		return -1;
	}
	
	//How much energy does the selected horse have left?
	public int GetHorseEnergy (int a_iHorseId)
	{
		if(_Horses.ContainsKey(a_iHorseId))
		{
			CHorse cHorse = (CHorse)_Horses[a_iHorseId];
			return cHorse.GetEnergy();
		}
		return -1;
	}
	
	public int GetHorseEnergy()
	{
		int iID = this.SlotToID(_iSelectedHorse);
		if(_Horses.ContainsKey(iID))
		{
			CHorse cHorse = (CHorse)_Horses[iID];
			return cHorse.GetEnergy();
		}
		return -1;
	}
	
	//How's the horse's morale?
	public int GetHorseMorals(int a_iHorseId)
	{
		if(_Horses.ContainsKey(a_iHorseId))
		{
			CHorse cHorse = (CHorse)_Horses[a_iHorseId];
			return cHorse.GetMorals();
		}
		return -1;
	}
	
	public int GetHorseMorals()
	{
		int iID = this.SlotToID(_iSelectedHorse);
		if(_Horses.ContainsKey(iID))
		{
			CHorse cHorse = (CHorse)_Horses[iID];
			return cHorse.GetMorals();
		}
		return -1;
	}
	
	//What about it's jumping/training/speed/endurance experience?
	public int GetHorseJump (int a_iHorseId)
	{
		if(_Horses.ContainsKey(a_iHorseId))
		{
			CHorse cHorse = (CHorse)_Horses[a_iHorseId];
			return cHorse.GetJump();
		}
		return -1;
	}	
	
	public int GetHorseJump()
	{
		int iID = this.SlotToID(_iSelectedHorse);
		if(_Horses.ContainsKey(iID))
		{
			CHorse cHorse = (CHorse)_Horses[iID];
			return cHorse.GetJump();
		}
		return -1;
	}
	
	public int GetHorseTraining (int a_iHorseId)
	{
		if(_Horses.ContainsKey(a_iHorseId))
		{
			CHorse cHorse = (CHorse)_Horses[a_iHorseId];
			return cHorse.GetTraining();
		}
		return -1;
	}
	
	public int GetHorseTraining()
	{
		int iID = this.SlotToID(_iSelectedHorse);
		if(_Horses.ContainsKey(iID))
		{
			CHorse cHorse = (CHorse)_Horses[iID];
			return cHorse.GetTraining();
		}
		return -1;
	}
	
	public int GetHorseSpeed(int a_iHorseId)
	{
		if (_Horses.ContainsKey(a_iHorseId))
		{
			CHorse cHorse = (CHorse)_Horses[a_iHorseId];
			return cHorse.GetSpeed();
		}
		return -1;
	}
	
	public int GetHorseSpeed()
	{
		int iID = this.SlotToID(_iSelectedHorse);
		if(_Horses.ContainsKey(iID))
		{
			CHorse cHorse = (CHorse)_Horses[iID];
			return cHorse.GetSpeed();
		}
		return -1;
	}
	
	public int GetHorseStamina(int a_iHorseId)
	{
		if(_Horses.ContainsKey(a_iHorseId))
		{
			CHorse cHorse = (CHorse)_Horses[a_iHorseId];
			return cHorse.GetStamina();
		}
		return -1;
	}
	
	public int GetHorseStamina()
	{
		int iID = this.SlotToID(_iSelectedHorse);
		if(_Horses.ContainsKey(iID))
		{
			CHorse cHorse = (CHorse)_Horses[iID];
			return cHorse.GetStamina();
		}
		return -1;
	}
	
	//Is the selected horse pending a jackpot?
	public bool IsPendingJackpot(int a_iHorseId)
	{
		if(_Horses.ContainsKey(a_iHorseId))
		{
			CHorse cHorse = (CHorse)_Horses[a_iHorseId];
			return cHorse.IsPendingJackpot();
		}	
		return false;
	}

	/// <summary>
	/// Silently ignored for unknown ids. The selected-slot overload below behaves the same when the
	/// slot maps to no horse.
	/// </summary>
	public void SetPendingJackpot(int a_iHorseId, bool a_bValue)
	{
		if(_Horses.ContainsKey(a_iHorseId))
		{
			CHorse cHorse = (CHorse)_Horses[a_iHorseId];
			cHorse.SetPendingJackpot(a_bValue);
		}	
	}
	
	public bool IsPendingJackpot()
	{
		int iID = this.SlotToID(_iSelectedHorse);
		if(_Horses.ContainsKey(iID))
		{
			CHorse cHorse = (CHorse)_Horses[iID];
			return cHorse.IsPendingJackpot();
		}
		return false;
	}

	public void SetPendingJackpot(bool a_bValue)
	{
		int iID = this.SlotToID(_iSelectedHorse);
		if(_Horses.ContainsKey(iID))
		{
			CHorse cHorse = (CHorse)_Horses[iID];
			cHorse.SetPendingJackpot(a_bValue);
		}
	}
	
	//What is the skinColor?
	public Texture2D GetHorseTextureBase(int a_iHorseId)
	{
		// Returns null for an unknown id. The other texture getters below do the same, so callers
		// must handle a null texture.
		if(_Horses.ContainsKey(a_iHorseId))
		{
			CHorse cHorse = (CHorse)_Horses[a_iHorseId];
			return cHorse.GetTextureBase();
		}
		return null;
	}
	
	public Texture2D GetHorseTextureBase()
	{
		int iID = this.SlotToID(_iSelectedHorse);
		if(_Horses.ContainsKey(iID))
		{
			CHorse cHorse = (CHorse)_Horses[iID];
			return cHorse.GetTextureBase();
		}
		return null;
	}
	
	//What is the body pattern?	
	public Texture2D GetHorseTextureBody(int a_iHorseId)
	{
		if(_Horses.ContainsKey(a_iHorseId))
		{
			CHorse cHorse = (CHorse)_Horses[a_iHorseId];
			return cHorse.GetTextureBody();
		}
		return null;
	}
	
	public Texture2D GetHorseTextureBody()
	{
		int iID = this.SlotToID(_iSelectedHorse);
		if(_Horses.ContainsKey(iID))
		{
			CHorse cHorse = (CHorse)_Horses[iID];
			return cHorse.GetTextureBody();
		}
		return null;
	}
	
	//What is the head pattern?
	public Texture2D GetHorseTextureHead(int a_iHorseId)
	{
		if(_Horses.ContainsKey(a_iHorseId))
		{
			CHorse cHorse = (CHorse)_Horses[a_iHorseId];
			return cHorse.GetTextureHead();
		}
		return null;
	}
	
	public Texture2D GetHorseTextureHead()
	{
		int iID = this.SlotToID(_iSelectedHorse);
		if(_Horses.ContainsKey(iID))
		{
			CHorse cHorse = (CHorse)_Horses[iID];
			return cHorse.GetTextureHead();
		}
		return null;
	}
	
	//What is the eye color?
	public Texture2D GetHorseTextureEyes(int a_iHorseId)
	{
		if(_Horses.ContainsKey(a_iHorseId))
		{
			CHorse cHorse = (CHorse)_Horses[a_iHorseId];
			return cHorse.GetTextureEyes();
		}
		return null;
	}
	
	public Texture2D GetHorseTextureEyes()
	{
		int iID = this.SlotToID(_iSelectedHorse);
		if(_Horses.ContainsKey(iID))
		{
			CHorse cHorse = (CHorse)_Horses[iID];
			return cHorse.GetTextureEyes();
		}
		return null;
	}
	
	//What is the leg hair?
	public Texture2D GetHorseTextureLeg(int a_iHorseId)
	{
		if(_Horses.ContainsKey(a_iHorseId))
		{
			CHorse cHorse = (CHorse)_Horses[a_iHorseId];
			return cHorse.GetTextureLeg();
		}
		return null;
	}
	
	public Texture2D GetHorseTextureLeg()
	{
		int iID = this.SlotToID(_iSelectedHorse);
		if(_Horses.ContainsKey(iID))
		{
			CHorse cHorse = (CHorse)_Horses[iID];
			return cHorse.GetTextureLeg();
		}
		return null;
	}
	
	//What is the horse hair?
	public Texture2D GetHorseTextureHorseHair(int a_iHorseId)
	{
		if(_Horses.ContainsKey(a_iHorseId))
		{
			CHorse cHorse = (CHorse)_Horses[a_iHorseId];
			return cHorse.GetTextureHorseHair();
		}
		return null;
	}
	
	public Texture2D GetHorseTextureHorseHair()
	{
		int iID = this.SlotToID(_iSelectedHorse);
		if(_Horses.ContainsKey(iID))
		{
			CHorse cHorse = (CHorse)_Horses[iID];
			return cHorse.GetTextureHorseHair();
		}
		return null;
	}
	
	// -> Friends
	public void	GetFriends(ref Dictionary<int, object> a_Friends){a_Friends = _Friends;} //Reference:Example: Dictionary<int,object> ff = null; GetFriends(ref ff);
	/// <summary>
	/// iFriendId is overwritten by TryParse. On a parse failure or an unknown id the method returns
	/// false and leaves a_rFriend untouched, unlike GetBuilding, which writes null.
	/// </summary>
	public bool GetFriend (string a_strFriendId, ref CUser a_rFriend)
	{
		int iFriendId = -1;
		if(Int32.TryParse(a_strFriendId, out iFriendId) && _Friends.ContainsKey(iFriendId))
		{
			a_rFriend = (CUser)_Friends[iFriendId];
			return true;
		}
		return false;
	}

//After a source, this function will start initializing variables unserializing JSON and adding new horses
	public void RecoverHorses(ref JSONInStream a_rjsonServerMsg, HorseRecoveringSource a_eRecoveringFrom, int a_iBreedingHorse = -1) 
	{
		// Cursor contract: for OfFriendForBreed and ToAddToStableFromJackpot the caller must
		// already have the stream on the list node whose fields are keyed by horse id. For every
		// other source the method enters "horses" from the current node itself. In the add and
		// breeding modes, a_iBreedingHorse names an owned horse that only gets its breeding
		// cooldown refreshed. The default -1 disables that.
		string strTmp = string.Empty;
		int iTmp = 0;
        JSONStringFieldValue pJsonStrFieldValue = null;
		int iHorses = 0; //how many horses are we recovering
		
		if ((a_eRecoveringFrom == HorseRecoveringSource.OfFriendForBreed) ||
			(a_eRecoveringFrom == HorseRecoveringSource.ToAddToStableFromJackpot))
		{
			// The size comes from the stream's current node. For a friend's list this also
			// overwrites _iNumberOfHorses with the friend's horse count.
			iHorses = a_rjsonServerMsg.Count;
			_iNumberOfHorses = iHorses;
		}
		else
		{
			if (a_rjsonServerMsg.StartListOptional("horses")==null)  //move node to horses, or quit if "user has no field horses
			{
				_iNumberOfHorses = 0;
				return;
			}

			// After StartListOptional has entered "horses", End steps back out and Start re-enters
			// so the field count can be read. The net effect is that the cursor rests on the
			// "horses" list for the loop.
			a_rjsonServerMsg.End();
			iHorses = a_rjsonServerMsg.Start("horses").node.GetFieldCount(); ;
			
			if ((a_eRecoveringFrom == HorseRecoveringSource.Main)
				||(a_eRecoveringFrom == HorseRecoveringSource.AfterBreeding))
			{
				// Main and AfterBreeding take the response size as the owned-horse count. FromShop
				// stores it in the shop counter instead. ToAddToStable leaves the count here and
				// increments it once per horse added further down.
				_iNumberOfHorses = iHorses;
			}
			else if (a_eRecoveringFrom == HorseRecoveringSource.FromShop)
			{
				_iNumberOfHorsesInShop = iHorses;
			}
		}
		
		// Fields are read by position from the list node, and each name is a horse id string.
		// Every iteration must return the cursor to that list with matching End calls, or
		// fields_[i] on the next pass reads from the wrong node.
		for(int i = 0; i < iHorses; ++i)
		{
			string strHorseId = a_rjsonServerMsg.node.fields_[i].name;

			// In these modes, horses already owned are skipped, apart from the breeding horse. For
			// example, with a_iBreedingHorse 42 and a list holding "42" (owned) and "57", horse 42
			// only gets its breeding cooldown refreshed and 57 is parsed as a new horse. An id
			// that fails to parse becomes 0.
			if((a_eRecoveringFrom == HorseRecoveringSource.ToAddToStable)
               ||(a_eRecoveringFrom == HorseRecoveringSource.AfterBreeding)
               ||(a_eRecoveringFrom == HorseRecoveringSource.ToAddToStableFromJackpot))
           {
			   	int iId =0;
				int.TryParse(strHorseId, out iId);
				if (_Horses.ContainsKey(iId) && iId != a_iBreedingHorse)
				{
					continue;
				}
				else if(iId == a_iBreedingHorse)//just to get the breeding cooldown, no time to re do everything
				{
					// The indexer is used without a check, so a_iBreedingHorse must already be in
					// _Horses when its id appears in the list. The two End calls undo the two
					// Start calls, so the cursor is back on the list before continue.
					CHorse breedingHorse = (CHorse)_Horses[iId];
					a_rjsonServerMsg.Start(strHorseId);
						a_rjsonServerMsg.Start("cooldowns");
							a_rjsonServerMsg.Content("breeding", out iTmp);
							breedingHorse.SetBreedingCooldown(iTmp);
						a_rjsonServerMsg.End();
					a_rjsonServerMsg.End();
					continue;
				}
			}
			
			CHorse newHorse = new CHorse(ref _serverManager);
			a_rjsonServerMsg.Start(strHorseId);
				a_rjsonServerMsg.Content("id", out strTmp);
				newHorse.SetId(ref strTmp);
				a_rjsonServerMsg.Content("name", out strTmp);
				newHorse.SetName(ref strTmp);
				a_rjsonServerMsg.Content("gender", out strTmp);
				newHorse.SetGender(ref strTmp);
				a_rjsonServerMsg.Content("gender_id", out strTmp);
				newHorse.SetGenderID(ref strTmp);
				a_rjsonServerMsg.Content("breed", out strTmp);
				newHorse.SetBreed(ref strTmp);
				// Age arrives as a number but SetAge takes a string by ref, so it is converted
				// first. An age of 3 is passed as "3".
				a_rjsonServerMsg.Content("age", out iTmp);
                strTmp = iTmp.ToString();
				newHorse.SetAge(ref strTmp);
				a_rjsonServerMsg.Content("energy", out strTmp);
				newHorse.SetEnergy(ref strTmp);
				a_rjsonServerMsg.Content("morale", out strTmp);
				newHorse.SetMorals(ref strTmp);
				a_rjsonServerMsg.Content("level", out iTmp);
				newHorse.SetLevel(iTmp);
				// The nested "competences" object holds integer scores. The top-level "jump",
				// "dressage", "speed" and "stamina" are read separately as strings, and "dressage"
				// feeds SetTraining, which is what GetHorseTraining returns.
				a_rjsonServerMsg.Start("competences");
					a_rjsonServerMsg.Content("speed", out iTmp);
					newHorse.SetCompetencesInSpeed(iTmp);
					a_rjsonServerMsg.Content("stamina", out iTmp);
					newHorse.SetCompetencesInStamina(iTmp);
					a_rjsonServerMsg.Content("jump", out iTmp);
					newHorse.SetCompetencesInJump(iTmp);
					a_rjsonServerMsg.Content("dressage", out iTmp);
					newHorse.SetCompetencesInDressage(iTmp);
				a_rjsonServerMsg.End();
				a_rjsonServerMsg.Content("jump", out strTmp);
				newHorse.SetJump(ref strTmp);
				a_rjsonServerMsg.Content("dressage", out strTmp);
				newHorse.SetTraining(ref strTmp);
				a_rjsonServerMsg.Content("speed", out strTmp);
				newHorse.SetSpeed(ref strTmp);
				a_rjsonServerMsg.Content("stamina", out strTmp);
				newHorse.SetStamina(ref strTmp);
				// "ranch" is read here for every source. The FromShop branch below reads the same
				// field again into the same setter.
				a_rjsonServerMsg.Content("ranch", out iTmp);
				newHorse.SetRanchs(ref iTmp);
				
				if((a_eRecoveringFrom == HorseRecoveringSource.Main)
				   ||(a_eRecoveringFrom == HorseRecoveringSource.ToAddToStable)
				   ||(a_eRecoveringFrom == HorseRecoveringSource.AfterBreeding)
				   ||(a_eRecoveringFrom == HorseRecoveringSource.ToAddToStableFromJackpot)) //these ones we are keeping them in horses dictionary
				{
					// The slot is the horse's position i in this response, not a running count of
					// stored horses. Horses skipped above leave their slots untouched.
					// _rgiHorsesIDs has ten entries, so a list of more than ten horses that
					// reaches this line throws IndexOutOfRangeException.
					_rgiHorsesIDs[i] = newHorse.GetID(); //set this horse on the selected slot(i)
					
					// his activity
					strTmp = string.Empty;
					// strTmp is reset to empty before each optional read. That way an absent field
					// yields an empty string rather than the previous field's value, and the same
					// reset pattern recurs throughout this method.
					a_rjsonServerMsg.ContentOptional("activity", ref strTmp);
					newHorse.SetActivityString(ref strTmp);
					strTmp = string.Empty;
					a_rjsonServerMsg.ContentOptional("activity_id", ref strTmp);
					newHorse.SetActivityId(ref strTmp);
					

					// his jackpot
					newHorse.SetPendingJackpot(false);
					if(a_rjsonServerMsg.StartListOptional("slot")!=null)
					{
						newHorse.SetPendingJackpot(true);
						// Exactly three entries are read by index, so "icons_hd" must hold at
						// least three string values. A shorter list throws, and a non-string entry
						// turns into null through the as cast.
						if(a_rjsonServerMsg.IsValidList("icons_hd"))
						{
							JSONListFieldValue listOfJackpotIconSlot = a_rjsonServerMsg.node.GetField("icons_hd") as JSONListFieldValue;
							pJsonStrFieldValue = (listOfJackpotIconSlot.value[0] as JSONStringFieldValue);
                            string icon = pJsonStrFieldValue.value;
							newHorse.SetJackpotSlotImage(ref icon, 0);
							
							pJsonStrFieldValue =  (listOfJackpotIconSlot.value[1] as JSONStringFieldValue);
                            icon = pJsonStrFieldValue.value;
							newHorse.SetJackpotSlotImage(ref icon, 1);				
							
                            pJsonStrFieldValue = (listOfJackpotIconSlot.value[2] as JSONStringFieldValue);
                            icon = pJsonStrFieldValue.value;
							newHorse.SetJackpotSlotImage(ref icon, 2);
						}
						
						// Only the exact result "win" takes the win path, and any other value
						// marks the horse as not having won. The CJackpotResult is built either
						// way and attached to the horse after the branch.
						a_rjsonServerMsg.Content("result", out strTmp);
						CJackpotResult jackpotResult = new CJackpotResult(ref _serverManager);
						jackpotResult.SetResult(ref strTmp);
                        if (strTmp == "win")
						{
							newHorse.SetJackpotResult(true);

							a_rjsonServerMsg.Start("win");
								a_rjsonServerMsg.Content("name", out strTmp);
								jackpotResult.SetName(ref strTmp);
								a_rjsonServerMsg.Content("type", out strTmp);
								jackpotResult.SetWinType(ref strTmp);

								// A "horse" prize is parsed from the nested "value" object as a
								// complete horse. "replay" reads nothing extra. "balls", "ranch"
								// and "collection" read a gain, an optional value and a required
								// image. An unknown type reads no extra fields.
								switch(strTmp)
								{
								  case "horse":
										a_rjsonServerMsg.Start("value");
											CHorse horseWinInJackpot = new CHorse(ref _serverManager);
											RecoverHorseWonInJackpot(ref a_rjsonServerMsg, ref horseWinInJackpot); //name, value, and image
											jackpotResult.SetHorse(ref horseWinInJackpot);
										a_rjsonServerMsg.End();
								  break;
								  case "replay": //value,image
								  break;
								  case "balls":
								  case "ranch":
								  case "collection":
								  	a_rjsonServerMsg.Content("gain", out strTmp); //either +,-, or x
									jackpotResult.SetGain(ref strTmp);
									strTmp = string.Empty;
									// A missing or non-numeric value becomes 0 through TryParse.
									// For example, an absent field leaves strTmp empty and gives
									// 0.
									a_rjsonServerMsg.ContentOptional("value", ref strTmp);
									int.TryParse(strTmp, out iTmp);
									jackpotResult.SetValue(iTmp);
									a_rjsonServerMsg.Content("image", out strTmp);
									jackpotResult.SetImage(ref strTmp);
								  break;
								}
								
								// Runs for every win type, so a prize with an "image" field gets
								// it and one without gets an empty image. For the three counted
								// types this replaces the image set inside the switch.
								strTmp = string.Empty;
								a_rjsonServerMsg.ContentOptional("image", ref strTmp);
								jackpotResult.SetImage(ref strTmp);
							a_rjsonServerMsg.End();
						}
						else
						{
							newHorse.SetJackpotResult(false);
						}

						newHorse.SetJackpotResult(ref jackpotResult);
					a_rjsonServerMsg.End();
				}
				
				// All six accessory objects must exist, because each is entered with Start. Inside
				// each one, the id defaults to -1 when absent and the standard image is stored
				// first.
				a_rjsonServerMsg.Start("accessories");
					a_rjsonServerMsg.Start("selle");
						iTmp = -1;
						a_rjsonServerMsg.ContentOptional("id", ref iTmp);
						newHorse.SetSeatID(iTmp);
						
						strTmp = string.Empty;
						a_rjsonServerMsg.ContentOptional("image", ref strTmp);						
						newHorse.SetSeatTexture(strTmp);
						//what if you are using HD and don't have HD texture? : Don't change the standard one
						if(_serverManager.IsUsingHD())
						{
							strTmp = string.Empty;
							a_rjsonServerMsg.ContentOptional("image_hd", ref strTmp);
							if(!string.IsNullOrEmpty(strTmp))
							{
								if(!strTmp[strTmp.Length-1].Equals('/'))
								{
									newHorse.SetSeatTexture(strTmp);
								}
							}
						}
					a_rjsonServerMsg.End();
					a_rjsonServerMsg.Start("tapis");
						iTmp = -1;
						a_rjsonServerMsg.ContentOptional("id", ref iTmp);
						newHorse.SetCarpetID(iTmp);
						
						strTmp = string.Empty;
						a_rjsonServerMsg.ContentOptional("image", ref strTmp);
						newHorse.SetCarpetTexture(strTmp);
						
						if(_serverManager.IsUsingHD())
						{
							strTmp = string.Empty;
							a_rjsonServerMsg.ContentOptional("image_hd", ref strTmp);
							if(!string.IsNullOrEmpty(strTmp))
							{
								if(!strTmp[strTmp.Length-1].Equals('/'))
								{
									newHorse.SetCarpetTexture(strTmp);
								}
							}
						}
					a_rjsonServerMsg.End();
					// The mane reads only "image_hd", with no standard image and no HD-mode check.
					// Its texture is therefore an empty string whenever that field is missing,
					// whatever mode is active.
					a_rjsonServerMsg.Start("criniere");
						iTmp = -1;
						a_rjsonServerMsg.ContentOptional("id", ref iTmp);
						newHorse.SetManeID(iTmp);
						strTmp = string.Empty;
						a_rjsonServerMsg.ContentOptional("image_hd", ref strTmp);
						newHorse.SetManeTexture(strTmp);
					a_rjsonServerMsg.End();
					a_rjsonServerMsg.Start("jambes");
						iTmp = -1;
						a_rjsonServerMsg.ContentOptional("id", ref iTmp);
						newHorse.SetLegsID(iTmp);
						
						strTmp = string.Empty;
						a_rjsonServerMsg.ContentOptional("image", ref strTmp);
						newHorse.SetLegsTexture(strTmp);
						if(_serverManager.IsUsingHD())
						{
							strTmp = string.Empty;
							a_rjsonServerMsg.ContentOptional("image_hd", ref strTmp);
							if(!string.IsNullOrEmpty(strTmp))
							{
								if(!strTmp[strTmp.Length-1].Equals('/'))
								{
									newHorse.SetLegsTexture(strTmp);
								}
							}
						}
					a_rjsonServerMsg.End();
					a_rjsonServerMsg.Start("tete");
						iTmp = -1;
						a_rjsonServerMsg.ContentOptional("id", ref iTmp);
						newHorse.SetHeadID(iTmp);
						
						strTmp = string.Empty;
						a_rjsonServerMsg.ContentOptional("image", ref strTmp);
						newHorse.SetHeadTexture(strTmp);
						if(_serverManager.IsUsingHD())
						{
							strTmp = string.Empty;
							a_rjsonServerMsg.ContentOptional("image_hd", ref strTmp);
							if(!string.IsNullOrEmpty(strTmp))
							{
								if(!strTmp[strTmp.Length-1].Equals('/'))
								{
									newHorse.SetHeadTexture(strTmp);
								}
							}
						}
					a_rjsonServerMsg.End();
					a_rjsonServerMsg.Start("bridon");
						iTmp = -1;
						a_rjsonServerMsg.ContentOptional("id", ref iTmp);
						newHorse.SetBridleID(iTmp);
						
						strTmp = string.Empty;
						a_rjsonServerMsg.ContentOptional("image", ref strTmp);
						newHorse.SetBridleTexture(strTmp);
						if(_serverManager.IsUsingHD())
						{
							strTmp = string.Empty;
							a_rjsonServerMsg.ContentOptional("image_hd", ref strTmp);
							if(!string.IsNullOrEmpty(strTmp))
							{
								if(!strTmp[strTmp.Length-1].Equals('/'))
								{
									newHorse.SetBridleTexture(strTmp);
								}
							}
						}
					a_rjsonServerMsg.End();
				a_rjsonServerMsg.End(); //closing accessories
				
				// A positive activity or healing cooldown also flags the horse for a periodic
				// refresh. Zero or negative values set no flag. Competition and breeding cooldowns
				// are only stored.
				a_rjsonServerMsg.Start("cooldowns");
					a_rjsonServerMsg.Content("activity", out iTmp);
					newHorse.SetActivityCooldown(iTmp);
					if(iTmp > 0)
					{
						newHorse.SetNeedsAvailibilityUpdate(true);
					}
					a_rjsonServerMsg.Content("healing", out iTmp);
					newHorse.SetHealingCooldown(iTmp);
					if(iTmp > 0)
					{
						newHorse.SetNeedsHealingUpdate(true);
					}
					a_rjsonServerMsg.Content("competition", out iTmp);
					newHorse.SetCompetitionCooldown(iTmp);
					a_rjsonServerMsg.Content("breeding", out iTmp); 
					newHorse.SetBreedingCooldown(iTmp);
				a_rjsonServerMsg.End();
			}
			else if(a_eRecoveringFrom == HorseRecoveringSource.FromShop)
			{
				// Shop horses carry their price in ranch and credits. They skip the slot,
				// activity, jackpot, accessory and cooldown data that owned horses get.
				a_rjsonServerMsg.Content("ranch", out iTmp);
				newHorse.SetRanchs(ref iTmp);
				a_rjsonServerMsg.Content("credits", out iTmp);
				newHorse.SetCredits(ref iTmp);
			}
			else if(a_eRecoveringFrom == HorseRecoveringSource.ToAddToStable)
			{  //just the price, so we update the amount about to spen on the buy horse popup
				a_rjsonServerMsg.Content("ranch", out iTmp);
				newHorse.SetRanchs(ref iTmp);
			}
			else if(a_eRecoveringFrom == HorseRecoveringSource.OfFriendForBreed)
			{
				// Friend horses also take slots by list position. This replaces the ids SlotToID
				// returns for the player's own stable until a later recovery or UpdateSlotsArray
				// rewrites them.
				_rgiHorsesIDs[i] = newHorse.GetID();
			}
			
			// Physical
			a_rjsonServerMsg.Start("physical");
				a_rjsonServerMsg.Content("base", out strTmp);
				newHorse.SetTextureBase(strTmp);
				if(_serverManager.IsUsingHD())
				{
					strTmp = string.Empty;
					a_rjsonServerMsg.ContentOptional("base_hd", ref strTmp);
					if(!string.IsNullOrEmpty(strTmp))
					{
						newHorse.SetTextureBase(strTmp);
					}
				}
				a_rjsonServerMsg.Content("crin", out strTmp);
				newHorse.SetTextureHorseHair(strTmp);
				//Small clarification;
				//previously, dog stage didin't have a body, this response lacked the field, and broke the application
				//this assumption is no longer true with the new horse system
				strTmp = string.Empty;
				a_rjsonServerMsg.ContentOptional("corps", ref strTmp); 
				newHorse.SetTextureBody(strTmp);
				strTmp = string.Empty;
				a_rjsonServerMsg.ContentOptional("jambe", ref strTmp);
				newHorse.SetTextureLeg(strTmp);
				a_rjsonServerMsg.Content("tete", out strTmp);
				newHorse.SetTextureHead(strTmp);
				a_rjsonServerMsg.Content("sabot", out strTmp);
				newHorse.SetTextureShoe(strTmp);
				a_rjsonServerMsg.Content("yeux", out strTmp);
				newHorse.SetTextureEyes(strTmp);
				a_rjsonServerMsg.Content("poulain", out strTmp);
				newHorse.SetTextureColt(strTmp);
				strTmp = string.Empty;
				a_rjsonServerMsg.ContentOptional("id_crin", ref strTmp);
				newHorse.SetManeDeclinationId(strTmp);
			a_rjsonServerMsg.End(); // in physical now
		// Closes the horse object entered by Start(strHorseId), which puts the cursor back on the
		// list before the next fields_[i].
		a_rjsonServerMsg.End(); //in horse
			
			
			// These sources use Dictionary.Add, which throws ArgumentException on a duplicate id.
			// A Main recovery therefore expects _Horses not to hold these ids already. The jackpot
			// source has already skipped owned ids above.
			if((a_eRecoveringFrom == HorseRecoveringSource.Main) || 
			   (a_eRecoveringFrom == HorseRecoveringSource.OfFriendForBreed)||
			   (a_eRecoveringFrom == HorseRecoveringSource.ToAddToStableFromJackpot))
			{
				_Horses.Add(newHorse.GetID(), newHorse);
			}
			else if(a_eRecoveringFrom == HorseRecoveringSource.FromShop)
			{
				_HorsesInShop.Add(newHorse.GetID(), newHorse);		
			}
			else if(a_eRecoveringFrom == HorseRecoveringSource.ToAddToStable)
			{
				_Horses.Add(newHorse.GetID(), newHorse);
				_iNumberOfHorses++;
			}
			else if(a_eRecoveringFrom == HorseRecoveringSource.AfterBreeding)
			{
				// Checks the id a second time, so in breeding mode an owned horse is never added
				// twice.
				if(!_Horses.ContainsKey(newHorse.GetID()))
				{
					_Horses.Add(newHorse.GetID(), newHorse);
				}
			}			
		}
		
		// Every other source closes the list here. For ToAddToStableFromJackpot, which never
		// entered "horses", this End steps out of the node the caller supplied, and the caller's
		// own End calls must account for it.
		if (a_eRecoveringFrom == HorseRecoveringSource.OfFriendForBreed)//this JSON already does not have the list
		{
			return;
		}
        else
        {
            a_rjsonServerMsg.End();
        }
	}

	public void RecoverHorseWonInJackpot( ref JSONInStream a_rjsonServerMsg, ref CHorse a_rWinHorse)
	{
		// Expects the cursor to be inside the prize's "value" object already. The method enters
		// and leaves only "competences" and "physical", so it returns with the cursor where it
		// started. The horse is not added to _Horses; the caller stores it in the jackpot result.
		string strTmp = string.Empty;
		int iTmp = -1;

		a_rjsonServerMsg.Content("id", out strTmp);
		a_rWinHorse.SetId(ref strTmp);
		a_rjsonServerMsg.Content("name", out strTmp);
		a_rWinHorse.SetName(ref strTmp);
		a_rjsonServerMsg.Content("gender", out strTmp);
		a_rWinHorse.SetGender(ref strTmp);
		a_rjsonServerMsg.Content("gender_id", out strTmp);
		a_rWinHorse.SetGenderID(ref strTmp);
		a_rjsonServerMsg.Content("breed", out strTmp);
		a_rWinHorse.SetBreed(ref strTmp);
		a_rjsonServerMsg.Content("age", out iTmp);
        strTmp = iTmp.ToString();
		a_rWinHorse.SetAge(ref strTmp);
		a_rjsonServerMsg.Content("energy", out strTmp);
		a_rWinHorse.SetEnergy(ref strTmp);
		a_rjsonServerMsg.Content("morale", out strTmp);
		a_rWinHorse.SetMorals(ref strTmp);
		a_rjsonServerMsg.Content("level", out iTmp);
		a_rWinHorse.SetLevel(iTmp);

		a_rjsonServerMsg.Start("competences");
			a_rjsonServerMsg.Content("speed", out iTmp);
			a_rWinHorse.SetCompetencesInSpeed(iTmp);
			a_rjsonServerMsg.Content("stamina", out iTmp);
			a_rWinHorse.SetCompetencesInStamina(iTmp);
			a_rjsonServerMsg.Content("jump", out iTmp);
			a_rWinHorse.SetCompetencesInJump(iTmp);
			a_rjsonServerMsg.Content("dressage", out iTmp);
			a_rWinHorse.SetCompetencesInDressage(iTmp);
		a_rjsonServerMsg.End();
		a_rjsonServerMsg.Content("jump", out strTmp);
		a_rWinHorse.SetJump(ref strTmp);
		a_rjsonServerMsg.Content("dressage", out strTmp);
		a_rWinHorse.SetTraining(ref strTmp);
		a_rjsonServerMsg.Content("speed", out strTmp);
		a_rWinHorse.SetSpeed(ref strTmp);
		a_rjsonServerMsg.Content("stamina", out strTmp);
		a_rWinHorse.SetStamina(ref strTmp);
		a_rjsonServerMsg.Content("ranch", out iTmp);
		a_rWinHorse.SetRanchs(ref iTmp);
		// Unlike the stable parse, this also reads the horse's "credits" price and skips
		// accessories, cooldowns and activity.
		a_rjsonServerMsg.Content("credits", out iTmp);
		a_rWinHorse.SetCredits(ref iTmp);
		
		// Only "base" is required here, and there are no HD variants. Every other physical field
		// is optional and becomes an empty string when absent.
		a_rjsonServerMsg.Start("physical");
			a_rjsonServerMsg.Content("base", out strTmp);
			a_rWinHorse.SetTextureBase(strTmp);
			strTmp = string.Empty;
			a_rjsonServerMsg.ContentOptional("crin",ref strTmp);
			a_rWinHorse.SetTextureHorseHair(strTmp);
			strTmp = string.Empty;
			a_rjsonServerMsg.ContentOptional("corps",ref strTmp);  //Small clarification; previously, dog stage didin't have a body, this response lacked the field, and broke the application
			a_rWinHorse.SetTextureBody(strTmp);
			strTmp = string.Empty;
			a_rjsonServerMsg.ContentOptional("jambe",ref strTmp);
			a_rWinHorse.SetTextureLeg(strTmp);
			strTmp = string.Empty;
			a_rjsonServerMsg.ContentOptional("tete",ref strTmp);
			a_rWinHorse.SetTextureHead(strTmp);
			strTmp = string.Empty;
			a_rjsonServerMsg.ContentOptional("sabot",ref strTmp);
			a_rWinHorse.SetTextureShoe(strTmp);
			strTmp = string.Empty;
			a_rjsonServerMsg.ContentOptional("yeux",ref strTmp);
			a_rWinHorse.SetTextureEyes(strTmp);
			strTmp = string.Empty;
			a_rjsonServerMsg.ContentOptional("poulain",ref strTmp);
			a_rWinHorse.SetTextureColt(strTmp);
			strTmp = string.Empty;
			a_rjsonServerMsg.ContentOptional("id_crin", ref strTmp);
			a_rWinHorse.SetManeDeclinationId(strTmp);
		a_rjsonServerMsg.End();
	}

	public void UpdateSlotsArray()
	{
		// Rebuilds slots in dictionary enumeration order, which .NET does not guarantee to be
		// insertion order. Slots at or beyond the horse count keep their previous ids. For
		// example, with 3 horses and 5 slots filled before, slots 3 and 4 are unchanged. More than
		// ten horses throws IndexOutOfRangeException.
		int i = 0;
		foreach (KeyValuePair<int, object> horse in _Horses)
		{
			CHorse HorseInStable = (CHorse)horse.Value;
			_rgiHorsesIDs[i] = HorseInStable.GetID();
			++i;
		}
	}
	
	// -> Buildings
	/*For the set calls we need to know wheter the data is in string or int format,
	 *the setter functions will fail if it fails to parse the string.*/
	public void RecoverBuildings(ref JSONInStream a_rjsonServerMsg)
	{
		string strTmp = string.Empty;
		int iTmp = 0;
		float fRatio = 1.0f;
		JSONNumberFieldValue pNumFieldValue = null;
		
		// Enters "buildings" and stores the number of entries in the response. That count includes
		// entries skipped below as duplicates.
		_iNumberOfBuildings = a_rjsonServerMsg.Start("buildings").node.GetFieldCount();
		for(int i=0; i< _iNumberOfBuildings; ++i)//for every building
		{
			string strBuildingIndex = a_rjsonServerMsg.node.fields_[i].name;
				a_rjsonServerMsg.Start(strBuildingIndex);
				a_rjsonServerMsg.Content("id", out iTmp);
				
				// A building whose id is already known is not refreshed. End leaves its node so
				// the cursor is back on the list, and the same check also drops a repeated id
				// within one response.
				if (_Buildings.ContainsKey(iTmp))
				{
					a_rjsonServerMsg.End();
					continue;
				}
				//Information fields.
				CBuilding newBuilding = new CBuilding(ref _serverManager);
				newBuilding.SetID(iTmp);
				a_rjsonServerMsg.Content("nom", out strTmp);
				newBuilding.SetName(ref strTmp);
				a_rjsonServerMsg.Content("id_building", out strTmp);
				newBuilding.SetIDBuilding(ref strTmp);

				// Every building whose parsed id_building equals 17 adds one to the counter that
				// GetNumberOfFieldsInMap reports.
				if (newBuilding.GetIDBuilding() == 17)
				{
					_iNumberOfFieldsInMap++;
				}

				strTmp = string.Empty;
				a_rjsonServerMsg.ContentOptional("level", ref strTmp);
				newBuilding.SetLevel(ref strTmp);

				// "location" must be present with at least two numeric entries. Casting a
				// non-number throws, and each value is truncated by the int cast, so 12.7 becomes
				// 12.
				JSONListFieldValue pMapLocation = (JSONListFieldValue)a_rjsonServerMsg.node.GetField("location");				
                pNumFieldValue = (JSONNumberFieldValue)pMapLocation.value[0];
                newBuilding.SetLocationX((int)pNumFieldValue.value);
                               
                pNumFieldValue = (JSONNumberFieldValue)pMapLocation.value[1];
                newBuilding.SetLocationY((int)pNumFieldValue.value);
				
				a_rjsonServerMsg.Content("direction",out strTmp);
				newBuilding.SetDirection(ref strTmp);
				
				a_rjsonServerMsg.Content("available",out iTmp);
				newBuilding.SetAvailable(iTmp);
				
				a_rjsonServerMsg.Content("map", out iTmp);
				newBuilding.SetMap(iTmp);
				
				a_rjsonServerMsg.Content("size", out strTmp);
				newBuilding.SetSize(ref strTmp);
				
				a_rjsonServerMsg.Content("nb_orientation", out iTmp);
				newBuilding.SetNbOfOrientations(iTmp);

				fRatio = 1.0f;
				a_rjsonServerMsg.ContentOptional("ratio", ref fRatio);
				newBuilding.SetProportion(fRatio);
				
				// The optional "update" object describes the next level. Its "price" goes into
				// _iRanchs, and each numeric string that fails to parse stores the previous iTmp
				// value, because TryParse writes 0 on failure.
				if (a_rjsonServerMsg.StartListOptional("update")!=null)
				{
					CBuildingUpdate newBUpdate = new CBuildingUpdate();
						a_rjsonServerMsg.Content("nom", out strTmp);
						newBUpdate._strName = strTmp;
						a_rjsonServerMsg.Content("id_building", out strTmp);
						Int32.TryParse(strTmp, out iTmp);
						newBUpdate._iBuildingId = iTmp;
						a_rjsonServerMsg.Content("level", out strTmp);
						Int32.TryParse(strTmp, out iTmp);
						newBUpdate._iLevel = iTmp;
						a_rjsonServerMsg.Content("price", out strTmp);
						Int32.TryParse(strTmp, out iTmp);
						newBUpdate._iRanchs = iTmp;
						a_rjsonServerMsg.Content("credits", out strTmp);
						Int32.TryParse(strTmp, out iTmp);
						newBUpdate._iCredits = iTmp;

						a_rjsonServerMsg.Start("infos");
							strTmp = string.Empty;
							a_rjsonServerMsg.ContentOptional("label", ref strTmp);
							newBUpdate._strLabelInfo = strTmp;
							a_rjsonServerMsg.ContentOptional("value", ref strTmp);
							Int32.TryParse(strTmp, out iTmp);
							newBUpdate._iValueInfo = iTmp;
						a_rjsonServerMsg.End();

						a_rjsonServerMsg.Content("nb_orientation", out iTmp);
						newBUpdate._iNbOrientations = iTmp;
						newBuilding.SetUpdate(ref newBUpdate);
						
						if(_serverManager.IsUsingHD())
						{
							// The orientation index is zero-based while the field suffix is
							// one-based. With nb_orientation 2, "image_hd1" and "image_hd2" go to
							// indices 0 and 1, and in HD mode each of these fields is required.
							for( int iOrientation = 0; iOrientation < newBUpdate._iNbOrientations; ++iOrientation)
							{
								string strImageHDName = "image_hd" + (iOrientation + 1);
								a_rjsonServerMsg.Content(strImageHDName, out strTmp);
								
								newBuilding.SetUpdateImageHD(ref strTmp, iOrientation);
							}
						}

					a_rjsonServerMsg.Content("image", out strTmp);
					a_rjsonServerMsg.End();
				}				

				a_rjsonServerMsg.Content("type", out strTmp);
				newBuilding.SetOType(ref strTmp);
				
				a_rjsonServerMsg.Content("price", out strTmp);
				newBuilding.SetRanchs(ref strTmp);
				a_rjsonServerMsg.Content("credits", out strTmp);
				newBuilding.SetCredits(ref strTmp);
				
				// Only the value exactly 1 marks a decoration.
				iTmp = 0;
				a_rjsonServerMsg.ContentOptional("deco", ref iTmp);
				if(iTmp == 1)
				{
					newBuilding.MarkAsDecoration(true);
				}
				else
				{
					newBuilding.MarkAsDecoration(false);
				}

				if(a_rjsonServerMsg.StartListOptional("infos")!=null)
				{
					strTmp = string.Empty;
					a_rjsonServerMsg.ContentOptional("label", ref strTmp);
					newBuilding.SetInfoLabel(ref strTmp);
					
					strTmp = string.Empty;
					a_rjsonServerMsg.ContentOptional("value", ref strTmp);
					newBuilding.SetInfoValue(ref strTmp);
					
					strTmp = string.Empty;
					a_rjsonServerMsg.ContentOptional("current", ref strTmp);
					newBuilding.SetInfoCurrent(ref strTmp);
					a_rjsonServerMsg.End();
				}

				if (a_rjsonServerMsg.StartListOptional("cereal") != null) //silo has this field
				{
					CCereal newCereal = new CCereal(ref _serverManager);
					a_rjsonServerMsg.Content("type", out strTmp);
					newCereal.SetOType(ref strTmp);
					a_rjsonServerMsg.Content("name", out strTmp);
					newCereal.SetName(ref strTmp);
					a_rjsonServerMsg.Content("balls", out strTmp);
					newCereal.SetBalls(ref strTmp);
					a_rjsonServerMsg.Content("end", out iTmp);
					newCereal.SetEnd(iTmp);
					a_rjsonServerMsg.Content("view", out iTmp);
					newCereal.SetView(iTmp);
					strTmp = string.Empty;
					a_rjsonServerMsg.ContentOptional("image_hd1", ref strTmp);
					// The cereal's HD images use indices 1 to 3, unlike the zero-based building
					// image indices.
					newCereal.SetImageHD(ref strTmp, 1);
					strTmp = string.Empty;
					a_rjsonServerMsg.ContentOptional("image_hd2", ref strTmp);
					newCereal.SetImageHD(ref strTmp, 2);
					strTmp = string.Empty;
					a_rjsonServerMsg.ContentOptional("image_hd3", ref strTmp);
					newCereal.SetImageHD(ref strTmp, 3);

					newBuilding.SetCereal(ref newCereal);
					
					a_rjsonServerMsg.End();
				}
				// Runs whatever the HD mode, so "image_hd1" through "image_hdN" must exist for N
				// orientations. Each image goes to index iOrientation.
				for( int iOrientation = 0; iOrientation < newBuilding.GetNbOfOrientations(); ++iOrientation)
				{
					string strImageHDName = "image_hd" + (iOrientation + 1);
					a_rjsonServerMsg.Content(strImageHDName, out strTmp);
					
					newBuilding.SetImageHD(strTmp, iOrientation);
				}
			a_rjsonServerMsg.End();
				
			// Added only after the building's node is closed. The duplicate check above keeps this
			// Add from throwing.
			_Buildings.Add(newBuilding.GetID(), newBuilding);
		}
		// Closes "buildings", so the cursor returns to the node that was current before the call.
		a_rjsonServerMsg.End();
	}
	
	// -> User
	public void RecoverUser(ref JSONInStream a_rjsonServerMsg)
	{
		// Reads the whole "user" object, and every field is required. SetBlason starts the crest
		// download in the middle of the parse. Numeric fields that fail TryParse become 0, but the
		// two tutorial fields use int.Parse and throw instead.
		string strTmp = string.Empty;
		a_rjsonServerMsg.Start("user");
			a_rjsonServerMsg.Content("usr_id", out strTmp);
			SetId(ref strTmp);
			a_rjsonServerMsg.Content("usr_birth", out strTmp);
			SetBirthDate(strTmp);
			a_rjsonServerMsg.Content("usr_mail", out strTmp);
			SetEmail(strTmp);
			a_rjsonServerMsg.Content("usr_pub1", out strTmp);
			SetPub1(strTmp);
			a_rjsonServerMsg.Content("usr_pub2", out strTmp);
			SetPub2(strTmp);
			a_rjsonServerMsg.Content("usr_pseudo", out strTmp);
			SetRanchName(ref strTmp);
			a_rjsonServerMsg.Content("usr_blason", out strTmp);
			SetBlason(ref strTmp);
			a_rjsonServerMsg.Content("usr_ranch", out strTmp);
			SetRanchs(ref strTmp);
			a_rjsonServerMsg.Content("usr_credits", out strTmp);
			SetCredits(ref strTmp);
			a_rjsonServerMsg.Content("usr_food", out strTmp);
			SetFood(ref strTmp);
			a_rjsonServerMsg.Content("usr_extrahorse", out strTmp);
			SetExtraHorses(strTmp);
			a_rjsonServerMsg.Content("usr_subscribe", out strTmp);
			SetSuscribeDate(ref strTmp);
			a_rjsonServerMsg.Content("usr_subscribeReformat", out strTmp);
			SetReformatedSuscribeDate(ref strTmp);
			a_rjsonServerMsg.Content("usr_tuto", out strTmp);
			SetFlashTutorialState(strTmp);
			a_rjsonServerMsg.Content("usr_tuto_mobile", out strTmp);
			SetMobileTutorialState(strTmp);
		a_rjsonServerMsg.End();	
	}
	
	// -> Slots
	public int SlotToID(int a_iSlot)
	{
        // Performs no bounds check, so valid slots are 0 to 9. A slot never filled returns 0.
        return _rgiHorsesIDs[a_iSlot];
	}
	
	//Reverse search. You might want to simply keep the slot when searching for a specific horse
	public int IDToSlot(int a_iID)
	{
        // A linear scan that returns the first matching slot, or -1 when none matches. Since empty
        // slots hold 0, IDToSlot(0) on a fresh user returns slot 0.
        for (int i = 0; i < _rgiHorsesIDs.Length; ++i)
		{
            if (_rgiHorsesIDs[i] == a_iID)
            {
                return i;
            }
		}

		return -1;
	}

	// -> Variables
	protected CServerListenerManager	_serverManager;
	
	protected CGameManager		_gameManager;
	protected CLanguageManager	_languageManager;
	
	protected int				_iId;
	
	/// <summary>
	/// Stays null until SetBlason(Texture2D) or the download started in GetBlason fills it.
	/// </summary>
	protected Texture2D			m_txt2Blason;
	protected string			_strBlasonURL;		
	/// <summary>
	/// Set once the first load has been requested. Nothing in this class clears it.
	/// </summary>
	protected bool				_bStartedLoadingBlason;

	protected int				_iRanchID;
	protected string 			_strRanchName;

	protected int				_iCredits;
	protected int 				_iRanchs;
	protected int 				_iFood;
	
	protected string			_strBirthDate;
	protected string			_strEmailAddres;
	protected string			_strPassword;
	
	protected bool				_bSuscribedToNewsletter;
	protected bool				_bPub1;
	protected bool				_bPub2;
	protected string			_strRigths;
	
	protected string			_strRegistrationDate;
	protected string			_strReformatedRegistrationDate;
	
	protected int				_iFlashTutorialState;
	protected int				_iMobileTutorialState;
	
	/// <summary>
	/// Holds a slot index into _rgiHorsesIDs, not a horse id. It starts at 0.
	/// </summary>
	protected int 				_iSelectedHorse;
	protected int 				_iExtraHorses;
	protected int				_iNumberOfFriends;
	protected int 				_iNumberOfHorsesInShop;
	private int _iNumberOfFieldsInMap;
	
	protected int 				_iNumberOfBuildings;
	/// <summary>
	/// Written by several recovery modes and by AddHorse, so it can differ from _Horses.Count. For
	/// example, a friend-breed recovery sets it to the friend's list size.
	/// </summary>
	protected int				_iNumberOfHorses;

	/// <summary>
	/// Maps a slot index to a horse id. The size of ten caps both the selectable slots and the
	/// length of the horse lists that the parsers can write.
	/// </summary>
	protected int[]				_rgiHorsesIDs= new int[10];
	
	/// <summary>
	/// Values are CUser instances, cast back by GetFriend.
	/// </summary>
	protected Dictionary<int, object>		_Friends = new Dictionary<int, object>();
	/// <summary>
	/// Shop horses are kept apart from owned ones and are not cleared by ResetUserDictionaries.
	/// </summary>
	protected Dictionary<int,object>		_HorsesInShop = new Dictionary<int,object>();
	protected Dictionary<int, CBuilding>		_Buildings = new Dictionary<int, CBuilding>();
	/// <summary>
	/// Values are CHorse objects stored as object, so every accessor casts them.
	/// </summary>
	protected Dictionary<int,object>		_Horses = new Dictionary<int,object>();
}

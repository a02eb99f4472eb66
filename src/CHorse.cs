/*
 * Holds one ranch horse's data as received from the server, and fetches the textures that draw it
 * only when they are first asked for. Most values arrive as strings and pass through int.TryParse
 * setters. Each body-part and accessory image URL is stored next to a started-loading flag. A
 * Get*Texture call raises that flag and builds a CDownloadDescriptor carrying this horse, the part
 * type and the horse id. It then hands the matching CHorseTextures slot to the server manager's
 * LoadImage, and SetTexture routes a loaded texture back into the slot for its type.
 * CreateHorseTextures must run before textures are requested; it, DestroyHorseTextures and the
 * Set*Texture setters clear flags so the next getter call downloads again.
 */
using UnityEngine;
using System;

/// @brief Define Horse model, based on C_Ranch/Horse of the web interface
[System.Serializable]
public class CHorse 
{
	
	/// <summary>
	/// Keeps the server manager for every image download and obtains the game manager from it
	/// through a ref parameter. ComputeURLDeclination and DestroyHorseTextures later rely on that
	/// game manager.
	/// </summary>
	public CHorse(ref CServerListenerManager a_rServerManager)
	{
		_serverManager = a_rServerManager;
		_serverManager.GetGameManager(ref _gameManager);
	}
	~CHorse()
	{
	}

	#region Inner structures

	/// <summary>
	/// One URL and one started-loading flag per body part. The flag stops the matching Get*Texture
	/// from requesting the same image twice, and the matching Set*Texture (except for the base)
	/// clears it again.
	/// </summary>
	public struct SPhysical 
	{
		public string m_strBaseURL;
		public bool m_bStartedLoadingBase;
		public string m_strHorseHairURL;
		public bool m_bStartedLoadingHorseHair;
		public string m_strBodyURL;
		public bool m_bStartedLoadingBody;
		public string m_strShoeURL;
		public bool m_bStartedLoadingShoe;
		public string m_strLegURL;
		public bool m_bStartedLoadingLeg;
		public string m_strHeadURL;
		public bool m_bStartedLoadingHead;
		public string m_strEyesURL;
		public bool m_bStartedLoadingEyes;
		public string m_strColtURL;
		public bool m_bStartedLoadingColt;
	};
	 
	/// <summary>
	/// One SAccessory per equipment slot. IsUsingEquipment compares their _iID values against
	/// inventory items, and each Update*Texture method rewrites one of them.
	/// </summary>
	public struct SAccessories
	{
		public SAccessory _aSeat;
		public SAccessory _aCarpet;
		public SAccessory _aMane;
		public SAccessory _aLegs;
		public SAccessory _aHead;
		public SAccessory _aBridle;
	}; 
	
	/// <summary>
	/// _iID is the equipped item id and m_iDeclinationID selects a variant, with -1 meaning none.
	/// m_strDeclinationURL keeps the base URL that the variant number was appended to.
	/// </summary>
	public struct SAccessory 
	{
		public int _iID;
		public string _strImageURL;
		public bool _bStartedLoadingImage;
		public string m_strDeclinationURL;
		public int m_iDeclinationID;
	};
	
	
	/// <summary>
	/// Competence values are stored apart from the plain _iSpeed, _iStamina and _iJump stats, so
	/// setting one never changes the other.
	/// </summary>
	public struct SComptences {
		public int _iSpeed;
		public int _iStamina;
		public int _iJump;
		public int _iDressage;
	};

	#endregion Inner structures
	
	#region Get/Set

	public int GetID()
	{
		return (_iId);
	}
	
	public void SetId(int a_Id)
	{
		_iId = a_Id;
	}
	
	/// <summary>
	/// Parses straight into the id field. On failure TryParse leaves _iId at 0 and the method
	/// returns false: "12" gives 12 and true, while "x" gives 0 and false.
	/// </summary>
	public bool SetId(ref string a_strId) 
	{
		return (int.TryParse(a_strId, out _iId));
	}

	//

	public string GetAvatarImage()
	{
		return (_strImg);
	}
	
	public void SetAvatarImage(ref string a_rstrImg) 
	{
		_strImg = a_rstrImg;
	}

	//

	public int GetActivityCooldown () 
	{
		return ( _iCooldownActivity );
	}
	
	public void SetActivityCooldown (int a_iTime) 
	{
		_iCooldownActivity = a_iTime;
	}
	
	//

	public int GetHealingCooldown () 
	{
		return ( _iCooldownHealing );
	}
	
	public void SetHealingCooldown (int a_iTime) 
	{
		_iCooldownHealing = a_iTime;
	}

	//
	
	public int GetCompetitionCooldown () 
	{
		return ( _iCooldownCompetition );
	}
	
	public void SetCompetitionCooldown (int a_iTime) 
	{
		_iCooldownCompetition = a_iTime;
	}
	
	//
	
	public int GetBreedingCooldown () 
	{
		return ( _iCooldownBreeding );
	}
	
	public void SetBreedingCooldown (int a_iTime) 
	{
		_iCooldownBreeding = a_iTime;
	}

	//

	public bool IsHorseAColt()
	{
		// Any age below 1 counts as a colt, including the 0 left behind when SetAge fails to parse
		// its string.
		return (_iAge < 1);
	}
	
	/// @brief Used to know if currently the horse is busy doing an action
	public ActivityType GetActivity()
	{
		return (_eActivity);
	}

	/// @brief Set the activity of a horse
	/// It's a private function because only the class can decide when a horse is free (timeout, server answer) and inform its parent (ranch)
	private void SetActivity(ActivityType a_Activity) 
	{
		_eActivity = a_Activity;
	}

	//
	
	public string GetActivityString()
	{
		return (_strActivity);
	}
	
	public void SetActivityString(ref string a_rstrActivity) 
	{
		_strActivity = a_rstrActivity;
	}

	//

	public int GetActivityId()
	{
		return (_iActivityId);
	}
	
	/// @brief If horse is busy, this value is set to the Job ID (or event id)
	public void SetActivityId(ref string a_strId) {
		// An empty string means no job and maps to 0. Text that does not parse becomes -1, because
		// TryParse first writes 0 and this branch then overwrites it. Example: "305" gives 305, ""
		// gives 0 and "abc" gives -1.
		if (a_strId == string.Empty) {
			_iActivityId = 0;
		} else if ( int.TryParse(a_strId, out _iActivityId) == false ) {
			_iActivityId = -1;
		}
	}
	
	//

	public string GetName()
	{
		return (_strName);
	}
	
	public void SetName(ref string a_rstrName) 
	{
		_strName = a_rstrName;
	}

	//

	public string GetGender()
	{
		return (_strGender);
	}
	
	public void SetGender(ref string a_rstrGender) 
	{
		_strGender = a_rstrGender;
	}

	//

	public string GetGenderID()
	{
		return (_strGenderId);
	}
	
	public void SetGenderID(ref string a_rstrGenderId) 
	{
		_strGenderId = a_rstrGenderId;
	}

	//

	public string GetBreed()
	{
		return (_strBreed);
	}
	
	public void SetBreed(ref string a_rstrBreed) 
	{
		_strBreed = a_rstrBreed;
	}

	//

	public int GetAge()
	{
		return (_iAge);
	}
	
	/// @brief Setter for age
	/// @param a_rstrAge Horse age (unit needs to be confirmed)
	/// @return True if conversion from string to int was successful
	public bool SetAge(ref string a_rstrAge) 
	{
		// On a failed parse the age becomes 0 and the method returns false, which IsHorseAColt
		// then reports as a colt.
		return (int.TryParse(a_rstrAge, out _iAge));
	}
	
	
	/// @brief Setter for age
	/// @param a_iNewAge Horse age (unit needs to be confirmed)
	public void SetAge (int a_iNewAge) 
	{
		_iAge = a_iNewAge;
	}
	
	/// @brief Add age
	/// @param a_iAge Will be add to the previous one, using -x in parameter will mean that you subtract x to the previous horse age
	public void AddAge(int a_iAge) 
	{
		// No bounds are applied, so enough negative values can take the age below zero.
		_iAge += a_iAge;
	}

	//

	public int GetEnergy()
	{
		return (_iEnergy);
	}
	
	/// @brief try and convert string to int and set energy value
	/// @param a_strEnergy string to convert
	public bool SetEnergy(ref string a_strEnergy) 
	{
		// A failed parse sets energy to 0 and returns false. A caller that ignores the result
		// keeps that 0, and the other string setters for stats work the same way.
		return (int.TryParse(a_strEnergy, out _iEnergy));
	}
	
	public void SetEnergy(int a_iNewEnergy) 
	{
		_iEnergy = a_iNewEnergy;
	}
	
	public void AddEnergy (int a_iEnergy) 
	{
		_iEnergy += a_iEnergy;
	}

	//

	public int GetMorals()
	{
		return (_iMorals);
	}
	
	public bool SetMorals(ref string a_strMorals) 
	{
		return (int.TryParse(a_strMorals, out _iMorals));
	}
	
	public void SetMorals(int a_iNewMorals) 
	{
		_iMorals = a_iNewMorals;
	}
	
	public void AddMorals (int a_iMorals) 
	{
		_iMorals += a_iMorals;
	}

	//

	public int GetLevel()
	{
		return (_iLevel);
	}
	
	public void SetLevel(int a_iLevel) 
	{
		_iLevel = a_iLevel;
	}
	
	public void AddLevel(int a_iLevel) 
	{
		_iLevel += a_iLevel;
	}

	//
	
	public int GetJump()
	{
		return (_iJump);
	}
	
	public bool SetJump(ref string a_strJump) 
	{
		return (int.TryParse(a_strJump, out _iJump));
	}
	
	public void SetJump(int a_iNewJump) 
	{
		_iJump = a_iNewJump;
	}
	
	public void AddJump(int a_iJumpPower) 
	{
		_iJump += a_iJumpPower;
	}

	//

	public int GetTraining()
	{
		return (_iTraining);
	}
	
	public bool SetTraining(ref string a_strTraining) 
	{
		return (int.TryParse(a_strTraining, out _iTraining));
	}
	
	public void SetTraining(int a_iNewTraining) {
		_iTraining = a_iNewTraining;
	}

	public void AddTraining(int a_iTraining) 
	{
		_iTraining += a_iTraining;
	}
	
	//

	public int GetSpeed()
	{
		return (_iSpeed);
	}
	
	public bool SetSpeed(ref string a_strSpeed) 
	{
		return (int.TryParse(a_strSpeed, out _iSpeed));
	}
	
	public void SetSpeed(int a_iNewSpeed) 
	{
		_iSpeed = a_iNewSpeed;
	}

	/// @brief Why is it private? speed value exists on server if it's added client side only, but if the game quits, it will reset
	private void AddSpeed (int a_iSpeed) 
	{
		_iSpeed += a_iSpeed;
	}

	//

	public int GetStamina()
	{
		return (_iStamina);
	}
	
	public bool SetStamina(ref string a_strStamina) 
	{
		return (int.TryParse(a_strStamina, out _iStamina));
	}
	
	public void SetStamina(int a_iNewStamina) 
	{
		_iStamina = a_iNewStamina;
	}

	private void AddStamina (int a_iStamina) 
	{
		_iStamina += a_iStamina;
	}

	//

	public string GetRanchs() {
		return (_strRanchs);
	}
	
	public void SetRanchs(ref int a_riRanchs) {
		// Stored as the decimal text of the int, so a value of 3 is returned by GetRanchs as "3"
		// and parsed back by GetRanchsInt.
		_strRanchs = a_riRanchs.ToString();
	}
	
	public int GetRanchsInt () {
		int iRanchs;
		// A null or non-numeric string yields 0, because TryParse writes 0 on failure; this
		// includes the case where SetRanchs was never called.
		int.TryParse(_strRanchs, out iRanchs);

		return (iRanchs);
	}

	//
	
	public string GetCredits() {
		return (_strCredits);
	}
	
	public void SetCredits(ref int a_riCredits) {
		// Same string round trip as the ranch count: 150 is stored as "150", and an unset value
		// reads back as 0 through GetCreditsInt.
		_strCredits = a_riCredits.ToString();
	}
	
	public int GetCreditsInt () {
		int iCredits;
		int.TryParse(_strCredits, out iCredits);

		return (iCredits);
	}


	//
	public bool IsPendingJackpot()
	{
		return (_bPendingJackpot);
	}

	public void SetPendingJackpot(bool a_bValue)
	{
		_bPendingJackpot = a_bValue;
	}


	//

	/// @brief Use this method to associate a loaded texture to the correct horse
	public void SetTexture(ref Texture2D a_rTexture2D, ref CDownloadDescriptor a_rDownloadDescriptor)
	{
		// There is nothing to fill until CreateHorseTextures has built the texture component, so a
		// texture that arrives after DestroyHorseTextures is dropped.
		if (_HorseTextures == null)
			return ;
		
		// The descriptor index holds the horse id set by the getter that made the request. A
		// texture whose index names another horse never lands in this horse's slots.
		int iHorseId = a_rDownloadDescriptor.GetIndex();
		if (_iId != iHorseId)
			return ;
		
		 // Each object type maps to exactly one slot. Types not listed here, such as Jackpot,
		 // match no case and change nothing.
		 switch(a_rDownloadDescriptor.GetObjectType())
	    {
	    case enumObjectType.HorseBase:
	        _HorseTextures._2txtBase = a_rTexture2D;
	        break;
	    case enumObjectType.HorseBody:
	        _HorseTextures._2txtBody = a_rTexture2D;
	        break;
	    case enumObjectType.HorseBridle :
	        _HorseTextures._2txtBridleAccesory = a_rTexture2D;
	        break;
	    case enumObjectType.HorseCarpet:
	        _HorseTextures._2txtCarpetAccesory = a_rTexture2D;
	        break;
		case enumObjectType.HorseColt :
	        _HorseTextures._2txtColt = a_rTexture2D;
	        break;
		case enumObjectType.HorseEyes :
	        _HorseTextures._2txtEyes = a_rTexture2D;
	        break;
		case enumObjectType.HorseHair :
	        _HorseTextures._2txtHorseHair = a_rTexture2D;
	        break;
		case enumObjectType.HorseHead :
	        _HorseTextures._2txtHead = a_rTexture2D;
	        break;
		case enumObjectType.HorseHeadAccesory :
	        _HorseTextures._2txtHeadAccesory = a_rTexture2D;
	        break;
		case enumObjectType.HorseLeg :
	        _HorseTextures._2txtLeg = a_rTexture2D;
	        break;
		case enumObjectType.HorseShoe :
	        _HorseTextures._2txtShoe = a_rTexture2D;
	        break;
	    case enumObjectType.HorseLegsAccesory:
	        _HorseTextures._2txtLegsAccesory = a_rTexture2D;
	        break;
	    case enumObjectType.HorseMane:
	        _HorseTextures._2txtManeAccesory = a_rTexture2D;
	        break;
	    case enumObjectType.HorseSeat:
	        _HorseTextures._2txtSeatAccesory = a_rTexture2D;
	        break;
	    }
	}

	//

	public Texture2D GetTextureBase()
	{
		// Only the first call after the flag is cleared starts a download. Later calls return
		// whatever the slot currently holds, which stays null until a texture has been placed
		// there.
		if (_oPhysical.m_bStartedLoadingBase == true)
			return (_HorseTextures._2txtBase);
		
		_oPhysical.m_bStartedLoadingBase = true;
		
		CDownloadDescriptor DownloadDescriptor = new CDownloadDescriptor(this, enumObjectType.HorseBase);
		DownloadDescriptor.SetIndex(_iId);

		// Both outcomes return the same slot, so the boolean from LoadImage does not change what
		// the caller receives.
		if (_serverManager.LoadImage(ref _HorseTextures._2txtBase, ref _oPhysical.m_strBaseURL, ref DownloadDescriptor) == true) {
			return _HorseTextures._2txtBase;
		}
		
		return _HorseTextures._2txtBase;
	}
	
	//

	public void SetTextureBase(string a_strPath) 
	{
		// The path has its backslashes replaced by the empty string and goes through FixCharacters
		// before it is stored. Clearing the flag makes the next GetTextureBase call download it.
		GlobalMethods.ReplaceOnString(ref a_strPath, "\\", string.Empty);
		GlobalMethods.FixCharacters(ref a_strPath, true);
		_oPhysical.m_strBaseURL = a_strPath;
		_oPhysical.m_bStartedLoadingBase = false;
	}
		
	//

	public Texture2D GetTextureBody()
	{
		if (_oPhysical.m_bStartedLoadingBody == true)
			return (_HorseTextures._2txtBody);
		
		// The flag is raised before the URL check, so an empty URL also counts as attempted. Later
		// calls return early until SetTextureBody or InitHorseTextureLoadingVars clears the flag.
		_oPhysical.m_bStartedLoadingBody = true;
		
		CDownloadDescriptor DownloadDescriptor = new CDownloadDescriptor(this, enumObjectType.HorseBody);
		DownloadDescriptor.SetIndex(_iId);

		if (string.IsNullOrEmpty(_oPhysical.m_strBodyURL))
			return _HorseTextures._2txtBody;

		if (_serverManager.LoadImage(ref _HorseTextures._2txtBody, ref _oPhysical.m_strBodyURL, ref DownloadDescriptor) == true) 
		{
			return _HorseTextures._2txtBody;
		}
		
		return _HorseTextures._2txtBody;
	}

	public void SetTextureBody(string a_strPath) 
	{
		GlobalMethods.ReplaceOnString(ref a_strPath, "\\", string.Empty);
		GlobalMethods.FixCharacters(ref a_strPath, true);
		_oPhysical.m_strBodyURL = a_strPath;
		// Clearing the flag makes the next GetTextureBody call download from the new URL. The
		// texture already loaded stays in _2txtBody until a new one replaces it.
		_oPhysical.m_bStartedLoadingBody = false;
	}

	//

	public Texture2D GetTextureHead()
	{
		if (_oPhysical.m_bStartedLoadingHead == true)
			return (_HorseTextures._2txtHead);
		
		_oPhysical.m_bStartedLoadingHead = true;
		
		// The descriptor carries the HorseHead type and this horse's id, so SetTexture can place
		// the result in _2txtHead and nowhere else.
		CDownloadDescriptor DownloadDescriptor = new CDownloadDescriptor(this, enumObjectType.HorseHead);
		DownloadDescriptor.SetIndex(_iId);

		if (string.IsNullOrEmpty(_oPhysical.m_strHeadURL))
			return _HorseTextures._2txtHead;

		if (_serverManager.LoadImage(ref _HorseTextures._2txtHead, ref _oPhysical.m_strHeadURL, ref DownloadDescriptor) == true) {
			return _HorseTextures._2txtHead;
		}
		
		return _HorseTextures._2txtHead;
	}

	public void SetTextureHead(string a_strPath) 
	{
		GlobalMethods.ReplaceOnString(ref a_strPath, "\\", string.Empty);
		GlobalMethods.FixCharacters(ref a_strPath, true);
		_oPhysical.m_strHeadURL = a_strPath;
		// As with the body, this lets a changed head URL be fetched on the next GetTextureHead
		// call.
		_oPhysical.m_bStartedLoadingHead = false;
	}

	//
	
	public Texture2D GetTextureEyes()
	{
		if (_oPhysical.m_bStartedLoadingEyes == true)
			return (_HorseTextures._2txtEyes);
		
		// Raised first, like the other parts, so a horse without an eyes URL still stops further
		// attempts.
		_oPhysical.m_bStartedLoadingEyes = true;
		
		CDownloadDescriptor DownloadDescriptor = new CDownloadDescriptor(this, enumObjectType.HorseEyes);
		DownloadDescriptor.SetIndex(_iId);

		if (string.IsNullOrEmpty(_oPhysical.m_strEyesURL))
			return _HorseTextures._2txtEyes;
		
		if (_serverManager.LoadImage(ref _HorseTextures._2txtEyes, ref _oPhysical.m_strEyesURL, ref DownloadDescriptor) == true) 
		{
			return _HorseTextures._2txtEyes;
		}
		
		return _HorseTextures._2txtEyes;
	}

	public void SetTextureEyes(string a_strPath) 
	{
		GlobalMethods.ReplaceOnString(ref a_strPath, "\\", string.Empty);
		GlobalMethods.FixCharacters(ref a_strPath, true);
		_oPhysical.m_strEyesURL = a_strPath;
		_oPhysical.m_bStartedLoadingEyes = false;
	}

	//
	
	public Texture2D GetTextureLeg()
	{
		if (_oPhysical.m_bStartedLoadingLeg == true)
			return (_HorseTextures._2txtLeg);
		
		// Same once-only guard as the other body parts; the leg slot is returned unchanged on
		// every repeated call.
		_oPhysical.m_bStartedLoadingLeg = true;
		
		CDownloadDescriptor DownloadDescriptor = new CDownloadDescriptor(this, enumObjectType.HorseLeg);
		DownloadDescriptor.SetIndex(_iId);

		if (string.IsNullOrEmpty(_oPhysical.m_strLegURL))
			return _HorseTextures._2txtLeg;
		
		if (_serverManager.LoadImage(ref _HorseTextures._2txtLeg, ref _oPhysical.m_strLegURL, ref DownloadDescriptor) == true) {
			return _HorseTextures._2txtLeg;
		}
		
		return _HorseTextures._2txtLeg;
	}

	public void SetTextureLeg(string a_strPath) 
	{
		GlobalMethods.ReplaceOnString(ref a_strPath, "\\", string.Empty);
		GlobalMethods.FixCharacters(ref a_strPath, true);
		_oPhysical.m_strLegURL = a_strPath;
		_oPhysical.m_bStartedLoadingLeg = false;
	}

	//
	
	public Texture2D GetTextureShoe()
	{
		if (_oPhysical.m_bStartedLoadingShoe == true)
			return (_HorseTextures._2txtShoe);
		
		// After this point the shoe texture is requested at most once per flag reset.
		_oPhysical.m_bStartedLoadingShoe = true;
		
		CDownloadDescriptor DownloadDescriptor = new CDownloadDescriptor(this, enumObjectType.HorseShoe);
		DownloadDescriptor.SetIndex(_iId);

		if (string.IsNullOrEmpty(_oPhysical.m_strShoeURL))
			return _HorseTextures._2txtShoe;
			
		if (_serverManager.LoadImage(ref _HorseTextures._2txtShoe, ref _oPhysical.m_strShoeURL, ref DownloadDescriptor) == true) {
			return _HorseTextures._2txtShoe;
		}
		
		return _HorseTextures._2txtShoe;
	}

	public void SetTextureShoe(string a_strPath) 
	{
		GlobalMethods.ReplaceOnString(ref a_strPath, "\\", string.Empty);
		GlobalMethods.FixCharacters(ref a_strPath, true);
		_oPhysical.m_strShoeURL = a_strPath;
		_oPhysical.m_bStartedLoadingShoe = false;
	}

	//
	
	public Texture2D GetTextureHorseHair()
	{
		if (_oPhysical.m_bStartedLoadingHorseHair == true)
			return (_HorseTextures._2txtHorseHair);
		
		// InitHorseTextureLoadingVars resets this flag along with the rest.
		_oPhysical.m_bStartedLoadingHorseHair = true;
		
		CDownloadDescriptor DownloadDescriptor = new CDownloadDescriptor(this, enumObjectType.HorseHair);
		DownloadDescriptor.SetIndex(_iId);

		if (string.IsNullOrEmpty(_oPhysical.m_strHorseHairURL))
			return _HorseTextures._2txtHorseHair;
			
		if (_serverManager.LoadImage(ref _HorseTextures._2txtHorseHair, ref _oPhysical.m_strHorseHairURL, ref DownloadDescriptor) == true) {
			return _HorseTextures._2txtHorseHair;
		}
		
		return _HorseTextures._2txtHorseHair;
	}

	public void SetTextureHorseHair(string a_strPath) 
	{
		GlobalMethods.ReplaceOnString(ref a_strPath, "\\", string.Empty);
		GlobalMethods.FixCharacters(ref a_strPath, true);
		_oPhysical.m_strHorseHairURL = a_strPath;
		_oPhysical.m_bStartedLoadingHorseHair = false;
	}
	
	//
	
	public void SetManeDeclinationId(int a_iId) 
	{
		// Sets the mane variant directly. In HD mode, ComputeURLDeclination appends it to the
		// item's base URL only when it is not -1.
		_oAccessories._aMane.m_iDeclinationID = a_iId;
	}

	public void SetManeDeclinationId(string a_strId) 
	{
		// An empty string means no variant, stored as -1.
		if ( a_strId == string.Empty ) {
			_oAccessories._aMane.m_iDeclinationID = -1;
			return;
		}
		
		// A string that does not parse ends as 0, not -1, because TryParse overwrites the initial
		// value on failure: "48" gives 48, "" gives -1 and "abc" gives 0.
		int iDeclinationId = -1;
		int.TryParse(a_strId, out iDeclinationId);		
		_oAccessories._aMane.m_iDeclinationID = iDeclinationId;
	}
	
	//
	
	public Texture2D GetTextureColt()
	{
		if (_oPhysical.m_bStartedLoadingColt == true)
			return (_HorseTextures._2txtColt);
		
		// Colts use their own image slot, _2txtColt, filled through the HorseColt type.
		_oPhysical.m_bStartedLoadingColt = true;
		
		CDownloadDescriptor DownloadDescriptor = new CDownloadDescriptor(this, enumObjectType.HorseColt);
		DownloadDescriptor.SetIndex(_iId);

		if (string.IsNullOrEmpty(_oPhysical.m_strColtURL))
			return _HorseTextures._2txtColt;

		if (_serverManager.LoadImage(ref _HorseTextures._2txtColt, ref _oPhysical.m_strColtURL, ref DownloadDescriptor) == true) 
		{
			return _HorseTextures._2txtColt;
		}
		
		return _HorseTextures._2txtColt;
	}

	public void SetTextureColt(string a_strPath) 
	{
		GlobalMethods.ReplaceOnString(ref a_strPath, "\\", string.Empty);
		GlobalMethods.FixCharacters(ref a_strPath, true);
		_oPhysical.m_strColtURL = a_strPath;
		_oPhysical.m_bStartedLoadingColt = false;
	}

	//
	
	public int GetSeatID () 
	{
		return ( _oAccessories._aSeat._iID );
	}
	
	public void SetSeatID (int a_ID) 
	{
		_oAccessories._aSeat._iID = a_ID;
	}

	//

	public Texture2D GetSeatTexture()
	{
		// An empty image URL returns early with the flag already raised. A seat without an image
		// is therefore not requested again until SetSeatTexture or UpdateSeatTexture stores a URL.
		if (_oAccessories._aSeat._bStartedLoadingImage == true)
			return (_HorseTextures._2txtSeatAccesory);
		
		_oAccessories._aSeat._bStartedLoadingImage = true;

		CDownloadDescriptor DownloadDescriptor = new CDownloadDescriptor(this, enumObjectType.HorseSeat);
		DownloadDescriptor.SetIndex(_iId);

		if (string.IsNullOrEmpty(_oAccessories._aSeat._strImageURL) == false) { 
			string strFileName = GlobalMethods.FindSubstringBeforeLastSlash(ref _oAccessories._aSeat._strImageURL);
			string strFolder = GlobalMethods.FindSubstringBeforeLastTwoSlashes(ref _oAccessories._aSeat._strImageURL);
		
			// The two URL fragments returned by GlobalMethods are appended to the descriptor's
			// existing suffix, joined by underscores. Seats with different image paths therefore
			// get different texture name suffixes.
			string strSuffix = DownloadDescriptor.GetTextureNameSuffix() + "_" + strFolder + "_" + strFileName + "_";
			DownloadDescriptor.SetTextureNameSuffix(strSuffix);
		} else {
			return (_HorseTextures._2txtSeatAccesory);
		}

		if (_serverManager.LoadImage(ref _HorseTextures._2txtSeatAccesory, ref _oAccessories._aSeat._strImageURL, ref DownloadDescriptor) == true) {
			return _HorseTextures._2txtSeatAccesory;	
		}
		
		return _HorseTextures._2txtSeatAccesory;	
	}

	public void SetSeatTexture(string a_strPath) 
	{
		GlobalMethods.ReplaceOnString(ref a_strPath, "\\", string.Empty);
		GlobalMethods.FixCharacters(ref a_strPath, true);
		_oAccessories._aSeat._strImageURL = a_strPath;
		_oAccessories._aSeat._bStartedLoadingImage = false;
	}

	public void UpdateSeatTexture(string a_strPath)
	{
		if ( a_strPath != string.Empty ) {
			GlobalMethods.ReplaceOnString(ref a_strPath, "\\", string.Empty);
			GlobalMethods.FixCharacters(ref a_strPath, true);
			_oAccessories._aSeat._strImageURL = a_strPath;
			_oAccessories._aSeat._bStartedLoadingImage = false;
			// Resetting the flag first forces GetSeatTexture to start a fresh load, and its return
			// value, the slot's current content, is written back into the same slot. This branch
			// expects CreateHorseTextures to have run.
			_HorseTextures._2txtSeatAccesory = GetSeatTexture();
		} else {
			// An empty path unequips the seat: the stored URL is cleared and the slot is emptied
			// if the texture component exists.
			_oAccessories._aSeat._strImageURL = string.Empty;
			
			if ( _HorseTextures != null )
				_HorseTextures._2txtSeatAccesory = null;
		}
	}

	//
	
	/// @brief I'm not sure if _iID will be a field updated later on by the API
	public int GetCarpetID () {
		return ( _oAccessories._aCarpet._iID );
	}
	
	/// @brief I'm not sure if _iID will be a field updated later on by the API
	public void SetCarpetID (int a_ID) 
	{
		_oAccessories._aCarpet._iID = a_ID;
	}

	//

	public Texture2D GetCarpetTexture()
	{
		if (_oAccessories._aCarpet._bStartedLoadingImage == true)
			return (_HorseTextures._2txtCarpetAccesory);
		
		_oAccessories._aCarpet._bStartedLoadingImage = true;

		CDownloadDescriptor DownloadDescriptor = new CDownloadDescriptor(this, enumObjectType.HorseCarpet);

		// Same suffix scheme as the seat. The index below is set after the suffix but still before
		// the descriptor is handed to LoadImage.
		if (string.IsNullOrEmpty(_oAccessories._aCarpet._strImageURL) == false ) 
		{
			string strFileName = GlobalMethods.FindSubstringBeforeLastSlash(ref _oAccessories._aCarpet._strImageURL);
			string strFolder = GlobalMethods.FindSubstringBeforeLastTwoSlashes(ref _oAccessories._aCarpet._strImageURL);
		
			string strSuffix = DownloadDescriptor.GetTextureNameSuffix() + "_" + strFolder + "_" + strFileName + "_";
			DownloadDescriptor.SetTextureNameSuffix(strSuffix);
		} else {
			return (_HorseTextures._2txtCarpetAccesory);
		}
		DownloadDescriptor.SetIndex(_iId);		
		
		if (_serverManager.LoadImage(ref _HorseTextures._2txtCarpetAccesory, ref _oAccessories._aCarpet._strImageURL, ref DownloadDescriptor) == true) {
			return _HorseTextures._2txtCarpetAccesory;	
		}
		
		return _HorseTextures._2txtCarpetAccesory;	
	}

	public void SetCarpetTexture(string a_strPath) 
	{
		GlobalMethods.ReplaceOnString(ref a_strPath, "\\", string.Empty);
		GlobalMethods.FixCharacters(ref a_strPath, true);
		_oAccessories._aCarpet._strImageURL = a_strPath;
		_oAccessories._aCarpet._bStartedLoadingImage = false;
	}
	
	public void UpdateCarpetTexture(string a_strPath)
	{
		if ( a_strPath != string.Empty ) {
			GlobalMethods.ReplaceOnString(ref a_strPath, "\\", string.Empty);
			GlobalMethods.FixCharacters(ref a_strPath, true);
			_oAccessories._aCarpet._strImageURL = a_strPath;
			_oAccessories._aCarpet._bStartedLoadingImage = false;
			// Same flow as UpdateSeatTexture: the URL is stored, the flag reset, and the slot
			// refilled by the getter's return value.
			_HorseTextures._2txtCarpetAccesory = GetCarpetTexture();
		} else {
			_oAccessories._aCarpet._strImageURL = string.Empty;
			
			if ( _HorseTextures != null )
				_HorseTextures._2txtCarpetAccesory = null;
		}
	}

	//

	private void ComputeURLDeclination (ref SAccessory a_rAccesory) 
	{
		// The URL is rewritten only in HD mode. Otherwise _strImageURL stays whatever
		// SetManeTexture or UpdateManeTexture stored.
		if ( _serverManager.IsUsingHD() == true ) 
		{
			CEquipment Equipment = null;
			
			// The accessory id is looked up in the player's inventory. An item not found there
			// leaves both URLs untouched.
			if ( _gameManager.UserAccount.GetInventoryEquipmentItem(a_rAccesory._iID, ref Equipment) == true ) 
			{					
				string strURLBase = Equipment.GetURLImage();
				int iDeclination = a_rAccesory.m_iDeclinationID;
				
				// With a variant selected, the image URL becomes the item's base URL followed by
				// the variant number and ".png". For a base URL B and declination 7 this gives B +
				// "7.png"; the int concatenation adds no zero padding.
				if ( iDeclination != -1 ) 
				{
					// The base URL is kept so that GetManeTexture can build the texture name from
					// the item's path rather than from the variant file.
					a_rAccesory.m_strDeclinationURL = strURLBase;
					
					a_rAccesory._strImageURL = strURLBase + iDeclination + ".png";
				}
			}
		}
	}

	public int GetManeID () 
	{
		return ( _oAccessories._aMane._iID );
	}
	
	public void SetManeID (int a_ID) 
	{
		_oAccessories._aMane._iID = a_ID;
	}

	//

	public Texture2D GetManeTexture()
	{
		if (_oAccessories._aMane._bStartedLoadingImage == true)
			return (_HorseTextures._2txtManeAccesory);
		
		// Unlike the other accessories, the mane URL is recomputed on each fresh load. Changing
		// the declination and then clearing the flag therefore picks up the new variant.
		_oAccessories._aMane._bStartedLoadingImage = true;

		CDownloadDescriptor DownloadDescriptor = new CDownloadDescriptor(this, enumObjectType.HorseMane);
		DownloadDescriptor.SetIndex(_iId);
		
		//adding _048.png
		ComputeURLDeclination(ref _oAccessories._aMane);
		
		// An unequipped mane has no URL to name a texture after: the flag stays raised and the
		// current slot is returned.
		if ( string.IsNullOrEmpty(_oAccessories._aMane._strImageURL) )
			return _HorseTextures._2txtManeAccesory;
		
		string strFileName = GlobalMethods.FindSubstringBeforeLastSlash(ref _oAccessories._aMane.m_strDeclinationURL);
		string strFolder = GlobalMethods.FindSubstringBeforeLastTwoSlashes(ref _oAccessories._aMane.m_strDeclinationURL);
		
		// The suffix is built from the declination base URL and ends with the declination id, so
		// two variants of one mane get different suffixes. When ComputeURLDeclination did not
		// assign m_strDeclinationURL, the field keeps its previous value.
		string strSuffix = DownloadDescriptor.GetTextureNameSuffix() + "_" + strFolder + "_" + strFileName + "_" + _oAccessories._aMane.m_iDeclinationID;
		DownloadDescriptor.SetTextureNameSuffix(strSuffix);

		if (_serverManager.LoadImage(ref _HorseTextures._2txtManeAccesory, ref _oAccessories._aMane._strImageURL, ref DownloadDescriptor) == true) {
			return (_HorseTextures._2txtManeAccesory);
		}
		
		return (_HorseTextures._2txtManeAccesory);
	}

	public void SetManeTexture(string a_strPath) 
	{
		GlobalMethods.ReplaceOnString(ref a_strPath, "\\", string.Empty);
		GlobalMethods.FixCharacters(ref a_strPath, true);
		_oAccessories._aMane._strImageURL = a_strPath;
		_oAccessories._aMane._bStartedLoadingImage = false;
	}

	public void UpdateManeTexture(string a_strPath)
	{
		if ( a_strPath != string.Empty ) {
			GlobalMethods.ReplaceOnString(ref a_strPath, "\\", string.Empty);
			GlobalMethods.FixCharacters(ref a_strPath, true);
			_oAccessories._aMane._strImageURL = a_strPath;
			_oAccessories._aMane._bStartedLoadingImage = false;
			// Resetting the flag makes GetManeTexture run ComputeURLDeclination again, which in HD
			// mode replaces the path just stored with the item's variant URL.
			_HorseTextures._2txtManeAccesory = GetManeTexture();
		} else {
			_oAccessories._aMane._strImageURL = string.Empty;
			
			if ( _HorseTextures != null )
				_HorseTextures._2txtManeAccesory = null;
		}
	}

	//

	public int GetLegsID () {
		return ( _oAccessories._aLegs._iID );
	}
	
	public void SetLegsID (int a_ID) 
	{
		_oAccessories._aLegs._iID = a_ID;
	}

	//

	public Texture2D GetLegsTexture()
	{
		if (_oAccessories._aLegs._bStartedLoadingImage == true)
			return ( _HorseTextures._2txtLegsAccesory );
		
		_oAccessories._aLegs._bStartedLoadingImage = true;

		CDownloadDescriptor DownloadDescriptor = new CDownloadDescriptor(this, enumObjectType.HorseLegsAccesory);
		DownloadDescriptor.SetIndex(_iId);

		// The suffix is built only for a URL other than the empty string. The IsNullOrEmpty test
		// below then returns before any download when there is no image.
		if ( _oAccessories._aLegs._strImageURL != string.Empty) { 
			string strFileName = GlobalMethods.FindSubstringBeforeLastSlash(ref _oAccessories._aLegs._strImageURL);
			string strFolder = GlobalMethods.FindSubstringBeforeLastTwoSlashes(ref _oAccessories._aLegs._strImageURL);
		
			string strSuffix = DownloadDescriptor.GetTextureNameSuffix() + "_" + strFolder + "_" + strFileName + "_";
			DownloadDescriptor.SetTextureNameSuffix(strSuffix);
		}

		if ( string.IsNullOrEmpty(_oAccessories._aLegs._strImageURL) )
			return _HorseTextures._2txtLegsAccesory;
		
		if (_serverManager.LoadImage(ref _HorseTextures._2txtLegsAccesory, ref _oAccessories._aLegs._strImageURL, ref DownloadDescriptor) == true) {
			return _HorseTextures._2txtLegsAccesory;	
		}
		
		return _HorseTextures._2txtLegsAccesory;	
	}

	public void SetLegsTexture(string a_strPath) 
	{
		GlobalMethods.ReplaceOnString(ref a_strPath, "\\", string.Empty);
		GlobalMethods.FixCharacters(ref a_strPath, true);
		_oAccessories._aLegs._strImageURL = a_strPath;
		_oAccessories._aLegs._bStartedLoadingImage = false;
	}

	public void UpdateLegsTexture(string a_strPath)
	{
		if ( a_strPath != string.Empty ) {
			GlobalMethods.ReplaceOnString(ref a_strPath, "\\", string.Empty);
			GlobalMethods.FixCharacters(ref a_strPath, true);
			_oAccessories._aLegs._strImageURL = a_strPath;
			_oAccessories._aLegs._bStartedLoadingImage = false;
			// Same flow as the other Update*Texture methods; the legs slot takes whatever
			// GetLegsTexture returns.
			_HorseTextures._2txtLegsAccesory = GetLegsTexture();
		} else {
			_oAccessories._aLegs._strImageURL = string.Empty;
			
			if ( _HorseTextures != null )
				_HorseTextures._2txtLegsAccesory = null;
		}
	}

	//

	public int GetHeadID () {
		return ( _oAccessories._aHead._iID );
	}
	
	public void SetHeadID (int a_ID) {
		_oAccessories._aHead._iID = a_ID;
	}

	//

	public Texture2D GetHeadTexture()
	{
		if (_oAccessories._aHead._bStartedLoadingImage == true)
			return ( _HorseTextures._2txtHeadAccesory );
		
		_oAccessories._aHead._bStartedLoadingImage = true;

		CDownloadDescriptor DownloadDescriptor = new CDownloadDescriptor(this, enumObjectType.HorseHeadAccesory);
		DownloadDescriptor.SetIndex(_iId);

		// Same suffix scheme as the legs accessory, applied to the head accessory URL.
		if ( _oAccessories._aHead._strImageURL != string.Empty) { 
			string strFileName = GlobalMethods.FindSubstringBeforeLastSlash(ref _oAccessories._aHead._strImageURL);
			string strFolder = GlobalMethods.FindSubstringBeforeLastTwoSlashes(ref _oAccessories._aHead._strImageURL);
		
			string strSuffix = DownloadDescriptor.GetTextureNameSuffix() + "_" + strFolder + "_" + strFileName + "_";
			DownloadDescriptor.SetTextureNameSuffix(strSuffix);
		}

		if ( string.IsNullOrEmpty(_oAccessories._aHead._strImageURL) )
			return _HorseTextures._2txtHeadAccesory;
		
		if (_serverManager.LoadImage(ref _HorseTextures._2txtHeadAccesory, ref _oAccessories._aHead._strImageURL, ref DownloadDescriptor) == true) {
			return _HorseTextures._2txtHeadAccesory;	
		}
		
		return _HorseTextures._2txtHeadAccesory;	
	}

	public void SetHeadTexture(string a_strPath) 
	{
		GlobalMethods.ReplaceOnString(ref a_strPath, "\\", string.Empty);
		GlobalMethods.FixCharacters(ref a_strPath, true);
		_oAccessories._aHead._strImageURL = a_strPath;
		_oAccessories._aHead._bStartedLoadingImage = false;
	}

	public void UpdateHeadTexture(string a_strPath)
	{
		if ( a_strPath != string.Empty ) {
			GlobalMethods.ReplaceOnString(ref a_strPath, "\\", string.Empty);
			GlobalMethods.FixCharacters(ref a_strPath, true);
			_oAccessories._aHead._strImageURL = a_strPath;
			_oAccessories._aHead._bStartedLoadingImage = false;
			// The head accessory slot is distinct from the _2txtHead body-part slot filled by
			// GetTextureHead.
			_HorseTextures._2txtHeadAccesory = GetHeadTexture();
		} else {
			_oAccessories._aHead._strImageURL = string.Empty;
			
			if ( _HorseTextures != null )
				_HorseTextures._2txtHeadAccesory = null;
		}
	}

	//

	public int GetBridleID () {
		return ( _oAccessories._aBridle._iID );
	}
	
	public void SetBridleID (int a_ID) 
	{
		_oAccessories._aBridle._iID = a_ID;
	}

	//

	public Texture2D GetBridleTexture()
	{
		if (_oAccessories._aBridle._bStartedLoadingImage == true)
			return ( _HorseTextures._2txtBridleAccesory );
		
		_oAccessories._aBridle._bStartedLoadingImage = true;

		CDownloadDescriptor DownloadDescriptor = new CDownloadDescriptor(this, enumObjectType.HorseBridle);
		DownloadDescriptor.SetIndex(_iId);

		// Same suffix scheme again; only the object type and slot differ for the bridle.
		if ( _oAccessories._aBridle._strImageURL != string.Empty) { 
			string strFileName = GlobalMethods.FindSubstringBeforeLastSlash(ref _oAccessories._aBridle._strImageURL);
			string strFolder = GlobalMethods.FindSubstringBeforeLastTwoSlashes(ref _oAccessories._aBridle._strImageURL);
		
			string strSuffix = DownloadDescriptor.GetTextureNameSuffix() + "_" + strFolder + "_" + strFileName + "_";
			DownloadDescriptor.SetTextureNameSuffix(strSuffix);
		}

		if ( string.IsNullOrEmpty(_oAccessories._aBridle._strImageURL) )
			return _HorseTextures._2txtBridleAccesory;
		
		if (_serverManager.LoadImage(ref _HorseTextures._2txtBridleAccesory, ref _oAccessories._aBridle._strImageURL, ref DownloadDescriptor) == true) {
			return _HorseTextures._2txtBridleAccesory;	
		}
		
		return _HorseTextures._2txtBridleAccesory;	
	}

	public void SetBridleTexture(string a_strPath) 
	{
		GlobalMethods.ReplaceOnString(ref a_strPath, "\\", string.Empty);
		GlobalMethods.FixCharacters(ref a_strPath, true);
		_oAccessories._aBridle._strImageURL = a_strPath;
		_oAccessories._aBridle._bStartedLoadingImage = false;
	}
	
	public void UpdateBridleTexture(string a_strPath)
	{
		if ( a_strPath != string.Empty ) {
			GlobalMethods.ReplaceOnString(ref a_strPath, "\\", string.Empty);
			GlobalMethods.FixCharacters(ref a_strPath, true);
			_oAccessories._aBridle._strImageURL = a_strPath;
			_oAccessories._aBridle._bStartedLoadingImage = false;
			// Same flow as the other Update*Texture methods, applied to the bridle slot.
			_HorseTextures._2txtBridleAccesory = GetBridleTexture();
		} else {
			_oAccessories._aBridle._strImageURL = string.Empty;
			
			if ( _HorseTextures != null )
				_HorseTextures._2txtBridleAccesory = null;
		}
	}

	//
	
	public int GetCompetencesInSpeed()
	{
		return _oCompetences._iSpeed;
	}
	
	public void SetCompetencesInSpeed(int a_iSpeed)
	{
		_oCompetences._iSpeed = a_iSpeed;
	}

	//

	public int GetCompetencesInStamina()
	{
		return _oCompetences._iStamina;
	}
	
	public void SetCompetencesInStamina(int a_iStamina)
	{
		_oCompetences._iStamina = a_iStamina;
	}

	//
	
	public int GetCompetencesInJump()
	{
		return _oCompetences._iJump;
	}
	
	public void SetCompetencesInJump(int a_iJump)
	{
		_oCompetences._iJump = a_iJump;
	}

	//

	public int GetCompetencesInDressage()
	{
		return _oCompetences._iDressage;
	}
	
	public void SetCompetencesInDressage(int a_iDressage)
	{
		_oCompetences._iDressage = a_iDressage;
	}


	// JackpotResult

	public bool GetJackpotResult()
	{
		// Delegates to the CJackpot that is created together with this horse.
		return _Jackpot.HasWon();
	}

	public void SetJackpotResult(bool a_bValue)
	{
		_Jackpot.SetWin(a_bValue);
	}

	//

	public void GetJackpotResult(ref CJackpotResult a_rJackpotResult)
	{
		// Passes the caller's result object to CJackpot.GetJackpotResult. With no jackpot, the
		// argument is left as it was.
		if ( _Jackpot != null )
		{
			_Jackpot.GetJackpotResult(ref a_rJackpotResult);
		}
	}

	//
	
	public void SetJackpotResult(ref CJackpotResult a_rJackpotResult)
	{
		if ( _Jackpot != null )
		{
			_Jackpot.SetJackpotResult(ref a_rJackpotResult);
		}
	}

	//
	
	public void GetJackpot (ref CJackpot a_rJackpot) 
	{
		// Hands out this horse's own CJackpot reference, so changes the caller makes go to this
		// horse's jackpot.
		a_rJackpot = _Jackpot;
	}

	//

	public void SetJackpotSlotImage (ref string a_rstrPath, int a_iSlot) 
	{
		// The path is cleaned the same way as the texture URLs before it is used.
		GlobalMethods.ReplaceOnString(ref a_rstrPath, "\\", string.Empty);
		GlobalMethods.FixCharacters(ref a_rstrPath, true);

		// The descriptor's owner is the jackpot rather than the horse, and its index is the slot
		// number rather than the horse id.
		CDownloadDescriptor DownloadDescriptor = new CDownloadDescriptor(_Jackpot, enumObjectType.Jackpot);
		DownloadDescriptor.SetIndex(a_iSlot);

		Texture2D Object2DTexture = null;

		// Only a true result stores the image into the given slot. On false, the local texture is
		// not passed to the jackpot.
		if (_serverManager.LoadImage(ref Object2DTexture, ref a_rstrPath, ref DownloadDescriptor) == true) {
			_Jackpot.SetResultImage(a_iSlot, ref Object2DTexture);
		}
	}

	public void SetNeedsAvailibilityUpdate(bool a_bUpdate)
	{
		// A plain flag stored for callers to poll; this class only writes it here.
		_bNeedsActivityUpdate = a_bUpdate;
	}

	public bool NeedsAvailibilityUpdate()
	{
		return _bNeedsActivityUpdate;
	}

	public void SetNeedsHealingUpdate(bool a_bUpdate)
	{
		_bNeedsHealingUpdate = a_bUpdate;
	}
	
	public bool NeedsHealingUpdate()
	{
		return _bNeedsHealingUpdate;
	}

	public void CreateHorseTexturesIfNeeded()
	{
		// Checks the GameObject, not the component. Because DestroyHorseTextures nulls both, a new
		// prefab instance is made afterwards.
		if (_goHorseTextures == null)
		{
			CreateHorseTextures();
		}
	}
	
	// This will destroy the horse textures
	public void DestroyHorseTextures()
	{
		// The game manager receives the GameObject by ref. Both fields are nulled here afterwards,
		// and the flags are reset so every getter requests its image again once textures are
		// recreated.
		_gameManager.DestroyRanchGameObject(ref _goHorseTextures);

		_goHorseTextures = null;
		_HorseTextures = null;
		
		//Init Var
		InitHorseTextureLoadingVars();

	}
	
	//
	
	public void CreateHorseTextures()
	{
		// Loads the prefab from Resources and instantiates it. The CHorseTextures component on it
		// becomes the target of every texture slot. The flags are reset so each getter downloads
		// into this new component.
		_goHorseTextures = UnityEngine.Object.Instantiate( Resources.Load("Prefabs/_prefab_HorseTextures") ) as GameObject;
		_HorseTextures = _goHorseTextures.GetComponent<CHorseTextures>();
		
		//Init Var
		InitHorseTextureLoadingVars();
	}

	public void InitHorseTextureLoadingVars()
	{
		// Clears every started-loading flag but no URL or texture, so the next call to each getter
		// requests its image again.
		_oPhysical.m_bStartedLoadingBase = false;
		_oPhysical.m_bStartedLoadingBody = false;
		_oPhysical.m_bStartedLoadingEyes = false;
		_oPhysical.m_bStartedLoadingHead = false;
		_oPhysical.m_bStartedLoadingHorseHair = false;
		_oPhysical.m_bStartedLoadingLeg = false;
		_oPhysical.m_bStartedLoadingShoe = false;
		_oPhysical.m_bStartedLoadingColt = false;
		_oAccessories._aBridle._bStartedLoadingImage = false;
		_oAccessories._aCarpet._bStartedLoadingImage = false;
		_oAccessories._aHead._bStartedLoadingImage = false;
		_oAccessories._aLegs._bStartedLoadingImage = false;
		_oAccessories._aMane._bStartedLoadingImage = false;
		_oAccessories._aSeat._bStartedLoadingImage = false;
	}

	public bool IsUsingEquipment(ref CEquipment a_rEquipment)
	{
		int iItemId = -1;

		// The equipment's label selects which slot's id to compare against. A label outside these
		// six leaves -1, so only an item whose id is -1 would then match. Example: an item
		// labelled "tapis" with id 12 matches only when GetCarpetID returns 12.
		switch (a_rEquipment.GetFrenchLabel())
		{
		case "selle":
			iItemId = GetSeatID();
			break;
		
		case "tapis":
			iItemId = GetCarpetID();
			break;
		
		case "criniere":
			iItemId = GetManeID();
			break;
		
		case "jambes":
			iItemId = GetLegsID();
			break;
		
		case "tete":
			iItemId = GetHeadID();
			break;
		
		case "bridon":
			iItemId = GetBridleID();
			break;

		}
		
		if (a_rEquipment.GetId() == iItemId)
			return true;
		
		return false;

	}

	#endregion Get/Set

	#region Variables

	/// <summary>
	/// Serialized for the inspector; it is also the value every body and accessory descriptor
	/// carries as its index.
	/// </summary>
	[SerializeField]
	private int _iId;

	/// @details Horse avatar image until it V1 is received and texture computed
	private Texture2D _txt2Avatar;

	/// @details Horse avatar image is stored as a string until it is downloaded
	private string _strImg;

	/// @details Since texture should not be initialized in MonoBehavior awake/start methods (or at least not with complex object loading code), they're instanciated later when ready (see _horseselectoragament_ui for details)
	private GameObject _goHorseTextures;

	/// <summary>
	/// The component on _goHorseTextures that holds every Texture2D slot. It is null before
	/// CreateHorseTextures and after DestroyHorseTextures.
	/// </summary>
	private CHorseTextures _HorseTextures;

	[SerializeField]
	private string _strName = string.Empty;

	[SerializeField]
	private string _strGender = string.Empty;

	[SerializeField]
	private string _strGenderId = string.Empty;

	[SerializeField]
	private string _strBreed = string.Empty;

	[SerializeField]
	private int _iAge;

	private int _iEnergy;

	/// @details Empty will return 0, can be positive also uint ?
	private int _iMorals;

	[SerializeField]
	private int _iLevel;

	private int _iJump;

	private int _iTraining;

	private int _iSpeed;

	private int _iStamina;

	/// <summary>
	/// Kept as text; SetRanchs writes it from an int and GetRanchsInt parses it back.
	/// </summary>
	[SerializeField]
	private string _strRanchs;

	[SerializeField]
	private string _strCredits;

	/// <summary>
	/// Cooldowns are plain ints written by their setters; this class neither counts them down nor
	/// gives them a unit.
	/// </summary>
	private int _iCooldownActivity;

	private int _iCooldownCompetition;

	private int _iCooldownBreeding;

	private int _iCooldownHealing;

	/// ActivityType::STUDBOOK_REQUEST...
	private ActivityType _eActivity;

	private string _strActivity = string.Empty;

	/// Activity unique id
	private int _iActivityId;

	/// <summary>
	/// These struct fields are changed in place through the field, as in
	/// _oPhysical.m_bStartedLoadingBody = true. Copying the struct into a local first would change
	/// only the copy.
	/// </summary>
	private SPhysical _oPhysical;

	/// <summary>
	/// Members are passed by ref to ComputeURLDeclination so that its rewrite lands in this field
	/// rather than in a copy.
	/// </summary>
	private SAccessories _oAccessories;
	
	private SComptences _oCompetences;

	private bool _bNeedsActivityUpdate;

	private bool _bNeedsHealingUpdate;
	
	private CServerListenerManager _serverManager;
	
	private CGameManager _gameManager;

	//
	//special
	CJackpot _Jackpot = new CJackpot();
	/// <summary>
	/// Independent of the win state held inside _Jackpot; it changes only through
	/// SetPendingJackpot.
	/// </summary>
	private bool _bPendingJackpot = false;

	#endregion Variables

}

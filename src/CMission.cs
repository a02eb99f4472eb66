/*
 * Keeps one mission's texts, numeric ids parsed from strings, a character with picture and
 * thumbnail, and a keyed set of rewards. The character picture and thumbnail load lazily: their
 * Set methods clean the URL and store a loading placeholder. The first Get call asks the server
 * manager for the image, with a descriptor naming this mission and the image kind. SetTexture then
 * routes a finished texture by that same kind.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CMission {

	CServerListenerManager _serverManager;
	
	[SerializeField]
	string _strTitle = string.Empty;
	[SerializeField]
	string _strDescription = string.Empty;
	[SerializeField]
	string _strTip	= string.Empty;
	[SerializeField]
	string _strConclusion = string.Empty;
	[SerializeField]
	int _iUserMissionID = 0;
	[SerializeField]
	int _iUserMissionUser = 0;
	[SerializeField]
	int _iUserMisionMission = 0;
	[SerializeField]
	int _iCurrentMissionUserId = 0;
	[SerializeField]
	int _iCurrentMissionUserNb = 0;
	[SerializeField]
	string _strUserMissionDate;
	[SerializeField]
	int _iId = 0;
	[SerializeField]
	int _iType = 0;
	[SerializeField]
	int _iGoalId = 0;
	[SerializeField]
	int _iGoalNb = 0;
	int _iCharacter = 0;
	int _iRequired = 0;
	int _iNext = 0;
	int _iTypeID = 0;
	string _strTypeName;
	int _iCharacterID = 0;
	string _strCharacterName;
	Texture2D _txt2CharacterPicture;
	string _strCharacterPictureURL;
	bool _bStartedLoadingCharacterPicture = false;
	Texture2D _txt2CharacterThumbnail;
	string _strCharacterThumbnailURL;
	bool _bStartedLoadingCharacterThumbnail = false;
	/// <summary>
	/// Maps a reward key to its CReward, stored as object.
	/// </summary>
	Dictionary<string,object> _Rewards = new Dictionary<string,object>();
	
	/*	Constructor	*/
	public CMission(ref CServerListenerManager a_rServerManager) {
		_serverManager = a_rServerManager;	
	}
	/*	Destructor	*/
	~CMission() {
		
	}

	/*	Get Id	*/
	public int GetId() { return _iId; }
	/*	Set ID	*/
	public void SetId(ref string a_rstrId) { int.TryParse(a_rstrId,out _iId); }
	/*	Set ID	*/
	public void SetId(int a_iId) { _iId = a_iId; }
	/* Set Mission User ID */
	public void SetUsrMissionId(ref string a_rstrId) { int.TryParse(a_rstrId,out _iUserMissionID); }
	/* Get Mission User ID */
	public int GetUsrMissionId() { return _iUserMissionID; }
	/* Get Title */
	public void GetTitle(ref string a_rstrTitle) {
		a_rstrTitle = _strTitle;
	}
	/* Set Title */
	public void SetTitle(ref string a_rstrTitle) {
		_strTitle = a_rstrTitle;
	}
	/* Get Description */
	public void GetDescription(ref string a_rstrDescription) {
		a_rstrDescription = _strDescription;	
	}
	/* Set Description */
	public void SetDescription(ref string a_rstrDescription) {
		_strDescription = a_rstrDescription;	
	}
	/* Get Tip */
	public void GetTip(ref string a_rstrTip) {
		a_rstrTip = _strTip;	
	}
	/* Set Tip */
	public void SetTip(ref string a_rstrTip) {
		_strTip = a_rstrTip;	
	}
	/* Get Conclusion */
	public void GetConclusion(ref string a_rstrConclusion) {
		a_rstrConclusion = _strConclusion;	
	}
	/* Set Conclusion */
	public void SetConclusion(ref string a_rstrConclusion) {
		_strConclusion = a_rstrConclusion;	
	}
	/* Get Rewards */
	public void GetRewards(ref Dictionary<string,object> a_Dictionary) {
		// Hands out the mission's own dictionary, not a copy, so changes made by the caller show
		// up here and in ReloadRewardsImages.
		a_Dictionary = _Rewards;
	}
	/* Add Rewards */
	public void AddReward(ref string a_strKey,ref CReward a_rReward) {
		// Dictionary.Add throws ArgumentException when the key is already present, so each reward
		// key may be added only once.
		_Rewards.Add(a_strKey,a_rReward);
	}
	/* Get Caracter */
	public int GetCharacter() { return _iCharacter; }
	/* Set Caracter */
	public void SetCharacter(ref string a_strCharacter) { int.TryParse(a_strCharacter,out _iCharacter); }
	/* Get Required */
	public int GetRequired() { return _iRequired; }
	/* Set Required */
	public void SetRequired(ref string a_strRequired) { int.TryParse(a_strRequired,out _iRequired); }
	/* Get Next */
	public int GetNext() { return _iNext; }
	/* Set Next */
	public void SetNext(ref string a_strNext) { int.TryParse(a_strNext,out _iNext); }
	/* Get Type ID */
	public int GetTypeID() { return _iTypeID; }
	/* Set Type ID */
	public void SetTypeID(ref string a_strTypeID) { int.TryParse(a_strTypeID,out _iTypeID); }
	/* Get Type Name */
	public string GetTypeName() { return _strTypeName; }
	/* Set Type Name */
	public void SetTypeName(ref string a_strTypeName) { _strTypeName = a_strTypeName; }
	/*	Get Character ID	*/
	public int GetCharacterID() { return _iCharacterID; }
	/*	Set Character ID	*/
	public void SetCharacterID(ref string a_strCharacterID) { int.TryParse(a_strCharacterID,out _iCharacterID); }
	/*	Get Character Name	*/
	public string GetCharacterName() { return _strCharacterName; }
	/*	Set Character Name	*/
	public void SetCharacterName(ref string a_strCharacterName) { _strCharacterName = a_strCharacterName; }
	/*	Get Character Picture	*/
	public Texture2D GetCharacterPicture() { 

		// Only the first call starts a load, and later calls just return the field, so
		// SetCharacterPicture must come before it.
		if(_bStartedLoadingCharacterPicture)
			return _txt2CharacterPicture;

		_bStartedLoadingCharacterPicture = true;

		// MissionCharacter here must match the branch in SetTexture that stores into
		// _txt2CharacterPicture.
		CDownloadDescriptor down = new CDownloadDescriptor(this,enumObjectType.MissionCharacter);
		if(_serverManager.LoadImage(ref _txt2CharacterPicture, ref _strCharacterPictureURL,ref down)) {
			return _txt2CharacterPicture;
		}
		
		return _txt2CharacterPicture;

	}
	/*	Set Character Picture	*/
	public void SetCharacterPicture(ref string a_strURL) { 

		// The ref string is altered for the caller as well; the loading texture stays until
		// another texture is stored.
		GlobalMethods.ReplaceOnString(ref a_strURL,"\\",string.Empty);
		GlobalMethods.FixCharacters(ref a_strURL,true);
		_strCharacterPictureURL = a_strURL;
		_txt2CharacterPicture = Resources.Load("Textures/GUI/loading") as Texture2D; 

	}
	/*	Get Character Thumb	*/
	public Texture2D GetCharacterThumb() { 
		
		// Same lazy pattern as the picture, with its own flag so the two images load
		// independently.
		if(_bStartedLoadingCharacterThumbnail)
			return _txt2CharacterThumbnail;
		
		_bStartedLoadingCharacterThumbnail = true;
		
		CDownloadDescriptor down = new CDownloadDescriptor(this,enumObjectType.MissionThumb);
		if(_serverManager.LoadImage(ref _txt2CharacterThumbnail, ref _strCharacterThumbnailURL,ref down)) {
			return _txt2CharacterThumbnail;
		}
		
		return _txt2CharacterThumbnail;
		
	}
	/*	Set Character Thumb	*/
	public void SetCharacterThumb(ref string a_strURL) { 
		
		GlobalMethods.ReplaceOnString(ref a_strURL,"\\",string.Empty);
		GlobalMethods.FixCharacters(ref a_strURL,true);
		_strCharacterThumbnailURL = a_strURL;
		_txt2CharacterThumbnail = Resources.Load("Textures/GUI/loading") as Texture2D; 
		
	}
	/*	Set Texture	*/
	public void SetTexture(ref Texture2D a_rTexture2D, enumObjectType a_eObjectType) {

		// Any other kind is ignored, so a new image kind needs its own branch here.
		if(a_eObjectType == enumObjectType.MissionCharacter)
			_txt2CharacterPicture = a_rTexture2D;
		else if(a_eObjectType == enumObjectType.MissionThumb)
			_txt2CharacterThumbnail = a_rTexture2D;
		
	}
	public void ReloadRewardsImages() {
		
		// Every value is cast to CReward; AddReward only inserts CReward, but anything else put
		// into the shared dictionary would throw InvalidCastException here.
		foreach(KeyValuePair<string, object> pair in _Rewards) {
			CReward reward = (CReward)pair.Value;
			reward.ReLoadImageAtNextGetRequest();
		}
		
	}
}

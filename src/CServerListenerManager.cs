/*
 * Every server call follows one path: an OnTry method builds a WWWForm whose "action" field names
 * the operation, then starts RequestToWWW with an endpoint URL, a result callback and the notifier
 * event as it stands at that moment. RequestToWWW checks reachability and attaches the stored
 * session cookie. It polls until the reply arrives or a deadline passes, then keeps the first
 * "ranch" cookie from Set-Cookie and hands the text to ServerResult. ServerResult parses it into
 * the shared JSONInStream and invokes the notifier. Listeners join through the AddTo methods, and
 * most Remove methods clear the whole event. Start must run before any request, because it sets
 * the callbacks, the URLs and the cookie slot.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

/// <summary>
/// One instance holds every endpoint, every event and the session cookie, and every request
/// coroutine is started on it, so deactivating or destroying its GameObject stops pending requests
/// and their replies never reach a notifier.
/// </summary>
public class CServerListenerManager : MonoBehaviour
{
	/// <summary>
	/// These three are looked up in Start. Before that they are null, so a dialog, wording lookup
	/// or image load that reaches them earlier dereferences null.
	/// </summary>
	private CGameManager _gameManager;
	private CAssetLoadingManager _assetLoadingManager;
	private CLanguageManager _languageManager;

	/// <summary>
	/// Read only once, in Start, to choose between the preprod and the production URL set. Start
	/// runs once per instance, so changing this flag later does not switch servers.
	/// </summary>
	public bool _bUsePreProd;

	/// <summary>
	/// Shared by every reply. ServerResult and ServerGetFriendResult overwrite it before each
	/// notification and pass it by ref, so a handler that assigns to its ref parameter replaces
	/// this field until the next reply arrives.
	/// </summary>
	private JSONInStream _jsonStream;

	/// <summary>
	/// Every URL field is filled in Start. Several of them hold the same endpoint (Initialization,
	/// ClubHouseNotifications, GetMissions and GetMiniGamesVariables all target Mobile_Game, and
	/// User and Logout both target Mobile_User), so the server can tell these requests apart only
	/// by the form's "action" field.
	/// </summary>
	private string _strURLGetHorses;
	private string _strURLShop;
	private string _strURLLogin;
	private string _strURLFacebookLogin;
	private string _strURLInitialization;
	private string _strURLInventory;
	private string _strURLGetCompetitions;
	private string _strURLClubHouseNotifications;
	private string _strURLUser;
	private string _strURLLogout;
	private string _strURLMap;
	private string _strURLGetMissions;
	private string _strURLJackpot;
	private string _strURLRegisterData;
	private string _strURLCreateUserRanch;
	private string _strURLGetMiniGamesVariables;
	private string _strURLUpdateUserMoney;
    private string _strURLRecoverPassword;

	//playserver callback and notifiers to handle server responses
	private DServerResultCallback StandardServerCallback = null;
	/// <summary>
	/// Both callbacks are passed by value into each RequestToWWW call. A request started before
	/// Start assigns them carries a null callback, and invoking it when the reply arrives throws
	/// inside the coroutine.
	/// </summary>
	private DServerGetUserCallback GetUserCallback = null;
	//notifications for resolution
	public bool _bResolutionHD = true;
	
	/// <summary>
	/// RequestImageToWWW2 raises this event without a null check, so at least one handler must be
	/// subscribed before any image download completes.
	/// </summary>
	private event DServerImageNotifier2 DownloadImageNotifier2;
	/// <summary>
	/// Each event below backs one kind of request. RequestToWWW receives the event's current
	/// delegate value when the request starts. A subscriber added after that misses the reply, and
	/// an event with no subscribers is null, so ServerResult logs "nobody to notify" and drops the
	/// reply.
	/// </summary>
	private event DServerSubmitNotifier BuyNotifier;
	private event DServerSubmitNotifier SellNotifier;
	private event DServerSubmitNotifier GetCompetitionsNotifier;
	private event DServerSubmitNotifier GetCompetitionRankingNotifier;
	private event DServerSubmitNotifier GetCompetitionTotalRankingNotifier;
	private event DServerSubmitNotifier GetCompetitionPlayNotifier;
	private event DServerSubmitNotifier UpdateEquipementNotifier;
	private event DServerSubmitNotifier ClubHouseNotifier;
	private event DServerSubmitNotifier UpdateCerealNotifier;
	private event DServerSubmitNotifier FeedHorseNotifier;
	private event DServerSubmitNotifier ComplimentFriendNotifier;
	private event DServerSubmitNotifier SendGiftToFriendNotifier;
	private event DServerSubmitNotifier InviteFriendNotifier;
	private event DServerSubmitNotifier UpdateMapBuildingNotifier;
	private event DServerSubmitNotifier AddBuildingNotifier;
	private event DServerSubmitNotifier GetUserHorseNotifier;
	/// <summary>
	/// This event receives the same get_horses reply as GetUserHorseNotifier. OnTryGetUserHorses
	/// routes to this one when a_bForJackpot is true, so jackpot screens and other screens can ask
	/// for horses without receiving each other's replies.
	/// </summary>
	private event DServerSubmitNotifier GetUserHorseNotifierForJackpot;
	private event DServerSubmitNotifier AskBreedingNotifier;
	private event DServerSubmitNotifier BreedingReponseNotifier;
	private event DServerSubmitNotifier BreedingNotifier;
	private event DServerSubmitNotifier UpgradeBuildingNotifier;
	private event DServerSubmitNotifier RemoveNotificationNotifier;
	private event DServerSubmitNotifier CollectCerealNotifier;
	private event DServerSubmitNotifier CancelActivityNotifier;
	private event DServerSubmitNotifier BuyHorseNotifier;
	private event DServerSubmitNotifier GetMissionsNotifier;
	private event DServerSubmitNotifier FindFriendsNotifier;
	private event DServerSubmitNotifier FindUserNotifier;
	private event DServerSubmitNotifier InviteFriendByMailNotifier;
	private event DServerSubmitNotifier GetWinNotifier;
	private event DServerSubmitNotifier ResetJackpotNotifier;
	private event DServerSubmitNotifier ReplayJackpotNotifier;
	private event DServerSubmitNotifier SellHorseNotifier;
	private event DServerSubmitNotifier SkipMissionNotifier;
	private event DServerSubmitNotifier CreateRanchNotifier;
	private event DServerSubmitNotifier GetBlasonsNotifier;
	private event DServerSubmitNotifier UpdateMailNotifier;
	private event DServerSubmitNotifier UpdatePwdNotifer;
	private event DServerSubmitNotifier LogoutNotifier;
	private event DServerSubmitNotifier GetBeautyHorsesNotifier;
	private event DServerSubmitNotifier BeautyContestPlayNotifier;
	private event DServerSubmitNotifier VoteBeautyNotifier;
	private event DServerSubmitNotifier UpdateFriendshipNotifier;
	private event DServerSubmitNotifier UpdateUserInfosNotifier;
	private event DServerSubmitNotifier UpdateBirthNotifier;
	private event DServerSubmitNotifier UpdateUserMobileTutorialStateNotifier;
	private event DServerSubmitNotifier SkipBuildingNotifier;
	private event DServerSubmitNotifier LoginFBNotifier;
	private event DServerSubmitNotifier RecoverPasswordNotifier;
	private event DServerSubmitNotifier GetCompetitionWinsNotifier;
	private event DServerSubmitNotifier UnlockHorseSlotNotifier;
	/// <summary>
	/// This is the only event of the GetUser delegate type. Its handlers receive the user id that
	/// was requested along with the parsed stream, so a listener can match each reply to the user
	/// it asked for.
	/// </summary>
	private event DServerGetUserNotifier GetUserNotifier;
	private event DServerSubmitNotifier GetMiniGamesInfoNotifier;

	private event DServerSubmitNotifier UpdateUserMoneyNotifier;

	private event DServerSubmitNotifier GetRegisterDataNotifier;
	private event DServerSubmitNotifier LoginNotifier;
	private event DServerSubmitNotifier FacebookLoginNotifier;
	private event DServerSubmitNotifier TransformationNotifier;
	private event DServerSubmitNotifier InitializationNotifier;
	/// <summary>
	/// The "2" events receive the same forms as their unnumbered counterparts, but deliver to
	/// separate events. A reply reaches only the subscribers of the variant that was called, so two
	/// screens can load the same data independently.
	/// </summary>
	private event DServerSubmitNotifier InitializationNotifier2;
	private event DServerSubmitNotifier GetStableNotifier;
	private event DServerSubmitNotifier GetStableNotifier2;
	private event DServerSubmitNotifier GetShopNotifier;
	private event DServerSubmitNotifier GetInventoryNotifier;
	private event DServerSubmitNotifier GetInventoryNotifier2;
	
	//stable notifications
	private event DServerSubmitNotifier LightWalkNotifier;
	/// <summary>
	/// There is one event per stable activity. OnTryUpdateActivity picks one of them by
	/// ActivityType. AddToAllStableNotifiers subscribes a single handler to all thirty-five, and
	/// RemoveFromAllStableNotifiers subtracts it from all of them.
	/// </summary>
	private event DServerSubmitNotifier NormalWalkNotifier;
	private event DServerSubmitNotifier LongWalkNotifier;
	
	private event DServerSubmitNotifier LightMeadowNotifier;
	private event DServerSubmitNotifier NormalMeadowNotifier;
	private event DServerSubmitNotifier LongMeadowNotifier;
	
	private event DServerSubmitNotifier LightStableNotifier;
	private event DServerSubmitNotifier NormalStableNotifier;
	private event DServerSubmitNotifier LongStableNotifier;
	
	private event DServerSubmitNotifier LightSpeedTrainingNotifier;
	private event DServerSubmitNotifier NormalSpeedTrainingNotifier;
	private event DServerSubmitNotifier IntensifSpeedTrainingNotifier;
	
	private event DServerSubmitNotifier LightStaminaTrainingNotifier;
	private event DServerSubmitNotifier NormalStaminaTrainingNotifier;
	private event DServerSubmitNotifier IntensifStaminaTrainingNotifier;
	
	private event DServerSubmitNotifier LightJumpTrainingNotifier;
	private event DServerSubmitNotifier NormalJumpTrainingNotifier;
	private event DServerSubmitNotifier IntensifJumpTrainingNotifier;
	
	private event DServerSubmitNotifier LightDressageTrainingNotifier;
	private event DServerSubmitNotifier NormalDressageTrainingNotifier;
	private event DServerSubmitNotifier IntensifDressageTrainingNotifier;
	
	private event DServerSubmitNotifier CleaningNotifier;
	private event DServerSubmitNotifier BrushingNotifier;
	
	private event DServerSubmitNotifier LightSpeedLessonsNotifier;
	private event DServerSubmitNotifier NormalSpeedLessonsNotifier;
	private event DServerSubmitNotifier HardSpeedLessonsNotifier;
	
	private event DServerSubmitNotifier LightStaminaLessonsNotifier;
	private event DServerSubmitNotifier NormalStaminaLessonsNotifier;
	private event DServerSubmitNotifier HardStaminaLessonsNotifier;
	
	private event DServerSubmitNotifier LightJumpLessonsNotifier;
	private event DServerSubmitNotifier NormalJumpLessonsNotifier;
	private event DServerSubmitNotifier HardJumpLessonsNotifier;
	
	private event DServerSubmitNotifier LightDressageLessonsNotifier;
	private event DServerSubmitNotifier NormalDressageLessonsNotifier;
	private event DServerSubmitNotifier HardDressageLessonsNotifier;

	/// <summary>
	/// Returns the public flag as set in the Inspector or by other code. It defaults to true, and
	/// nothing in this class changes it.
	/// </summary>
	public bool IsUsingHD()
	{
		return _bResolutionHD;
	}

	/// <summary>
	/// Writes the cached game manager into the caller's variable. Before Start has run, that value
	/// is null.
	/// </summary>
	public void GetGameManager(ref CGameManager a_rGameManager)
	{
		a_rGameManager = _gameManager;
	}

	/// <summary>
	/// Subscribes a_DFunction itself to each of the thirty-five events, so one handler receives
	/// every activity reply and RemoveFromAllStableNotifiers takes it off again. Calling this twice
	/// subscribes twice, and the handler then runs twice per reply.
	/// </summary>
	public void AddToAllStableNotifiers(DServerSubmitNotifier a_DFunction)
	{
		LightWalkNotifier += a_DFunction;
		NormalWalkNotifier += a_DFunction;
		LongWalkNotifier += a_DFunction;
		LightMeadowNotifier += a_DFunction;
		NormalMeadowNotifier += a_DFunction;
		LongMeadowNotifier += a_DFunction;
		LightStableNotifier += a_DFunction;
		NormalStableNotifier += a_DFunction;
		LongStableNotifier += a_DFunction;
		LightSpeedTrainingNotifier += a_DFunction;
		NormalSpeedTrainingNotifier += a_DFunction;
		IntensifSpeedTrainingNotifier += a_DFunction;
		LightStaminaTrainingNotifier += a_DFunction;
		NormalStaminaTrainingNotifier += a_DFunction;
		IntensifStaminaTrainingNotifier += a_DFunction;
		LightJumpTrainingNotifier += a_DFunction;
		NormalJumpTrainingNotifier += a_DFunction;
		IntensifJumpTrainingNotifier += a_DFunction;
		LightDressageTrainingNotifier += a_DFunction;
		NormalDressageTrainingNotifier += a_DFunction;
		IntensifDressageTrainingNotifier += a_DFunction;
		CleaningNotifier += a_DFunction;
		BrushingNotifier += a_DFunction;
		LightSpeedLessonsNotifier += a_DFunction;
		NormalSpeedLessonsNotifier += a_DFunction;
		HardSpeedLessonsNotifier += a_DFunction;
		LightStaminaLessonsNotifier += a_DFunction;
		NormalStaminaLessonsNotifier += a_DFunction;
		HardStaminaLessonsNotifier += a_DFunction;
		LightJumpLessonsNotifier += a_DFunction;
		NormalJumpLessonsNotifier += a_DFunction;
		HardJumpLessonsNotifier += a_DFunction;
		LightDressageLessonsNotifier += a_DFunction;
		NormalDressageLessonsNotifier += a_DFunction;
		HardDressageLessonsNotifier += a_DFunction;
	}
	/// <summary>
	/// Subtracts a_DFunction from each of the thirty-five events using the usual delegate-equality
	/// match. Unlike most single-event Remove methods here, it does not set the events to null, so
	/// other subscribers stay attached.
	/// </summary>
	public void RemoveFromAllStableNotifiers(DServerSubmitNotifier a_DFunction)
	{
		LightWalkNotifier -= a_DFunction;
		NormalWalkNotifier -= a_DFunction;
		LongWalkNotifier -= a_DFunction;
		LightMeadowNotifier -= a_DFunction;
		NormalMeadowNotifier -= a_DFunction;
		LongMeadowNotifier -= a_DFunction;
		LightStableNotifier -= a_DFunction;
		NormalStableNotifier -= a_DFunction;
		LongStableNotifier -= a_DFunction;
		LightSpeedTrainingNotifier -= a_DFunction;
		NormalSpeedTrainingNotifier -= a_DFunction;
		IntensifSpeedTrainingNotifier -= a_DFunction;
		LightStaminaTrainingNotifier -= a_DFunction;
		NormalStaminaTrainingNotifier -= a_DFunction;
		IntensifStaminaTrainingNotifier -= a_DFunction;
		LightJumpTrainingNotifier -= a_DFunction;
		NormalJumpTrainingNotifier -= a_DFunction;
		IntensifJumpTrainingNotifier -= a_DFunction;
		LightDressageTrainingNotifier -= a_DFunction;
		NormalDressageTrainingNotifier -= a_DFunction;
		IntensifDressageTrainingNotifier -= a_DFunction;
		CleaningNotifier -= a_DFunction;
		BrushingNotifier -= a_DFunction;
		LightSpeedLessonsNotifier -= a_DFunction;
		NormalSpeedLessonsNotifier -= a_DFunction;
		HardSpeedLessonsNotifier -= a_DFunction;
		LightStaminaLessonsNotifier -= a_DFunction;
		NormalStaminaLessonsNotifier -= a_DFunction;
		HardStaminaLessonsNotifier -= a_DFunction;
		LightJumpLessonsNotifier -= a_DFunction;
		NormalJumpLessonsNotifier -= a_DFunction;
		HardJumpLessonsNotifier -= a_DFunction;
		LightDressageLessonsNotifier -= a_DFunction;
		NormalDressageLessonsNotifier -= a_DFunction;
		HardDressageLessonsNotifier -= a_DFunction;
	}

	//AddToNotifiers can be used by other classes to get data from the server
	public void AddToDownloadImageNotifier2(DServerImageNotifier2 a_DFunction)
	{
		// Subscribes a_DFunction itself, so RemoveFromImageDownloadNotifier2 takes it off. Most
		// AddTo methods that follow subscribe a new delegate built from a_DFunction.Invoke, which
		// their Remove clears with the whole event. Each call adds another entry, so a handler
		// added twice is called twice per reply.
		DownloadImageNotifier2 += a_DFunction;
	}	
	public void AddToBuyNotifier(DServerSubmitNotifier a_DFunction)
	{
		BuyNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
	public void AddToSellNotifier(DServerSubmitNotifier a_DFunction)
	{
		SellNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
	public void AddToLoginNotifier(DServerSubmitNotifier a_DFunction)
	{
		// LoginNotifier receives the reply to OnTryLogin. By the time that reply is parsed,
		// RequestToWWW has already stored any "ranch" cookie from it, so a handler can start
		// further requests at once and they carry the new session.
		LoginNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
    public void AddToFacebookLoginNotifier(DServerSubmitNotifier a_DFunction)
    {
        // FacebookLoginNotifier receives the reply to OnTryFacebookLogin. The handler is copied
        // into the request when OnTryFacebookLogin reaches its StartCoroutine call, so it has to
        // be subscribed before the 3-second delay in that method ends.
        FacebookLoginNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
    }
    
	public void AddToTransformationNotifier(DServerSubmitNotifier a_DFunction)
	{
		TransformationNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
	
	public void AddToInitializationNotifier(DServerSubmitNotifier a_DFunction)
	{
		InitializationNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
	
	public void AddToGetStableNotifier(DServerSubmitNotifier a_dFunction)
	{
		GetStableNotifier += new DServerSubmitNotifier(a_dFunction.Invoke);
	}
	
	public void AddToGetShopNotifier(DServerSubmitNotifier a_dFunction)
	{
		GetShopNotifier += new DServerSubmitNotifier(a_dFunction.Invoke);
	}
	
	public void AddToGetInventoryNotifier(DServerSubmitNotifier a_dFunction)
	{
		GetInventoryNotifier += new DServerSubmitNotifier(a_dFunction.Invoke);
	}
	
	public void AddToGetCompetitionsNotifier(DServerSubmitNotifier a_DFunction)
	{
		GetCompetitionsNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
	
	public void AddToGetCompetitionRankingNotifier(DServerSubmitNotifier a_DFunction)
	{
		GetCompetitionRankingNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
	
	public void AddToGetCompetitionTotalRankingNotifier(DServerSubmitNotifier a_DFunction)
	{
		GetCompetitionTotalRankingNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
	
	public void AddToGetCompetitionPlayNotifier(DServerSubmitNotifier a_DFunction)
	{
		GetCompetitionPlayNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
	
	public void AddToUpdateEquipementNotifier(DServerSubmitNotifier a_DFunction)
	{
		UpdateEquipementNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
	
	public void AddToClubHouseNotifier(DServerSubmitNotifier a_DFunction)
	{
		ClubHouseNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
	
	public void AddToUpdateCerealNotifier(DServerSubmitNotifier a_DFunction)
	{
		UpdateCerealNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}

	public void AddToFeedHorseNotifier(DServerSubmitNotifier a_DFunction)
	{
		FeedHorseNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}

	/// <summary>
	/// Uses the GetUser delegate type. Handlers also receive the user id string that OnTryGetUser
	/// sent, which RequestToWWW carries through unchanged.
	/// </summary>
	public void AddToGetUserNotifier(DServerGetUserNotifier a_DFunction)
	{
		GetUserNotifier += new DServerGetUserNotifier(a_DFunction.Invoke);
	}
	
	public void AddToComplimentFriendNotifier(DServerSubmitNotifier a_DFunction)
	{
		ComplimentFriendNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
	
	public void AddToSendGiftToFriendNotifier(DServerSubmitNotifier a_DFunction)
	{
		SendGiftToFriendNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}

	public void AddToInviteFriendNotifier(DServerSubmitNotifier a_DFunction)
	{
		InviteFriendNotifier += a_DFunction;
	}
	
	public void AddToUpdateMapBuildingNotifier(DServerSubmitNotifier a_DFunction)
	{
		UpdateMapBuildingNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
	
	public void AddToAddBuildingNotifier(DServerSubmitNotifier a_DFunction)
	{
		AddBuildingNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
	
	public void AddToGetUserHorseNotifier(DServerSubmitNotifier a_DFunction)
	{
		GetUserHorseNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
	
	public void AddToAskBreedingNotifier(DServerSubmitNotifier a_DFunction)
	{
		AskBreedingNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
	
	public void AddToUpgradeBuildingNotifier(DServerSubmitNotifier a_DFunction)
	{
		UpgradeBuildingNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
	
	public void AddToRemoveNotificationNotifier(DServerSubmitNotifier a_DFunction)
	{
		RemoveNotificationNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
	
	public void AddToCollectCerealNotifier(DServerSubmitNotifier a_DFunction)
	{
		CollectCerealNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
	
	public void AddToCancelActivityNotifier(DServerSubmitNotifier a_DFunction)
	{
		CancelActivityNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
	
	public void AddToBuyHorseNotifier(DServerSubmitNotifier a_DFunction)
	{
		BuyHorseNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
	
	public void AddToGetMissionsNotifier(DServerSubmitNotifier a_DFunction)
	{
		GetMissionsNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
	
	public void AddToFindFriendsNotifier(DServerSubmitNotifier a_DFunction)
	{
		FindFriendsNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
	
	public void AddToFindUserNotifier(DServerSubmitNotifier a_DFunction)
	{
		FindUserNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
	
	public void AddToInviteFriendByMailNotifier(DServerSubmitNotifier a_DFunction)
	{
		InviteFriendByMailNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
	
	public void AddToGetWinNotifier(DServerSubmitNotifier a_DFunction)
	{
		GetWinNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
	
	public void AddToResetJackpotNotifier(DServerSubmitNotifier a_DFunction)
	{
		ResetJackpotNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
	
	/// <summary>
	/// Subscribes to ReplayJackpotNotifier, which receives the reply to OnTryReplayJackpot.
	/// </summary>
	public void AddGetReplayJackpotNotifier(DServerSubmitNotifier a_DFunction)
	{
		ReplayJackpotNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
	
	public void AddToSellHorseNotifier(DServerSubmitNotifier a_DFunction)
	{
		SellHorseNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
	
	public void AddToSkipMissionNotifier(DServerSubmitNotifier a_DFunction)
	{
		SkipMissionNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
	
	public void AddToCreateRanchNotifier(DServerSubmitNotifier a_DFunction)
	{
		CreateRanchNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
	
	public void AddToGetBlasonsNotifier(DServerSubmitNotifier a_DFunction)
	{
		GetBlasonsNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
	
	public void AddToUpdateMailNotifier(DServerSubmitNotifier a_DFunction)
	{
		UpdateMailNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
	
	
	public void AddToUpdatePwdNotifer(DServerSubmitNotifier a_DFunction)
	{
		UpdatePwdNotifer += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
	
	public void AddToGetRegisterDataNotifier(DServerSubmitNotifier a_DFunction)
	{
		GetRegisterDataNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}

	public void AddToGetMiniGamesInfoNotifier(DServerSubmitNotifier a_DFunction)
	{
		GetMiniGamesInfoNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}

	public void AddToUpdateUserMoneyNotifier(DServerSubmitNotifier a_DFunction)
	{
		UpdateUserMoneyNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}

	public void AddToLogoutNotifier(DServerSubmitNotifier a_DFunction)
	{
		LogoutNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
	
	public void AddToGetBeautyHorsesNotifier(DServerSubmitNotifier a_DFunction)
	{
		GetBeautyHorsesNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
	
	public void AddToUpdateFriendshipNotifier(DServerSubmitNotifier a_DFunction)
	{
		UpdateFriendshipNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}

	/// <summary>
	/// Feeds UpdateUserInfosNotifier, which receives the reply to OnTryUpdateUserInfos.
	/// </summary>
	public void AddUpdateUserInfosNotifier(DServerSubmitNotifier a_DFunction)
	{
		UpdateUserInfosNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
    public void AddUpdateUserMobileTutorialStateNotifier(DServerSubmitNotifier a_DFunction)
    {
        UpdateUserMobileTutorialStateNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
    }
	
	public void AddToBeautyContestPlayNotifier(DServerSubmitNotifier a_DFunction)
	{
		BeautyContestPlayNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
	
	public void AddToVoteBeautyNotifier(DServerSubmitNotifier a_DFunction)
	{
		VoteBeautyNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
	
	public void AddToBreedingReponseNotifier(DServerSubmitNotifier a_DFunction)
	{
		BreedingReponseNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
	
	public void AddToSkipBuildingNotifier(DServerSubmitNotifier a_DFunction)
	{
		SkipBuildingNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}

	public void AddToLoginFBNotifier(DServerSubmitNotifier a_DFunction)
	{
		LoginFBNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
	
	public void AddToRecoverPasswordNotifier(DServerSubmitNotifier a_DFunction)
	{
		RecoverPasswordNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
	
	public void AddToBreedingNotifier(DServerSubmitNotifier a_DFunction)
	{
		BreedingNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}

	public void AddToGetCompetitionWinsNotifier(DServerSubmitNotifier a_DFunction)
	{
		GetCompetitionWinsNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
	public void AddToGetUserHorseNotifierForJackpot(DServerSubmitNotifier a_DFunction)
	{
		GetUserHorseNotifierForJackpot += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
	
	public void AddToInitializationNotifier2(DServerSubmitNotifier a_DFunction)
	{
		InitializationNotifier2 += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
	
	/// <summary>
	/// Feeds GetInventoryNotifier2, which receives the reply to OnTryGetInventory2 only.
	/// </summary>
	public void AddToGetInventory2(DServerSubmitNotifier a_DFunction)
	{
		GetInventoryNotifier2 += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
	
	public void AddToGetStableNotifier2(DServerSubmitNotifier a_DFunction)
	{
		GetStableNotifier2 += new DServerSubmitNotifier(a_DFunction.Invoke);
	}

	public void AddToUnlockHorseSlotNotifier(DServerSubmitNotifier a_DFunction)
	{
		UnlockHorseSlotNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
	
	public void AddToUpdateBirthNotifier(DServerSubmitNotifier a_DFunction)
	{
		UpdateBirthNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}

	/// <summary>
	/// Subtracts a_DFunction and then assigns null, so the event loses every subscriber, not only
	/// the one passed. The Remove methods that follow use the same two steps, and any other
	/// listener on the same event has to subscribe again.
	/// </summary>
	public void RemoveFromUpdateBirthNotifier(DServerSubmitNotifier a_DFunction)
	{
		UpdateBirthNotifier -= a_DFunction;
		UpdateBirthNotifier = null;
	}

	public void RemoveFromUnlockHorseSlotNotifier(DServerSubmitNotifier a_DFunction)
	{
		UnlockHorseSlotNotifier -= a_DFunction;
		UnlockHorseSlotNotifier = null;
	}

	public void RemoveFromGetStableNotifier2(DServerSubmitNotifier a_DFunction)
	{
		GetStableNotifier2 -= a_DFunction;
		GetStableNotifier2 = null;
	}

	public void RemoveFromGetInventoryNotifier2(DServerSubmitNotifier a_DFunction)
	{
		GetInventoryNotifier2 -= a_DFunction;
		GetInventoryNotifier2 = null;
	}

	public void RemoveFromInitializationNotifier2(DServerSubmitNotifier a_DFunction)
	{
		InitializationNotifier2 -= a_DFunction;
		InitializationNotifier2 = null;
	}

	public void RemoveFromGetUserHorseNotifierForJackpot(DServerSubmitNotifier a_DFunction)
	{
		GetUserHorseNotifierForJackpot -= a_DFunction;
		GetUserHorseNotifierForJackpot = null;
	}

	public void RemoveFromGetCompetitionWinsNotifier(DServerSubmitNotifier a_DFunction)
	{
		GetCompetitionWinsNotifier -= a_DFunction;
		GetCompetitionWinsNotifier = null;
	}
	
	public void RemoveFromBreedingNotifier(DServerSubmitNotifier a_DFunction)
	{
		BreedingNotifier -= a_DFunction;
		BreedingNotifier = null;
	}
	
	public void RemoveFromRecoverPasswordNotifier(DServerSubmitNotifier a_DFunction)
	{
		RecoverPasswordNotifier -= a_DFunction;
		RecoverPasswordNotifier = null;
	}
	
	public void RemoveFromLoginFBNotifier(DServerSubmitNotifier a_DFunction)
	{
		LoginFBNotifier -= a_DFunction;
		LoginFBNotifier = null;
	}

	public void RemoveFromSkipBuildingNotifier(DServerSubmitNotifier a_DFunction)
	{
		SkipBuildingNotifier -= a_DFunction;
		SkipBuildingNotifier = null;
	}
	
	public void RemoveFromBreedingReponseNotifier(DServerSubmitNotifier a_DFunction)
	{
		BreedingReponseNotifier -= a_DFunction;
		BreedingReponseNotifier = null;
	}
	
	public void RemoveFromVoteBeautyNotifier(DServerSubmitNotifier a_DFunction)
	{
		VoteBeautyNotifier -= a_DFunction;
		VoteBeautyNotifier = null;
	}

	public void RemoveFromBeautyContestPlayNotifier(DServerSubmitNotifier a_DFunction)
	{
		BeautyContestPlayNotifier -= a_DFunction;
		BeautyContestPlayNotifier = null;
	}

	public void RemoveUpdateUserInfosNotifier(DServerSubmitNotifier a_DFunction)
	{
		UpdateUserInfosNotifier -= a_DFunction;
		UpdateUserInfosNotifier = null;
	}

	public void RemoveUpdateUserMobileTutorialStateNotifier(DServerSubmitNotifier a_DFunction)
    {
		UpdateUserMobileTutorialStateNotifier -= a_DFunction;
		UpdateUserMobileTutorialStateNotifier = null;
	}

	public void RemoveFromUpdateFriendshipNotifier(DServerSubmitNotifier a_DFunction)
	{
		UpdateFriendshipNotifier -= a_DFunction;
		UpdateFriendshipNotifier = null;
	}
	
	public void RemoveFromGetBeautyHorsesNotifier(DServerSubmitNotifier a_DFunction)
	{
		GetBeautyHorsesNotifier -= a_DFunction;
		GetBeautyHorsesNotifier = null;
	}

	public void RemoveFromLogoutNotifier(DServerSubmitNotifier a_DFunction)
	{
		LogoutNotifier -= a_DFunction;
		LogoutNotifier = null;
	}
	
	public void RemoveFromGetMiniGamesInfoNotifier(DServerSubmitNotifier a_DFunction)
	{
		GetMiniGamesInfoNotifier -= a_DFunction;
		GetMiniGamesInfoNotifier = null;
	}
	
	public void RemoveFromUpdateUserMoneyNotifier(DServerSubmitNotifier a_DFunction)
	{
		UpdateUserMoneyNotifier -= a_DFunction;
		UpdateUserMoneyNotifier = null;
	}
	
	public void RemoveFromGetRegisterDataNotifier(DServerSubmitNotifier a_DFunction)
	{
		GetRegisterDataNotifier -= a_DFunction;
		GetRegisterDataNotifier = null;
	}
	
	public void RemoveFromUpdatePwdNotifer(DServerSubmitNotifier a_DFunction)
	{
		UpdatePwdNotifer -= a_DFunction;
		UpdatePwdNotifer = null;
	}
	
	public void RemoveFromUpdateMailNotifier(DServerSubmitNotifier a_DFunction)
	{
		UpdateMailNotifier -= a_DFunction;
		UpdateMailNotifier = null;
	}
	
	public void RemoveFromGetBlasonsNotifier(DServerSubmitNotifier a_DFunction)
	{
		GetBlasonsNotifier -= a_DFunction;
		GetBlasonsNotifier = null;
	}
	
	public void RemoveFromCreateRanchNotifier(DServerSubmitNotifier a_DFunction)
	{
		CreateRanchNotifier -= a_DFunction;
		CreateRanchNotifier = null;
	}
	
	public void RemoveFromSkipMissionNotifier(DServerSubmitNotifier a_DFunction)
	{
		SkipMissionNotifier -= a_DFunction;
		SkipMissionNotifier = null;
	}
	
	public void RemoveFromSellHorseNotifier(DServerSubmitNotifier a_DFunction)
	{
		SellHorseNotifier -= a_DFunction;
		SellHorseNotifier = null;
	}
	
	public void RemoveFromReplayJackpotNotifier(DServerSubmitNotifier a_DFunction)
	{
		ReplayJackpotNotifier -= a_DFunction;
		ReplayJackpotNotifier = null;
	}
	
	public void RemoveFromResetJackpotNotifier(DServerSubmitNotifier a_DFunction)
	{
		ResetJackpotNotifier -= a_DFunction;
		ResetJackpotNotifier = null;
	}
	
	public void RemoveFromGetWinNotifier(DServerSubmitNotifier a_DFunction)
	{
		GetWinNotifier -= a_DFunction;
		GetWinNotifier = null;
	}
	
	public void RemoveFromInviteFriendByMailNotifier(DServerSubmitNotifier a_DFunction)
	{
		InviteFriendByMailNotifier -= a_DFunction;
		InviteFriendByMailNotifier = null;
	}
	
	public void RemoveFromFindUserNotifier(DServerSubmitNotifier a_DFunction)
	{
		FindUserNotifier -= a_DFunction;
		FindUserNotifier = null;
	}
	
	public void RemoveFromFindFriendsNotifier(DServerSubmitNotifier a_DFunction)
	{
		FindFriendsNotifier -= a_DFunction;
		FindFriendsNotifier = null;
	}
	
	public void RemoveFromGetMissionsNotifier(DServerSubmitNotifier a_DFunction)
	{
		GetMissionsNotifier -= a_DFunction;
		GetMissionsNotifier = null;
	}
	
	public void RemoveFromBuyHorseNotifier(DServerSubmitNotifier a_DFunction)
	{
		BuyHorseNotifier -= a_DFunction;
		BuyHorseNotifier = null;
	}
	
	public void RemoveFromCancelActivityNotifier(DServerSubmitNotifier a_DFunction)
	{
		CancelActivityNotifier -= a_DFunction;
		CancelActivityNotifier = null;
	}
	
	public void RemoveFromCollectCerealNotifier(DServerSubmitNotifier a_DFunction)
	{
		CollectCerealNotifier -= a_DFunction;
		CollectCerealNotifier = null;
	}
	
	public void RemoveFromRemoveNotificationNotifier(DServerSubmitNotifier a_DFunction)
	{
		RemoveNotificationNotifier -= a_DFunction;
		RemoveNotificationNotifier = null;
	}
	
	public void RemoveFromUpgradeBuildingNotifier(DServerSubmitNotifier a_DFunction)
	{
		UpgradeBuildingNotifier -= a_DFunction;
		UpgradeBuildingNotifier = null;
	}
	
	public void RemoveFromAskBreedingNotifier(DServerSubmitNotifier a_DFunction)
	{
		AskBreedingNotifier -= a_DFunction;
		AskBreedingNotifier = null;
	}
	
	public void RemoveFromGetUserHorseNotifier(DServerSubmitNotifier a_DFunction)
	{
		GetUserHorseNotifier -= a_DFunction;
		GetUserHorseNotifier = null;
	}
	
	public void RemoveFromUpdateMapBuildingNotifier(DServerSubmitNotifier a_DFunction)
	{
		UpdateMapBuildingNotifier -= a_DFunction;
		UpdateMapBuildingNotifier = null;
	}
	
	public void RemoveFromAddBuildingNotifier(DServerSubmitNotifier a_DFunction)
	{
		AddBuildingNotifier -= a_DFunction;
		AddBuildingNotifier = null;
	}

	/// <summary>
	/// This Remove does not assign null afterwards, so other subscribers keep receiving invite
	/// replies.
	/// </summary>
	public void RemoveFromInviteFriendNotifier(DServerSubmitNotifier a_DFunction)
	{
		InviteFriendNotifier -= a_DFunction;
	}
		
	public void RemoveFromSendGiftToFriendNotifier(DServerSubmitNotifier a_DFunction)
	{
		SendGiftToFriendNotifier -= a_DFunction;
		SendGiftToFriendNotifier = null;
	}
	
	public void RemoveFromComplimentFriendNotifier(DServerSubmitNotifier a_DFunction)
	{
		ComplimentFriendNotifier -= a_DFunction;
		ComplimentFriendNotifier = null;
	}
	
	/// <summary>
	/// Clears every GetUser subscriber, not only a_DFunction. A later OnTryGetUser reply then
	/// reaches ServerGetFriendResult with a null notifier.
	/// </summary>
	public void RemoveFromGetUserNotifier(DServerGetUserNotifier a_DFunction)
	{
		GetUserNotifier -= a_DFunction;
		GetUserNotifier = null;
	}
	
	public void RemoveFromFeedHorseNotifier(DServerSubmitNotifier a_DFunction)
	{
		FeedHorseNotifier -= a_DFunction;
		FeedHorseNotifier = null;
	}
	
	public void RemoveFromUpdateCerealNotifier(DServerSubmitNotifier a_DFunction)
	{
		UpdateCerealNotifier -= a_DFunction;
		UpdateCerealNotifier = null;
	}
	
	public void RemoveFromClubHouseNotifier(DServerSubmitNotifier a_DFunction)
	{
		ClubHouseNotifier -= a_DFunction;
		ClubHouseNotifier = null;
	}
	
	public void RemoveFromUpdateEquipementNotifier(DServerSubmitNotifier a_DFunction)
	{
		UpdateEquipementNotifier -= a_DFunction;
		UpdateEquipementNotifier = null;
	}
	
	public void RemoveFromGetCompetitionTotalRankingNotifier(DServerSubmitNotifier a_DFunction)
	{
		GetCompetitionTotalRankingNotifier -= a_DFunction;
		GetCompetitionTotalRankingNotifier = null;
	}
	
	public void RemoveFromGetCompetitionPlayNotifier(DServerSubmitNotifier a_DFunction)
	{
		GetCompetitionPlayNotifier -= a_DFunction;
		GetCompetitionPlayNotifier = null;
	}
	
	public void RemoveFromGetCompetitionRankingNotifier(DServerSubmitNotifier a_DFunction)
	{
		GetCompetitionRankingNotifier -= a_DFunction;
		GetCompetitionRankingNotifier = null;
	}
	
	public void RemoveFromGetCompetitionsNotifier(DServerSubmitNotifier a_DFunction)
	{
		GetCompetitionsNotifier -= a_DFunction;
		GetCompetitionsNotifier = null;
	}
	
	/// <summary>
	/// This Remove does not assign null. If the last handler goes, however, the event is null, and
	/// the next finished download throws in RequestImageToWWW2.
	/// </summary>
	public void RemoveFromImageDownloadNotifier2(DServerImageNotifier2 a_DFunction)
	{
		DownloadImageNotifier2 -= a_DFunction;
	}
	
	public void RemoveFromBuyNotifier(DServerSubmitNotifier a_DFunction)
	{
		BuyNotifier -= a_DFunction;
		BuyNotifier = null;
	}
	
	public void RemoveFromSellNotifier(DServerSubmitNotifier a_DFunction)
	{
		SellNotifier -= a_DFunction;
		SellNotifier = null;
	}
	
	public void RemoveFromTransformationNotifier(DServerSubmitNotifier a_dFunction)
	{
		TransformationNotifier -= a_dFunction;
		TransformationNotifier = null;
	}
	
	public void RemoveFromInitializationNotifier(DServerSubmitNotifier a_dFunction)
	{
		InitializationNotifier -= a_dFunction;
		InitializationNotifier = null;
	}
	
	public void RemoveFromLoginNotifier(DServerSubmitNotifier a_DFunction)
	{
		LoginNotifier -= a_DFunction;
		LoginNotifier = null;
	}
    
    public void RemoveFromFacebookLoginNotifier(DServerSubmitNotifier a_DFunction)
    {
        FacebookLoginNotifier -= a_DFunction;
        FacebookLoginNotifier = null;
    }
    
	public void RemoveFromGetStableNotifier(DServerSubmitNotifier a_DFunction)
	{
		GetStableNotifier -= a_DFunction;
		GetStableNotifier = null;
	}
	
	public void RemoveFromGetShopNotifier(DServerSubmitNotifier a_DFunction)
	{
		GetShopNotifier -= a_DFunction;
		GetShopNotifier = null;
	}
	
	public void RemoveFromGetInventoryNotifier(DServerSubmitNotifier a_DFunction)
	{
		GetInventoryNotifier -= a_DFunction;
		GetInventoryNotifier = null;
	}
	
	/// <summary>
	/// The AddTo methods for single stable activities add to one event each. Each is named for the
	/// event it feeds.
	/// </summary>
	public void AddToLightWalkNotifier(DServerSubmitNotifier a_DFunction)
	{
		LightWalkNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}

	/// <summary>
	/// Returns a snapshot of LightWalkNotifier: null when nothing is subscribed. Handlers added
	/// after this call are not in the returned delegate.
	/// </summary>
	public DServerSubmitNotifier GetLightWalkNotifier()
	{
		return LightWalkNotifier;
	}
	
	public void AddToNormalWalkNotifier(DServerSubmitNotifier a_DFunction)
	{
		NormalWalkNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
	
	public void AddToLongWalkNotifier(DServerSubmitNotifier a_DFunction)
	{
		LongWalkNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
	
	public void AddToLightMeadowNotifier(DServerSubmitNotifier a_DFunction)
	{
		LightMeadowNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
	
	public void AddToNormalMeadowNotifier(DServerSubmitNotifier a_DFunction)
	{
		NormalMeadowNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
	
	public void AddToLongMeadowNotifier(DServerSubmitNotifier a_DFunction)
	{
		LongMeadowNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
	
	public void AddToLightStableNotifier(DServerSubmitNotifier a_DFunction)
	{
		LightStableNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
	
	public void AddToNormalStableNotifier(DServerSubmitNotifier a_DFunction)
	{
		NormalStableNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
	
	public void AddToLongStableNotifier(DServerSubmitNotifier a_DFunction)
	{
		LongStableNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
	
	public void AddToLightSpeedTrainingNotifier(DServerSubmitNotifier a_DFunction)
	{
		LightSpeedTrainingNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
	
	public void AddToNormalSpeedTrainingNotifier(DServerSubmitNotifier a_DFunction)
	{
		NormalSpeedTrainingNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
	
	/// <summary>
	/// Feeds IntensifSpeedTrainingNotifier, which OnTryUpdateActivity selects for
	/// ActivityType.IntensifSpeedTraining.
	/// </summary>
	public void AddToIntensifSpeedTrainingNotifier(DServerSubmitNotifier a_DFunction)
	{
		IntensifSpeedTrainingNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
	
	/// <summary>
	/// This method and the next two feed the Stamina training events, which OnTryUpdateActivity
	/// selects for the Light, Normal and Intensif StaminaTraining activity types.
	/// </summary>
	public void AddToLightStaminaTrainingNotifier(DServerSubmitNotifier a_DFunction)
	{
		LightStaminaTrainingNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
	
	public void AddToNormalStaminaTrainingNotifier(DServerSubmitNotifier a_DFunction)
	{
		NormalStaminaTrainingNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
	
	public void AddToIntensifStaminaTrainingNotifier(DServerSubmitNotifier a_DFunction)
	{
		IntensifStaminaTrainingNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
	
	public void AddToLightJumpTrainingNotifier(DServerSubmitNotifier a_DFunction)
	{
		LightJumpTrainingNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
	
	public void AddToNormalJumpTrainingNotifier(DServerSubmitNotifier a_DFunction)
	{
		NormalJumpTrainingNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
	
	public void AddToIntensifJumpTrainingNotifier(DServerSubmitNotifier a_DFunction)
	{
		IntensifJumpTrainingNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
	
	/// <summary>
	/// These three feed the Dressage training events. OnTryUpdateActivity selects them for the
	/// LightTrainingTraining, NormalTrainingTraining and IntensifTrainingTraining activity types.
	/// </summary>
	public void AddToLightDressageTrainingNotifier(DServerSubmitNotifier a_DFunction)
	{
		LightDressageTrainingNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
	
	public void AddToNormalDressageTrainingNotifier(DServerSubmitNotifier a_DFunction)
	{
		NormalDressageTrainingNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
	
	public void AddToIntensifDressageTrainingNotifier(DServerSubmitNotifier a_DFunction)
	{
		IntensifDressageTrainingNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
	
	/// <summary>
	/// Feeds CleaningNotifier, which OnTryUpdateActivity selects for ActivityType.Cleaining.
	/// </summary>
	public void AddToCleaningNotifier(DServerSubmitNotifier a_DFunction)
	{
		CleaningNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
	
	public void AddToBrushingNotifier(DServerSubmitNotifier a_DFunction)
	{
		BrushingNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
	
	/// <summary>
	/// This method and the next two feed LightSpeedLessonsNotifier, NormalSpeedLessonsNotifier and
	/// HardSpeedLessonsNotifier, in that order.
	/// </summary>
	public void AddToLightSpeedLessonsNotifier(DServerSubmitNotifier a_DFunction)
	{
		LightSpeedLessonsNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
	
	public void AddToNormalSpeedLessonsNotifier(DServerSubmitNotifier a_DFunction)
	{
		NormalSpeedLessonsNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
	
	public void AddToHardSpeedLessonsNotifier(DServerSubmitNotifier a_DFunction)
	{
		HardSpeedLessonsNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
	
	/// <summary>
	/// Feeds LightStaminaLessonsNotifier. The two methods after it feed
	/// NormalStaminaLessonsNotifier and HardStaminaLessonsNotifier.
	/// </summary>
	public void AddToLightStaminaLessonsNotifier(DServerSubmitNotifier a_DFunction)
	{
		LightStaminaLessonsNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
	
	public void AddToNormalStaminaLessonsNotifier(DServerSubmitNotifier a_DFunction)
	{
		NormalStaminaLessonsNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
	
	public void AddToHardStaminaLessonsNotifier(DServerSubmitNotifier a_DFunction)
	{
		HardStaminaLessonsNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
	
	/// <summary>
	/// This method and the next two feed the Light, Normal and Hard jump lesson events.
	/// </summary>
	public void AddToLightJumpLessonsNotifier(DServerSubmitNotifier a_DFunction)
	{
		LightJumpLessonsNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
	
	public void AddToNormalJumpLessonsNotifier(DServerSubmitNotifier a_DFunction)
	{
		NormalJumpLessonsNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
	
	public void AddToHardJumpLessonsNotifier(DServerSubmitNotifier a_DFunction)
	{
		HardJumpLessonsNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
	
	/// <summary>
	/// This method and the next two feed the Dressage lesson events. OnTryUpdateActivity selects
	/// them for the Light, Normal and Hard TrainingLessons activity types.
	/// </summary>
	public void AddToLightDressageLessonsNotifier(DServerSubmitNotifier a_DFunction)
	{
		LightDressageLessonsNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
	
	public void AddToNormalDressageLessonsNotifier(DServerSubmitNotifier a_DFunction)
	{
		NormalDressageLessonsNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}
	
	public void AddToHardDressageLessonsNotifier(DServerSubmitNotifier a_DFunction)
	{
		HardDressageLessonsNotifier += new DServerSubmitNotifier(a_DFunction.Invoke);
	}

//------------------------------------------------------------------
//		Monobehaviour functions
//------------------------------------------------------------------
	//Awake is launched first when the empty game object "_server_manager" is loaded, DontDestroy makes sure it stays alive the whole time
	
	void Awake()
	{
		// Keeps this manager across scene loads. The stored session cookie, the cached managers
		// and every subscription therefore survive a scene change, and pending request coroutines
		// keep running.
		DontDestroyOnLoad(this);
	}

	//after Awake Start is called, simple assignation of variables
	void Start()
	{
		// Both callbacks start null, so += simply assigns them. These are the values every OnTry
		// method passes into RequestToWWW.
		StandardServerCallback += new DServerResultCallback(ServerResult);
		GetUserCallback += new DServerGetUserCallback(ServerGetFriendResult);
		//make life easier with a direct link to the GameManager
		_gameManager = GameObject.Find("_game_manager").GetComponent<CGameManager>();
		
		// GameObject.Find returns null when no active object has that name, and GetComponent on
		// null then throws. So _game_manager, _assetLoading_manager and _language_manager must be
		// active in the scene when Start runs.
		_assetLoadingManager = GameObject.Find("_assetLoading_manager").GetComponent<CAssetLoadingManager>();
		
		_languageManager = GameObject.Find("_language_manager").GetComponent<CLanguageManager>();

		// Server URL's
		if(_bUsePreProd)
		{
			// In the preprod set, the Competition and Slot URLs end in a slash and the others do
			// not. Each request posts to the string exactly as written here.
			_strURLGetHorses = "https://preprod.example/2012-08-ranch/mobile/Mobile_Horse";
			_strURLShop = "https://preprod.example/2012-08-ranch/mobile/Mobile_Shop";
			_strURLLogin = "https://preprod.example/2012-08-ranch/mobile/login";
			_strURLFacebookLogin = "https://preprod.example/2012-08-ranch/mobile/Mobile_User/login_fb"; // Facebook landing URL.
			_strURLInitialization = "https://preprod.example/2012-08-ranch/mobile/Mobile_Game";
			_strURLInventory = "https://preprod.example/2012-08-ranch/mobile/Mobile_Inventory";
			_strURLGetCompetitions = "https://preprod.example/2012-08-ranch/mobile/Mobile_Competition/";
			_strURLClubHouseNotifications = "https://preprod.example/2012-08-ranch/mobile/Mobile_Game";
			_strURLUser = "https://preprod.example/2012-08-ranch/mobile/Mobile_User";
			_strURLLogout = "https://preprod.example/2012-08-ranch/mobile/Mobile_User";
			_strURLMap = "https://preprod.example/2012-08-ranch/mobile/Mobile_Map";
			_strURLGetMissions = "https://preprod.example/2012-08-ranch/mobile/Mobile_Game";
			_strURLJackpot = "https://preprod.example/2012-08-ranch/mobile/Mobile_Slot/";
			_strURLRegisterData = "https://preprod.example/2012-08-ranch/mobile/Mobile_User/register_data";
			_strURLCreateUserRanch = "https://preprod.example/2012-08-ranch/mobile/Mobile_User/create_ranch";
			_strURLGetMiniGamesVariables = "https://preprod.example/2012-08-ranch/mobile/Mobile_Game";
			_strURLUpdateUserMoney = "https://preprod.example/2012-08-ranch/mobile/Mobile_User/update_user_money";
            _strURLRecoverPassword = "https://preprod.example/2012-08-ranch/mobile/Mobile_User/lost_password";
        }
        else
		{

			// The production set must assign every field the preprod set assigns. A field skipped
			// here stays null, and the request that uses it posts to a null URL.
			_strURLGetHorses = "https://game.example/mobile/Mobile_Horse";
			_strURLShop = "https://game.example/mobile/Mobile_Shop";
			_strURLLogin = "https://game.example/mobile/login";
			_strURLFacebookLogin = "https://game.example/mobile/Mobile_User/login_fb"; // Facebook landing URL.
			_strURLInitialization = "https://game.example/mobile/Mobile_Game";
			_strURLInventory = "https://game.example/mobile/Mobile_Inventory";
			_strURLGetCompetitions = "https://game.example/mobile/Mobile_Competition/";
			_strURLClubHouseNotifications = "https://game.example/mobile/Mobile_Game";
			_strURLUser = "https://game.example/mobile/Mobile_User";
			_strURLLogout = "https://game.example/mobile/Mobile_User";
			_strURLMap = "https://game.example/mobile/Mobile_Map";
			_strURLGetMissions = "https://game.example/mobile/Mobile_Game";
			_strURLJackpot = "https://game.example/mobile/Mobile_Slot/";
			_strURLRegisterData = "https://game.example/mobile/Mobile_User/register_data";
			_strURLCreateUserRanch = "https://game.example/mobile/Mobile_User/create_ranch";
			_strURLGetMiniGamesVariables = "https://game.example/mobile/Mobile_Game";
			_strURLUpdateUserMoney = "https://game.example/mobile/Mobile_User/update_user_money";
			_strURLRecoverPassword = "https://game.example/mobile/Mobile_User/lost_password";
		}

		// Creates the "cookie" key with a null value. IsSessionCookieSet reads that key through
		// the indexer, which throws KeyNotFoundException when the key is missing, so this call
		// must come before the first request.
		ClearSessionCookie();
	}

	void OnDestroy()
	{
		// Subtracting a new delegate built from ServerResult matches the one added in Start,
		// because the target and the method are the same. The null assignment that follows clears
		// the field either way.
		StandardServerCallback -= new DServerResultCallback(ServerResult);
		StandardServerCallback = null;
		GetUserCallback -= new DServerGetUserCallback(ServerGetFriendResult);
		GetUserCallback = null;
	}
//------------------------------------------------------------------
//		WWW Functions
//------------------------------------------------------------------
	private float _fWaitTime = 45f;
	/// <summary>
	/// This is the polling step of both RequestToWWW overloads. With the 45-second deadline and
	/// 1-second steps, a request is abandoned after about 45 to 46 seconds of scaled game time,
	/// since WaitForSeconds and Time.time both follow Time.timeScale.
	/// </summary>
	private float _fYieldWait = 1f;

	private Dictionary<string,string> _htSesionId = new Dictionary<string,string>();
	/// <summary>
	/// True once RequestToWWW has stored a cookie, false after ClearSessionCookie. Throws if
	/// ClearSessionCookie has never run.
	/// </summary>
	private bool IsSessionCookieSet()
	{
		return (_htSesionId["cookie"] != null);
	}
	/// <summary>
	/// After this call, the next reply that carries a Set-Cookie header supplies the new session.
	/// The login methods call it first so that a fresh login replaces the old cookie instead of
	/// being ignored.
	/// </summary>
	public void ClearSessionCookie()
	{
		_htSesionId["cookie"] = null;
	}

	/// <summary>
	/// Gives each reply one of three outcomes: it is dropped with a warning when no one listens, an
	/// error dialog is shown when an error string is present, or the text is parsed and the
	/// notifier invoked.
	/// </summary>
	private void ServerResult(string a_strError, string a_strServerMsg, DServerSubmitNotifier a_Notifier)
	{
		// A null notifier means the event had no subscribers when the request started. The reply
		// is then discarded without parsing.
		if(a_Notifier==null)
		{
			Debug.LogWarning("nobody to notify");
		}		
		else if(a_strError != string.Empty)
		{
			// RequestToWWW always passes an empty error string, so with the callers shown this
			// branch is not reached. Here the dialog gets false as its second argument, while the
			// parse-failure path passes true.
			Debug.LogError(a_strError);
			_gameManager.ShowDialog(_languageManager.GetWording("serveur_erreur"), false, string.Empty);
			Debug.LogError("Error detected during server communication: " + a_strError);
		}
		else
		{
			// The try covers both the JSONInStream constructor and the notifier call. An exception
			// thrown inside any subscriber's handler is therefore also reported as an invalid JSON
			// stream and raises the error dialog, and subscribers after the failing one in the
			// invocation list are not called.
			try
			{
				// Builds a new stream from the raw reply text for each reply, replacing the one
				// the previous reply left in the field.
				_jsonStream = new JSONInStream(a_strServerMsg);
				a_Notifier.Invoke(ref _jsonStream);
			}
			catch(System.Exception e)
			{
				_gameManager.ShowDialog(_languageManager.GetWording("serveur_erreur"), true, string.Empty);
				Debug.LogError("Json stream from server is not valid :\n" + e + "\n with \n" + a_strServerMsg);
			}
		}
	}



	/// <summary>
	/// This is the GetUser counterpart of ServerResult. It has no null-notifier check, so a null
	/// notifier throws inside the try and is logged as an invalid stream. Parse and handler
	/// failures are only logged here; no dialog is shown.
	/// </summary>
	private void ServerGetFriendResult(string a_strError, string a_strServerMsg, DServerGetUserNotifier a_Notifier, string a_strUsrId)
	{
		if(a_strError != string.Empty)
		{
			Debug.LogError("Error detected during server communication: " + a_strError);
			_gameManager.ShowDialog(_languageManager.GetWording("serveur_erreur"), false, string.Empty);
		}
		else
		{
			try
			{
				_jsonStream = new JSONInStream(a_strServerMsg);
				// Passes back the user id that OnTryGetUser sent, so the handler knows which user
				// this reply describes.
				a_Notifier.Invoke(ref _jsonStream,a_strUsrId);
			}
			catch(System.Exception e)
			{
				Debug.LogError("Json stream from server is not valid " + e.ToString() +" with "+a_strServerMsg);
			}
		}
	}


	/// <summary>
	/// Must be run through StartCoroutine, because the iterator body does nothing until it is
	/// enumerated. It waits 3 seconds of game time, clears the cookie so that the login reply's
	/// Set-Cookie is captured, and then starts the request.
	/// </summary>
	public IEnumerator OnTryLogin(string a_strUser, string a_strPassword)
	{
		yield return new WaitForSeconds(3f);
		ClearSessionCookie();

		WWWForm oRequestLoginForm = new WWWForm();
		oRequestLoginForm.AddField( "login-mail", a_strUser );
		oRequestLoginForm.AddField( "login-pass", a_strPassword );
		// PlayerPrefs "language" falls back to "fr" when the preference was never saved. The same
		// default is used in OnTryFacebookLogin and OnTryCreateRanch.
		oRequestLoginForm.AddField( "usr_lang", PlayerPrefs.GetString("language","fr"));
		
		//prbably should not be a coroutine
		StartCoroutine(RequestToWWW(_strURLLogin,oRequestLoginForm, StandardServerCallback, LoginNotifier, _fWaitTime));
		// Ends one frame later without waiting for the reply. RequestToWWW runs as its own
		// coroutine and reports only through LoginNotifier.
		yield return 0;
	}
    /// <summary>
    /// Follows the same sequence as OnTryLogin: a 3-second wait, then the cookie is cleared, then
    /// the form is posted. The difference is that this one sends an "action" field and the Facebook
    /// uid instead of mail and password.
    /// </summary>
    public IEnumerator OnTryFacebookLogin(string a_strUserFacebookId)
    {
        yield return new WaitForSeconds(3f);
        ClearSessionCookie();
 
        WWWForm oRequestFacebookLoginForm = new WWWForm();
        oRequestFacebookLoginForm.AddField( "action"  , "login_facebook" );
        oRequestFacebookLoginForm.AddField( "uid"     , a_strUserFacebookId );
        oRequestFacebookLoginForm.AddField( "usr_lang", PlayerPrefs.GetString("language","fr"));
        
        //probably should not be a coroutine
        StartCoroutine(RequestToWWW(_strURLFacebookLogin,oRequestFacebookLoginForm, StandardServerCallback, FacebookLoginNotifier, _fWaitTime));
        yield return 0;
    }

	/// <summary>
	/// A plain method, so the request starts at once when it is called. It does not clear the
	/// cookie, so the current session header is sent with the transform request.
	/// </summary>
	public void OnTryTransform(string userMail, string userPassword, string userPasswordConfirm)
	{
		WWWForm oRequestTransformationForm = new WWWForm();
		oRequestTransformationForm.AddField( "action" , "transform");
		oRequestTransformationForm.AddField( "usr_mail", userMail);
		oRequestTransformationForm.AddField( "usr_pass", userPassword);
		oRequestTransformationForm.AddField( "usr_pass2", userPasswordConfirm);
		
		//probably should not be a coroutine
		StartCoroutine(RequestToWWW(_strURLUser,oRequestTransformationForm, StandardServerCallback, TransformationNotifier, _fWaitTime));
	}
	
	/// <summary>
	/// The initialize action carries no other field. The server tells the session apart only
	/// through the stored cookie.
	/// </summary>
	public IEnumerator OnTryInitialization()
	{
			WWWForm oRequestInitializationForm = new WWWForm();
			oRequestInitializationForm.AddField( "action" , "initialize");
			
			//probably should not be a coroutine
			StartCoroutine(RequestToWWW(_strURLInitialization,oRequestInitializationForm, StandardServerCallback, InitializationNotifier, _fWaitTime));
			yield return 0;
	}
	
	/// <summary>
	/// Sends the same form as OnTryInitialization, but the reply goes to InitializationNotifier2
	/// only.
	/// </summary>
	public IEnumerator OnTryInitialization2()
	{
		WWWForm oRequestInitializationForm = new WWWForm();
		oRequestInitializationForm.AddField( "action" , "initialize");
		
		//probably should not be a coroutine
		StartCoroutine(RequestToWWW(_strURLInitialization,oRequestInitializationForm, StandardServerCallback, InitializationNotifier2, _fWaitTime));
		yield return 0;
	}
	
	/// <summary>
	/// Reuses the initialize action with an extra "id" field. It goes through the GetUser overload
	/// of RequestToWWW, which returns a_strUsrId to GetUserNotifier handlers along with the reply.
	/// </summary>
	public IEnumerator OnTryGetUser(string a_strUsrId)
	{
		WWWForm oRequestGetUserForm = new WWWForm();
		oRequestGetUserForm.AddField( "action", "initialize");
		oRequestGetUserForm.AddField( "id", a_strUsrId);

		StartCoroutine(RequestToWWW(_strURLInitialization, oRequestGetUserForm, GetUserCallback, GetUserNotifier, _fWaitTime, a_strUsrId));
		yield return 0;
	}

	/// <summary>
	/// Starts at once. The URL string and the descriptor reference are read now and handed to the
	/// coroutine, so later changes to the caller's variables do not affect this download.
	/// </summary>
	public void OnTryGetImage2(ref string a_rstrImageURL, ref CDownloadDescriptor a_rDownloadDescriptor)
	{
		StartCoroutine(RequestImageToWWW2(a_rstrImageURL, a_rDownloadDescriptor));
	}

//------------------------------------------------------------------
	//To Get Horse List
	public IEnumerator OnTryGetStable()
	{
		// Posts to the Mobile_Horse endpoint, which serves stable, equipment, feeding, breeding,
		// activity and slot actions too, each told apart by its "action" value.
		WWWForm oRequestGetStableForm = new WWWForm();
		oRequestGetStableForm.AddField( "action" , "get_stable");
		
		//probably should not be a coroutine
		StartCoroutine(RequestToWWW(_strURLGetHorses,oRequestGetStableForm, StandardServerCallback, GetStableNotifier, _fWaitTime));
		yield return 0;
	}

	/// <summary>
	/// Sends the same form as OnTryGetStable, but the reply goes to GetStableNotifier2 only.
	/// </summary>
	public IEnumerator OnTryGetStable2()
	{
		WWWForm oRequestGetStableForm = new WWWForm();
		oRequestGetStableForm.AddField( "action" , "get_stable");
		
		//probably should not be a coroutine
		StartCoroutine(RequestToWWW(_strURLGetHorses,oRequestGetStableForm, StandardServerCallback, GetStableNotifier2, _fWaitTime));
		yield return 0;
	}
	
	/// <summary>
	/// Posts to Mobile_Game; OnTryRemoveNotification uses the same URL field.
	/// </summary>
	public IEnumerator OnTryGetClubHouseNotifications()
	{
		WWWForm oRequestClubHouseNotificationsForm = new WWWForm();
		oRequestClubHouseNotificationsForm.AddField( "action" , "notifications");
		
		//probably should not be a coroutine
		StartCoroutine(RequestToWWW(_strURLClubHouseNotifications,oRequestClubHouseNotificationsForm, StandardServerCallback, ClubHouseNotifier, _fWaitTime));
		yield return 0;
	}

	/// <summary>
	/// Only the "action" field is sent, so the shop reply depends on the session cookie alone.
	/// </summary>
	public IEnumerator OnTryGetShop()
	{
		WWWForm oRequestGetShopForm = new WWWForm();
		oRequestGetShopForm.AddField( "action" , "get_shop");
		
		//probably should not be a coroutine
		StartCoroutine(RequestToWWW(_strURLShop,oRequestGetShopForm, StandardServerCallback, GetShopNotifier, _fWaitTime));
		yield return 0;
	}
	
	/// <summary>
	/// Posts to Mobile_Inventory. OnTryGetInventory2 sends the same form but replies to the second
	/// event.
	/// </summary>
	public IEnumerator OnTryGetInventory()
	{
		WWWForm oRequestGetInventoryForm = new WWWForm();
		oRequestGetInventoryForm.AddField( "action" , "get_inventory");
		
		//probably should not be a coroutine
		StartCoroutine(RequestToWWW(_strURLInventory,oRequestGetInventoryForm, StandardServerCallback, GetInventoryNotifier, _fWaitTime));
		yield return 0;
	}
	
	public IEnumerator OnTryGetInventory2()
	{
		WWWForm oRequestGetInventoryForm = new WWWForm();
		oRequestGetInventoryForm.AddField( "action" , "get_inventory");
		
		//probably should not be a coroutine
		StartCoroutine(RequestToWWW(_strURLInventory,oRequestGetInventoryForm, StandardServerCallback, GetInventoryNotifier2, _fWaitTime));
		yield return 0;
	}
	
//------------------------------------------------------------------
//To Buy an item
	public IEnumerator OnTryBuy(int a_iObjectId, int a_iIsBuilding = 0)
	{
		// a_iIsBuilding defaults to 0. WWWForm's integer AddField sends the decimal text, so a
		// building purchase sends "building=1" when the caller passes 1.
		WWWForm oRequestBuyForm = new WWWForm();
		oRequestBuyForm.AddField( "action" , "add_object");
		oRequestBuyForm.AddField( "object" , a_iObjectId);
		oRequestBuyForm.AddField( "building" , a_iIsBuilding );
	
		//probably should not be a coroutine		
		StartCoroutine(RequestToWWW(_strURLShop,oRequestBuyForm, StandardServerCallback, BuyNotifier, _fWaitTime));
		yield return 0;
	}
	
	public IEnumerator OnTrySell(int a_iObjectId, int a_iObjectType)
	{
		// Sell needs both the object id and its type. The two ints are sent unchanged, and the
		// server decides what they mean.
		WWWForm oRequestSellForm = new WWWForm();
		oRequestSellForm.AddField( "action" , "sell_object");
		oRequestSellForm.AddField( "object" , a_iObjectId);
		oRequestSellForm.AddField( "type" , a_iObjectType);

		//probably should not be a coroutine
		StartCoroutine(RequestToWWW(_strURLShop,oRequestSellForm, StandardServerCallback, SellNotifier, _fWaitTime));
		yield return 0;
	}
//------------------------------------------------------------------
//To Get Competitions
	public IEnumerator OnTryGetCompetitions()
	{
		// Posts to the Competition URL, which in both sets ends with a slash.
		WWWForm oRequestGetCompetitionsForm = new WWWForm();
		oRequestGetCompetitionsForm.AddField( "action" , "get_competitions" );

		//probably should not be a coroutine
		StartCoroutine(RequestToWWW(_strURLGetCompetitions,oRequestGetCompetitionsForm, StandardServerCallback, GetCompetitionsNotifier, _fWaitTime));
		yield return 0;
	}
	
	public IEnumerator OnTryGetRankingOfCompetition(int a_iIdOfCompetition)
	{
		// -1 means no competition is chosen: nothing is sent and no notifier is ever called, so a
		// listener waiting on the ranking hears nothing.
		if(a_iIdOfCompetition == -1)
		{
			yield return 0;
		}
		else
		{
			WWWForm oRequestGetRankingOfCompetitionForm = new WWWForm();
			oRequestGetRankingOfCompetitionForm.AddField( "action" , "ranking" );
			oRequestGetRankingOfCompetitionForm.AddField( "competition" , a_iIdOfCompetition );

			//probably should not be a coroutine
			StartCoroutine(RequestToWWW(_strURLGetCompetitions,oRequestGetRankingOfCompetitionForm, StandardServerCallback, GetCompetitionRankingNotifier, _fWaitTime));
			yield return 0;
		}
		// Runs after either branch, so the coroutine ends one frame after the sentinel check or
		// after the request has started.
		yield return 0;
	}
	
	public IEnumerator OnTryGetTotalRanking()
	{
		WWWForm oRequestGetTotalRankingForm = new WWWForm();
		oRequestGetTotalRankingForm.AddField( "action" , "total_ranking" );

		//probably should not be a coroutine
		StartCoroutine(RequestToWWW(_strURLGetCompetitions,oRequestGetTotalRankingForm, StandardServerCallback, GetCompetitionTotalRankingNotifier, _fWaitTime));
		yield return 0;
	}
	
	/// <summary>
	/// Sends the competition and the horse together; the result comes back through
	/// GetCompetitionPlayNotifier.
	/// </summary>
	public IEnumerator OnTryGetCompetitionPlay(int a_iCompetitionId, int a_iHorseId)
	{
		WWWForm oRequestGetCompetitionPlayForm = new WWWForm();
		oRequestGetCompetitionPlayForm.AddField( "action" , "play" );
		oRequestGetCompetitionPlayForm.AddField( "competition" , a_iCompetitionId );
		oRequestGetCompetitionPlayForm.AddField( "horse" , a_iHorseId );

		//probably should not be a coroutine
		StartCoroutine(RequestToWWW(_strURLGetCompetitions,oRequestGetCompetitionPlayForm, StandardServerCallback, GetCompetitionPlayNotifier, _fWaitTime));
		yield return 0;
	}
	
	public IEnumerator OnTryUpdateHorseEquipment(int a_iHorse, string a_strLabel, int a_iEquipmentId)
	{
		WWWForm oRequestUpdateEquipmentForm = new WWWForm();
		// -1 is sent as 0. For example, a_iEquipmentId of -1 posts "id_equipement=0", while 7
		// posts "id_equipement=7". a_strLabel goes out under "id_type" as given.
		if(a_iEquipmentId == -1)
		{
			a_iEquipmentId = 0;
		}
		oRequestUpdateEquipmentForm.AddField( "action" , "update_equipement" );
		oRequestUpdateEquipmentForm.AddField( "id_equipement" , a_iEquipmentId);
		oRequestUpdateEquipmentForm.AddField( "id_type" , a_strLabel );
		oRequestUpdateEquipmentForm.AddField( "id_horse" , a_iHorse );
		
		//probably should not be a coroutine
		StartCoroutine(RequestToWWW(_strURLGetHorses,oRequestUpdateEquipmentForm, StandardServerCallback, UpdateEquipementNotifier, _fWaitTime));
		yield return 0;
	}
//------------------------------------------------------------------

	public IEnumerator OnTryUpdateCereals(int a_iCerealId, int a_iFieldId)
	{
		// Sends id_field before id_cereal. Field order does not matter to a form post, but both
		// names must match what the Map endpoint reads.
		WWWForm oRequestUpdateCerealForm = new WWWForm();
		oRequestUpdateCerealForm.AddField( "action" , "seed_cereal" );
		oRequestUpdateCerealForm.AddField( "id_field" , a_iFieldId );
		oRequestUpdateCerealForm.AddField( "id_cereal" , a_iCerealId );

		//probably should not be a coroutine
		StartCoroutine(RequestToWWW(_strURLMap,oRequestUpdateCerealForm, StandardServerCallback, UpdateCerealNotifier, _fWaitTime));
		yield return 0;
	}
	
	/// <summary>
	/// Posts to the Mobile_Horse endpoint with both ids; the reply goes to FeedHorseNotifier.
	/// </summary>
	public IEnumerator OnTryFeedHorse(int a_iHorseId, int a_iFoodId)
	{
		WWWForm oRequestFeedHorseForm = new WWWForm();
		oRequestFeedHorseForm.AddField( "action" , "feed_horse" );
		oRequestFeedHorseForm.AddField( "id_horse" , a_iHorseId );
		oRequestFeedHorseForm.AddField( "id_food" , a_iFoodId );

		//probably should not be a coroutine
		StartCoroutine(RequestToWWW(_strURLGetHorses,oRequestFeedHorseForm, StandardServerCallback, FeedHorseNotifier, _fWaitTime));
		yield return 0;
	}
//------------------------------------------------------------------
//Send Gift To Friend
	public IEnumerator OnTryComplimentFriend(int a_iFriend)
	{
		// Sends only the friend id; the acting user is known to the server through the session
		// cookie.
		WWWForm oRequestComplimentFriend = new WWWForm();
		oRequestComplimentFriend.AddField( "action" , "compliment" );
		oRequestComplimentFriend.AddField( "id_friend" , a_iFriend );

		//probably should not be a coroutine
		StartCoroutine(RequestToWWW(_strURLUser,oRequestComplimentFriend, StandardServerCallback, ComplimentFriendNotifier, _fWaitTime));
		yield return 0;
	}
	
	public IEnumerator OnTrySendGiftToFriend(int a_iFriend, int a_iGift)
	{
		// Uses the action "give" with both the friend and the gift id.
		WWWForm oRequestSendGiftToFriend = new WWWForm();
		oRequestSendGiftToFriend.AddField( "action" , "give" );
		oRequestSendGiftToFriend.AddField( "id_friend" , a_iFriend );
		oRequestSendGiftToFriend.AddField( "id_gift" , a_iGift );

		//probably should not be a coroutine
		StartCoroutine(RequestToWWW(_strURLUser,oRequestSendGiftToFriend, StandardServerCallback, SendGiftToFriendNotifier, _fWaitTime));
		yield return 0;
	}
//------------------------------------------------------------------
///Invite Friend
	public IEnumerator OnTryInviteFriend(int a_iFriend)
	{
		// The action "add_friend" sends a friend id. OnTryInviteFriendByMail sends a name and a
		// mail address instead.
		WWWForm oRequestInviteFriendForm = new WWWForm();
		oRequestInviteFriendForm.AddField( "action" , "add_friend" );
		oRequestInviteFriendForm.AddField( "id_friend" , a_iFriend );

		//probably should not be a coroutine
		StartCoroutine(RequestToWWW(_strURLUser,oRequestInviteFriendForm, StandardServerCallback, InviteFriendNotifier, _fWaitTime));
		yield return 0;
	}
//------------------------------------------------------------------
	public void OnTryUpdateMapBuilding(string a_strBuildings)
	{
		// A plain method, so it posts at once. The buildings string is sent exactly as the caller
		// built it, so its format is defined entirely by the caller and the Map endpoint.
		WWWForm oRequestUpdateMapBuildingForm = new WWWForm();
		oRequestUpdateMapBuildingForm.AddField( "action" , "update_building" );
		oRequestUpdateMapBuildingForm.AddField( "buildings" , a_strBuildings );

		//probably should not be a coroutine
		StartCoroutine(RequestToWWW(_strURLMap, oRequestUpdateMapBuildingForm, StandardServerCallback, UpdateMapBuildingNotifier, _fWaitTime));
	}
//------------------------------------------------------------------
//To Add Building
	public void OnTryAddBuilding(string a_strBuildings)
	{
		// Like OnTryUpdateMapBuilding, this posts at once, but under the singular field name
		// "building".
		WWWForm oRequestAddBuildingForm = new WWWForm();
		oRequestAddBuildingForm.AddField( "action" , "add_building" );
		oRequestAddBuildingForm.AddField( "building" , a_strBuildings );

		//probably should not be a coroutine
		StartCoroutine(RequestToWWW(_strURLMap, oRequestAddBuildingForm, StandardServerCallback, AddBuildingNotifier, _fWaitTime));
	}
//------------------------------------------------------------------
//To Get User Horses
	public IEnumerator OnTryGetUserHorses(int a_iUserId, bool a_bForJackpot = false)
	{
		WWWForm oRequestGetUserHorseForm = new WWWForm();
		oRequestGetUserHorseForm.AddField( "action" , "get_horses" );
		oRequestGetUserHorseForm.AddField( "id_user" , a_iUserId );

		// Both branches send the identical form. Only the event that receives the reply differs.
		if(a_bForJackpot == true)
		{
			//probably should not be a coroutine
			StartCoroutine(RequestToWWW(_strURLGetHorses,oRequestGetUserHorseForm, StandardServerCallback, GetUserHorseNotifierForJackpot, _fWaitTime));
		}
		else
		{
			//probably should not be a coroutine
			StartCoroutine(RequestToWWW(_strURLGetHorses,oRequestGetUserHorseForm, StandardServerCallback, GetUserHorseNotifier, _fWaitTime));
		}
		yield return 0;
	}
//------------------------------------------------------------------
//asking for a breeding
	public IEnumerator OnTryAskBreeding(int a_iMyHorseId, int a_iFriendHorseId)
	{
		// The ask_breeding action names its horses id_horse1 and id_horse2. The breeding action
		// further down uses id_cheval1 and id_cheval2, so each action's keys must stay as written.
		WWWForm oRequestAskBreedingForm = new WWWForm();
		oRequestAskBreedingForm.AddField( "action" , "ask_breeding" );
		oRequestAskBreedingForm.AddField( "id_horse1" , a_iMyHorseId);
		oRequestAskBreedingForm.AddField( "id_horse2" , a_iFriendHorseId );

		//probably should not be a coroutine
		StartCoroutine(RequestToWWW(_strURLGetHorses,oRequestAskBreedingForm, StandardServerCallback, AskBreedingNotifier, _fWaitTime));
		yield return 0;
	}
//------------------------------------------------------------------
//breeding response
	public IEnumerator OnTryBreedingReponse(int a_iNotification, bool a_bToBreedResponse)
	{
		WWWForm oRequestBreedResponse = new WWWForm();
		oRequestBreedResponse.AddField( "action" , "breeding_response" );
		oRequestBreedResponse.AddField( "notification" , a_iNotification );
		// iStatus starts at 0, but both branches overwrite it, so only 5 (true) or 6 (false) is
		// ever sent.
		int iStatus = 0;
		
		if(a_bToBreedResponse == true)
		{
			//ENotificationStatus.ACCEPTED = 5
			iStatus = 5;
		}
		else
		{
			//ENotificationStatus.DECLINED = 6
			iStatus = 6;
		}
		oRequestBreedResponse.AddField( "status" , iStatus );

		//probably should not be a coroutine
		StartCoroutine(RequestToWWW(_strURLGetHorses,oRequestBreedResponse, StandardServerCallback, BreedingReponseNotifier, _fWaitTime));
		yield return 0;
	}
//------------------------------------------------------------------
//breeding
	public IEnumerator OnTryBreeding(int a_iMyHorseId, int a_iFriendHorseId, int a_iNotification )
	{
		// Carries the notification id together with both horses, so the server can link this
		// breeding to the earlier request notification.
		WWWForm oRequestBreeding = new WWWForm();
		oRequestBreeding.AddField( "action" , "breeding" );
		oRequestBreeding.AddField( "notification" , a_iNotification );
		oRequestBreeding.AddField( "id_cheval1" , a_iMyHorseId );
		oRequestBreeding.AddField( "id_cheval2" , a_iFriendHorseId );
		
		//probably should not be a coroutine
		StartCoroutine(RequestToWWW(_strURLGetHorses,oRequestBreeding, StandardServerCallback, BreedingNotifier, _fWaitTime));
		yield return 0;
	}
//------------------------------------------------------------------
//to update a building
	public IEnumerator OnTryUpgradeBuilding(int a_iBuildingId, string a_strCurrency)
	{
		// The currency string is passed through unchanged; the server decides which balance pays.
		WWWForm oRequestUpgradeBuildingForm = new WWWForm();
		oRequestUpgradeBuildingForm.AddField( "action" , "upgrade_building" );
		oRequestUpgradeBuildingForm.AddField( "id_building" , a_iBuildingId );
		oRequestUpgradeBuildingForm.AddField( "currency", a_strCurrency );

		//probably should not be a coroutine
		StartCoroutine(RequestToWWW(_strURLMap, oRequestUpgradeBuildingForm, StandardServerCallback, UpgradeBuildingNotifier, _fWaitTime));
		yield return 0;
	}
//------------------------------------------------------------------
//to remove notification
	public IEnumerator OnTryRemoveNotification(int a_iNotificationId)
	{
		// Posts to the same Mobile_Game endpoint as the club house notification list.
		WWWForm oRequestRemoveNotificationForm = new WWWForm();
		oRequestRemoveNotificationForm.AddField( "action" , "remove_notification" );
		oRequestRemoveNotificationForm.AddField( "id_notification" , a_iNotificationId );

		//probably should not be a coroutine
		StartCoroutine(RequestToWWW(_strURLClubHouseNotifications, oRequestRemoveNotificationForm, StandardServerCallback, RemoveNotificationNotifier, _fWaitTime));
		yield return 0;
	}
//------------------------------------------------------------------
//to collect cereals
	public IEnumerator OnTryCollectCereal(int a_iFieldId)
	{
		// Posts to Mobile_Map with only the field id; the reply goes to CollectCerealNotifier.
		WWWForm oRequestCollectCereal = new WWWForm();
		oRequestCollectCereal.AddField( "action" , "collect_cereal" );
		oRequestCollectCereal.AddField( "id_field" , a_iFieldId );

		//probably should not be a coroutine
		StartCoroutine(RequestToWWW(_strURLMap, oRequestCollectCereal, StandardServerCallback, CollectCerealNotifier, _fWaitTime));
		yield return 0;
	}
//------------------------------------------------------------------
//to buy horse
	public IEnumerator OnTryBuyHorse(int a_iHorseId, string a_strCurrency)
	{
		// Buying a horse goes to the Shop endpoint, while selling one (OnTrySellHorse) goes to the
		// Horse endpoint.
		WWWForm oRequestBuyHorse = new WWWForm();
		oRequestBuyHorse.AddField( "action" , "add_user_horse" );
		oRequestBuyHorse.AddField( "id_horse" , a_iHorseId );
		oRequestBuyHorse.AddField( "currency" , a_strCurrency );

		//probably should not be a coroutine
		StartCoroutine(RequestToWWW(_strURLShop, oRequestBuyHorse, StandardServerCallback, BuyHorseNotifier, _fWaitTime));
		yield return 0;
	}
//------------------------------------------------------------------
//to create a ranch
	public IEnumerator OnTryCreateRanch(string a_strMail, string a_strPwd, string a_strPwdConfirm, string a_strUsrBirth, string a_strPseudo, int a_iBlasonID, bool a_bPub1, bool a_bPub2, bool a_bAcceptCGU)
	{	
		// Posts to the dedicated create_ranch URL and also names the action in the form. Mail,
		// both password fields, birth, pseudo, blason id and language are always sent.
		WWWForm oRequestCreateRanch = new WWWForm();
		oRequestCreateRanch.AddField( "action"   , "create_ranch" );
		oRequestCreateRanch.AddField( "usr_mail" , a_strMail );
		oRequestCreateRanch.AddField( "usr_pass" , a_strPwd );
		oRequestCreateRanch.AddField( "usr_pass2" , a_strPwdConfirm );
		oRequestCreateRanch.AddField( "usr_birth" , a_strUsrBirth );
		oRequestCreateRanch.AddField( "usr_pseudo", a_strPseudo );
		oRequestCreateRanch.AddField( "usr_blason", a_iBlasonID );
		oRequestCreateRanch.AddField( "usr_lang", PlayerPrefs.GetString("language","fr"));
		// Each optional flag is added only when true, and then as bool.ToString(), which is
		// "True". A false flag is simply missing from the form. OnTryUpdateUserInfos, by contrast,
		// always sends 1 or 0.
		if(a_bPub1)
		{
			oRequestCreateRanch.AddField( "usr_pub1", a_bPub1.ToString());
		}
		if(a_bPub2)
		{
			oRequestCreateRanch.AddField( "usr_pub2", a_bPub2.ToString());
		}
		if(a_bAcceptCGU)
		{
			oRequestCreateRanch.AddField( "usr_cgu", a_bAcceptCGU.ToString());
		}
		
		//probably should not be a coroutine
		StartCoroutine(RequestToWWW(_strURLCreateUserRanch,oRequestCreateRanch, StandardServerCallback, CreateRanchNotifier, _fWaitTime));
		yield return 0;
	}
//------------------------------------------------------------------
//to update Mail
	public void OnTryUpdateMail(string a_strNewMail, string a_strPwd)
	{
		// Starts at once. The new address is sent with the current password under the key
		// "usr_pass_mail".
		WWWForm oRequestUpdateMailForm = new WWWForm();
		oRequestUpdateMailForm.AddField( "action" , "update_mail" );
		oRequestUpdateMailForm.AddField( "usr_mail_new" , a_strNewMail );
		oRequestUpdateMailForm.AddField( "usr_pass_mail" , a_strPwd );

		//probably should not be a coroutine
		StartCoroutine(RequestToWWW(_strURLUser, oRequestUpdateMailForm, StandardServerCallback, UpdateMailNotifier, _fWaitTime));
	}
//------------------------------------------------------------------
//to recover password
	public void OnTryRecoverPassword(ref string a_strUsrMail)
	{
		// The ref string is read only here, while the form is built, so the caller's variable
		// changing afterwards has no effect. The address goes out under the key "subs-mail".
		WWWForm oRequestRecoverPasswordForm = new WWWForm();
		oRequestRecoverPasswordForm.AddField( "action" , "lost_password" );
		oRequestRecoverPasswordForm.AddField( "subs-mail" , a_strUsrMail );
		
		//probably should not be a coroutine
		StartCoroutine(RequestToWWW(_strURLRecoverPassword, oRequestRecoverPasswordForm, StandardServerCallback, RecoverPasswordNotifier, _fWaitTime));
	}
//------------------------------------------------------------------
//to play a vote in a contest
	public IEnumerator OnTryVoteBeauty(int a_iCompetition, int a_iHorse)
	{
		// Sends the competition and the horse voted for; the reply goes to VoteBeautyNotifier.
		WWWForm oRequestBeautyVoteForm = new WWWForm();
		oRequestBeautyVoteForm.AddField( "action" , "vote_beauty" );
		oRequestBeautyVoteForm.AddField( "competition" , a_iCompetition );
		oRequestBeautyVoteForm.AddField( "horse" , a_iHorse );
		
		//probably should not be a coroutine
		StartCoroutine(RequestToWWW(_strURLGetCompetitions, oRequestBeautyVoteForm, StandardServerCallback, VoteBeautyNotifier, _fWaitTime));
		yield return 0;
	}
//------------------------------------------------------------------
//get all beauty horses
	public IEnumerator OnTryGetBeautyHorses(int a_iCompetitionId)
	{
		// Asks for the entrants of one competition; the reply goes to GetBeautyHorsesNotifier.
		WWWForm oRequestBeautyHorsesForm = new WWWForm();
		oRequestBeautyHorsesForm.AddField( "action" , "get_beauty_horses" );
		oRequestBeautyHorsesForm.AddField( "competition" , a_iCompetitionId );

		//probably should not be a coroutine
		StartCoroutine(RequestToWWW(_strURLGetCompetitions, oRequestBeautyHorsesForm, StandardServerCallback, GetBeautyHorsesNotifier, _fWaitTime));
		yield return 0;
	}
//------------------------------------------------------------------
//to play in a beauty contest
	public IEnumerator OnTryGetBeautyPlay(int a_iCompetitionId, int a_iHorseId, byte[] a_rgbImage)
	{
		WWWForm oBeautyContestForm = new WWWForm();
		oBeautyContestForm.AddField( "action" , "play_beauty" );
		oBeautyContestForm.AddField( "horse" , a_iHorseId );
		oBeautyContestForm.AddField( "competition" , a_iCompetitionId );
		// Base64 grows the payload by a third. For example, 3000 image bytes become 4000
		// characters in the form. A null array makes Convert.ToBase64String throw
		// ArgumentNullException when the coroutine reaches this point, and nothing is sent.
		string strPicture = System.Convert.ToBase64String(a_rgbImage);
		oBeautyContestForm.AddField( "picture" , strPicture );

		//probably should not be a coroutine
		StartCoroutine(RequestToWWW(_strURLGetCompetitions, oBeautyContestForm, StandardServerCallback, BeautyContestPlayNotifier, _fWaitTime));
		yield return 0;
	}
//------------------------------------------------------------------
//update friendship
	public IEnumerator OnTryUpdateFriendship(int a_iNotificationId, int a_iNewFriendId, int a_iStatus)
	{
		// The status int is passed through unchanged, unlike OnTryBreedingReponse, which maps a
		// bool to 5 or 6.
		WWWForm oRequestUpdateFriendship = new WWWForm();
		oRequestUpdateFriendship.AddField( "action" , "update_friendship" );
		oRequestUpdateFriendship.AddField( "notification" , a_iNotificationId );
		oRequestUpdateFriendship.AddField( "friend" , a_iNewFriendId );
		oRequestUpdateFriendship.AddField( "status" , a_iStatus );

		//probably should not be a coroutine
		StartCoroutine(RequestToWWW(_strURLUser, oRequestUpdateFriendship, StandardServerCallback, UpdateFriendshipNotifier, _fWaitTime));
		yield return 0;
	}
//------------------------------------------------------------------
//update user informations (subscription)
	public void OnTryUpdateUserInfos(string a_strUsrBirth, bool a_bPub1, bool a_bPub2)
	{
		WWWForm oRequestSubscription = new WWWForm();
		oRequestSubscription.AddField( "action" , "update_infos");
		oRequestSubscription.AddField( "usr_birth" , a_strUsrBirth );
		// Each flag is sent as 1 or 0 whatever its value. For example, a_bPub1 false and a_bPub2
		// true post usr_pub1=0 and usr_pub2=1.
		oRequestSubscription.AddField( "usr_pub1" , a_bPub1 ? 1 : 0 );
		oRequestSubscription.AddField( "usr_pub2" , a_bPub2 ? 1 : 0 );

		//probably should not be a coroutine
		StartCoroutine(RequestToWWW(_strURLUser, oRequestSubscription, StandardServerCallback, UpdateUserInfosNotifier, _fWaitTime));
	}
	
	/// <summary>
	/// Sends only the birth string, and the reply goes to UpdateBirthNotifier, separate from
	/// UpdateUserInfosNotifier.
	/// </summary>
	public void OnTryUpdateBirth(string a_strUsrBirth)
	{
		WWWForm oRequestSubscription = new WWWForm();
		oRequestSubscription.AddField( "action" , "update_birth");
		oRequestSubscription.AddField( "usr_birth" , a_strUsrBirth );
		
		//probably should not be a coroutine
		StartCoroutine(RequestToWWW(_strURLUser, oRequestSubscription, StandardServerCallback, UpdateBirthNotifier, _fWaitTime));
	}

	/// <summary>
	/// The tutorial state int is sent as its decimal text under "usr_tuto_mobile".
	/// </summary>
	public IEnumerator OnTryUpdateUserMobileTutorialState(int a_iTutorialState)
    {
		WWWForm oRequestUpdateMobileTutorialState = new WWWForm();
		oRequestUpdateMobileTutorialState.AddField( "action" , "update_tuto_mobile" );
		oRequestUpdateMobileTutorialState.AddField( "usr_tuto_mobile" , a_iTutorialState );
		
		//probably should not be a coroutine
		StartCoroutine(RequestToWWW(_strURLUser, oRequestUpdateMobileTutorialState, StandardServerCallback, UpdateUserMobileTutorialStateNotifier, _fWaitTime));
		yield return 0;
	}
//------------------------------------------------------------------
//To Logout
	public IEnumerator Logout()
	{
		// Logging out does not clear the stored cookie. The old value stays until
		// ClearSessionCookie runs, which both login methods do before posting.
		WWWForm oRequestLogoutForm = new WWWForm();
		oRequestLogoutForm.AddField( "action" , "logout");
		
		//probably should not be a coroutine
		StartCoroutine(RequestToWWW(_strURLLogout,oRequestLogoutForm, StandardServerCallback, LogoutNotifier, _fWaitTime));
		yield return 0;
	}
//------------------------------------------------------------------
//To Cancel Activity ;)
	public IEnumerator OnTryCancelActivity(int a_iHorseId, int a_iActivityId)
	{
		// Sends the horse and the activity id; the reply goes to CancelActivityNotifier, not to
		// the per-activity events.
		WWWForm oRequestCancelActivityForm = new WWWForm();
		oRequestCancelActivityForm.AddField( "action" , "cancel_activity");
		oRequestCancelActivityForm.AddField( "id_horse" , a_iHorseId );
		oRequestCancelActivityForm.AddField( "id_activity" , a_iActivityId );

		//probably should not be a coroutine
		StartCoroutine(RequestToWWW(_strURLGetHorses,oRequestCancelActivityForm, StandardServerCallback, CancelActivityNotifier, _fWaitTime));
		yield return 0;
	}

//------------------------------------------------------------------
//To Get Missions of player
	public IEnumerator OnTryGetMissions()
	{
		// Posts to Mobile_Game; OnTrySkipMission uses the same URL field.
		WWWForm oRequestGetMissionsForm = new WWWForm();
		oRequestGetMissionsForm.AddField( "action" , "get_missions");

		//probably should not be a coroutine
		StartCoroutine(RequestToWWW(_strURLGetMissions,oRequestGetMissionsForm, StandardServerCallback, GetMissionsNotifier, _fWaitTime));
		yield return 0;
	}

//------------------------------------------------------------------
//To Find Friends
	public IEnumerator OnTryFindFriends()
	{
		// Sends only the action; the server works out the friend list from the session.
		WWWForm oRequestFindFriendsForm = new WWWForm();
		oRequestFindFriendsForm.AddField( "action" , "find_friends");
		
		//probably should not be a coroutine
		StartCoroutine(RequestToWWW(_strURLUser,oRequestFindFriendsForm, StandardServerCallback, FindFriendsNotifier, _fWaitTime));
		yield return 0;
	}
	
	public IEnumerator OnTryFindUser(string a_strUser)
	{
		// The search text is sent as given under "user".
		WWWForm oRequestFindUser = new WWWForm();
		oRequestFindUser.AddField( "action" , "find_user");
		oRequestFindUser.AddField( "user" , a_strUser);
		
		//probably should not be a coroutine
		StartCoroutine(RequestToWWW(_strURLUser, oRequestFindUser, StandardServerCallback, FindUserNotifier, _fWaitTime));
		yield return 0;
	}
	
	public IEnumerator OnTryInviteFriendByMail(string a_strFriendName, string a_strMail, string a_strMyName)
	{
		// Sends the friend's name, the mail address and the sender's name as three separate
		// fields.
		WWWForm oRequestInviteFriend = new WWWForm();
		oRequestInviteFriend.AddField( "action" , "invite_friend");
		oRequestInviteFriend.AddField( "name" , a_strFriendName);
		oRequestInviteFriend.AddField( "mail" , a_strMail);
		oRequestInviteFriend.AddField( "from" , a_strMyName);
		
		//probably should not be a coroutine
		StartCoroutine(RequestToWWW(_strURLUser, oRequestInviteFriend, StandardServerCallback, InviteFriendByMailNotifier, _fWaitTime));
		yield return 0;
	}
//------------------------------------------------------------------
//To Sell Horse
	public IEnumerator OnTrySellHorse(int a_iHorseId)
	{
		// Posts to the Horse endpoint; the reply goes to SellHorseNotifier.
		WWWForm oRequestSellHorse = new WWWForm();
		oRequestSellHorse.AddField( "action" , "sell_horse" );
		oRequestSellHorse.AddField( "id_horse" , a_iHorseId );

		//probably should not be a coroutine
		StartCoroutine(RequestToWWW(_strURLGetHorses,oRequestSellHorse, StandardServerCallback, SellHorseNotifier, _fWaitTime));
		yield return 0;
	}
	
	public IEnumerator OnTryGetWin(int a_iHorseId, int a_iCardCollectionId, int a_iWonHorseId = -1)
	{
		WWWForm oRequestGetWin = new WWWForm();
		oRequestGetWin.AddField( "action" , "get_win" );
		oRequestGetWin.AddField( "id_horse" , a_iHorseId);
		// -1 in either id is sent as the literal text "null". For example, a_iCardCollectionId -1
		// with a_iWonHorseId 12 posts id_card=null and id_win_horse=12. Leaving the optional
		// argument out gives id_win_horse=null.
		if(a_iCardCollectionId == -1)
		{
			oRequestGetWin.AddField( "id_card" ,"null" );
		}
		else
		{
			oRequestGetWin.AddField( "id_card" , a_iCardCollectionId );
		}
		if(a_iWonHorseId == -1)
		{
			oRequestGetWin.AddField( "id_win_horse" ,"null" );
		}
		else
		{
			oRequestGetWin.AddField( "id_win_horse" , a_iWonHorseId );
		}
		
		//probably should not be a coroutine
		StartCoroutine(RequestToWWW(_strURLJackpot, oRequestGetWin, StandardServerCallback, GetWinNotifier, _fWaitTime));
		yield return 0;
	}

//------------------------------------------------------------------
//To Get Competition Wins
	public IEnumerator OnTryGetCompetitionWins(int a_iNotificationId)
	{
		// The notification id is sent as it is; the reply goes to GetCompetitionWinsNotifier.
		WWWForm oRequestCompetitionWins = new WWWForm();
		oRequestCompetitionWins.AddField( "action" , "get_wins");
		oRequestCompetitionWins.AddField( "notification" , a_iNotificationId);
		
		//probably should not be a coroutine
		StartCoroutine(RequestToWWW(_strURLGetCompetitions,oRequestCompetitionWins, StandardServerCallback, GetCompetitionWinsNotifier, _fWaitTime));
		yield return 0;
	}

//------------------------------------------------------------------
//To Reset Jackpot
	public IEnumerator OnTryResetJackpot(int a_HorseId, int a_iWonHorseId)
	{
		// Reset sends the player's horse as id_user_horse along with the won horse, while replay
		// sends a single id_horse. Both post to the Slot URL.
		WWWForm oRequestResetJackpot = new WWWForm();
		oRequestResetJackpot.AddField( "action" , "reset_jackpot" );
		oRequestResetJackpot.AddField( "id_user_horse" , a_HorseId );
		oRequestResetJackpot.AddField( "id_win_horse" , a_iWonHorseId);

		//probably should not be a coroutine
		StartCoroutine(RequestToWWW(_strURLJackpot, oRequestResetJackpot, StandardServerCallback, ResetJackpotNotifier, _fWaitTime));
		yield return 0;
	}
	
	public IEnumerator OnTryReplayJackpot(int a_HorseId)
	{
		WWWForm oRequestReplayJackpot = new WWWForm();
		oRequestReplayJackpot.AddField( "action" , "replay" );
		oRequestReplayJackpot.AddField( "id_horse" , a_HorseId );

		//probably should not be a coroutine
		StartCoroutine(RequestToWWW(_strURLJackpot, oRequestReplayJackpot, StandardServerCallback, ReplayJackpotNotifier, _fWaitTime));
		yield return 0;
	}
//------------------------------------------------------------------
//To skip mission
	public IEnumerator OnTrySkipMission(int a_iMissionId)
	{
		// Posts to Mobile_Game with the mission id under "usr_mis_id".
		WWWForm oRequestSkipMission = new WWWForm();
		oRequestSkipMission.AddField( "action" , "skip_mission");
		oRequestSkipMission.AddField( "usr_mis_id" , a_iMissionId);
		
		//probably should not be a coroutine
		StartCoroutine(RequestToWWW(_strURLGetMissions,oRequestSkipMission, StandardServerCallback, SkipMissionNotifier, _fWaitTime));
		yield return 0;
	}
//------------------------------------------------------------------
// to unlock horse slots
	public IEnumerator OnTryUnlockHorseSlot(string a_strType)
	{
		// The slot type string is sent unchanged under "type".
		WWWForm oRequestUnlockHorseSlot = new WWWForm();
		oRequestUnlockHorseSlot.AddField( "action" , "unlock_horse_slot");
		oRequestUnlockHorseSlot.AddField( "type" , a_strType);
		
		//probably should not be a coroutine
		StartCoroutine(RequestToWWW(_strURLGetHorses,oRequestUnlockHorseSlot, StandardServerCallback, UnlockHorseSlotNotifier, _fWaitTime));
		yield return 0;
	}
//------------------------------------------------------------------
// to skip buildings
	public IEnumerator OnTrySkipBuilding(int a_iBuildingId)
	{
		// Posts to Mobile_Map with the building id under "building".
		WWWForm oRequestSkipBuildingForm = new WWWForm();
		oRequestSkipBuildingForm.AddField( "action" , "skip_building");
		oRequestSkipBuildingForm.AddField( "building" , a_iBuildingId);
		
		//probably should not be a coroutine
		StartCoroutine(RequestToWWW(_strURLMap,oRequestSkipBuildingForm, StandardServerCallback, SkipBuildingNotifier, _fWaitTime));
		yield return 0;
	}
//------------------------------------------------------------------
//To Get Blasons
	public IEnumerator OnTryGetBlasons()
	{
		// Posts to Mobile_User with the action "get_blason" and no other field.
		WWWForm oRequestGetBlasons = new WWWForm();
		oRequestGetBlasons.AddField( "action" , "get_blason");
		
		//probably should not be a coroutine
		StartCoroutine(RequestToWWW(_strURLUser,oRequestGetBlasons, StandardServerCallback, GetBlasonsNotifier, _fWaitTime));
		yield return 0;
	}
//------------------------------------------------------------------
//To Get Datas to register
	public IEnumerator OnTryGetRegisterData()
	{
		// Posts to the register_data URL and also names the action in the form.
		WWWForm oRequestRegisterData = new WWWForm();
		oRequestRegisterData.AddField( "action" , "register_data");
		
		//probably should not be a coroutine
		StartCoroutine(RequestToWWW(_strURLRegisterData,oRequestRegisterData, StandardServerCallback, GetRegisterDataNotifier, _fWaitTime));
		yield return 0;
	}
//------------------------------------------------------------------
//To get mini games variables needed in the game ex: wheel variables
	public IEnumerator OnTryGetMiniGamesVariables()
	{
		// Uses the Mobile_Game endpoint; the reply goes to GetMiniGamesInfoNotifier.
		WWWForm oRequestMiniGameVariables = new WWWForm();
		oRequestMiniGameVariables.AddField( "action" , "get_mini_game_variables");
		
		//probably should not be a coroutine
		StartCoroutine(RequestToWWW(_strURLGetMiniGamesVariables,oRequestMiniGameVariables, StandardServerCallback, GetMiniGamesInfoNotifier, _fWaitTime));
		yield return 0;
	}
//------------------------------------------------------------------
//To Update User Money
	public IEnumerator OnTryUpdateUserMoney(int cellPassId, string platformValidationChain, string platform)
	{
		// The validation string and the platform name are forwarded exactly as received, along
		// with cellPassId as "cps_id". The reply goes to UpdateUserMoneyNotifier.
		WWWForm oRequestUpdateUserMoney = new WWWForm();
		oRequestUpdateUserMoney.AddField( "action" , "mobile_paiement");
		oRequestUpdateUserMoney.AddField( "cps_id" , cellPassId);
		oRequestUpdateUserMoney.AddField( "validation" , platformValidationChain);
		oRequestUpdateUserMoney.AddField( "platform" , platform);
		
		//probably should not be a coroutine
		StartCoroutine(RequestToWWW(_strURLUpdateUserMoney, oRequestUpdateUserMoney, StandardServerCallback, UpdateUserMoneyNotifier, _fWaitTime));
		yield return 0;
	}
//------------------------------------------------------------------
//to update a pwd
	public void OnTryNewPwd(string a_strCurrentPwd, string a_strNewPwd, string a_strNewPwdConfirmation)
	{
		// Starts at once. It sends the current password and the new one twice; the server compares
		// new_pass and new_pass2.
		WWWForm oRequestNewPwd = new WWWForm();
		oRequestNewPwd.AddField( "action" , "update_password");
		oRequestNewPwd.AddField( "new_pass_old" , a_strCurrentPwd);
		oRequestNewPwd.AddField( "new_pass" , a_strNewPwd);
		oRequestNewPwd.AddField( "new_pass2" , a_strNewPwdConfirmation);

		//probably should not be a coroutine		
		StartCoroutine(RequestToWWW(_strURLUser, oRequestNewPwd, StandardServerCallback, UpdatePwdNotifer, _fWaitTime));
	}
//------------------------------------------------------------------
//To launch activity in stable
	public IEnumerator OnTryUpdateActivity(int a_iHorse, ActivityType a_eActivity)
	{
		// One form serves every stable activity. Only the numeric id_activity and the event that
		// receives the reply change with a_eActivity.
		WWWForm oRequestActivityForm = new WWWForm();
		oRequestActivityForm.AddField( "action" , "update_activity");
		oRequestActivityForm.AddField( "id_horse" , a_iHorse);
		
		// Stays null for an ActivityType not listed below. The request is still posted, and
		// ServerResult then drops the reply with "nobody to notify".
		DServerSubmitNotifier DNotifier = null;
		// Each case hands the event's current delegate to the request. A selected event with no
		// subscribers is null, and its reply is dropped the same way as in the default case.
		switch(a_eActivity)
		{
		case ActivityType.LightWalk:
			DNotifier = LightWalkNotifier;
			break;
		case ActivityType.NormalWalk:
			DNotifier = NormalWalkNotifier;
			break;
		case ActivityType.LongWalk:
			DNotifier = LongWalkNotifier;
			break;
		case ActivityType.LightMeadow:
			DNotifier = LightMeadowNotifier;
			break;
		case ActivityType.NormalMeadow:
			DNotifier = NormalMeadowNotifier;
			break;
		case ActivityType.LongMeadow:
			DNotifier = LongMeadowNotifier;
			break;
		case ActivityType.LightStable:
			DNotifier = LightStableNotifier;
			break;
		case ActivityType.NormalStable:
			DNotifier = NormalStableNotifier;
			break;
		case ActivityType.LongStable:
			DNotifier = LongStableNotifier;
			break;
		case ActivityType.LightSpeedTraining:
			DNotifier = LightSpeedTrainingNotifier;
			break;
		case ActivityType.NormalSpeedTraining:
			DNotifier = NormalSpeedTrainingNotifier;
			break;
		case ActivityType.IntensifSpeedTraining:
			DNotifier = IntensifSpeedTrainingNotifier;
			break;
		case ActivityType.LightStaminaTraining:
			DNotifier = LightStaminaTrainingNotifier;
			break;
		case ActivityType.NormalStaminaTraining:
			DNotifier = NormalStaminaTrainingNotifier;
			break;
		case ActivityType.IntensifStaminaTraining:
			DNotifier = IntensifStaminaTrainingNotifier;
			break;
		case ActivityType.LightJumpTraining:
			DNotifier = LightJumpTrainingNotifier;
			break;
		case ActivityType.NormalJumpTraining:
			DNotifier = NormalJumpTrainingNotifier;
			break;
		case ActivityType.IntensifJumpTraining:
			DNotifier = IntensifJumpTrainingNotifier;
			break;
		// The three TrainingTraining types select the Dressage training events.
		case ActivityType.LightTrainingTraining:
			DNotifier = LightDressageTrainingNotifier;
			break;
		case ActivityType.NormalTrainingTraining:
			DNotifier = NormalDressageTrainingNotifier;
			break;
		case ActivityType.IntensifTrainingTraining:
			DNotifier = IntensifDressageTrainingNotifier;
			break;
		case ActivityType.Cleaining:
			DNotifier = CleaningNotifier;					
			break;
		case ActivityType.Brushing:
			DNotifier = BrushingNotifier;
			break;
		case ActivityType.LightSpeedLessons:
			DNotifier = LightSpeedLessonsNotifier;
			break;
		case ActivityType.NormalSpeedLessons:
			DNotifier = NormalSpeedLessonsNotifier;
			break;
		case ActivityType.HardSpeedLessons:
			DNotifier = HardSpeedLessonsNotifier;
			break;
		case ActivityType.LightStaminaLessons:
			DNotifier = LightStaminaLessonsNotifier;
			break;		
		case ActivityType.NormalStaminaLessons:
			DNotifier = NormalStaminaLessonsNotifier;
			break;
		case ActivityType.HardStaminaLessons:
			DNotifier = HardStaminaLessonsNotifier;
			break;
		case ActivityType.LightJumpLessons:
			DNotifier = LightJumpLessonsNotifier;
			break;
		case ActivityType.NormalJumpLessons:
			DNotifier = NormalJumpLessonsNotifier;
			break;
		case ActivityType.HardJumpLessons:
			DNotifier = HardJumpLessonsNotifier;
			break;
		// The three TrainingLessons types select the Dressage lesson events.
		case ActivityType.LightTrainingLessons:
			DNotifier = LightDressageLessonsNotifier;
			break;
		case ActivityType.NormalTrainingLessons:
			DNotifier = NormalDressageLessonsNotifier;
			break;
		case ActivityType.HardTrainingLessons:
			DNotifier = HardDressageLessonsNotifier;
			break;
		// An unknown value only logs a warning here. The form is still sent with that value's
		// integer as id_activity.
		default:
			Debug.LogWarning("Not activity found");
			break;
		}

		// Sends the enum's underlying integer, so the ActivityType numbering has to match the ids
		// the Horse endpoint expects.
		oRequestActivityForm.AddField( "id_activity" , (int)a_eActivity);
		//probably should not be a coroutine
		StartCoroutine(RequestToWWW(_strURLGetHorses,oRequestActivityForm, StandardServerCallback, DNotifier, _fWaitTime));
		yield return 0;
	}
//------------------------------------------------------------------
// ------ Coroutine handiling wait for complete request  ------
//------------------------------------------------------------------
	
	private IEnumerator RequestToWWW(
		string a_URL,
		WWWForm a_rWWWRequestForm, 
		DServerResultCallback a_Callback,
		DServerSubmitNotifier a_Notifier, 
		float a_fWaitTime)
	{	
		// When this returns false, no request is made, and the no-connection dialog in the else
		// branch is shown instead.
		if(IsConnectedToInternet() == true)
		{
			WWW wwwServerRequestResult;
			// On iPhone the form is always posted without the stored cookie header. Only other
			// platforms attach _htSesionId.
			if(Application.platform != RuntimePlatform.IPhonePlayer)
			{
				if(IsSessionCookieSet())
				{
					// Posts the raw form bytes with _htSesionId as the header set, so a header
					// named "cookie" carries the stored value.
					wwwServerRequestResult = new WWW(a_URL, a_rWWWRequestForm.data, _htSesionId);
				}
				else
				{
					wwwServerRequestResult = new WWW(a_URL, a_rWWWRequestForm);
				}
			}
			else
			{
				wwwServerRequestResult = new WWW(a_URL, a_rWWWRequestForm);
			}
			
			//when a request is made, the www function waits a certain amount of time for the server to respond, it stops if _fWaitTime is exceeded
			float fStop = Time.time + a_fWaitTime;
			// Polls until the reply finishes or the deadline passes. The check runs once per
			// _fYieldWait, so a reply arriving just after a check is seen up to a second later.
			while (!wwwServerRequestResult.isDone && fStop > Time.time)
			{
				// Waits in scaled game time, so with Time.timeScale at 0 the loop does not
				// advance.
				yield return new WaitForSeconds(_fYieldWait);
			}
			
			//retrieve cookie from response header if it has not been initialised yet
			if (!IsSessionCookieSet() && wwwServerRequestResult.responseHeaders.ContainsKey("SET-COOKIE"))
			{
				// A Set-Cookie value is split on semicolons. For example, "RANCH_SID=abc; path=/;
				// HttpOnly" yields "RANCH_SID=abc", " path=/" and " HttpOnly", and only pieces
				// starting with "ranch" in any case qualify.
				char[] cSplitter = new char[]{';'};
				string[] rgstrPieces = wwwServerRequestResult.responseHeaders["SET-COOKIE"].Split(cSplitter);
				foreach (string str in rgstrPieces)
				{
					if (string.IsNullOrEmpty(str))
					{
						continue;
					}
					
					// The piece is lowercased before the ordinal StartsWith, so "RANCH", "Ranch"
					// and "ranch" all match. A piece with a leading space, such as " ranch=x",
					// does not.
					if (str.ToLower().StartsWith("ranch", StringComparison.Ordinal))
					{
						// The first matching piece is stored in its original case. It is the whole
						// header value on later requests until ClearSessionCookie resets it.
						_htSesionId["cookie"] = str;
						break;
					}
				}
			}
			
			//check if the returned data from www is valid, this also means that the result contains an actual Json stream
			if (wwwServerRequestResult.isDone)
			{
				// A reply counts as good only when WWW reports no error and the text is not
				// exactly {"error":"not connected"}. A variant with extra spaces does not match
				// and goes on to parsing.
				if ((wwwServerRequestResult.error == null) && (!wwwServerRequestResult.text.Equals("{\"error\":\"not connected\"}")))
				{
					//replace all "bad" strings
					string stringOutput = wwwServerRequestResult.text;
					GlobalMethods.FixCharacters(ref stringOutput);
					// Passes an empty error string, so ServerResult goes on to parse the text and
					// notify.
					a_Callback(string.Empty, wwwServerRequestResult.text, a_Notifier);
				}
				else
				{
                    // Both an HTTP error and the server's "not connected" reply show the timeout
                    // wording with true as the second argument. No notifier is called.
                    Debug.LogError("zenreno error during download : \n" + wwwServerRequestResult.url+"\n"+wwwServerRequestResult.error);
					_gameManager.ShowDialog(_languageManager.GetWording("serveur_timeout"), true, string.Empty);
				}
			}
			else
			{
				// The deadline passed before isDone. The user sees the timeout dialog, and the
				// subscribers are never called for this request.
				Debug.LogError("Time out. Spent more than "+ _fWaitTime + "seconds");
				_gameManager.ShowDialog(_languageManager.GetWording("serveur_timeout"), true, string.Empty);
			}
		}
		else
		{
		    Debug.LogError("No internet connection");
			// On mobile, IsConnectedToInternet has already set this same dialog before returning
			// false; setting it again still shows one dialog.
			_gameManager.ShowDialog(_languageManager.GetWording("serveur_pas_de_connexion"), true, string.Empty, true);
		}
	}
	
	/// <summary>
	/// This is the GetUser overload. It sends the cookie header on every platform, does not test
	/// for the "not connected" text, and logs the whole reply body before handing it, with
	/// a_strUsrId, to the callback.
	/// </summary>
	private IEnumerator RequestToWWW(
		string a_URL,
		WWWForm a_rWWWRequestForm, 
		DServerGetUserCallback a_Callback,
		DServerGetUserNotifier a_Notifier,
		float a_fWaitTime,
		string a_strUsrId)
	{	
		if(IsConnectedToInternet() == true)
		{
			WWW wwwServerRequestResult;
			if(IsSessionCookieSet())
			{
				wwwServerRequestResult = new WWW(a_URL, a_rWWWRequestForm.data, _htSesionId);
			}
			else
			{
				wwwServerRequestResult = new WWW(a_URL, a_rWWWRequestForm);
			}

			//when a request is made, the www function waits a certain amount of time for the server to respond, it stops if _fWaitTime is exceeded
			float fStop = Time.time + a_fWaitTime;
			while (!wwwServerRequestResult.isDone && fStop > Time.time)
			{
				yield return new WaitForSeconds(_fYieldWait);
			}
			
			//retrieve cookie from response header if it has not been initialised yet
			if (!IsSessionCookieSet())
			{
				// Runs only while no cookie is stored. The extraction below matches the first
				// overload's: split on semicolons, then keep the first piece starting with
				// "ranch".
				Debug.Log("getting cookie");
				if (wwwServerRequestResult.responseHeaders.ContainsKey("SET-COOKIE"))
				{
					char[] cSplitter = new char[]{';'};
					string[] rgstrPieces = wwwServerRequestResult.responseHeaders["SET-COOKIE"].Split(cSplitter);
					foreach (string str in rgstrPieces)
					{
						if (string.IsNullOrEmpty(str))
						{
							continue;
						}
						if (str.ToLower().StartsWith("ranch", StringComparison.Ordinal))
						{
							_htSesionId["cookie"] = str;
							break;
						}
					}
				}
			}

			if (wwwServerRequestResult.isDone)
			{
				// Any reply without a WWW error is passed on. A {"error":"not connected"} body
				// therefore reaches the GetUser handlers as ordinary JSON.
				if (wwwServerRequestResult.error == null)
				{
					Debug.Log(wwwServerRequestResult.text);
					a_Callback(string.Empty, wwwServerRequestResult.text, a_Notifier, a_strUsrId);
				}
				else
				{
					// On an HTTP error this overload only logs; no dialog is shown and no handler
					// is called.
					Debug.LogError("zenreno error during download "+wwwServerRequestResult.error);
				}
			}
			else
			{
				// The timeout is logged with Debug.Log rather than LogError here, but the same
				// timeout dialog is shown.
				Debug.Log("Time out. Spent more than "+ _fWaitTime + "seconds");
				_gameManager.ShowDialog(_languageManager.GetWording("serveur_timeout"), true, string.Empty);
			}
		}
		else
		{
			Debug.LogError("No internet connection");
			_gameManager.ShowDialog(_languageManager.GetWording("serveur_pas_de_connexion"), true, string.Empty, true);
		}
	}
	
	/// <summary>
	/// Downloads one image with a plain GET, carrying neither the form nor the session header, and
	/// passes the texture and the descriptor to DownloadImageNotifier2 handlers.
	/// </summary>
	private IEnumerator RequestImageToWWW2(string a_URL, CDownloadDescriptor a_DownloadDescriptor)
	{	
		if(IsConnectedToInternet() == true)
		{
			UnityEngine.WWW wwwServerRequestResult = new UnityEngine.WWW(a_URL);
			float fStop = Time.time + _fWaitTime;
			// Polls every tenth of a second, finer than the form requests, up to the same
			// 45-second deadline.
			float fYieldWait = 0.1f;
			
			while (!wwwServerRequestResult.isDone && fStop > Time.time)
			{
				yield return new WaitForSeconds(fYieldWait);
			}
			if (wwwServerRequestResult.isDone)
			{
				if (wwwServerRequestResult.error == null)
				{
					// Every image handler receives every finished download and the same descriptor
					// by ref. Handlers tell their own images apart through the descriptor they
					// receive.
					DownloadImageNotifier2(wwwServerRequestResult.texture, ref a_DownloadDescriptor);
				}
				else
				{
					// A failed download is only logged, with the descriptor's texture name and
					// object type. No dialog is shown and no handler is called.
					Debug.LogWarning("COULD NOT DOWNLOAD IMAGE with error "+wwwServerRequestResult.error+" IMAGE URL is "+a_URL);
					Debug.Log(a_DownloadDescriptor.GetTextureName()+";"+a_DownloadDescriptor.GetObject().GetType().ToString());
				}
			}
			else
			{
				// Unlike a download error, a timeout shows the timeout dialog to the player.
				Debug.LogError("Time out. Spent more than "+ _fWaitTime + "seconds");
				_gameManager.ShowDialog(_languageManager.GetWording("serveur_timeout"), true, string.Empty);
			}
		}
		else
		{
			Debug.LogError("No Internet Connection");
			_gameManager.ShowDialog(_languageManager.GetWording("serveur_pas_de_connexion"), true, string.Empty, true);
		}
	}
	
	/// <summary>
	/// Only Android and iPhone are checked. On every other platform, the editor included, this
	/// always returns true without looking at the network.
	/// </summary>
	public bool IsConnectedToInternet()
	{
		bool bIsConnetedToInternet = true;
		
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
			// Notice there is three kinds of network, wifi, 4g and no network.
			if(Application.internetReachability == NetworkReachability.NotReachable)
			{
			    Debug.LogError("zenreno error code : 01 ");
				// Sets the no-connection dialog itself before returning false; the request methods
				// set the same dialog again, so it shows once.
				_gameManager.ShowDialog(_languageManager.GetWording("serveur_pas_de_connexion"), true, string.Empty, true);
				return false;
			}
			else if(Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
			{
				Debug.Log("carrier data network connection");
				return true;
			}
			else if(Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
			{
				Debug.Log("local area network");
				return true;
			}
			else
			{
				// Any other reachability value counts as connected.
				return true;
			}
		}
		
		return bIsConnetedToInternet;
	}
	
	/// <summary>
	/// Forwards with false as the second ShowDialog argument and an empty third.
	/// </summary>
	public void ShowDialog(string a_rMessage)
	{
		_gameManager.ShowDialog(a_rMessage, false, string.Empty);
	}

	/// <summary>
	/// Same as the one-argument form, but the caller chooses the shouldDisconnect flag.
	/// </summary>
	public void ShowDialog(string a_rMessage, bool shouldDisconnect)
	{
		_gameManager.ShowDialog(a_rMessage, shouldDisconnect, string.Empty);
	}
	
	/// <summary>
	/// Returns false without calling the loader when the URL is null or empty. Otherwise it returns
	/// whatever the asset loading manager's LoadImage returns, with all three arguments passed on
	/// by ref.
	/// </summary>
	public bool LoadImage(ref UnityEngine.Texture2D a_rTexture2D, ref string a_strUrlPath, ref CDownloadDescriptor a_rDownloadDescriptor)
	{
		if (string.IsNullOrEmpty(a_strUrlPath))
		{
			// The warning reads the descriptor's object type, so a_rDownloadDescriptor must not be
			// null when the URL is empty.
			Debug.LogWarning("In ServerListenerManager:LoadImage detected object of type: " + a_rDownloadDescriptor.GetObjectType() + " with url NULL");
			
			return false;
		}
		return _assetLoadingManager.LoadImage(ref a_rTexture2D, ref a_strUrlPath, ref a_rDownloadDescriptor);
	}
}

/*
 * Builds and holds the client's table of leagues and competitions from a server JSON message, then
 * answers lookups by competition type and league. RecoverCompetitions walks the stream with paired
 * Start/End calls. It reads five leagues into _Leagues and their levels into _rgiLeagueLevels. It
 * then reads one competition per type and league, storing each in _Competitions by id and in
 * _CompetitionsByLeague under a key made of the type text followed by the league text. The beauty
 * contest is read separately, stored only by id, and its id is kept in _iBeautyContestID. Start
 * must run before RecoverCompetitions because each CReward is built with the server manager found
 * there, and ResetCompetitionsData must run before a second read because the dictionaries reject
 * duplicate keys.
 */
using UnityEngine;
using System.Collections.Generic;

/**
Class which holds all competitions data.
**/
public class CCompetitions : MonoBehaviour 
{
	#region reference

	private CServerListenerManager _serverManager;

	#endregion
	#region private variables

	// all competitions

	private Dictionary<int,System.Object> _Competitions = new Dictionary<int, System.Object>();
	/// <summary>
	/// Keys join a type text and a league text, e.g. "cross" + "saphir" gives "crosssaphir"; the
	/// beauty contest has no entry here.
	/// </summary>
	private Dictionary<string,System.Object> _CompetitionsByLeague = new Dictionary<string, System.Object>();

	// all leagues

	private Dictionary<int, System.Object> _Leagues = new Dictionary<int, System.Object>();

	// server config
	private string[] _astrLeague = {"grenat","saphir","diamant","ocre","rubis"};
	/// <summary>
	/// Both league loops in RecoverCompetitions run this many times, and _rgiLeagueLevels is sized
	/// to match.
	/// </summary>
	private int _iNumberOfLeagues = 5;

	private int[] _rgiLeagueLevels = new int[5];

	private string[] _astrCompetitionType = {"obstacle", "cross", "dressage", "vitesse", "complet", "beaute"};
	/// <summary>
	/// The competition loop covers only the first five entries of _astrCompetitionType and stops
	/// before "beaute", which RecoverCompetitions reads on its own afterwards.
	/// </summary>
	private int _iNumberOfCompetitionTypes = 5;


	/// <summary>
	/// Holds -1 until RecoverCompetitions reads the beauty contest; a beauty lookup before that
	/// looks up key -1 in _Competitions and throws KeyNotFoundException.
	/// </summary>
	private int _iBeautyContestID = -1;

	#endregion


	#region public interface			

	/// <summary>
	/// Returns the array itself, so changes made by the caller change the stored levels.
	/// </summary>
	public int[] GetLeagueLevels()
	{
		return _rgiLeagueLevels;
	}

	private string GetCompetitionFromEnum(enumCompetitionType a_eCompetition)
	{
		switch (a_eCompetition) 
		{
			case (enumCompetitionType.Beauty):
				return "beaute";
			case (enumCompetitionType.Complete):
				return "complet";			
			case (enumCompetitionType.Cross):
				return "cross";
			case (enumCompetitionType.Obstacles):
				return "obstacle";
			case(enumCompetitionType.Speed):
				return "vitesse";
			case (enumCompetitionType.Training):
				return "dressage";
			default:
				Debug.Log("error: couldn't find competition from enum");
				return "error";

		}
	}

	private string GetLeagueFromEnum(enumLeague a_eLeague)
	{
		switch (a_eLeague)
		{
		case (enumLeague.Diamant):
			return "diamant";
		case (enumLeague.Grenat):
			return "grenat";
		case (enumLeague.Ocre):
			return "ocre";
		case(enumLeague.Rubis):
			return "rubis";
		case(enumLeague.Saphir):
			return "saphir";
		default:
			Debug.Log("error; couldn't find league from enum");
			return "error";
		}
	}

	/// <summary>
	/// The order 0..4 matches _astrLeague, so the league index a caller passes names the same
	/// league RecoverCompetitions used when building keys; any other value gives "error", which
	/// matches no key.
	/// </summary>
	private string GetLeagueFromInt(int a_iLeague)
	{
		switch (a_iLeague)
		{
		case (0):
			return "grenat";
		case (1):
			return "saphir";
		case (2):
			return "diamant";
		case(3):
			return "ocre";
		case(4):
			return "rubis";
		default:
			Debug.Log("error; couldn't find league from enum");
			return "error";
		}
	}

	// methode which return the id of the competition
	public int GetCompetitionID(enumCompetitionType a_eCompetition, int a_iLeague)
	{
		string strCompType = GetCompetitionFromEnum (a_eCompetition);
		string strLeague = GetLeagueFromInt (a_iLeague);

		// get beauty contest straight away, retrieve from dictionary of competitions using id
		if (a_eCompetition == enumCompetitionType.Beauty)
		{
			// The league argument is ignored for the beauty contest, which exists once and is
			// found through the id saved by RecoverCompetitions.
			CCompetition competition = (CCompetition)_Competitions [_iBeautyContestID];
			return competition.GetId();
		}

		// For Obstacles with league 1 this builds "obstacle" + "saphir" = "obstaclesaphir"; an
		// out-of-range league yields a key ending in "error", which is never stored, so the method
		// falls through to -1.
		string strDictKey = strCompType + strLeague;

		if (_CompetitionsByLeague.ContainsKey(strDictKey))
		{
			CCompetition competition = (CCompetition)_CompetitionsByLeague[strDictKey];
			return competition.GetId();
		}

		return -1;

	}



	
	public void Start()
	{
		// Looks the manager up by object name; RecoverCompetitions passes it to every CReward, so
		// this must run first.
		_serverManager = GameObject.Find("_serverListener_manager").GetComponent<CServerListenerManager>();
	}


	/// <summary>
	/// Required before calling RecoverCompetitions again, because Dictionary.Add throws on the ids
	/// and keys already stored; the league levels and beauty id are overwritten by the next read
	/// rather than cleared here.
	/// </summary>
	public void ResetCompetitionsData()
	{
		_CompetitionsByLeague.Clear ();
		_Competitions.Clear ();
		_Leagues.Clear ();
	}


	// method to build the information about competitions
	public void RecoverCompetitions(ref JSONInStream a_strServerJsonMsg)
	{
		string strTemp = string.Empty;
		int iTemp = 0;

		// Reward indices 0, 1 and 2 of each competition are read from these entries in this order,
		// so reward index 0 is the gold entry.
		string[] rewardLevels = { "com_win_gold", "com_win_silver", "com_win_bronze" };
		int iNumRewards = 3;

		// get all leagues from server

		if (a_strServerJsonMsg.StartListOptional ("leagues") != null)
		{
			// Leagues are read by position 0 to 4 in the list, so _rgiLeagueLevels[i] holds the
			// level of the i-th listed league, not of the league with id i; a repeated league id
			// makes _Leagues.Add throw.
			for (int iLeague = 0; iLeague < _iNumberOfLeagues; iLeague++) 
			{
				CLeague createdLeague = new CLeague();

				a_strServerJsonMsg.Start (iLeague);

				a_strServerJsonMsg.Content ("com_lea_id", out strTemp);
				createdLeague.SetId (ref strTemp);

				a_strServerJsonMsg.Content ("com_lea_name", out strTemp);
				createdLeague.SetName (ref strTemp);

				a_strServerJsonMsg.Content ("com_lea_level", out strTemp);
				createdLeague.SetLevel (ref strTemp);

				_rgiLeagueLevels[iLeague] = createdLeague.GetLevel();

				a_strServerJsonMsg.End ();

				_Leagues.Add(createdLeague.GetId(), createdLeague);


			}

			// Closes the "leagues" list, and only runs when that list was opened.
			a_strServerJsonMsg.End ();
		}

		// get all competitions from server

		a_strServerJsonMsg.StartListOptional ("competitions");

		// For each type the stream must contain an object named by the type text; inside it each
		// league entry is optional, and a missing one simply produces no competition.
		for (int iType = 0; iType < _iNumberOfCompetitionTypes; iType++) 
		{
			a_strServerJsonMsg.Start (_astrCompetitionType[iType]);

			for (int iLeague = 0; iLeague < _iNumberOfLeagues; iLeague++)
			{
				if (a_strServerJsonMsg.StartListOptional(_astrLeague[iLeague]) != null)
				{
					CCompetition createdCompetition = new CCompetition();

					a_strServerJsonMsg.Content("com_id", out strTemp);
					createdCompetition.SetId(ref strTemp);

					a_strServerJsonMsg.Content ("com_name", out strTemp);
					createdCompetition.SetName(ref strTemp);

					a_strServerJsonMsg.Content("com_league", out strTemp);
					createdCompetition.SetLeague(ref strTemp);

					a_strServerJsonMsg.Content("com_type", out strTemp);
					createdCompetition.SetType(ref strTemp);

					a_strServerJsonMsg.Content("com_cost_energy", out strTemp);
					createdCompetition.SetEnergyCost(ref strTemp);

					a_strServerJsonMsg.Content("com_start", out strTemp);
					createdCompetition.SetStart(ref strTemp);

					// Unlike com_start, which is kept as text, com_end is read directly as an
					// integer.
					a_strServerJsonMsg.Content("com_end", out iTemp);
					createdCompetition.SetEnd(iTemp);

					for (int rewardIndex = 0; rewardIndex < iNumRewards; rewardIndex++)
					{
						a_strServerJsonMsg.Start(rewardLevels[rewardIndex]);

						CReward competitionReward = new CReward(ref _serverManager);

						a_strServerJsonMsg.Content("win_nb", out iTemp);
						competitionReward.SetRange(iTemp);

						a_strServerJsonMsg.Content("win_ranch", out iTemp);
						competitionReward.SetRanchs(iTemp);

						a_strServerJsonMsg.Content("win_credits", out iTemp);
						competitionReward.SetCredits(iTemp);

						a_strServerJsonMsg.Content("win_type", out strTemp);
						competitionReward.SetType(ref strTemp);

						// The reward's id, name and image sit in a nested "win_id" object, closed
						// by the first End below; the second End closes the medal entry.
						a_strServerJsonMsg.Start("win_id");

						a_strServerJsonMsg.Content("id", out iTemp);
						
						competitionReward.SetId(iTemp);

						a_strServerJsonMsg.Content("name", out strTemp);
						competitionReward.SetName (ref strTemp);

						a_strServerJsonMsg.Content("image", out strTemp);
						competitionReward.SetImage(strTemp);

						a_strServerJsonMsg.End();

						createdCompetition.AddReward(rewardIndex, ref competitionReward);

						a_strServerJsonMsg.End();

					}

					// Read after the three rewards, while the league object is still open.
					a_strServerJsonMsg.Content ("com_require", out strTemp);

					createdCompetition.SetRequirement(ref strTemp);

					// A repeated com_id, or an id left at 0 by two unparsable values, makes Add
					// throw ArgumentException and stops the read.
					_Competitions.Add(createdCompetition.GetId(),createdCompetition);

					// Uses the same texts that GetLeagueFromInt and GetCompetitionFromEnum return,
					// so lookups by enum and league index find this entry.
					string strKey = _astrCompetitionType[iType] + _astrLeague[iLeague];
					_CompetitionsByLeague.Add(strKey, createdCompetition);

					a_strServerJsonMsg.End();
				}
			}

			a_strServerJsonMsg.End();
		}

		// get the beauty contest

		a_strServerJsonMsg.Start (_astrCompetitionType [(int)enumCompetitionType.Beauty]);

		// The beauty contest is read with the same fields and reward layout as the others except
		// com_league, and it is stored only in _Competitions.
		CCompetition beautycompetition = new CCompetition ();
		a_strServerJsonMsg.Content ("com_id", out strTemp);
		beautycompetition.SetId (ref strTemp);
		_iBeautyContestID = beautycompetition.GetId ();

		a_strServerJsonMsg.Content ("com_name", out strTemp);
		beautycompetition.SetName (ref strTemp);

		a_strServerJsonMsg.Content("com_type", out strTemp);
		beautycompetition.SetType(ref strTemp);

		a_strServerJsonMsg.Content("com_cost_energy", out strTemp);
		beautycompetition.SetEnergyCost(ref strTemp);

		a_strServerJsonMsg.Content("com_start", out strTemp);
		beautycompetition.SetStart(ref strTemp);

		a_strServerJsonMsg.Content("com_end", out iTemp);
		beautycompetition.SetEnd(iTemp);


		for (int rewardIndex = 0; rewardIndex < iNumRewards; rewardIndex++)
		{
			a_strServerJsonMsg.Start(rewardLevels[rewardIndex]);
			
			CReward competitionReward = new CReward(ref _serverManager);

			a_strServerJsonMsg.Content("win_nb", out iTemp);
			competitionReward.SetRange(iTemp);
			
			a_strServerJsonMsg.Content("win_ranch", out iTemp);
			competitionReward.SetRanchs(iTemp);
			
			a_strServerJsonMsg.Content("win_credits", out iTemp);
			competitionReward.SetCredits(iTemp);
			
			a_strServerJsonMsg.Content("win_type", out strTemp);
			competitionReward.SetType(ref strTemp);
			
			a_strServerJsonMsg.Start("win_id");
			
			a_strServerJsonMsg.Content("id", out iTemp);
			competitionReward.SetId(iTemp);
			
			a_strServerJsonMsg.Content("name", out strTemp);
			competitionReward.SetName (ref strTemp);
			
			a_strServerJsonMsg.Content("image", out strTemp);
			competitionReward.SetImage(strTemp);

			a_strServerJsonMsg.End();

			beautycompetition.AddReward(rewardIndex, ref competitionReward);
			
			a_strServerJsonMsg.End();
			
		}

		a_strServerJsonMsg.Content("com_require", out strTemp);

		beautycompetition.SetRequirement(ref strTemp);

		_Competitions.Add(beautycompetition.GetId(), beautycompetition);




		// Closes the beauty contest object.
		a_strServerJsonMsg.End ();

	}


	/// <summary>
	/// Same lookup as GetCompetitionID, but returns the competition itself, and null instead of -1
	/// when none exists for the type and league.
	/// </summary>
	public CCompetition GetCompetition(enumCompetitionType a_eCompetition, int a_iLeague)
	{
		string strCompType = GetCompetitionFromEnum (a_eCompetition);
		string strLeague = GetLeagueFromInt (a_iLeague);

		// get beauty contest straight away, retrieve from dictionary of competitions using id
		if (strCompType == "beaute")
		{
			return (CCompetition)_Competitions [_iBeautyContestID];
		}
		
		string strDictKey = strCompType + strLeague;
		
		if (_CompetitionsByLeague.ContainsKey(strDictKey))
		{
			return (CCompetition)_CompetitionsByLeague[strDictKey];
		}

		return null;
	}

	#endregion
}

using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// This class manages the Competition screen.
/// </summary>
public class CGUICompetition : MonoBehaviour 
{
	/// <summary>
	/// The game manager instance.
	/// </summary>
	private CGameManager _gameManager;
	
	/// <summary>
	/// The GUI manager instance.
	/// </summary>
	private CGUIManager _guiManager;
	
	/// <summary>
	/// The server manager instance.
	/// </summary>
	private CServerListenerManager _serverListenerManager;
	
	/// <summary>
	/// The language manager instance.
	/// </summary>
	private CLanguageManager _languageManager;

	/// <summary>
	/// Scroll for the sidebar.
	/// </summary>
	private CTouchScroll _tsSidebar;
	
	/// <summary>
	/// Texture for the sidebar background.
	/// </summary>
	[SerializeField] private Texture2D m_2txtSidebar;
	
	/// <summary>
	/// Enables/disables the busy window.
	/// </summary>
	private bool _bIsLoading;

	/// <summary>
	/// Indicates whether the competitions were downloaded from the back-end.
	/// </summary>
	private bool _bFinishedLoadingCompetitions;

	/// <summary>
	/// The sound manager instance.
	/// </summary>
	private CSoundManager _soundManager;
	
	/// <summary>
	/// Texture for the screen's background.
	/// </summary>
	[SerializeField] private Texture2D m_2txtBackground;
	
	/// <summary>
	/// Texture for the screen's transparent window.
	/// </summary>
	[SerializeField] private Texture2D m_2txtWindowTransparent;
	
	/// <summary>
	/// Textures for the ranking title of the screen.
	/// </summary>
	[SerializeField] private Texture2D[] m_2txtRanking;
	
	/// <summary>
	/// Textures for the visit button in the ranking lists.
	/// </summary>
	[SerializeField] private Texture2D[] m_2txtButtonVisit;
	
	/// <summary>
	/// Texture for the occluder when displaying pop-up windows. 
	/// </summary>
	[SerializeField] private Texture2D m_2txtOccluder;
	
	/// <summary>
	/// Texture for the confirmation window.
	/// </summary>
	[SerializeField] private Texture2D m_2txtConfirmationWindow;
	
	/// <summary>
	/// Texture for the league buttons.
	/// </summary>
	[SerializeField] private Texture2D[] m_2txtLeagueButtonActive_FR;
	[SerializeField] private Texture2D[] m_2txtLeagueButtonActive_EN;
	[SerializeField] private Texture2D[] m_2txtLeagueButtonActive_DE;
	[SerializeField] private Texture2D[] m_2txtLeagueButtonActive_ES;
	[SerializeField] private Texture2D[] m_2txtLeagueButtonActive_IT;
	[SerializeField] private Texture2D[] m_2txtLeagueButtonInactive_FR;
	[SerializeField] private Texture2D[] m_2txtLeagueButtonInactive_EN;
	[SerializeField] private Texture2D[] m_2txtLeagueButtonInactive_DE;
	[SerializeField] private Texture2D[] m_2txtLeagueButtonInactive_ES;
	[SerializeField] private Texture2D[] m_2txtLeagueButtonInactive_IT;
	
	/// <summary>
	/// Textures for the league backgrounds.
	/// </summary>
	[SerializeField] private Texture2D[] m_rg2txtWindowTransparent;
	
	/// <summary>
	/// Texture for the leaderboard window.
	/// </summary>
	[SerializeField] private Texture2D m_2txtWindowRanking;
	
	/// <summary>
	/// Texture for the competition window.
	/// </summary>
	[SerializeField] private Texture2D[] m_2txtWindowCompetition;
	
	/// <summary>
	/// Icon representing the user's horses' energy. 
	/// </summary>
	[SerializeField] private Texture2D m_2txtEnergyIcon;
	
	/// <summary>
	/// Icon for the competition tab.
	/// </summary>
	[SerializeField] private Texture2D m_2txtCompetitionIcon;
	
	/// <summary>
	/// Icon for the ranking tab.
	/// </summary>
	[SerializeField] private Texture2D m_2txtRankingIcon;
	
	/// <summary>
	/// Textures for the activity logos.
	/// </summary>
	[SerializeField] private Texture2D[] m_rg2txtActivityLogos_FR;
	[SerializeField] private Texture2D[] m_rg2txtActivityLogos_EN;
	[SerializeField] private Texture2D[] m_rg2txtActivityLogos_DE;
	[SerializeField] private Texture2D[] m_rg2txtActivityLogos_ES;
	[SerializeField] private Texture2D[] m_rg2txtActivityLogos_IT;

	/// <summary>
	/// Textures for the different beauty contest backgrounds.
	/// </summary>
	[SerializeField] private Texture2D[] m_rg2txtBeautyContestBackgrounds;

	/// <summary>
	/// GUI style.
	/// </summary>
	private GUIStyle gsStyle;
	
	/// <summary>
	/// The width of the UI.
	/// </summary>
	private int _iWidth;
	
	/// <summary>
	/// The height of the UI.
	/// </summary>
	private int _iHeight;
	
	/// <summary>
	/// Rects used to position UI elements.
	/// </summary>
	private Rect _rHelper00, _rHelper01, _rHelper02, _rHelper03, _rHelper03b, _rHelper04, _rHelper05,
	_rHelper06, _rHelper06b, _rHelper07, _rHelper08, _rHelper09, _rHelper10, _rHelper11, _rHelper12,
	_rHelper13, _rHelper14, _rHelper15, _rHelper16, _rHelper17, _rHelper18, _rHelper19, _rHelper20,
	_rHelper21, _rHelper22, _rHelper23, _rHelper24, _rHelper25, _rHelper26, _rHelper27, _rHelper28,
	_rHelper29, _rHelper30, _rHelper31, _rHelper32, _rHelper33, _rHelper34, _rHelper35, _rHelper35b,
	_rHelper36, _rHelper36a, _rHelper36b, _rHelper37, _rHelper38, _rHelper39, _rHelper39a, _rHelper39b,
	_rHelper40, _rHelper41, _rHelper42, _rHelper43, _rHelper44;

	/// <summary>
	/// Integer that represents a different screen level within the scene.
	/// </summary>
	private int _iScreenLevel = 2;
	
	/// <summary>
	/// Integer that represents a different sub screen level within the scene.
	/// </summary>
	private int _iScreenSubLevel;
	
	/// <summary>
	/// The index of the selected league.
	/// </summary>
	private int _iSelectedLeague;
	
	/// <summary>
	/// The active tab in the competition level window.
	/// </summary>
	private int _iTab;
	
	/// <summary>
	/// The tabs in the competition level window.
	/// </summary>
	private GUIContent[] _rgTabs;

	/// <summary>
	/// Textures for the sidebar buttons.
	/// </summary>
	[SerializeField] private Texture2D[] _2txtSidebarButtons_FR;
	[SerializeField] private Texture2D[] _2txtSidebarButtons_EN;
	[SerializeField] private Texture2D[] _2txtSidebarButtons_DE;
	[SerializeField] private Texture2D[] _2txtSidebarButtons_ES;
	[SerializeField] private Texture2D[] _2txtSidebarButtons_IT;
	
	/// <summary>
	/// Levels for the different leagues.
	/// </summary>
	private int[] _rgiLevels;
	
	/// <summary>
	/// Boolean indicating whether to show only my horses in the ranking window.
	/// </summary>
	private bool _bShowOnlyMyHorses;
	
	/// <summary>
	/// id of user
	/// </summary>
	private int _iUserID;
	
	/// <summary>
	/// Enables/disables the generic message.
	/// </summary>
	private bool _bShowGenericWindow;
	
	/// <summary>
	/// The user's score.
	/// </summary>
	private int _iScore;
	
	/// <summary>
	/// The user's high score.
	/// </summary>
	private int _iHighscore;
	
	/// <summary>
	/// The competitions instance.
	/// </summary>
	private CCompetition _currentCompetition;
	
	/// <summary>
	/// The number in the ranking window.
	/// </summary>
	private int _iNumberOfParticipants;
	
	/// <summary>
	/// The scroll instance for the ranking list.
	/// </summary>
	private CTouchScroll _tsRanking;
	
	/// <summary>
	/// Enables the beauty contest.
	/// </summary>
	private bool _bShowBeautyContest;
	
	/// <summary>
	/// Enables the horse comparisons in the beauty contests.
	/// </summary>
	private bool _bShowComparison;
	
	/// <summary>
	/// Keeps track of the currently displayed background.
	/// </summary>
	private int _iBackgroundIndex;
	
	/// <summary>
	/// Texture which will contain the screenshot taken for the beauty contest.
	/// </summary>
	private Texture2D _txt2Screenshot;
	
	/// <summary>
	/// The encoded screenshot taken for the beauty contest.
	/// </summary>
	private byte[] _rgbEncodedScreenshot;
	
	/// <summary>
	/// The competition ballot textures game object.
	/// </summary>
	private GameObject _goCompetitionBallotTextures;
	
	/// <summary>
	/// The competition ballot textures class instance.
	/// </summary>
	private CCompetitionBallot _CompetitionBallotTextures;

	/// <summary>
	/// Bool indicating whether the current competition needs to be refreshed.
	/// </summary>
	private bool _bNeedsRefresh = true;

	/// <summary>
	/// Bool indicating whether the user has participated in the current competition.
	/// </summary>
	private bool _bHasParticipated = true;
	
	/// <summary>
	/// Holds the server's response to the current competition.
	/// </summary>
	private string _strCompetitionMessage = string.Empty;
	
	/// <summary>
	/// Holds a generic message.
	/// </summary>
	private string _strGenericMessage = string.Empty;

	/// <summary>
	/// Enum representing the selected competition.
	/// </summary>
	private enumCompetitionType _eCurrentCompetition = enumCompetitionType.Training;
	
	/// <summary>
	/// The previously selected horse id.
	/// </summary>
	private int _previousSelectedHorse = -1;

	/// <summary>
	/// Holds the rankings.
	/// </summary>
	private Dictionary<int,object> _RankingStatistics = new Dictionary<int,object>();
	
	/// <summary>
	/// Holds the rankings.
	/// </summary>
	private Dictionary<int,Dictionary<int,object>> _RankingByLeague = new Dictionary<int,Dictionary<int,object>>();
	
	/// <summary>
	/// Gets the texture for the sidebar buttons.
	/// </summary>
	/// <returns>
	/// The sidebar button.
	/// </returns>
	/// <param name='a_iIndex'>
	/// index of desired sidebar button.
	/// </param>
	private Texture2D GetSidebarButton(int a_iIndex)
	{
		switch (_languageManager.GetLanguageIndex())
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
		_gameManager = GameObject.Find("_game_manager").GetComponent<CGameManager>();
		_languageManager = GameObject.Find("_language_manager").GetComponent<CLanguageManager>();
		
		_iScreenLevel = _gameManager.GetScreenLevel();
		// The entry screen level picks the competition type, as the sidebar buttons do (0: overall ranking)
		enumCompetitionType[] rgeTypes = { enumCompetitionType.Training, enumCompetitionType.Obstacles, enumCompetitionType.Training, enumCompetitionType.Cross, enumCompetitionType.Speed, enumCompetitionType.Complete, enumCompetitionType.Beauty };
		_eCurrentCompetition = rgeTypes[_iScreenLevel];

		_serverListenerManager = GameObject.Find("_serverListener_manager").GetComponent<CServerListenerManager>();
		_serverListenerManager.AddToGetCompetitionsNotifier(new DServerSubmitNotifier(OnGetCompetitions));
		_serverListenerManager.AddToGetCompetitionRankingNotifier(new DServerSubmitNotifier(OnGetRankingOfCompetition));
		_serverListenerManager.AddToGetCompetitionTotalRankingNotifier(new DServerSubmitNotifier(OnGetTotalRanking));
		_serverListenerManager.AddToGetCompetitionPlayNotifier(new DServerSubmitNotifier(OnGetPlay));
		_serverListenerManager.AddToBeautyContestPlayNotifier(new DServerSubmitNotifier(OnBeautyContestPlay));
		_serverListenerManager.AddToGetBeautyHorsesNotifier(new DServerSubmitNotifier(OnGetBeautyHorses));
		_serverListenerManager.AddToVoteBeautyNotifier(new DServerSubmitNotifier(OnVoteBeauty));
		StartCoroutine(_serverListenerManager.OnTryGetCompetitions());
		_bFinishedLoadingCompetitions = false;
		
		_guiManager  = _gameManager.GetGUIManager();
		
		_iWidth = _guiManager.GetGUIWidth();
		_iHeight = _guiManager.GetGUIHeight();
		
		_soundManager = _gameManager.GetSoundManager();
		_soundManager.enabled = true;
		_soundManager.PlaySound();
		
		_tsSidebar = new CTouchScroll(new Rect(_iWidth - 125, 115, 118, _iHeight - 230), new Rect(0, 0, 118, _iHeight - 230 + 405), false, true, 0, Vector2.zero);
		_tsSidebar.SetBackground(m_2txtSidebar);
		_tsSidebar._touchscrollDelegate = SidebarContent;
		
		_rgTabs = new GUIContent[2];
		_rgTabs[0] = new GUIContent(_languageManager.GetWording("competition_titre_tab_competition"), m_2txtCompetitionIcon);
		_rgTabs[1] = new GUIContent(_languageManager.GetWording("competition_menu1"), m_2txtRankingIcon);

		_rHelper00 = _guiManager.FixBackground(0.554f);
		_rHelper01 = new Rect(0, 0, _iWidth, _iHeight);
		_rHelper02 = new Rect(_rHelper01.width - 100, _rHelper01.height - 100, 80, 80);
		_rHelper03 = new Rect(0.5f * (_iWidth - 138) - 400f, 190, 800f, 430f);
		_rHelper04 = new Rect(_rHelper03.x, _rHelper03.y - 77, 800, 72);
		_rHelper03b = new Rect(0.5f * (_iWidth - 138) - 400f, 113f, 800f, 507f);
		_rHelper21 = new Rect(10f, 10f, 650f, 390f);
		_rHelper05 = new Rect(0.5f * _rHelper21.width - 265, 5f, 529f, 44f);
		_rHelper06 = new Rect(54, 0f, 475f, 44f);
		_rHelper06b = new Rect(_rHelper05.width - 128, 0f, 20f, 44f);
		_rHelper07 = new Rect(0f, 0f, 44f, 44f);
		_rHelper08 = new Rect(_rHelper05.width - 98, 5f, 93f, 34f);
		_rHelper09 = new Rect(98, 19, 667, 401f);
		_rHelper10 = new Rect(_rHelper09.width - 230, _rHelper09.height - 180, 200f, 70f);
		_rHelper11 = new Rect(_rHelper09.width - 230, _rHelper09.height - 100, 200f, 45f);
		_rHelper12 = new Rect(0.5f * _rHelper21.width - 119, 20f, 238f, 63f);
		_rHelper13 = new Rect(_rHelper21.width - 189, 25f, 168f, 50f);
		_rHelper14 = new Rect(504, 92f, 70f, 70f);
		_rHelper15 = new Rect(_rHelper14.x + 40, _rHelper14.y + 30f, 40f, 30f);
		_rHelper16 = new Rect(25, 25, 369, 145);
		_rHelper17 = new Rect(5, 22, 93, 395);
		_rHelper18 = new Rect(0, 0, _rHelper09.width, _rHelper09.height);
		_rHelper19 = new Rect(115f, 221f, 288f, 36f);
		_rHelper20 = new Rect(115f, 311f, 288f, 36f);
		_rHelper22 = new Rect(0.5f * _iWidth - 325f, 0.5f * _iHeight - 150f, 650f, 300f);
		_rHelper23 = new Rect(_rHelper22.xMax, _rHelper22.y, 64f, 64f);
		_rHelper24 = new Rect(10f, 30f, _rHelper22.width - 20f, 200f);
		_rHelper25 = new Rect(0.5f * _rHelper22.width - 75f, _rHelper22.height - 80f, 150f, 60f);
		_rHelper26 = new Rect(0f, 30f, 180f, 250f);
		_rHelper27 = new Rect(0f, 0f, _rHelper26.width, 50f);
		_rHelper28 = new Rect(0.5f * _rHelper26.width - 64, 50f, 128f, 55f);
		_rHelper29 = new Rect(0.5f * _rHelper26.width - 55, 110, 110f, 124f);
		_rHelper30 = new Rect(0.5f * _iWidth - 230f, 0.5f * _iHeight - 105f, 460f, 210f);
		_rHelper31 = new Rect(0f, 20f, _rHelper30.width, 100f);
		_rHelper32 = new Rect(0.5f * _rHelper30.width - 75f, _rHelper30.height - 80f, 150f, 60f);
		_rHelper33 = new Rect(_rHelper03.x + _rHelper21.x + 0.5f * (_rHelper03.width - _rHelper21.width), 90f + _rHelper03.y + _rHelper21.y, _rHelper21.width, _rHelper21.height - 90f);
		_rHelper34 = new Rect(_rHelper03.x + _rHelper09.x + _rHelper21.x, 90f + _rHelper03.y + _rHelper09.y + _rHelper21.y, _rHelper21.width, _rHelper21.height - 90f);		
		_rHelper35 = new Rect(0f, 0f, 0f, 72f);
		_rHelper35b = new Rect(0f, -10f, 55f, 55f);
		_rHelper36 = new Rect(34f, 99f, 500f, 400f);
		_rHelper36a = new Rect(13f, 95f, 386f, 309f);
		_rHelper36b = new Rect(406f, 95f, 386f, 309f);
		_rHelper37 = new Rect(0f, 0f, 807f, 91f);
		_rHelper38 = new Rect(94f, 91f, 391f, 410f);
		_rHelper39 = new Rect(574f, 411f, 216f, 75f);
		_rHelper39a = new Rect(0.5f * (_rHelper36a.x + _rHelper36a.xMax) - 108f, _rHelper36a.yMax + 5f, 216f, 75f);
		_rHelper39b = new Rect(0.5f * (_rHelper36b.x + _rHelper36b.xMax) - 108f, _rHelper36b.yMax + 5f, 216f, 75f);
		_rHelper40 = new Rect(570f, 135f, 200f, 100f);
		_rHelper41 = new Rect(572f, 242f, 83f, 74f);
		_rHelper42 = new Rect(678f, 242f, 83f, 74f);
		_rHelper43 = new Rect(_rHelper03b.width - 64f, 0f, 64f, 64f);
		_rHelper44 = new Rect(0, _iHeight - 30, _iWidth, 30);
		
		_iUserID = _gameManager.UserAccount.GetID();
		_previousSelectedHorse = _gameManager.UserAccount.GetSelectedHorseId();

		StartCoroutine(_serverListenerManager.OnTryGetTotalRanking());
		
		_currentCompetition = _gameManager.GetCompetitions().GetCompetition(_eCurrentCompetition, _iSelectedLeague);
		
		Rect rankingFrame = _iScreenLevel == 0 ? _rHelper33 : _rHelper34;
		_tsRanking = new CTouchScroll(rankingFrame, new Rect(0, 0, rankingFrame.width, rankingFrame.height), false, true, 839, Vector2.zero);
		_tsRanking._touchscrollDelegate = RankingContent;
		UpdateRankingScroll(_iNumberOfParticipants);

		UpdateCurrentCompetition();
	}

	void OnGUI()
	{
		GUI.skin = _gameManager.GetGUISkin();
		_guiManager.FixGUIStart();
		
		GUI.DrawTexture(_rHelper00, m_2txtBackground);

		_gameManager.BringTopBarToFront();
		
		if (_gameManager.UserAccount.GetNumberOfHorses() == 0)
		{
			GUI.Label(_rHelper01, _languageManager.GetWording("competition_titre_pas_de_chevaux"), "dialog_normal");
		}
		else if (_gameManager.UserAccount.IsHorseAColt())
		{
			GUI.Label(_rHelper01, _languageManager.GetWording("ecurie_age_txt1"), "dialog_error_center");
		}
		else
		{
			//Update tab and screens
			if (_rgiLevels != null && _previousSelectedHorse != _gameManager.UserAccount.GetSelectedHorseId())
			{
				_iSelectedLeague = GetPlayableLeague();
				_previousSelectedHorse = _gameManager.UserAccount.GetSelectedHorseId();
				
				if (_gameManager.UserAccount.IsHorseAvailable() && !_gameManager.UserAccount.IsPendingJackpot())
				{
					UpdateCurrentCompetition();
				}
			}

			if (_iScreenSubLevel == 1)
			{
				GUI.Window(8, _rHelper01, ShowRecompenses, string.Empty, "flat_button");
			}
			else if (_iScreenSubLevel == 2 && !GameObject.Find("_tutorial_manager"))
			{
				GUI.Window(9, _rHelper01, ShowParticipation, string.Empty, "flat_button");
			}

			if (!_bShowBeautyContest)
			{
				GUI.DrawTexture(_rHelper03, m_rg2txtWindowTransparent[_iSelectedLeague]);
				DrawLeagueButtons();

				GUI.BeginGroup(_rHelper03);

				if (_iScreenLevel == 0)
				{
					DrawRanking(0.5f * (_rHelper03.width - _rHelper21.width));
				}
				else
				{
					DrawCompetitionWindow();
					
					if (_iTab == 1) //Show that a ranking tab is active.
					{
						GUI.Label(new Rect(140, 5, 110, 110), GetSidebarButton(_iScreenLevel), "flat_button");
					}
				}

				GUI.EndGroup();
			}
			else
			{
				GUI.DrawTexture(_rHelper03b, m_2txtConfirmationWindow);
				GUI.BeginGroup(_rHelper03b);
			
				if (!_bShowComparison)
				{
					GUI.DrawTexture(_rHelper36, m_rg2txtBeautyContestBackgrounds[_iBackgroundIndex]);
					_guiManager.DrawHorseImage(_rHelper38);
					GUI.Label(_rHelper37, _languageManager.GetWording("competition15"), "activity_title");
					GUI.Label(_rHelper40, _languageManager.GetWording("competition18") + (_iBackgroundIndex + 1), "decor_number");

					if (GUI.Button(_rHelper41, "<", "navigation"))
					{
						_soundManager.PlayClickSound();
						
						if (_iBackgroundIndex == 0)
						{
							_iBackgroundIndex = m_rg2txtBeautyContestBackgrounds.Length - 1;
						}
						else
						{
							_iBackgroundIndex--;
						}
					}
					
					if (GUI.Button(_rHelper42, ">", "navigation"))
					{
						_soundManager.PlayClickSound();

						if (_iBackgroundIndex == m_rg2txtBeautyContestBackgrounds.Length - 1)
						{
							_iBackgroundIndex = 0;
						}
						else
						{
							_iBackgroundIndex++;
						}
					}
					
					if (_guiManager.HasFinishedDownloadingHorse() && GUI.Button(_rHelper39, _languageManager.GetWording("competition19"), "button_green"))
					{
						StartCoroutine(CaptureScreenshot(_rHelper03b.x + _rHelper36.x, _rHelper03b.y + _rHelper36.y, _rHelper36.width, _rHelper36.height));
					}
				}
				else if (_CompetitionBallotTextures != null)
				{
					GUI.DrawTexture(_rHelper36a, _CompetitionBallotTextures.GetHorse1Image());
					
					if (GUI.Button(_rHelper39a, _languageManager.GetWording("competition14"), "button_green"))
					{
						StartCoroutine(_serverListenerManager.OnTryVoteBeauty(_gameManager.GetCompetitions().GetCompetitionID(_eCurrentCompetition, _iSelectedLeague), _CompetitionBallotTextures.GetHorse1ID()));
					}
					
					GUI.DrawTexture(_rHelper36b, _CompetitionBallotTextures.GetHorse2Image());
					
					if (GUI.Button(_rHelper39b, _languageManager.GetWording("competition14"), "button_green"))
					{
						StartCoroutine(_serverListenerManager.OnTryVoteBeauty(_gameManager.GetCompetitions().GetCompetitionID(_eCurrentCompetition, _iSelectedLeague), _CompetitionBallotTextures.GetHorse2ID()));
					}
				}
				
				if (GUI.Button(_rHelper43, string.Empty, "close_button"))
				{
					_soundManager.PlayClickSound();
					_bShowBeautyContest = false;
					_bShowComparison = false;
				}

				GUI.EndGroup();
			}
			
			_guiManager.ShowBusyWindow();
			
			if (_bShowGenericWindow)
			{
				GUI.Window(512, _rHelper01, GUIGenericWindow, string.Empty, "flat_button");
			}

			GUI.Label(_rHelper44, _languageManager.GetWording("competition_tooltip"), "tip");

			if (GUI.Button(_rHelper02, _languageManager.GetWording("interface_retour"), "option_button") && _iScreenSubLevel == 0)
			{
				_soundManager.PlayClickSound();
				_gameManager.LoadLevel("MainMenu");
			}

			_guiManager.FixGUIEnd();

			_tsSidebar.OnGUI(false);

			if (_iScreenLevel == 0 || _iTab == 1)
			{
				if(!_bShowBeautyContest && !_bIsLoading)
					_tsRanking.OnGUI(false);
			}
		}
	}
	
	void OnDestroy()
	{
		_serverListenerManager.RemoveFromGetCompetitionsNotifier(new DServerSubmitNotifier(OnGetCompetitions));
		_serverListenerManager.RemoveFromGetCompetitionRankingNotifier(new DServerSubmitNotifier(OnGetRankingOfCompetition));
		_serverListenerManager.RemoveFromGetCompetitionTotalRankingNotifier(new DServerSubmitNotifier(OnGetTotalRanking));
		_serverListenerManager.RemoveFromGetCompetitionPlayNotifier(new DServerSubmitNotifier(OnGetPlay));
		_serverListenerManager.RemoveFromBeautyContestPlayNotifier(new DServerSubmitNotifier(OnBeautyContestPlay));
		_serverListenerManager.RemoveFromGetBeautyHorsesNotifier(new DServerSubmitNotifier(OnGetBeautyHorses));
		_serverListenerManager.RemoveFromVoteBeautyNotifier(new DServerSubmitNotifier(OnVoteBeauty));

		_gameManager.GetCompetitions().ResetCompetitionsData();

		_RankingByLeague.Clear();
		_RankingStatistics.Clear();
		
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Destroys the competition ballot textures.
	/// </summary>
	public void DestroyCompetitionBallotTextures()
	{
		_gameManager.DestroyRanchGameObject(ref _goCompetitionBallotTextures);
		_goCompetitionBallotTextures = null;
		_CompetitionBallotTextures = null;
	}
	
	/// <summary>
	/// Create the competition ballot textures.
	/// </summary>
	public void CreateCompetitionBallotTextures()
	{
		if (_goCompetitionBallotTextures != null)
		{
			DestroyCompetitionBallotTextures();
		}
		_goCompetitionBallotTextures = Instantiate(Resources.Load("Prefabs/_prefab_CompetitionBallotTextures")) as GameObject;
		_CompetitionBallotTextures = _goCompetitionBallotTextures.GetComponent<CCompetitionBallot>();
		_CompetitionBallotTextures.SetServerManager(ref _serverListenerManager);
	}
	
	/// <summary>
	/// Gets the league button based on the current index and language.
	/// </summary>
	/// <returns>
	/// The league button.
	/// </returns>
	/// <param name="a_iIndex">
	/// The selected league index.
	/// </param>
	/// <param name="a_bIsActive">
	/// If set to <c>true</c> the league button is for an active league. 
	/// </param>
	private Texture2D GetLeagueButton(int a_iIndex, bool a_bIsActive)
	{
		switch (_languageManager.GetLanguageIndex())
		{
		case 0: return a_bIsActive ? m_2txtLeagueButtonActive_FR[a_iIndex] : m_2txtLeagueButtonInactive_FR[a_iIndex];
		case 1: return a_bIsActive ? m_2txtLeagueButtonActive_EN[a_iIndex] : m_2txtLeagueButtonInactive_EN[a_iIndex];
		case 2: return a_bIsActive ? m_2txtLeagueButtonActive_DE[a_iIndex] : m_2txtLeagueButtonInactive_DE[a_iIndex];
		case 3: return a_bIsActive ? m_2txtLeagueButtonActive_ES[a_iIndex] : m_2txtLeagueButtonInactive_ES[a_iIndex];
		case 4: return a_bIsActive ? m_2txtLeagueButtonActive_IT[a_iIndex] : m_2txtLeagueButtonInactive_IT[a_iIndex];
		default: return a_bIsActive ? m_2txtLeagueButtonActive_FR[a_iIndex] : m_2txtLeagueButtonInactive_FR[a_iIndex];
		}		
	}

	/// <summary>
	/// Gets the activity logo based on the current index and language.
	/// </summary>
	/// <returns>
	/// The activity logo.
	/// </returns>
	/// <param name="a_iIndex">
	/// The selecteed index.
	/// </param>
	private Texture2D GetActivityLogo(int a_iIndex)
	{
		switch (_languageManager.GetLanguageIndex())
		{
		case 0: return m_rg2txtActivityLogos_FR[a_iIndex];
		case 1: return m_rg2txtActivityLogos_EN[a_iIndex];
		case 2: return m_rg2txtActivityLogos_DE[a_iIndex];
		case 3: return m_rg2txtActivityLogos_ES[a_iIndex];
		case 4: return m_rg2txtActivityLogos_IT[a_iIndex];
		default: return m_rg2txtActivityLogos_FR[a_iIndex];
		}		
	}
	
	/// <summary>
	/// Generic window.
	/// </summary>
	/// <param name="a_windowID">The window's ID.</param>
	private void GUIGenericWindow(int a_windowID)
	{
		GUI.DrawTexture(_rHelper01, m_2txtOccluder, ScaleMode.ScaleAndCrop);
		GUI.DrawTexture(_rHelper30, m_2txtConfirmationWindow);
		
		GUI.BeginGroup(_rHelper30);

		GlobalMethods.FixCharacters(ref _strGenericMessage, false);
		GUI.Label(_rHelper31, _strGenericMessage, "label_small");
		
		if (GUI.Button(_rHelper32, _languageManager.GetWording("interface_ok"), "button_green"))
		{
			_soundManager.PlayClickSound();
			_bShowGenericWindow = false;
		}

		GUI.EndGroup();
		
		if (GUI.Button(_rHelper02, _languageManager.GetWording("interface_retour"), "option_button"))
		{
			_soundManager.PlayClickSound();
			_gameManager.LoadLevel("MainMenu");
		}
	}

	/// <summary>
	/// Displays the rewards you can win if you place in the current competition.
	/// </summary>
	/// <param name="a_windowID">The window's ID.</param>
	private void ShowRecompenses(int a_windowID)
	{
		GUI.DrawTexture(_rHelper01, m_2txtOccluder, ScaleMode.ScaleAndCrop);
		
		if (GUI.Button(_rHelper23, string.Empty, "close_button"))
		{
			_soundManager.PlayClickSound();
			_iScreenSubLevel = 0;
		}
		
		GUI.DrawTexture(_rHelper22, m_2txtConfirmationWindow);
		
		GUI.BeginGroup(_rHelper22);
		
		for (int i=0; i<3; i++)
		{
			_rHelper26.x = 27.5f + (_rHelper26.width + 27.5f) * i;
			
			GUILayout.BeginArea(_rHelper26);
			
			string strPlace = string.Empty;
			
			switch (i)
			{
			case 0: strPlace = _languageManager.GetWording("competition_tab_classement1"); break;
			case 1: strPlace = _languageManager.GetWording("competition_tab_classement2"); break;
			case 2: strPlace = _languageManager.GetWording("competition_tab_classement3"); break;
			}
			
			GUI.Label(_rHelper27, strPlace, "label_small");
			
			if (_currentCompetition != null)
			{
				if (_currentCompetition.GetRewardCredits(i) > 0)
				{
					GUI.Label(_rHelper28, "+ " + _currentCompetition.GetRewardCredits(i), "credit_bonus_small");
				}
				else
				{
					GUI.Label(_rHelper28, "+ " + _currentCompetition.GetRewardRanchs(i), "ranch_bonus_small");
				}
			}

			GUI.Label(_rHelper29, m_2txtWindowTransparent, "flat_button");
			
			if (_currentCompetition != null)
			{
				GUI.Label(_rHelper29, _currentCompetition.GetRewardImage(i), "item");
			}
			
			GUILayout.EndArea();
		}
		
		GUI.EndGroup();
		
		if (GUI.Button(_rHelper02, _languageManager.GetWording("interface_retour"), "option_button"))
		{
			_soundManager.PlayClickSound();
			_gameManager.LoadLevel("MainMenu");
		}
	}
	
	/// <summary>
	/// Shows the result of participating in the current competition.
	/// </summary>
	/// <param name="a_windowID">The window's ID.</param>
	private void ShowParticipation(int a_windowID)
	{
		GUI.DrawTexture(_rHelper01, m_2txtOccluder, ScaleMode.ScaleAndCrop);
		
		if (GUI.Button(_rHelper23, string.Empty, "close_button"))
		{
			_soundManager.PlayClickSound();
			_iScreenSubLevel = 0;
		}
		
		GUI.DrawTexture(_rHelper22, m_2txtConfirmationWindow);
		
		GUI.BeginGroup(_rHelper22);
		
		if (!_bIsLoading)
		{
			if (_bHasParticipated)
			{
				GUI.Label(_rHelper24, _languageManager.GetWording("competition23") + _iScore + "\n" + _languageManager.GetWording("competition24") + _iHighscore + "\n" + _languageManager.GetWording("competition22"), "dialog_normal");
			}
			else
			{
				GUI.Label(_rHelper24, _strCompetitionMessage, "dialog_normal");
			}
			
			if (GUI.Button(_rHelper25, _languageManager.GetWording("interface_ok"), "button_green"))
			{
				_iScreenSubLevel = 0;
			}
		}
		
		GUI.EndGroup();
		
		if (GUI.Button(_rHelper02, _languageManager.GetWording("interface_retour"), "option_button"))
		{
			_soundManager.PlayClickSound();
			_gameManager.LoadLevel("MainMenu");
		}
	}
	
	/// <summary>
	/// Draws the ranking.
	/// </summary>
	/// <param name="a_fXPosition">The X position of the ranking window.</param>
	private void DrawRanking(float a_fXPosition)
	{
		_rHelper21.x = a_fXPosition + 10f;
		
		GUI.BeginGroup(_rHelper21, string.Empty, "flat_button");
		
		GUI.DrawTexture(_rHelper12, m_2txtRanking[_languageManager.GetLanguageIndex()]);
		
		if (GUI.Button(_rHelper13, _bShowOnlyMyHorses ? _languageManager.GetWording("competition26") : _languageManager.GetWording("competition2"), "button_green")
		    && _bFinishedLoadingCompetitions)
		{
			_bShowOnlyMyHorses = !_bShowOnlyMyHorses;
		}
		
		GUI.EndGroup();
	}

	/// <summary>
	/// Draws the competition level window.
	/// </summary>
	private void DrawCompetitionWindow()
	{
		_iTab = GUI.SelectionGrid(_rHelper17, _iTab, _rgTabs, 1, "vertical_tabs");
		
		if (!_gameManager.UserAccount.IsHorseAvailable() || _gameManager.UserAccount.IsPendingJackpot())
		{
			_iTab = 0;
		}
		
		GUI.DrawTexture(_rHelper09, m_2txtWindowRanking);
		
		GUI.BeginGroup(_rHelper09);
		
		if (_iTab == 0)
		{
			GUI.DrawTexture(_rHelper18, m_2txtWindowCompetition[_languageManager.GetLanguageIndex()]);

			if (GetActivityLogo(_iScreenLevel - 1) != null)
				GUI.DrawTexture(_rHelper16, GetActivityLogo(_iScreenLevel - 1));
				
			if (!_bIsLoading && _bNeedsRefresh)
			{
				UpdateCurrentCompetition();
				_bNeedsRefresh = false;
			}
			
			if (_currentCompetition != null)
			{
				string strName = _currentCompetition.GetRequirement();
				GlobalMethods.FixCharacters(ref strName, false);
				
				string strEndTime = GlobalMethods.FormatTime(_currentCompetition.GetEnd());
				
				GUI.Label(_rHelper19, strEndTime, "label_busy_small");
				
				GUI.Label(_rHelper20, strName, "label_busy_small");
				
				GUI.DrawTexture(_rHelper14, m_2txtEnergyIcon, ScaleMode.ScaleToFit);

				GUI.Label(_rHelper15, _guiManager.FormatBonus(( - _currentCompetition.GetEnergyCost()).ToString(),out gsStyle), gsStyle);
			}
			
			if (GUI.Button(_rHelper10, _languageManager.GetWording("competition_bouton_voir_recompenses"), "button_green")
			    && _iScreenSubLevel == 0 && _currentCompetition != null && _bFinishedLoadingCompetitions && _gameManager.UserAccount.IsHorseAvailable())
			{
				_soundManager.PlayClickSound();
				_iScreenSubLevel = 1;
			}
			
			if (GUI.Button(_rHelper11, _languageManager.GetWording("competition12"), "button_red")
			    && _iScreenSubLevel == 0 && _currentCompetition != null && _bFinishedLoadingCompetitions && _gameManager.UserAccount.IsHorseAvailable())
			{
				if (_eCurrentCompetition != enumCompetitionType.Beauty)
				{
					if (!_bIsLoading)
					{
						_soundManager.PlayClickSound();
						StartCoroutine(_serverListenerManager.OnTryGetCompetitionPlay(_gameManager.GetCompetitions().GetCompetitionID(_eCurrentCompetition, _iSelectedLeague), _gameManager.UserAccount.GetSelectedHorseId()));
						_bIsLoading = true;
						_bNeedsRefresh = true;
						_iScreenSubLevel = 2;
					}
				}
				else
				{
					_bShowBeautyContest = true;
				}
			}
		}
		
		if (_iTab == 1)
		{
			DrawRanking(0f);
		}
		
		GUI.EndGroup();
	}
	
	/// <summary>
	/// Gets the playable league.
	/// </summary>
	/// <returns>The playable league.</returns>
	public int GetPlayableLeague()
	{
		int iHorseLevel = _gameManager.UserAccount.GetHorseLevel();
		int iPlayableLeague = 0;
		
		//Decide the user's highest playable league.
		if (iHorseLevel >= _rgiLevels[0] && iHorseLevel < _rgiLevels[1])
		{
			iPlayableLeague = 0;
		}
		else if (iHorseLevel >= _rgiLevels[1] && iHorseLevel < _rgiLevels[2])
		{
			iPlayableLeague = 1;
		}
		else if (iHorseLevel >= _rgiLevels[2] && iHorseLevel < _rgiLevels[3])
		{
			iPlayableLeague = 2;
		}
		else if (iHorseLevel >= _rgiLevels[3] && iHorseLevel < _rgiLevels[4])
		{
			iPlayableLeague = 3;
		}
		else if (iHorseLevel >= _rgiLevels[4])
		{
			iPlayableLeague = 4;
		}
		
		return iPlayableLeague;
	}
	
	/// <summary>
	/// Draws the league buttons.
	/// </summary>
	private void DrawLeagueButtons()
	{
		GUI.BeginGroup(_rHelper04);
		
		for (int i=0; i<5; i++)
		{
			_rHelper35.width = 0.5f * GetLeagueButton(i, true).width;
			_rHelper35b.x = _rHelper35.xMax - 45;
			
			if (_bFinishedLoadingCompetitions)
			{
				if (i == _iSelectedLeague)
				{
					GUI.DrawTexture(_rHelper35, GetLeagueButton(i, true));
					
					if (GUI.Button(_rHelper35, string.Empty, "flat_button"))
					{
						_soundManager.PlayClickSound();
						_currentCompetition = _gameManager.GetCompetitions().GetCompetition(_eCurrentCompetition, _iSelectedLeague);
					}
				}
				else
				{
					GUI.DrawTexture(_rHelper35, GetLeagueButton(i, false));
					GUI.Button(_rHelper35, string.Empty, "flat_button");
				}

				GUI.Label(_rHelper35b, _rgiLevels[i].ToString(), "level");
			}
			else
			{
				GUI.DrawTexture(_rHelper35, GetLeagueButton(i, false));
				GUI.Button(_rHelper35, string.Empty, "flat_button");
			}
			
			_rHelper35.x += _rHelper35.width + 2;
		}
		
		_rHelper35.x = 0;
		
		GUI.EndGroup();
	}
	
	/// <summary>
	/// Updates the ranking scroll.
	/// </summary>
	/// <param name="a_numberOfElements">The number of elements of the ranking windows.</param>
	private void UpdateRankingScroll(int a_numberOfElements)
	{
		_tsRanking.SetScrollMin(0, (int)(25 + (10 + _rHelper05.height) * Mathf.Clamp(a_numberOfElements - 6, 0, 10000)));
		_tsRanking.ResetPosition();
	}
	
	/// <summary>
	/// Draws the sidebar.
	/// </summary>
	private void SidebarContent()
	{
		if (GUILayout.Button(GetSidebarButton(2), "sidebar_icon", GUILayout.Width(98), GUILayout.Height(93))
		    && _gameManager.UserAccount.IsHorseAvailable() && _bFinishedLoadingCompetitions && !_bIsLoading)
		{
			_soundManager.PlayClickSound();
			_iScreenLevel = 2;
			_iTab = 0;
			_tsRanking.SetFrameRect(_rHelper34);
			_eCurrentCompetition = enumCompetitionType.Training;
			UpdateCurrentCompetition();
			_bShowBeautyContest = false;
		}
		
		if (GUILayout.Button(GetSidebarButton(1), "sidebar_icon", GUILayout.Width(98), GUILayout.Height(93))
		    && _gameManager.UserAccount.IsHorseAvailable() && _bFinishedLoadingCompetitions && !_bIsLoading)
		{
			_soundManager.PlayClickSound();
			_iScreenLevel = 1;
			_iTab = 0;
			_tsRanking.SetFrameRect(_rHelper34);
			_eCurrentCompetition = enumCompetitionType.Obstacles;
			UpdateCurrentCompetition();
			_bShowBeautyContest = false;
		}
		
		if (GUILayout.Button(GetSidebarButton(3), "sidebar_icon", GUILayout.Width(98), GUILayout.Height(93))
		    && _gameManager.UserAccount.IsHorseAvailable() && _bFinishedLoadingCompetitions && !_bIsLoading)
		{
			_soundManager.PlayClickSound();
			_iScreenLevel = 3;
			_iTab = 0;
			_tsRanking.SetFrameRect(_rHelper34);
			_eCurrentCompetition = enumCompetitionType.Cross;
			UpdateCurrentCompetition();
			_bShowBeautyContest = false;
		}
		
		if (GUILayout.Button(GetSidebarButton(4), "sidebar_icon", GUILayout.Width(98), GUILayout.Height(93))
		    && _gameManager.UserAccount.IsHorseAvailable() && _bFinishedLoadingCompetitions && !_bIsLoading)
		{
			_soundManager.PlayClickSound();
			_iScreenLevel = 4;
			_iTab = 0;
			_tsRanking.SetFrameRect(_rHelper34);
			_eCurrentCompetition = enumCompetitionType.Speed;
			UpdateCurrentCompetition();
			_bShowBeautyContest = false;
		}
		
		if (GUILayout.Button(GetSidebarButton(5), "sidebar_icon", GUILayout.Width(98), GUILayout.Height(93))
		    && _gameManager.UserAccount.IsHorseAvailable() && _bFinishedLoadingCompetitions && !_bIsLoading)
		{
			_soundManager.PlayClickSound();
			_iScreenLevel = 5;
			_iTab = 0;
			_tsRanking.SetFrameRect(_rHelper34);
			_eCurrentCompetition = enumCompetitionType.Complete;
			UpdateCurrentCompetition();
			_bShowBeautyContest = false;
		}
		
		if (GUILayout.Button(GetSidebarButton(6), "sidebar_icon", GUILayout.Width(98), GUILayout.Height(93))
		    && _gameManager.UserAccount.IsHorseAvailable() && _bFinishedLoadingCompetitions && !_bIsLoading)
		{
			_soundManager.PlayClickSound();
			_iScreenLevel = 6;
			_iTab = 0;
			_tsRanking.SetFrameRect(_rHelper34);
			_eCurrentCompetition = enumCompetitionType.Beauty;
			UpdateCurrentCompetition();
		}
		
		if (GUILayout.Button(GetSidebarButton(0), "sidebar_icon", GUILayout.Width(98), GUILayout.Height(93))
		    && _gameManager.UserAccount.IsHorseAvailable() && _bFinishedLoadingCompetitions && !_bIsLoading)
		{
			_soundManager.PlayClickSound();
			_iScreenLevel = 0;
			_iTab = 0;
			_tsRanking.SetFrameRect(_rHelper33);
			StartCoroutine(_serverListenerManager.OnTryGetTotalRanking());
			_bIsLoading = true;
			_bNeedsRefresh = true;
			_bShowBeautyContest = false;
		}
	}
	
	/// <summary>
	/// Draws the ranking list.
	/// </summary>
	private void RankingContent()
	{
		if (_iScreenLevel == 0 && !_RankingByLeague.ContainsKey(_iSelectedLeague))
		{
			return;
		}
		
		int iPosition = 0;
		
		// The list drawn gives the count: both ranking replies set _iNumberOfParticipants, in any order
		for (int i=0; i<(_iScreenLevel == 0 ? _RankingByLeague[_iSelectedLeague].Count : _RankingStatistics.Count); i++)
		{
			CStatistic item;

			if (_iScreenLevel == 0)
			{
				item = (CStatistic)_RankingByLeague[_iSelectedLeague][i];
			}
			else
			{
				item = (CStatistic)_RankingStatistics[i];
			}
			
			if (!_bShowOnlyMyHorses)
			{
				string ranchName = item.GetRanchName();
				GlobalMethods.FixCharacters(ref ranchName, false);
				string horseName = item.GetHorseName();
				GlobalMethods.FixCharacters(ref horseName, false);
				string score = item.GetScore();
				string entry = ranchName + " - " + horseName;
				
				_rHelper05.y = 5f + i * (_rHelper05.height + 10);
				
				if (_tsRanking.IsOnScreen(_rHelper05, false))
				{
					GUI.BeginGroup(_rHelper05);
					
					if(GUI.Button(_rHelper06, entry, "button_contestant") && item.GetRanchId() != _iUserID.ToString())
					{
						int ranchID = -1;
						int.TryParse(item.GetRanchId(), out ranchID);
						_gameManager.StoreNonFriendInfo(ranchID, item.GetRanchName());
						_gameManager.LoadLevel("MonRanch");
					}
					
					GUI.Label(_rHelper06b, score, "score_right");
					
					GUI.Label(_rHelper07, (i + 1).ToString(), "label_rank");
					
					if (item.GetRanchId() != _iUserID.ToString())
					{
						GUI.DrawTexture(_rHelper08, m_2txtButtonVisit[_languageManager.GetLanguageIndex()]);
					}
					
					GUI.EndGroup();
				}
			}
			else
			{
				if (item.GetRanchId() == _iUserID.ToString())
				{
					string ranchName = item.GetRanchName();
					string horseName = item.GetHorseName();
					string score = item.GetScore();
					string entry = ranchName + " - " + horseName;
					
					_rHelper05.y = 5f + iPosition * (_rHelper05.height + 10f);
					
					GUI.BeginGroup(_rHelper05);
					
					GUI.Button(_rHelper06, entry, "button_contestant");
					GUI.Label(_rHelper06b, score, "score_right");
					GUI.Label(_rHelper07, (i + 1).ToString(), "label_rank");
					
					GUI.EndGroup();

					iPosition++;
				}
			}
		}
	}
	
	/// <summary>
	/// Updates the current competition.
	/// </summary>
	private void UpdateCurrentCompetition()
	{
		_currentCompetition = _gameManager.GetCompetitions().GetCompetition(_eCurrentCompetition, _iSelectedLeague);
		
		if (_currentCompetition == null && _iTab == 1)
		{
			_strGenericMessage = _languageManager.GetWording("competition25");
			_bShowGenericWindow = true;
		}
		
		int id = _gameManager.GetCompetitions().GetCompetitionID(_eCurrentCompetition, _iSelectedLeague);
		
		_bIsLoading = true;
		_bNeedsRefresh = true;
		StartCoroutine(_serverListenerManager.OnTryGetRankingOfCompetition(id));
	}
	
	/// <summary>
	/// Capture a screenshot of the current horse.
	/// </summary>
	/// <param name="a_fX">The X position.</param>
	/// <param name="a_fY">The Y position.</param>
	/// <param name="a_fWidth">The width.</param>
	/// <param name="a_fHeight">The height.</param>
	private IEnumerator CaptureScreenshot(float a_fX, float a_fY, float a_fWidth, float a_fHeight)
{
		yield return new WaitForEndOfFrame();
		
		_txt2Screenshot = new Texture2D((int)(a_fWidth * _guiManager.GetDeviceScale()), (int)(a_fHeight * _guiManager.GetDeviceScale()), TextureFormat.RGB24, false);
		_txt2Screenshot.ReadPixels(_guiManager.FixRect(new Rect(a_fX, _iHeight - a_fY - a_fHeight, a_fWidth, a_fHeight)), 0, 0, false);
		_txt2Screenshot.Apply();
		
		_bShowGenericWindow = true;
		_strGenericMessage = _languageManager.GetWording("competition27");
		
		JPGEncoder encoder = new JPGEncoder(_txt2Screenshot.GetPixels(), _txt2Screenshot.width, _txt2Screenshot.height, 70.0f);
		encoder.doEncoding();

		_rgbEncodedScreenshot = encoder.GetBytes();
		
		StartCoroutine(_serverListenerManager.OnTryGetBeautyPlay(_gameManager.GetCompetitions().GetCompetitionID(_eCurrentCompetition, _iSelectedLeague), _gameManager.UserAccount.GetSelectedHorseId(), _rgbEncodedScreenshot));
	}

	/// <summary>
	/// Recovers the mission from the received JSON structure.
	/// </summary>
	/// <param name="a_rstrServerJsonMsg">Structure with the JSON message from the server.</param>
	private void RecoverMission(ref JSONInStream a_rstrServerJsonMsg)
	{
		IJSONFieldValue json = a_rstrServerJsonMsg.node.GetField("mission_type");
		
		//check if there is a change for a mission type
		if (json != null)
		{
			JSONObjectFieldValue jsonObject = (JSONObjectFieldValue)json;
			JSONNode jsonNode = jsonObject.value;
			JSONInStream jsonStream = new JSONInStream(jsonNode);
			// get the mission info
			string s;
			jsonStream.Content("mis_id", out s);
			int missionId = -1;
			int.TryParse(s, out missionId);
			CMission mission = null;
			
			//check the datas and display the notification if info is found
			if (_gameManager.UserAccount.GetMission(ref mission, missionId))
			{
				_gameManager.ShowMission(ref mission);
			}
		}
		
		json = a_rstrServerJsonMsg.node.GetField("mission_score");
		
		//check if there is a change for a mission score
		if (json != null)
		{
			JSONObjectFieldValue jsonObject = (JSONObjectFieldValue)json;
			JSONNode jsonNode = jsonObject.value;
			JSONInStream jsonStream = new JSONInStream(jsonNode);
			// get the mission info
			string s;
			jsonStream.Content("mis_id", out s);
			int missionId = -1;
			int.TryParse(s, out missionId);
			CMission mission = null;
			
			//check the datas and display the notification if info is found
			if (_gameManager.UserAccount.GetMission(ref mission, missionId))
			{
				_gameManager.ShowMission(ref mission);
			}
		}
	}

	/// <summary>
	/// Gets the competitions from the back-end.
	/// </summary>
	/// <param name="a_rstrServerJsonMsg">Structure with the JSON response received from the server.</param>
	private void OnGetCompetitions(ref JSONInStream a_rstrServerJsonMsg)
	{
		_gameManager.GetCompetitions().RecoverCompetitions(ref a_rstrServerJsonMsg);
		_bFinishedLoadingCompetitions = true;
		_rgiLevels = _gameManager.GetCompetitions().GetLeagueLevels();
		// The selected horse's league is the one to play, once the league levels are known
		_iSelectedLeague = GetPlayableLeague();
		UpdateCurrentCompetition();
	}
	
	/// <summary>
	/// Gets the ranking of a competition from the back-end.
	/// </summary>
	/// <param name="a_rstrServerJsonMsg">Structure with the JSON response received from the server.</param>
	private void OnGetRankingOfCompetition(ref JSONInStream a_rstrServerJsonMsg)
	{
		_RankingStatistics.Clear();
		_bIsLoading = true;
		
		if (a_rstrServerJsonMsg.Count == 1)
		{
			if (a_rstrServerJsonMsg.node.fields_[0].name == "error")
			{
				_bIsLoading = false;
				return;
			}
			else if (a_rstrServerJsonMsg.node.fields_[0].name == "result")
			{
				string strResult = string.Empty;
				a_rstrServerJsonMsg.Content("result", out strResult);

				if (strResult == "nothing")
				{
					_iNumberOfParticipants = 0;
					_bIsLoading = false;
					return;
				}
			}
		}
		
		string tmpString = string.Empty;
		int tmpInt = 0;

		for (int count = a_rstrServerJsonMsg.Count, i = 0; i < count; i++)
		{
			string name = a_rstrServerJsonMsg.node.fields_[i].name;
		
			CStatistic statistic = new CStatistic();
			a_rstrServerJsonMsg.Start(name);
			a_rstrServerJsonMsg.Content("ranch", out tmpString);
			statistic.SetRanchName(ref tmpString);
			a_rstrServerJsonMsg.Content("ranch_id", out tmpInt);
			statistic.SetRanchId(tmpInt);
			a_rstrServerJsonMsg.Content("horse", out tmpString);
			statistic.SetHorseName(ref tmpString);
			a_rstrServerJsonMsg.Content("score", out tmpInt);
			statistic.SetScore(tmpInt);
			a_rstrServerJsonMsg.End();
			
			_RankingStatistics.Add(i, statistic);
		}
		
		_bIsLoading = false;
		_iNumberOfParticipants = _RankingStatistics.Count;
		UpdateRankingScroll(_iNumberOfParticipants);
	}

	/// <summary>
	/// Gets the total ranking of every league from the back-end.
	/// </summary>
	/// <param name="a_rstrServerJsonMsg">Structure with the JSON response received from the server.</param>
	private void OnGetTotalRanking(ref JSONInStream a_rstrServerJsonMsg)
	{
		string tmpString = string.Empty;
		int tmpInt = 0;
		
		_RankingByLeague.Clear();

		for (int count = a_rstrServerJsonMsg.Count, i = 0; i < count; i++)
		{
			string name = a_rstrServerJsonMsg.node.fields_[i].name;
			JSONListFieldValue jsonRanking = (JSONListFieldValue)a_rstrServerJsonMsg.node.GetField(name);
		
			if (jsonRanking == null)
			{
				_bIsLoading = false;
			}
			else
			{
				_iNumberOfParticipants = jsonRanking.value.Count;
				UpdateRankingScroll(_iNumberOfParticipants);
			
				Dictionary<int, object> Ranking = new Dictionary<int, object>();
				
				for (int j = 0; j < _iNumberOfParticipants; j++)
				{
					JSONObjectFieldValue jsonObject = (JSONObjectFieldValue)jsonRanking.value[j];
					JSONNode jsonNode = jsonObject.value;
					JSONInStream jsonStream = new JSONInStream(jsonNode);
					
					CStatistic statistic = new CStatistic();
					
					jsonStream.Content("ranch", out tmpString);
					statistic.SetRanchName(ref tmpString);
					jsonStream.Content("ranch_id", out tmpInt);
					statistic.SetRanchId(tmpInt);
					jsonStream.Content("horse", out tmpString);
					statistic.SetHorseName(ref tmpString);
					jsonStream.Content("score", out tmpInt);
					statistic.SetScore(tmpInt);
					
					Ranking.Add(j, statistic);
				}
				
				_RankingByLeague.Add(i, Ranking);
			}
		}
		
		_bIsLoading = false;
		
		if (_RankingByLeague.ContainsKey(_iSelectedLeague))
		{
			_iNumberOfParticipants = _RankingByLeague[_iSelectedLeague].Count;
			UpdateRankingScroll(_iNumberOfParticipants);
		}
	}
	
	/// <summary>
	/// Gets the list of beauty contest competitors from the back-end.
	/// </summary>
	/// <param name="a_rstrServerJsonMsg">Structure with the JSON response received from the server.</param>
	private void OnGetBeautyHorses(ref JSONInStream a_rstrServerJsonMsg)
	{
		IJSONFieldValue jsonError = a_rstrServerJsonMsg.node.GetField("error");
		IJSONFieldValue jsonResult = a_rstrServerJsonMsg.node.GetField("result");

		if (jsonError == null)
		{
			if (jsonResult != null)
			{
				string s = string.Empty;
				CreateCompetitionBallotTextures();

				a_rstrServerJsonMsg.Start("result");
				a_rstrServerJsonMsg.Start("horse1");
					a_rstrServerJsonMsg.Content("id", out s);
					_CompetitionBallotTextures.SetHorse1Id(s);
					a_rstrServerJsonMsg.Content("picture", out s);
					_CompetitionBallotTextures.SetImage(ref s, 1);
				a_rstrServerJsonMsg.End();
				
				a_rstrServerJsonMsg.Start("horse2");
					a_rstrServerJsonMsg.Content("id", out s);
					_CompetitionBallotTextures.SetHorse2Id(s);
					a_rstrServerJsonMsg.Content("picture", out s);
					_CompetitionBallotTextures.SetImage(ref s, 2);
				a_rstrServerJsonMsg.End();
				a_rstrServerJsonMsg.End();
			}
			else
			{
				_bShowGenericWindow = true;
				_strGenericMessage = _languageManager.GetWording("competition_erreur_message_pas_de_chevaux");
				
				_bShowBeautyContest = false;
				_bShowComparison = false;
			}
		}
		else
		{
			a_rstrServerJsonMsg.Content("error", out _strGenericMessage);
			GlobalMethods.FixCharacters(ref _strGenericMessage, false);
			_bShowGenericWindow = true;
			_bShowBeautyContest = false;
			_bShowComparison = false;
		}
	}
	
	/// <summary>
	/// Call after voting. Gets the next set of participants.
	/// </summary>
	/// <param name="a_rstrServerJsonMsg">Structure with the JSON response received from the server.</param>
	private void OnVoteBeauty(ref JSONInStream a_rstrServerJsonMsg)
	{
		IJSONFieldValue json = a_rstrServerJsonMsg.node.GetField("result");
		Dictionary <string, string> parameters = new Dictionary<string,string>();
		parameters.Add("Date of first app launch", _gameManager.UserAccount.GetReformatedSuscribeDate());
		FlurryAndroid.logEvent ("COMPETITION_VOTE_BEAUTY", parameters, false);
		if (json == null)
		{
			_bShowGenericWindow = true;
			_strGenericMessage = _languageManager.GetWording("competition_erreur_message_pas_de_vote");
			_bShowBeautyContest = false;
			return;
		}
		
		CreateCompetitionBallotTextures();
		
		a_rstrServerJsonMsg.Start("result");
			a_rstrServerJsonMsg.Content("info", out _strGenericMessage);
			a_rstrServerJsonMsg.Start("horses");
				a_rstrServerJsonMsg.Start("horse1");
				string s;
				a_rstrServerJsonMsg.Content("id", out s);
				_CompetitionBallotTextures.SetHorse1Id(s);
				a_rstrServerJsonMsg.Content("picture", out s);
				_CompetitionBallotTextures.SetImage(ref s, 1);
				a_rstrServerJsonMsg.End();
				
				a_rstrServerJsonMsg.Start("horse2");
				a_rstrServerJsonMsg.Content("id", out s);
				_CompetitionBallotTextures.SetHorse2Id(s);
				a_rstrServerJsonMsg.Content("picture", out s);
				_CompetitionBallotTextures.SetImage(ref s, 2);
				a_rstrServerJsonMsg.End();
			a_rstrServerJsonMsg.End();
		a_rstrServerJsonMsg.End();
			
		_bShowGenericWindow = true;
	}
	
	/// <summary>
	/// Called after submitting the screenshot for the beauty contest.
	/// </summary>
	/// <param name="a_rstrServerJsonMsg">Structure with the JSON response received from the server.</param>
	private void OnBeautyContestPlay(ref JSONInStream a_rstrServerJsonMsg)
	{
		_bShowGenericWindow = true;
		
		string res = string.Empty;
		IJSONFieldValue jsonResult = a_rstrServerJsonMsg.node.GetField("result");
		
		if (jsonResult != null)
		{
			a_rstrServerJsonMsg.Content("result", out res);

			if (res == "ok")
			{
				Dictionary <string, string> parameters = new Dictionary<string,string>();
				parameters.Add("Date of first app launch", _gameManager.UserAccount.GetReformatedSuscribeDate());
				FlurryAndroid.logEvent ("COMPETITION_BEAUTY", parameters, false);
				_strGenericMessage = _languageManager.GetWording("competition_message_succes_screenshot");
				_bShowComparison = true;
				StartCoroutine(_serverListenerManager.OnTryGetBeautyHorses(_gameManager.GetCompetitions().GetCompetitionID(_eCurrentCompetition, _iSelectedLeague)));
			}
		}
		else
		{
			_strGenericMessage = string.Empty;
			a_rstrServerJsonMsg.Content("error", out _strGenericMessage);
			GlobalMethods.FixCharacters(ref _strGenericMessage, false);
			_bShowBeautyContest = false;
		}
	}

	/// <summary>
	/// Call after participating in a competition.
	/// </summary>
	/// <param name="a_rstrServerJsonMsg">Structure with the JSON response received from the server.</param>
	private void OnGetPlay(ref JSONInStream a_rstrServerJsonMsg)
	{		
		_bIsLoading = false;

		IJSONFieldValue json = a_rstrServerJsonMsg.node.GetField("error");
		
		if (json != null) // general competition error
		{
			_bHasParticipated = false;
			_strCompetitionMessage = string.Empty;
			a_rstrServerJsonMsg.Content("error", out _strCompetitionMessage);
			GlobalMethods.FixCharacters(ref _strCompetitionMessage, false);
			
			if (_strCompetitionMessage == "cooldown")
			{
				_strCompetitionMessage = _languageManager.GetWording("competition22");
			}
			return;
		}
		
		json = a_rstrServerJsonMsg.node.GetField("error_horse");

		if (json != null) // competition error, related to selected horse
		{
			_bHasParticipated = false;
			_strCompetitionMessage = string.Empty;
			a_rstrServerJsonMsg.Content("error_horse", out _strCompetitionMessage);
			GlobalMethods.FixCharacters(ref _strCompetitionMessage, false);
			return;
		}
		
		string competitionName = string.Empty;
		Dictionary <string, string> parameters = new Dictionary<string,string>();
		
		switch (_eCurrentCompetition) {
		case enumCompetitionType.Complete :
			competitionName = "COMPETITION_EVENTING";
			break;
		case enumCompetitionType.Cross :
			competitionName = "COMPETITION_CROSS";
			break;
		case enumCompetitionType.Obstacles :
			competitionName = "COMPETITION_OBSTACLES";
			break;
		case enumCompetitionType.Speed :
			competitionName = "COMPETITION_SPEED";
			break;
		case enumCompetitionType.Training :
			competitionName = "COMPETITION_TRAINING";
			break;
		default :
			competitionName = "COMPETITION_UNSUPORTED";
			parameters.Add("error info", _eCurrentCompetition.ToString());
			break;
		}
		
		parameters.Add("Date of first app launch", _gameManager.UserAccount.GetReformatedSuscribeDate());
		FlurryAndroid.logEvent (competitionName, parameters, false);
		
		a_rstrServerJsonMsg.Start("score");
		a_rstrServerJsonMsg.Content("score", out _iScore);
		a_rstrServerJsonMsg.Content("highscore", out _iHighscore);
		a_rstrServerJsonMsg.End();
		
		RecoverMission(ref a_rstrServerJsonMsg);
		_bHasParticipated = true;
		_strCompetitionMessage = string.Empty;
	}

	/// <summary>
	/// Sets the active sub screen in the competition level window (0 for the competition tab, 1 for ranking window).
	/// </summary>
	/// <param name="subScreenId">The sub screen id.</param>
	public void SetActiveSubScreen(int subScreenId)
	{
		_iTab = subScreenId;
	}
	
	/// <summary>
	/// Sets the active level screen (1 to 6 for competition levels, 0 for overall ranking level).
	/// </summary>
	/// <param name="screenId">The level id.</param>
	public void SetActiveScreen(int screenId)
	{
		_iScreenLevel = screenId;
		_iTab = 0;

		switch (screenId)  {
			case 0:
				StartCoroutine(_serverListenerManager.OnTryGetTotalRanking());
				_bIsLoading = true;
				_bNeedsRefresh = true;
				_tsRanking.SetFrameRect(_rHelper33);
				_bShowBeautyContest = false;
				break;
			case 1:
				_eCurrentCompetition = enumCompetitionType.Obstacles;
				UpdateCurrentCompetition();
				_tsRanking.SetFrameRect(_rHelper34);
				_bShowBeautyContest = false;
				break;
			case 2:
				_eCurrentCompetition = enumCompetitionType.Training;
				UpdateCurrentCompetition();
				_tsRanking.SetFrameRect(_rHelper34);
				_bShowBeautyContest = false;
				break;
			case 3:
				_eCurrentCompetition = enumCompetitionType.Cross;
				UpdateCurrentCompetition();
				_tsRanking.SetFrameRect(_rHelper34);
				_bShowBeautyContest = false;
				break;
			case 4:
				_eCurrentCompetition = enumCompetitionType.Speed;
				UpdateCurrentCompetition();
				_tsRanking.SetFrameRect(_rHelper34);
				_bShowBeautyContest = false;
				break;
			case 5:
				_eCurrentCompetition = enumCompetitionType.Complete;
				UpdateCurrentCompetition();
				_tsRanking.SetFrameRect(_rHelper34);
				_bShowBeautyContest = false;
				break;
			case 6:
				_eCurrentCompetition = enumCompetitionType.Beauty;
				UpdateCurrentCompetition();
				_tsRanking.SetFrameRect(_rHelper34);
				_bShowBeautyContest = true;
				break;
			default:
			break;
		}
	}
	
	/// <summary>
	/// Participates the competition.
	/// </summary>
	/// <param name="aCompetition">The competition to participate in.</param>
	/// <param name="aLeague">The league the competition is in.</param>
	public void ParticipateCompetition(enumCompetitionType aCompetition, int aLeague)
	{
		StartCoroutine(_serverListenerManager.OnTryGetCompetitionPlay(_gameManager.GetCompetitions().GetCompetitionID(aCompetition, aLeague), _gameManager.UserAccount.GetSelectedHorseId()));
		_bIsLoading = true;
		_bNeedsRefresh = true;
		_iScreenSubLevel = 2;
	}
}

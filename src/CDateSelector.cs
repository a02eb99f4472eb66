/*
 * A touch-driven birth date picker drawn with Unity's immediate-mode GUI: a text-style button
 * shows the current date and, when pressed, opens three scroll lists of days, months and years.
 * The owner must call Update, OnGUI and OnGuiNoWindow each frame. Update keeps the day count in
 * step with the chosen month and year, OnGUI draws either the date button or the OK button and
 * background, and OnGuiNoWindow draws the scroll lists. OK writes the choice as year-month-day
 * text and, when the player is connected, sends it to the server. OnUpdateBirth, registered with
 * the server manager, then copies that text into the user account.
 */
using UnityEngine;

public class CDateSelector
{
	//Manager
	private CGameManager _gameManager;
	private CSoundManager _soundManager;
	private CLanguageManager _languageManager;
	private CServerListenerManager _serverManager;

	// private textures
	private Texture2D m_2txtDateSelector;

	//Other
	private bool _bIsEditing;
	/// <summary>
	/// The selection fields are zero-based positions in these arrays, so day index 4 is "5" and
	/// month index 0 is the first month wording.
	/// </summary>
	private string[] _rgstrDays;
	private string[] _rgstrMonths;
	/// <summary>
	/// February starts at 28, and Update switches it between 28 and 29 for the selected year.
	/// </summary>
	private int[] _rgDaysInMonth;
	private string[] _rgstrYears;
	private CTouchScroll _tsDays;
	private CTouchScroll _tsMonths;
	private CTouchScroll _tsYears;
	/// <summary>
	/// Scratch rect reused by the content callbacks each time they draw.
	/// </summary>
	private Rect _rHelper = new Rect (0f, 0f, 1f, 1f);
	private Rect _rHelper01;
	private Rect _rHelper02;
	private Rect _rHelper03;
	private Rect _rHelper04;
	private Rect _rHelper05;
	private Rect _rHelper06;
	private Rect _rHelper07;
	private Rect _rHelper08;
	private Rect _rHelper09;
	private int _iSelectedDay;
	private int _iSelectedMonth;
	private int _iSelectedYear;
	private int _iPreviousSelectedDay;
	private int _iPreviousSelectedMonth;
	private int _iPreviousSelectedYear;
	private string _strDate = string.Empty;
	private Vector2 _v2Position = Vector2.zero;

	public CDateSelector (Vector2 vectorPosition, ref string date)
	{
		_languageManager = GameObject.Find ("_language_manager").GetComponent<CLanguageManager> ();
		_gameManager = GameObject.Find ("_game_manager").GetComponent<CGameManager> ();
		_serverManager = GameObject.Find("_serverListener_manager").GetComponent<CServerListenerManager>();

		//Load wordings
		_rgstrMonths = new string[] {_languageManager.GetWording ("top_bar_mois_1"), _languageManager.GetWording ("top_bar_mois_2"), _languageManager.GetWording ("top_bar_mois_3"), _languageManager.GetWording ("top_bar_mois_4"), _languageManager.GetWording ("top_bar_mois_5"), _languageManager.GetWording ("top_bar_mois_6"), _languageManager.GetWording ("top_bar_mois_7"), _languageManager.GetWording ("top_bar_mois_8"), _languageManager.GetWording ("top_bar_mois_9"), _languageManager.GetWording ("top_bar_mois_10"), _languageManager.GetWording ("top_bar_mois_11"), _languageManager.GetWording ("top_bar_mois_12")};
		
		_v2Position = vectorPosition;

		//Build the rects
		_rHelper02 = new Rect (_v2Position.x, _v2Position.y, 315f, 48f);
		_rHelper01 = new Rect (_rHelper02.x - 13f, _rHelper02.y - 95f, 340f, 242f);
		_rHelper03 = new Rect (_rHelper01.x + 50f, _rHelper01.yMax - 20f, 240f, 76f);
		_rHelper04 = new Rect (_rHelper01.x + 183f, _rHelper01.y + 11f, 54f, 212f);
		// Content heights are the row count times 45 pixels: 31 days × 45 = 1395, 12 months × 45 =
		// 540, 110 years × 45 = 4950.
		_rHelper05 = new Rect (0f, 0f, 54f, 1395f);
		_rHelper06 = new Rect (_rHelper01.x + 14f, _rHelper01.y + 11f, 160f, 212f);
		_rHelper07 = new Rect (0f, 0f, 160f, 540f);
		_rHelper08 = new Rect (_rHelper01.x + 246f, _rHelper01.y + 11f, 83f, 212f);
		_rHelper09 = new Rect (0f, 0f, 83f, 4950f);

		//Get sound manager
		_soundManager = _gameManager.GetSoundManager ();
		_soundManager.enabled = true;
		_soundManager.PlaySound ();
		
		//Initialize rgstr
		_rgstrDays = new string[31];
		// Holds 110 years ending at last year: with today's year Y, entry 0 is Y - 110 and entry
		// 109 is Y - 1.
		_rgstrYears = new string[110];
		
		//Populate rgstrDays
		for (int i = 0; i < _rgstrDays.Length; i++) {
			_rgstrDays [i] = (1 + i).ToString ();
		}
		
		//Populate rgstrYears
		for (int i = 0; i < _rgstrYears.Length; i++) {
			_rgstrYears [i] = ((System.DateTime.Today.Year - _rgstrYears.Length + i)).ToString ();
		}
		
		//Initialization
		_rgDaysInMonth = new int[] {31, 28, 31, 30, 31, 30, 31, 31, 30, 31, 30, 31};
		_strDate = date;
		// ParseDate reads the month, day and year arrays, so it must follow their setup, and
		// UpdateDays below uses the month it selects.
		ParseDate (ref _strDate);
		
		//Load textures
		m_2txtDateSelector = Resources.Load ("Textures/GUI/Other/date_selector") as Texture2D;
		
		//Create the touchscrolls
		_tsDays = new CTouchScroll (_rHelper04, _rHelper05, false, true, 312, Vector2.zero);
		_tsDays._touchscrollDelegate = new CTouchScroll.TouchScrollDelegate (DaysContent);
		_tsMonths = new CTouchScroll (_rHelper06, _rHelper07, false, true, 313, Vector2.zero);
		_tsMonths._touchscrollDelegate = new CTouchScroll.TouchScrollDelegate (MonthsContent);
		_tsYears = new CTouchScroll (_rHelper08, _rHelper09, false, true, 314, Vector2.zero);
		_tsYears._touchscrollDelegate = new CTouchScroll.TouchScrollDelegate (YearsContent);
		
		//Update the touchscrolls
		UpdateYears (110);
		// For 31 days the value passed is 45 × (31 - 5) = 1170; counts of five or fewer give 0.
		UpdateMonths (12);
		UpdateDays (_rgDaysInMonth [_iSelectedMonth]);
		
		//Center the scrollers
		CenterSelection ();

		//Add notifier
		_serverManager.AddToUpdateBirthNotifier(new DServerSubmitNotifier(OnUpdateBirth));
	}
	
	~CDateSelector ()
	{
		_serverManager.RemoveFromUpdateBirthNotifier(new DServerSubmitNotifier(OnUpdateBirth));
	}


	public bool IsEditing()
	{
		return _bIsEditing;
	}
	
	public void SetEdition(bool state)
	{
		_bIsEditing = state;
	}
	
	public string GetDate()
	{
		return _strDate;
	}

	public void Update()
	{

		if (_bIsEditing)
		{
			// Runs only when a selection has changed since the last pass; the first pass after
			// construction compares each selection against 0.
			if (_iPreviousSelectedDay != _iSelectedDay || _iPreviousSelectedMonth != _iSelectedMonth || _iPreviousSelectedYear != _iSelectedYear)
			{
				int iYear;
				
				//Update the days if february
				int.TryParse(_rgstrYears[_iSelectedYear], out iYear);
				
				// Gregorian leap rule: a year divisible by 4 is a leap year unless it is divisible
				// by 100, except when it is also divisible by 400.
				if ((iYear % 4 == 0 && iYear % 100 != 0) || iYear % 400 == 0)
				{
					_rgDaysInMonth[1] = 29;
				}
				else
				{
					_rgDaysInMonth[1] = 28;
				}
				
				//Update selected day in order to match the maximum
				if (_iSelectedDay + 1 > _rgDaysInMonth[_iSelectedMonth])
				{
					_iSelectedDay = _rgDaysInMonth[_iSelectedMonth] - 1;
				}
				
				UpdateDays(_rgDaysInMonth[_iSelectedMonth]);
				
				_iPreviousSelectedDay = _iSelectedDay;
				_iPreviousSelectedMonth = _iSelectedMonth;
				_iPreviousSelectedYear = _iSelectedYear;
			}
		}

	}

	public void OnGUI()
	{
		//Set GUI skin
		GUI.skin = _gameManager.GetGUISkin ();

		// get all current windows we are using for the date selection and bring them to the front
		GUI.BringWindowToFront (312);
		GUI.BringWindowToFront (313);
		GUI.BringWindowToFront (314);

		if (!_bIsEditing)
		{	

			// Clicking the date opens the editor and scrolls each list to the current choice.
			if (GUI.Button(_rHelper02, _strDate, "textfield_custom"))
			{
				_bIsEditing = true;
				CenterSelection ();
			}
			
		}
		else
		{
			// OK button
			if (GUI.Button(_rHelper03, _languageManager.GetWording("interface_ok"), "button_red"))
			{
				string strYear = _rgstrYears[_iSelectedYear];
				// D2 pads to two digits, so month index 2 and day index 4 give "03" and "05",
				// producing "Y-03-05" for year text Y.
				string strMonth = (_iSelectedMonth + 1).ToString("D2");
				string strDay = (_iSelectedDay + 1).ToString("D2");
				
				_strDate = strYear + "-" + strMonth + "-" + strDay;
				_bIsEditing = false;
				
				// Without a connection the new date is only kept in _strDate for GetDate; the
				// server is asked to update it only when connected.
				CenterSelection ();

				//triger form call, once a player is logged in
				if (_gameManager.IsConnected)
					_serverManager.OnTryUpdateBirth(_strDate);
			}

			GUI.DrawTexture(_rHelper01, m_2txtDateSelector, ScaleMode.StretchToFill);
		}
		
	}

	/// <summary>
	/// Draws the scroll lists outside OnGUI's code path, and only while editing.
	/// </summary>
	public void OnGuiNoWindow()
	{
		if (_bIsEditing)
		{
			_tsDays.OnGUI(false);
			_tsMonths.OnGUI(false);
			_tsYears.OnGUI(false);
		}
	}
	
	private void CenterSelection()
	{
		// Scrolls so the selection sits third from the top: day index 14 gives -45 × clamp(12, 0,
		// 26) = -540, indices 0 and 1 stay at 0, and index 30 stops at -45 × 26 = -1170.
		_tsDays.SetScrollPosition (new Vector2 (0f, -45 * Mathf.Clamp (_iSelectedDay - 2, 0, _rgstrDays.Length - 5)));
		_tsMonths.SetScrollPosition (new Vector2 (0f, -45 * Mathf.Clamp (_iSelectedMonth - 2, 0, _rgstrMonths.Length - 5)));
		_tsYears.SetScrollPosition (new Vector2 (0f, -45 * Mathf.Clamp (_iSelectedYear - 2, 0, _rgstrYears.Length - 5)));
	}
	
	private void UpdateMonths(int monthCount)
	{
		_tsMonths.SetScrollMin (0, 45 * Mathf.Clamp (monthCount - 5, 0, 10000));
	}
	
	private void UpdateDays(int daysCount)
	{
		_tsDays.SetScrollMin (0, 45 * Mathf.Clamp (daysCount - 5, 0, 10000));
	}
	
	private void UpdateYears(int yearsCount)
	{
		_tsYears.SetScrollMin (0, 45 * Mathf.Clamp (yearsCount - 5, 0, 10000));
	}
	
	private void DaysContent()
	{
		_rHelper = _rHelper05;
		// With _rHelper05.y left at 0 from the constructor, the grid is drawn at y = -5; the
		// single-column SelectionGrid returns the clicked row index, which becomes the selection.
		_rHelper.y = 2 * _rHelper05.y - 5;
		_iSelectedDay = GUI.SelectionGrid (_rHelper, _iSelectedDay, _rgstrDays, 1, "date_value");
	}
	
	private void MonthsContent()
	{
		_rHelper = _rHelper07;
		_rHelper.y = 2 * _rHelper07.y - 5;
		_iSelectedMonth = GUI.SelectionGrid (_rHelper, _iSelectedMonth, _rgstrMonths, 1, "date_value");
	}
	
	private void YearsContent()
	{
		_rHelper = _rHelper09;
		_rHelper.y = 2 * _rHelper09.y - 5;
		_iSelectedYear = GUI.SelectionGrid (_rHelper, _iSelectedYear, _rgstrYears, 1, "date_value");
	}
	
	private void ParseDate(ref string date)
	{
		System.DateTime dtTemp;
		
		// On failure TryParse yields DateTime.MinValue, so the month and day indices become 0 and
		// the year clamps to the first entry.
		System.DateTime.TryParse(date, out dtTemp);
		
		_iSelectedMonth = Mathf.Clamp (dtTemp.Month - 1, 0, _rgstrMonths.Length);
		_iSelectedDay = Mathf.Clamp (dtTemp.Day - 1, 0, _rgstrDays.Length);
		
		int iFirstYear;
		int.TryParse(_rgstrYears[0], out iFirstYear);
		
		// A year of Y - 30 gives index 80; years outside the list clamp to 0 or 109.
		_iSelectedYear = Mathf.Clamp (dtTemp.Year - iFirstYear, 0, _rgstrYears.Length - 1);
	}

	/// <summary>
	/// Registered with the server manager in the constructor, this stores the date text from the
	/// last OK press in the user account and ignores the message content.
	/// </summary>
	public void OnUpdateBirth(ref JSONInStream jsonServerMsg)
	{

		_gameManager.UserAccount.SetBirthDate(_strDate);
	}
}

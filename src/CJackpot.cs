/*
 * Runs a three-reel jackpot machine drawn with immediate-mode GUI. Draw paints the box, handle and
 * reels, and pressing the area over the handle starts a pull. Update recomputes the handle
 * rectangles each frame from an eased offset. Reels scroll a repeating texture until
 * ShowJackpotResult reveals each slot's picture, and Reset returns every flag, offset and the
 * stored result to idle.
 */
using UnityEngine;

public class CJackpot {

	Texture2D m_txt2Box;
	Texture2D m_txt2Bar;
	Texture2D m_txt2Handle;
	Texture2D m_txt2End;
	Texture2D m_txt2QuestionMark;
	Texture2D m_txt2Rolling;
	Texture2D m_txt2Result1;
	Texture2D m_txt2Result2;
	Texture2D m_txt2Result3;
	/// <summary>
	/// Rectangles in pixels: _rHelper01 and _rHelper03b are screen positions, the rest are relative
	/// to _rHelper01's corner because Draw places them inside a group; _rHelper08 is a
	/// texture-coordinate rectangle, not pixels.
	/// </summary>
	Rect _rHelper01;
	Rect _rHelper02;
	Rect _rHelper03;
	Rect _rHelper03b;
	Rect _rHelper04;
	Rect _rHelper05;
	Rect _rHelper06;
	Rect _rHelper07;
	Rect _rHelper08;
	bool _bMoveDown;
	float _fStartTime;
	bool _bStarted;
	bool _bIsHandleMoving;
	float _fYValue;
	bool _bWin;
	
	/// <summary>
	/// One flag per reel, set by ShowJackpotResult; a reel keeps rolling until its flag is true.
	/// </summary>
	bool[] _abShowResult =  new bool[3];

	CJackpotResult _jackpotResult;
	
	CGUIManager _guiManager;
	
	/* Constructor */
	public CJackpot() {
		
		_rHelper01 = new Rect(175,90,337,167);
		_rHelper02 = new Rect(324,19,8,73);
		_rHelper03 = new Rect(317,0,19,19);
		_rHelper03b = new Rect(468,75,67,138);
		_rHelper04 = new Rect(22,38,66,116);
		_rHelper05 = new Rect(118,38,66,116);
		_rHelper06 = new Rect(224,38,66,116);
		_rHelper07 = new Rect(20,95,273,3);
		// Shows one tenth of the rolling texture's height; Draw moves its y to scroll the reels.
		_rHelper08 = new Rect(0,0,1,0.1f);
		
		/*	Textures	*/
		m_txt2Box = Resources.Load("Textures/GUI/Jackpot/jackpot_box") as Texture2D;
		m_txt2Bar = Resources.Load("Textures/GUI/Jackpot/jackpot_bar") as Texture2D;
		m_txt2Handle = Resources.Load("Textures/GUI/Jackpot/jackpot_handle") as Texture2D;
		m_txt2End = Resources.Load("Textures/GUI/Jackpot/jackpot_handle_end") as Texture2D;
		m_txt2QuestionMark = Resources.Load("Textures/Jackpot/pictures/interrogation") as Texture2D;
		m_txt2Rolling = Resources.Load("Textures/GUI/Jackpot/jackpot_rolling") as Texture2D;

		// Repeat lets the ever-growing texture offset used in Draw wrap around instead of clamping
		// at the edge.
		m_txt2Rolling.wrapMode = TextureWrapMode.Repeat;

	}
	/*	Destructor	*/
	~CJackpot() {
		
	}

	public void SetGUIManager(CGUIManager a_rGUIManager) { _guiManager = a_rGUIManager; }
	/*	Get Win	*/
	public bool HasWon() {
		return _bWin;
	}

	/*	Set Win	*/
	public void SetWin(bool a_bValue) {
		_bWin = a_bValue;
	}
	/*	Get Got Result	*/
	public bool GotResult() {
		// True only once all three reels have been revealed.
		return (((_abShowResult[0]) && (_abShowResult[1])) && (_abShowResult[2]));
	}
	/*	Set a_iIndex result texture	*/
	public void SetResultImage(int a_iIndex, ref Texture2D a_rTexture2D) {
		
		switch(a_iIndex) {
			case 0:
				m_txt2Result1 = a_rTexture2D;
			break;
			case 1:
				m_txt2Result2 = a_rTexture2D;
			break;
			case 2:
				m_txt2Result3 = a_rTexture2D;
			break;
		}

	}

	/*	Get Jackpot Result	*/
	public void GetJackpotResult(ref CJackpotResult a_rResult) { a_rResult = _jackpotResult; }
	/*	Set Jackpot Result	*/
	public void SetJackpotResult(ref CJackpotResult a_rResult) { _jackpotResult = a_rResult; }
	/*	Reset	*/
	public void Reset() {
		
		_bStarted = false;
		_bMoveDown = false;
		_fStartTime = 0;
		_bIsHandleMoving = false;
		_fYValue = 0;
		_abShowResult[0] = false;
		_abShowResult[1] = false;
		_abShowResult[2] = false;
		_bWin = false;
		_jackpotResult = null;
	}

	/*	Draw	*/
	public void Draw() {

		GUI.DrawTexture(_rHelper01,m_txt2Box);

		// The invisible button lies over the handle; SetGUIManager must be called before the first
		// click, or the ResultManager call throws NullReferenceException. Clicks while the handle
		// is moving are ignored.
		if(GUI.Button(_rHelper03b,string.Empty,"flat_button")){
			if(!_bIsHandleMoving) {
				_bStarted = true;
				_fStartTime = Time.time;
				_bIsHandleMoving = true;
				_guiManager.ResultManager();
			}
		}

		GUI.BeginGroup(_rHelper01);
		
		GUI.DrawTexture(_rHelper02,m_txt2Handle);
		GUI.DrawTexture(_rHelper03,m_txt2End);

		if(!_bStarted) {
			GUI.Label(_rHelper04,m_txt2QuestionMark,"flat_button");
			GUI.Label(_rHelper05,m_txt2QuestionMark,"flat_button");
			GUI.Label(_rHelper06,m_txt2QuestionMark,"flat_button");
		}
		else {
			
			// All three reels share this offset, so they roll in step; at Time.time 2 the y offset
			// is 14, which wraps back onto the texture through Repeat.
			if((!_abShowResult[0]) || (!_abShowResult[1]) || (!_abShowResult[2]))
				_rHelper08.y = 7 * Time.time;

			// The slot's result texture must be set through SetResultImage before the slot is
			// revealed, since from then on that picture is drawn.
			if(!_abShowResult[0])
				GUI.DrawTextureWithTexCoords(_rHelper04,m_txt2Rolling,_rHelper08);
			else
				GUI.DrawTexture(_rHelper04,m_txt2Result1);

			if(!_abShowResult[1])
				GUI.DrawTextureWithTexCoords(_rHelper05,m_txt2Rolling,_rHelper08);
			else
				GUI.DrawTexture(_rHelper05,m_txt2Result2);

			if(!_abShowResult[2])
				GUI.DrawTextureWithTexCoords(_rHelper06,m_txt2Rolling,_rHelper08);
			else
				GUI.DrawTexture(_rHelper06,m_txt2Result3);
			
		}
		// Drawn last so the thin bar lies across the middle of the reels.
		GUI.DrawTexture(_rHelper07,m_txt2Bar);	

		GUI.EndGroup();
	}
	
	public void ShowJackpotResult(int a_iSlot) {
		// a_iSlot must be 0 to 2; other values throw IndexOutOfRangeException.
		_abShowResult[a_iSlot] = true;
	}
	
	/*	Update	*/
	public void Update() {
		
		// The knob's top sits at the offset, and the shaft runs from the knob's bottom (offset +
		// 19) to y 92. For example, offset 36.5 gives shaft y 55.5 and height 36.5, and at 73 the
		// shaft height reaches 0.
		_rHelper02.y = 19f + _fYValue;
		_rHelper02.height = 92 - _rHelper02.y;
		_rHelper03.y = _fYValue;
		AnimateHandle();

	}
	/*	Animate Handle	*/
	private void AnimateHandle() {
		
		if(_bIsHandleMoving) {
			if(_bMoveDown)	{
				// Mathf.SmoothStep clamps its third argument to 0..1, so the offset eases over one
				// second and stays within 0..73.
				_fYValue = Mathf.SmoothStep(0,73,Time.time - _fStartTime);
				if(_fYValue > 73)
					_bMoveDown = false;
			}
			else {
				// Reset leaves _bMoveDown false, so a pull takes this branch: 0.5 s after the
				// click the offset is 36.5, and at 1 s it is 0.
				_fYValue = Mathf.SmoothStep(73,0,Time.time - _fStartTime);
				if(_fYValue < 0)
					_bIsHandleMoving = false;
			}
		}
	}
	
}

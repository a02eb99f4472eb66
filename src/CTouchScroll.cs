/*
 * Implements a touch-dragged scrolling window for Unity's immediate-mode GUI, with elastic margins
 * and coasting after release. Each OnGUI call first runs ManageScroll, which turns single-touch
 * drags into changes of the scroll position, then draws a GUI.Window whose callback moves a
 * clipping group by that position and invokes the caller's delegate to draw the content. Frame
 * size, content size and scroll minimum are kept consistent by SetFrameRect and SetScrollMin,
 * which each derive one from the others.
 */
using UnityEngine;

public class CTouchScroll {
	
	private CGameManager _gameManager;
	private CGUIManager _guiManager;
	private CSoundManager _soundManager;
	/// <summary>
	/// Draws the scrolled content inside the group, so its coordinates are relative to the content
	/// origin; it must be assigned before OnGUI runs, since invoking a null delegate throws.
	/// </summary>
	public TouchScrollDelegate _touchscrollDelegate;
	
	public delegate void TouchScrollDelegate();
	
	private bool _bAllowScrolling = true;
	private bool _bAllowXScrolling = true;
	private bool _bAllowYScrolling = true;
	private bool _bIsScrolling;
	private int _iWindowID;
	
	private Texture2D m_2txtBackground;
	
	private float _fWindowPad; //Making padding for the inside of the window.  Allows for easier placement of elements inside the window.
	
	private Rect _frameRect;
	private Rect _frameRectOriginal;
	private Rect _contentRect;
	private Rect _frameRectRelative;
	private Vector2 _v2InitialPosition = Vector2.zero;
	private Vector2 _v2ScrollPosition = Vector2.zero;
	/// <summary>
	/// How far content extends beyond the frame; scroll position runs down to -ScrollMin, e.g.
	/// content 800 wide in a 300 frame gives 500.
	/// </summary>
	private Vector2 _v2ScrollMin = Vector2.zero;
	private Vector2 _v2ScrollMax = Vector2.zero;
	private float _fMarginSpringness = 300f;
	private float _fTouchSpeed = 0.5f;
	private float _fCoastSpeed = 0.5f;
	/// <summary>
	/// Distance the position may overshoot either bound before the clamp stops it; resistance falls
	/// to zero across this span.
	/// </summary>
	private float _fScrollMargin = 50;
	/// <summary>
	/// Per-axis multiplier on movement, 1 inside the bounds and lower the further the position
	/// overshoots.
	/// </summary>
	private Vector2 _v2Resistance = Vector2.zero;
	private Vector2 _v2MarginPressure = Vector2.zero;
	private Vector2 _v2Delta = Vector2.zero;
	/// <summary>
	/// Time of the last drag step, used to grow the coasting decay factor after release.
	/// </summary>
	private float _fStartTime;
	
	public CTouchScroll( Rect a_frameRect, Rect a_contentRect, bool a_bAllowScrollX, bool a_bAllowScrollY, int a_iWindowID, Vector2 a_v2InitialPosition ) {
		
		// Requires a scene object with this exact name carrying a CGameManager, otherwise
		// construction fails.
		_gameManager = GameObject.Find("_game_manager").GetComponent<CGameManager>();
		_guiManager = _gameManager.GetGUIManager();
		_soundManager = _gameManager.GetSoundManager();
		_soundManager.enabled = true;
		_soundManager.PlaySound();
		_iWindowID = a_iWindowID;
		_bAllowXScrolling = a_bAllowScrollX;
		_bAllowYScrolling = a_bAllowScrollY;
		_bAllowScrolling = _bAllowXScrolling || _bAllowYScrolling ? true : false;
		_frameRect = a_frameRect;
		_frameRectOriginal = _frameRect;
		
		_frameRectRelative = new Rect( 0f, 0f, _frameRect.width, _frameRect.height );
		
		_contentRect = a_contentRect;
		
		// Scroll minimum is the content overflow; it is zero or negative when content fits, which
		// disables ManageScroll.
		_v2ScrollMin.x = _contentRect.width - _frameRect.width;
		_v2ScrollMin.y = _contentRect.height - _frameRect.height;
		_v2InitialPosition = a_v2InitialPosition;
		_v2ScrollPosition = _v2InitialPosition;
	}
	
	public Rect GetContentRect() {
		return( _contentRect );
	}
	
	public void SetPosition( Vector2 a_v2Position) {
		_frameRect.x = a_v2Position.x;
		_frameRect.y = a_v2Position.y;
	}
	
	public Rect GetFrameRect(){
		return( _frameRect );
	}
	
	public void SetFrameRect( Rect a_rect ){
		// Only recomputes derived values when the rect actually changes.
		if( _frameRect != a_rect){
			_frameRect = a_rect;
			_frameRectRelative = new Rect( 0f, 0f, _frameRect.width, _frameRect.height );
			_v2ScrollMin.x = _contentRect.width - _frameRect.width;
			_v2ScrollMin.y = _contentRect.height - _frameRect.height;
		}
	}
	
	public Rect GetRelativeFrameRect() {
		return( _frameRectRelative );
	}
	
	public void ResetFrameRect() {
		SetFrameRect( _frameRectOriginal );
	}
	
	public Vector2 GetScrollMin(){
		return( _v2ScrollMin );
	}
	
	public void SetScrollMin( int a_iX, int a_iY ){
		if( _v2ScrollMin.x != a_iX || _v2ScrollMin.y != a_iY ){
			_v2ScrollMin.x = a_iX;
			_v2ScrollMin.y = a_iY;
			
			// Inverse of the frame-based derivation: the content size is rebuilt from the new
			// minimum plus the frame size.
			_contentRect.width = _v2ScrollMin.x + _frameRect.width;
			_contentRect.height = _v2ScrollMin.y + _frameRect.height;
		}
	}
	
	public Vector2 GetScrollPosition(){
		return( _v2ScrollPosition );
	}
		
	public void SetScrollPosition( Vector2 a_v2Position ){
		_v2ScrollPosition = a_v2Position;
	}
	
	public void ResetPosition() {
		_v2ScrollPosition = _v2InitialPosition;
	}
	
	public void SetBackground( Texture2D a_2txtBackground ){
		m_2txtBackground = a_2txtBackground;
	}
	
	public bool IsScrolling(){
		return( _bIsScrolling );
	}
	
	/// <summary>
	/// Visible span starts at -contentRect.x (the scroll offset set in Window) and is one frame
	/// long; only the rect's two edges are tested on the chosen axis.
	/// </summary>
	public bool IsOnScreen( Rect a_rRect, bool a_bHorizontal = true ){
		if(!a_bHorizontal) {
			if((a_rRect.y >= -_contentRect.y && a_rRect.y <= -_contentRect.y + _frameRect.height) ||
			(a_rRect.yMax >= -_contentRect.y && a_rRect.yMax <= -_contentRect.y + _frameRect.height)) {
				return( true );
			}
			else {
				return( false );	
			}	
		}
		else {
			if((a_rRect.x >= -_contentRect.x && a_rRect.x <= -_contentRect.x + _frameRect.width) ||
			(a_rRect.xMax >= -_contentRect.x && a_rRect.xMax <= -_contentRect.x + _frameRect.width)) {
				return( true );
			}
			else {
				return( false );	
			}	
		}	
	}
	
	//UI for the popup
	public void OnGUI( bool a_bFixScroll = false ) {
        // Scrolling is updated before drawing so this frame's window uses the new position.
        ManageScroll(a_bFixScroll);
        GUI.skin = _gameManager.GetGUISkin();
        _guiManager.FixGUIStart();
        GUI.Window(_iWindowID, _frameRect, Window, string.Empty, (GUIStyle)"flat_button");
        _guiManager.FixGUIEnd();
	}
	
	private void ManageScroll( bool a_bFixScroll ) {
		
		if( a_bFixScroll ) {
			return;	
		}
		
		if( _bAllowScrolling == true ) {
			
			// Runs only when content overflows the frame on at least one axis.
			if(_v2ScrollMin.x > 0 || _v2ScrollMin.y > 0) {
			
				_v2Resistance.Set( 1f, 1f );
				_v2MarginPressure = Vector2.zero;
				
				if( _bAllowXScrolling == true ) {
					// Is pulling back from the end of the scroll
					if( _v2ScrollPosition.x >= _v2ScrollMax.x ){
						// Overshoot past the bound divided by the margin, lerped from 1 down to 0;
						// pressure is negative here to pull back.
						_v2Resistance.x = Mathf.Lerp( 1f, 0f, Mathf.Abs((Mathf.Abs(_v2ScrollPosition.x) - _v2ScrollMax.x)/_fScrollMargin));
						_v2MarginPressure.x = -(1f-_v2Resistance.x)*_fMarginSpringness*Time.deltaTime;
					}
					// Is pulling back from the start of the scroll
					if( _v2ScrollPosition.x <= -_v2ScrollMin.x ){
						// E.g. position -525 with ScrollMin 500: (525-500)/50 = 0.5, resistance
						// 0.5, pressure 0.5*300*deltaTime, about 3 units at 0.02 s.
						_v2Resistance.x = Mathf.Lerp( 1f, 0f, Mathf.Abs((Mathf.Abs(_v2ScrollPosition.x) - _v2ScrollMin.x)/_fScrollMargin));
						_v2MarginPressure.x = (1f-_v2Resistance.x) * _fMarginSpringness *Time.deltaTime;
					}
				}
				
				if( _bAllowYScrolling == true ) {
					// Is pulling back from the end of the scroll
					if( _v2ScrollPosition.y >= _v2ScrollMax.y){
						_v2Resistance.y = Mathf.Lerp( 1f, 0f, Mathf.Abs((Mathf.Abs(_v2ScrollPosition.y) - _v2ScrollMax.y)/_fScrollMargin));
						_v2MarginPressure.y = -(1f-_v2Resistance.y)*_fMarginSpringness*Time.deltaTime;
					}
					// Is pulling back from the start of the scroll
					if( _v2ScrollPosition.y <= -_v2ScrollMin.y){
						_v2Resistance.y = Mathf.Lerp( 1f, 0f, Mathf.Abs((Mathf.Abs(_v2ScrollPosition.y) - _v2ScrollMin.y)/_fScrollMargin));
					_v2MarginPressure.y = (1f-_v2Resistance.y)*_fMarginSpringness*Time.deltaTime;
					}
                }
                
                if (Input.touchCount == 1)
                {
                    Touch touch = Input.GetTouch(0);
                    if (touch.phase == TouchPhase.Moved) {
                        // The frame is converted through the GUI manager's fix and the touch into
                        // the same space before the hit test, so drags outside the window are
                        // ignored.
                        if (_guiManager.FixRect(_frameRect).Contains(_guiManager.ScreenToSpace(touch.position)))
                        {
                            _bIsScrolling = true;
                            Vector2 v2TouchDelta = touch.deltaPosition;
                            if (_bAllowXScrolling == true)
                            {
                                _v2Delta.x = v2TouchDelta.x * _guiManager.FixSpeed(_fTouchSpeed) * _v2Resistance.x;
                                _v2ScrollPosition.x = Mathf.Clamp(_v2ScrollPosition.x + _v2Delta.x, -(_v2ScrollMin.x + _fScrollMargin), _v2ScrollMax.x + _fScrollMargin);
                            }
                            if (_bAllowYScrolling == true)
                            {
                                // Touch Y grows upward while GUI Y grows downward, so the vertical
                                // delta is negated.
                                _v2Delta.y = -v2TouchDelta.y * _guiManager.FixSpeed(_fTouchSpeed) * _v2Resistance.y;
                                _v2ScrollPosition.y = Mathf.Clamp(_v2ScrollPosition.y + _v2Delta.y, -(_v2ScrollMin.y + _fScrollMargin), _v2ScrollMax.y + _fScrollMargin);
                            }
                            _fStartTime = Time.time;
                        }
                    }
                }
                else
                {
                    // Only a count other than one clears the flag; a stationary single touch keeps
                    // its previous value.
                    _bIsScrolling = false;
                }
                
                if (Input.touchCount < 1) {
					
					if( _bAllowXScrolling == true ) {
						// Lerp clamps its factor to 1, so with coast speed 0.5 the residual delta
						// reaches zero two seconds after the last drag step.
						_v2Delta.x = Mathf.Lerp( _v2Delta.x, 0, (Time.time - _fStartTime)*_fCoastSpeed) *_v2Resistance.x;
						// Margin pressure is added after the clamp so an overshooting position is
						// pushed back toward the bounds each frame.
						_v2ScrollPosition.x = Mathf.Clamp( _v2ScrollPosition.x + _v2Delta.x, -(_v2ScrollMin.x+_fScrollMargin), _v2ScrollMax.x+_fScrollMargin)+_v2MarginPressure.x;
					}
					if( _bAllowYScrolling == true ) {
						_v2Delta.y = Mathf.Lerp( _v2Delta.y, 0, (Time.time - _fStartTime)*_fCoastSpeed) *_v2Resistance.y;
						_v2ScrollPosition.y = Mathf.Clamp( _v2ScrollPosition.y + _v2Delta.y, -(_v2ScrollMin.y+_fScrollMargin), _v2ScrollMax.y+_fScrollMargin)+_v2MarginPressure.y;
					}
				}	
            }
		}
	}

    private void Window( int a_windowID ) {
		if( m_2txtBackground != null ) {
			// Drawn at the window's own origin, since window contents use coordinates relative to
			// the frame.
			GUI.DrawTexture( _frameRectRelative, m_2txtBackground );	
		}
		// Offsets the group by pad plus scroll position and widens it by the overflow, so the
		// clipped group shows the scrolled slice of content.
		_contentRect.Set( _fWindowPad+_v2ScrollPosition.x, _fWindowPad+_v2ScrollPosition.y, _frameRect.width-_fWindowPad*2 + _v2ScrollMin.x, _frameRect.height-_fWindowPad*2 + _v2ScrollMin.y);
		GUI.BeginGroup( _contentRect );
		_touchscrollDelegate();
		GUI.EndGroup();
    }
}

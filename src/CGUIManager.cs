/*
 * Draws the game's immediate-mode GUI panels: a horse stats sheet, a layered horse portrait,
 * status bars, a sell-horse confirmation and a busy window that also runs the jackpot flow. Awake
 * picks a virtual GUI resolution and a device scale, and Start then builds every layout rectangle
 * from that size, so Awake must run first. Draw methods are meant to be called from OnGUI code and
 * share scratch Rect and Vector2 fields instead of allocating. Server replies reach the handlers
 * registered in Start; they update the user account and jackpot state that the busy window reads
 * on the next frame. It also converts between screen positions and an isometric map grid.
 */
using UnityEngine;
using System.Collections;

public class CGUIManager : MonoBehaviour {

 //> Basics
 private CGameManager _gameManager;
 private CServerListenerManager _serverListenerManager;
 private CAssetLoadingManager _assetLoadingManager;
 private CLanguageManager _languageManager;
 /// <summary>
 /// Translation used by FixGUIStart; it is never changed here, so the GUI matrix only scales.
 /// </summary>
 Vector3 _v3Translate = Vector3.zero;
 /// <summary>
 /// Uniform device scale (x and y equal, z 1), filled in Awake and applied by FixGUIStart.
 /// </summary>
 Vector3 _v3Scale = Vector3.zero;
 /// <summary>
 /// Extra scale used by the CHorse overload of DrawHorseStats to shrink the 325x528 stats sheet to
 /// a requested height.
 /// </summary>
 Vector3 _v3Scale2 = Vector3.zero;
 /// <summary>
 /// GUI.matrix saved by FixGUIStart and put back by FixGUIEnd, so the two calls must come in pairs
 /// and must not be nested.
 /// </summary>
 Matrix4x4 _m4guiMatrix;
 /// <summary>
 /// GUI.matrix saved and restored inside the CHorse overload of DrawHorseStats.
 /// </summary>
 Matrix4x4 _m4guiMatrix2;
 /// <summary>
 /// Ratio of real screen pixels to virtual GUI pixels, set in Awake.
 /// </summary>
 float _fDeviceScale;
 /// <summary>
 /// Virtual GUI size. One side is fixed at 960 wide or 640 high, and the other follows the screen's
 /// aspect ratio.
 /// </summary>
 int _iGUIwidth;
 int _iGUIheight;
 //> GUI Areas
 //Global window
 Rect _rHelper01, _rHelper01b, _rHelper01c;
 /// <summary>
 /// _rHelper02 is the 325x528 stats sheet, whose x and y are overwritten on every draw; _rHelper02b
 /// is an 80x80 button set 100 px in from the bottom-right corner.
 /// </summary>
 Rect _rHelper02, _rHelper02b;
 /// <summary>
 /// Rectangles relative to the stats sheet group: labels and icons for name, gender, breed, age,
 /// level, the sell button and the six stat rows, which are spaced 50 px apart.
 /// </summary>
 Rect _rHelper03, _rHelper04, _rHelper05, _rHelper06, _rHelper07, _rHelper08,
            _rHelper09, _rHelper10, _rHelper11, _rHelper12, _rHelper13, 
            _rHelper14, _rHelper15, _rHelper16, _rHelper17, _rHelper18, 
            _rHelper19, _rHelper20;
 /// <summary>
 /// 242x35 background of a status bar; DrawStatusBar moves it for each call.
 /// </summary>
 Rect _rHelper21;
 /// <summary>
 /// Fill area, fill texture coordinates and value label of a status bar; DrawStatusBar resets all
 /// three on each call.
 /// </summary>
 Rect _rHelper22, _rHelper23, _rHelper24;
 //Compound Us window  | Actual size 670, 390
 Rect _rHelper25;

 //Busy Window
 Rect _rHelper26, _rHelper27, _rHelper28, _rHelper29;
 /// <summary>
 /// _rHelper30 and _rHelper31 are buttons centred horizontally in the busy window; _rHelper32 is a
 /// centred button 70 px above its bottom.
 /// </summary>
 Rect _rHelper30, _rHelper31, _rHelper32;
 /// <summary>
 /// Prize layout inside the busy window: an image area, a gain label, a ranch value label, and two
 /// side-by-side buttons at the bottom.
 /// </summary>
 Rect _rHelper33, _rHelper34, _rHelper35, _rHelper36, _rHelper37;
 
 //HorsePreview2 
 Rect _rHelper38;

 //cConfirmation Window
 Rect _rHelper39, _rHelper40, _rHelper41, _rHelper42, _rHelper43;

 /// <summary>
 /// Scratch rectangle returned by FixRect. Rect is a struct, so callers get a copy.
 /// </summary>
 Rect _rHelper;
 /// <summary>
 /// Content for the cooldown label: the clock icon plus text rewritten every frame in
 /// GUIBusyWindow.
 /// </summary>
 GUIContent _gcHelper1;

 /// <summary>
 /// Arrays indexed by the language index hold one texture per language.
 /// </summary>
 [SerializeField] private Texture2D[] m_2txtHorseStatsWindow;
 [SerializeField] private Texture2D m_2txtBarCanvas;
 [SerializeField] private Texture m_txtBarFillHealth;
 [SerializeField] private Texture m_txtBarFillAttributes;
 [SerializeField] private Texture2D m_2txtEnergyIcon;
 [SerializeField] private Texture2D m_2txtMoralsIcon;
 [SerializeField] private Texture2D[] m_2txtJumpIcon;
 [SerializeField] private Texture2D[] m_2txtTrainingIcon;
 [SerializeField] private Texture2D[] m_2txtSpeedIcon;
 [SerializeField] private Texture2D[] m_2txtStaminaIcon;
 [SerializeField] private Texture2D m_2txtRanchIcon;
 [SerializeField] private Texture2D m_2txtOccluder;
 [SerializeField] private Texture2D m_2txtWindowBusy;
 [SerializeField] private Texture2D m_2txtclock;
 [SerializeField] private Texture txtAnimationRunning;
 [SerializeField] private Texture2D m_2txtConfirmationWindow;
 [SerializeField] private Texture2D m_txt2Balls;

 /// <summary>
 /// When true, DrawHorseImage skips the five accessory layers.
 /// </summary>
 bool _bHideAccesories = false;
 /// <summary>
 /// Screen position of grid cell (0,0); it matches the 2160 and -248 constants in MapGridToScreen.
 /// </summary>
 Vector2 _v2GridOrigin = new Vector2(2160, -248);
 [SerializeField] private Texture2D m_2txtHorseContour;

 /// <summary>
 /// Top-left corner of the prize horse's stats sheet, set 220 px in from the busy window's right
 /// edge and 20 px below its top.
 /// </summary>
 Vector2 _v2Helper01;
 /// <summary>
 /// Jackpot being shown. GUIBusyWindow can replace it with the selected horse's jackpot.
 /// </summary>
 CJackpot _jackpot;
 /// <summary>
 /// Result of the last jackpot draw, filled from _jackpot before a prize is shown.
 /// </summary>
 CJackpotResult _jackpotResult;
 /// <summary>
 /// Reusable horse object that holds the horse won in the jackpot.
 /// </summary>
 CHorse _horse;
 /// <summary>
 /// Switches the pending-jackpot part of the busy window from the slot animation to the prize
 /// panel. The win button sets it, and every prize or close button clears it.
 /// </summary>
 bool _bShowPrize;

 public int GetGUIWidth()
 {
   return _iGUIwidth;
 }

 public int GetGUIHeight()
 {
   return _iGUIheight;
 }


 /// <summary>
 /// Read by callers deciding whether portraits show accessories.
 /// </summary>
 public bool IsHidingAccesories()
 {
     return _bHideAccesories;
 }

 public void HideAccesories(bool state)
 {
     _bHideAccesories = state;
 }

 public float GetDeviceScale()
 {
   return _fDeviceScale;
 }

 /// <summary>
 /// Reads _iGUIwidth and _iGUIheight, which Awake sets earlier, so every layout rectangle here is
 /// in virtual GUI units rather than screen pixels.
 /// </summary>
 private void Start()
 {
   _gameManager = GameObject.Find("_game_manager").GetComponent<CGameManager>();
   _assetLoadingManager = GameObject.Find("_assetLoading_manager").GetComponent<CAssetLoadingManager>();
   _languageManager = GameObject.Find("_language_manager").GetComponent<CLanguageManager>();
   
   // Clamp makes texture coordinates beyond 0..1 reuse edge texels. DrawStatusBar and the running
   // animation use coordinates outside that range.
   m_txtBarFillHealth.wrapMode = TextureWrapMode.Clamp;
   m_txtBarFillAttributes.wrapMode = TextureWrapMode.Clamp;
   txtAnimationRunning.wrapMode = TextureWrapMode.Clamp;
 
     
   _gcHelper1 = new GUIContent(string.Empty, m_2txtclock);
   
   _rHelper = new Rect(0.0f, 0.0f, 0.0f, 0.0f);

   // Full-window area for occluders and GUI.Window calls, at twice the virtual size so it still
   // covers the screen if a scale below 1 is in effect.
   _rHelper01 = new Rect(0.0f, 0.0f, 2*_iGUIwidth, 2*_iGUIheight);
   _rHelper01c = new Rect(0.0f, 0.0f, _iGUIwidth, _iGUIheight);
   // Back button 100 px in from the bottom-right corner of the virtual screen, 80x80.
   _rHelper01b = new Rect((_iGUIwidth - 100), (_iGUIheight - 100), 80, 80);
   _rHelper02b = new Rect((_rHelper01c.width - 100), (_rHelper01c.height - 100), 80, 80);

   _rHelper02 = new Rect(0.0f, 0.0f, 325, 528);
   
   _rHelper03 = new Rect(32, 12, 150, 50);
   _rHelper04 = new Rect(32, 55, 190, 40);
   _rHelper05 = new Rect(32, 85, 190, 40);
   _rHelper06 = new Rect(32, 115, 190, 40);
   _rHelper07 = new Rect(232, 60, 40, 40);
   _rHelper08 = new Rect(28, 155, 150, 35);

   _rHelper09 = new Rect(85, 199, 90, 20);
   _rHelper10 = new Rect(32, 205, 52, 54);

   _rHelper11 = new Rect(85, 249, 90, 20);
   _rHelper12 = new Rect(22, 248, 73, 66);
  
   _rHelper13 = new Rect(85, 299, 90, 20);
   _rHelper14 = new Rect(22, 295, 72, 72);

   _rHelper15 = new Rect(85, 349, 90, 20);
   _rHelper16 = new Rect(22, 345, 72, 72);

   _rHelper17 = new Rect(85, 399, 90, 20);
   _rHelper18 = new Rect(22, 395, 72, 72);

   _rHelper19 = new Rect(85, 449, 90, 20);
   _rHelper20 = new Rect(22, 445, 72, 72);
 
   _rHelper21 = new Rect(0.0f, 0.0f, 242, 35);

   _rHelper22 = new Rect(15, 9, 0, 16);
   _rHelper23 = new Rect(0, 0, 0, 1);
   _rHelper24 = new Rect(0, 4, 40, 28);

   // Busy window of 670x390, centred horizontally. Its top is at half height minus 145 rather than
   // minus 195, so it sits 50 px below true centre.
   _rHelper25 = new Rect(0.5f * _iGUIwidth - 335.0f, 0.5f * _iGUIheight - 145.0f, 670, 390);
   
   _rHelper26 = new Rect(30, 30, 610, 200);
   _rHelper27 = new Rect(85, 130, 500, 140);
   _rHelper28 = new Rect(0, 296, 670, 94);
   // Shows 0.5377 of the animation texture's width. GUIBusyWindow scrolls its x offset over time.
   _rHelper29 = new Rect(0, 0, 0.5377f, 1.0f);
   
   // Group-relative rectangles centre on half the busy window's width, for example 335 - 85 = 250
   // for a 170-wide button.
   _rHelper30 = new Rect(_rHelper25.width * 0.5f - 85, 235, 170, 45);
   _rHelper31 = new Rect(_rHelper25.width * 0.5f - 84, 265, 168, 50);
   
   _rHelper32 = new Rect(_rHelper25.width * 0.5f - 84, _rHelper25.height - 70, 168, 50);
   _rHelper33 = new Rect(_rHelper25.width * 0.5f - 119, 27, 238, 230);
   _rHelper34 = new Rect(_rHelper25.width * 0.5f - 143, 0.5f * _rHelper25.height + 50, 286, 50);
   _rHelper35 = new Rect(_rHelper25.width * 0.5f - 115, 0.5f * _rHelper25.height - 112, 230, 104);
   _rHelper36 = new Rect( 20, _rHelper25.height -70, 180, 50 );
   _rHelper37 = new Rect( 220, _rHelper25.height -70, 180, 50 );

   // Prize horse portrait of 274x287, placed at half the busy window's screen x.
   _rHelper38 = new Rect(0.5f * _rHelper25.x, 20, 250+24, 263+24);

   // Confirmation dialog of 460x210, centred exactly: half width 230 and half height 105 are
   // subtracted.
   _rHelper39 = new Rect(0.5f * _iGUIwidth - 230.0f, 0.5f * _iGUIheight - 105.0f, 230+230, 210);
   _rHelper40 = new Rect(0, 20, _rHelper39.width, 100);
   _rHelper41 = new Rect(_rHelper39.width * 0.5f - 75, _rHelper39.height - 80, 150, 60);
   // Close button of 64x64 placed just past the dialog's right edge, level with its top.
   _rHelper42 = new Rect(_rHelper39.xMax, _rHelper39.y, 64, 64);
   _rHelper43 = new Rect(_rHelper39.width*0.5f - 64, 50, 128, 55);

   _v2Helper01 = new Vector2( _rHelper25.xMax - 200-20, _rHelper25.y + 20);
   _v2Helper = Vector2.zero;
   
   _jackpot = new CJackpot();
   // The jackpot draws through this manager, so it needs the back-reference before Update or Draw
   // run.
   _jackpot.SetGUIManager(this);

   _jackpotResult = new CJackpotResult(ref _serverListenerManager);
   
   _serverListenerManager = GameObject.Find("_serverListener_manager").GetComponent<CServerListenerManager>();
   // Each server reply type is routed to one handler below. OnDestroy removes them with newly
   // built delegates for the same methods.
   _serverListenerManager.AddToCancelActivityNotifier(new DServerSubmitNotifier(OnCancelActivity));
   _serverListenerManager.AddToSellHorseNotifier(new DServerSubmitNotifier(OnSellHorse));
   _serverListenerManager.AddToResetJackpotNotifier(new DServerSubmitNotifier(OnResetJackpot));
   _serverListenerManager.AddGetReplayJackpotNotifier(new DServerSubmitNotifier(OnReplayJackpot));
   _serverListenerManager.AddToGetWinNotifier(new DServerSubmitNotifier(OnGetWinJackpot));
   _serverListenerManager.AddToGetUserHorseNotifierForJackpot(new DServerSubmitNotifier(OnRecoverHorses));
   

   _horse = new CHorse(ref _serverListenerManager);

 }

 private void Awake()
 {
   // Keeps this manager alive across scene loads, so the rectangles built in Start stay valid on
   // every level.
   DontDestroyOnLoad (this);

   // Mathf.Pow(x, -1) is 1/x. Screens narrower than 3:2 keep a 960-wide GUI, and wider ones keep a
   // 640-high GUI. For 1024x768, the ratio 1.333 gives scale 1024/960 = 1.0667 and height
   // (int)(960*0.75) = 720.
   if (Screen.width * Mathf.Pow(Screen.height, -1) < 1.5f)
   {
     int width = 960;
     _fDeviceScale = Screen.width * Mathf.Pow(width, -1);
     _iGUIwidth = width;
     _iGUIheight = (int)(width * (Screen.height * Mathf.Pow(Screen.width, -1)));
   }
   else
   {
     // For 1920x1080, the ratio 1.778 gives scale 1080/640 = 1.6875 and width (int)(640*1.7778) =
     // 1137, truncated.
     int height = 640;
     _fDeviceScale = Screen.height * Mathf.Pow(height, -1);
     _iGUIwidth = (int)(height * (Screen.width * Mathf.Pow(Screen.height, -1)));
     _iGUIheight = height;
   }

   _v3Scale.x = _fDeviceScale;
   _v3Scale.y = _fDeviceScale;
   _v3Scale.z = 1;
 }

 /// <summary>
 /// The jackpot advances only while connected and while the account has a pending jackpot.
 /// </summary>
 private void Update()
 {
   if (_gameManager.IsConnected)
   {
     if (_gameManager.UserAccount.IsPendingJackpot())
     {
       _jackpot.Update();	
     }
   }
 }
 
  /// <summary>
  /// Starts the staged reveal of the three slot results.
  /// </summary>
  public void ResultManager()
  {
    StartCoroutine(SlotManager());
  }

  /// <summary>
  /// Reveals slots 0, 1 and 2 at 2, 4 and 6 seconds after ResultManager is called.
  /// </summary>
  public IEnumerator SlotManager()
  {
    yield return new WaitForSeconds(2);
    _jackpot.ShowJackpotResult(0);
 
    yield return new WaitForSeconds(2);
    _jackpot.ShowJackpotResult(1);

    yield return new WaitForSeconds(2);
    _jackpot.ShowJackpotResult(2);
  }

 private void OnDestroy()
 {
   _serverListenerManager.RemoveFromCancelActivityNotifier(new DServerSubmitNotifier(OnCancelActivity));
   _serverListenerManager.RemoveFromSellHorseNotifier(new DServerSubmitNotifier(OnSellHorse));
   _serverListenerManager.RemoveFromResetJackpotNotifier(new DServerSubmitNotifier(OnResetJackpot));
   _serverListenerManager.RemoveFromReplayJackpotNotifier(new DServerSubmitNotifier(OnReplayJackpot));
   _serverListenerManager.RemoveFromGetWinNotifier(new DServerSubmitNotifier(OnGetWinJackpot));
   _serverListenerManager.RemoveFromGetUserHorseNotifierForJackpot(new DServerSubmitNotifier(OnRecoverHorses));
   
 }

 public void FixGUIStart()
 {
   _m4guiMatrix = GUI.matrix;
   // Scales GUI drawing in virtual units up to screen pixels until FixGUIEnd restores the saved
   // matrix.
   GUI.matrix = Matrix4x4.TRS(_v3Translate, Quaternion.identity, _v3Scale);
 }

 public void FixGUIEnd()
 {
   GUI.matrix = _m4guiMatrix;
 }

 /// <summary>
 /// Converts a virtual-unit rectangle to screen pixels. At scale 1.5, (10,20,100,40) becomes
 /// (15,30,150,60).
 /// </summary>
 public Rect FixRect(Rect rectangle)
 {
   _rHelper.Set(_fDeviceScale * rectangle.x, _fDeviceScale * rectangle.y,
     _fDeviceScale * rectangle.width, _fDeviceScale * rectangle.height);
   return _rHelper;
 }

 public Vector2 FixVector(Vector2 vector)
 {
   _v2Helper.Set(_fDeviceScale * vector.x, _fDeviceScale * vector.y);
   return _v2Helper;
 }

 /// <summary>
 /// Inverse of FixVector. At scale 2, (200,100) becomes (100,50).
 /// </summary>
 public Vector2 UnfixVector(Vector2 vector)
 {
   _v2Helper.Set(vector.x / _fDeviceScale, vector.y / _fDeviceScale);
   return _v2Helper;
 }

 Vector2 _v2Helper;
 /// <summary>
 /// Flips the y axis between bottom-left and top-left origins. With a screen height of 640, y = 100
 /// becomes 540; x is returned unchanged.
 /// </summary>
 public Vector2 ScreenToSpace(Vector2 position)
 {
   
   position.y = Screen.height - position.y;
   return position;
 }

 /// <summary>
 /// Divides a speed by the device scale, so at scale 2 a speed of 10 becomes 5.
 /// </summary>
 public float FixSpeed(float speed)
 {
   speed *= Mathf.Pow(_fDeviceScale, -1);
   
   return speed;
 }
 
 /// <summary>
 /// Fits a background whose height-to-width ratio is factor so that it covers the virtual screen,
 /// centred, with the overflowing side cropped. For a 1137x640 GUI (ratio 0.563) and factor 0.75,
 /// the height is 1137*0.75 = 852.75 and y = -106.375, so equal bands are cut from top and bottom.
 /// </summary>
 public Rect FixBackground(float factor)
 {
   float screenFactor = _iGUIheight * Mathf.Pow(_iGUIwidth, -1);

   if (screenFactor <= factor)
   {
     float backgroundHeight = _iGUIwidth * factor;
     return new Rect(0, -0.5f * Mathf.Abs(backgroundHeight - _iGUIheight), _iGUIwidth, backgroundHeight);
   }
   else
   {
     // The screen is relatively taller than the background, so the height is matched and the width
     // becomes height/factor, centred horizontally.
     float backgroundWidth = _iGUIheight / factor;
     return new Rect(-0.5f * Mathf.Abs(backgroundWidth - _iGUIwidth), 0, backgroundWidth, _iGUIheight);
   }

 }

  /// <summary>
  /// Draws the selected horse's sheet in the current GUI space at position. All inner rectangles
  /// are relative to the group opened on _rHelper02.
  /// </summary>
  public void DrawHorseStats(Vector2 position, bool canBeSold)
  {
    _rHelper02.x = position.x;
    _rHelper02.y = position.y;
    GUI.DrawTexture(_rHelper02, m_2txtHorseStatsWindow[_languageManager.GetLanguageIndex()], ScaleMode.ScaleToFit);
   
   GUI.BeginGroup( _rHelper02 );

    string name;
    _gameManager.UserAccount.GetHorseName(out name);
    GlobalMethods.FixCharacters(ref name, true);
    GUI.Label(_rHelper03, name, "horse_name");
    
    string gender;
    _gameManager.UserAccount.GetHorseGender(out gender);
    GlobalMethods.FixCharacters(ref gender, false);
    // Only these two gender strings produce a label; any other value leaves the gender line blank.
    switch (gender)
    {
      case "Etalon":
        GUI.Label(_rHelper04, _languageManager.GetWording("etalon"), "horse_data");
        break;
      case "Jument":
        GUI.Label(_rHelper04, _languageManager.GetWording("jument"), "horse_data");
        break;
    }
    
    string breed;
   _gameManager.UserAccount.GetHorseBreed(out breed);
    GlobalMethods.FixCharacters(ref breed, false);
    GUI.Label(_rHelper05, breed, "horse_data");
    int age = _gameManager.UserAccount.GetHorseAge();
    // Ages above 1 take the plural wording, and ages 0 or 1 take the singular.
    GUI.Label(_rHelper06, age + " " + (age > 1 ? _languageManager.GetWording("stat_type_age_pluriel") : _languageManager.GetWording("stat_type_age_singulier")), "horse_data");
    
    int lvl = _gameManager.UserAccount.GetHorseLevel();
    GUI.Label(_rHelper07, lvl.ToString(), "horse_name");

    // Short-circuit order matters. When canBeSold is false, the button is not drawn at all.
    // Availability is checked only after a click, and an unavailable horse's click does nothing.
    if( canBeSold && GUI.Button(_rHelper08, _languageManager.GetWording("fiche_cheval_bouton_revendre"), "special_button") && _gameManager.UserAccount.IsHorseAvailable())
    {
      // The last remaining horse cannot be sold, so an error dialog is shown instead of the
      // confirmation.
      if (_gameManager.UserAccount.GetNumberOfHorses() == 1)
      {
        _gameManager.ShowDialog(_languageManager.GetWording("ecurie_message_erreur_chevaux_min"), false, string.Empty, false);
	    }
      else 
      {
        _bShowSellHorseConfirmation = true;
      }
    }
   
    // Health bars (energy, morals) scale against 100, and attribute bars against 20. The y values
    // 215 to 465 step by 50 to match the icon rows.
    DrawStatusBar(50, 215, true, _gameManager.UserAccount.GetHorseEnergy(), 100);
    GUI.Label(_rHelper09, _languageManager.GetWording("stat_type_energie"), "health_name");
    GUI.DrawTexture(_rHelper10, m_2txtEnergyIcon);

    DrawStatusBar(50, 265, true, _gameManager.UserAccount.GetHorseMorals(), 100);
    GUI.Label(_rHelper11, _languageManager.GetWording("stat_type_moral"), "health_name");
    GUI.DrawTexture(_rHelper12, m_2txtMoralsIcon);

    DrawStatusBar(50, 315, false, _gameManager.UserAccount.GetHorseJump(), 20);
    GUI.Label(_rHelper13, _languageManager.GetWording("stat_type_saut"), "attribute_name");
    GUI.DrawTexture(_rHelper14, m_2txtJumpIcon[_languageManager.GetLanguageIndex()]);
    
    DrawStatusBar(50, 365, false, _gameManager.UserAccount.GetHorseTraining(), 20);
    GUI.Label(_rHelper15, _languageManager.GetWording("stat_type_dressage"), "attribute_name");
    GUI.DrawTexture(_rHelper16, m_2txtTrainingIcon[_languageManager.GetLanguageIndex()]);

    DrawStatusBar(50, 415, false, _gameManager.UserAccount.GetHorseSpeed(), 20);
    GUI.Label(_rHelper17, _languageManager.GetWording("stat_type_vitesse"), "attribute_name");
    GUI.DrawTexture(_rHelper18, m_2txtSpeedIcon[_languageManager.GetLanguageIndex()]);

    DrawStatusBar(50, 465, false, _gameManager.UserAccount.GetHorseStamina(), 20);
    GUI.Label(_rHelper19, _languageManager.GetWording("stat_type_endurance"), "attribute_name");
    GUI.DrawTexture(_rHelper20, m_2txtStaminaIcon[_languageManager.GetLanguageIndex()]);

    GUI.EndGroup();
    
    // The confirmation is drawn after EndGroup so that it sits in full-window coordinates rather
    // than inside the sheet.
    if(_bShowSellHorseConfirmation)
    {
      GUI.Window(9382, _rHelper01, GUISellHorseConfirmation, string.Empty, "flat_button");
    }

  }
 
 /// <summary>
 /// Draws another horse's sheet scaled so that its 528-unit height becomes the given height. For
 /// 318, the factor is 318/528 = 0.602.
 /// </summary>
 public void DrawHorseStats( CHorse horse, Vector2 position, int height)
 {

   _v3Scale2.y = height / _rHelper02.height;
   _v3Scale2.x = _v3Scale2.y;
   _v3Scale2.z = 1;

  // Position is divided by the sheet scale because the matrix below multiplies it back, so the
  // sheet lands at position times the device scale.
  _rHelper02.x = position.x / _v3Scale2.x;
    _rHelper02.y = position.y / _v3Scale2.y;

   _m4guiMatrix2 = GUI.matrix;
   // Replaces the whole GUI matrix with a pure scale, dropping any matrix set by the caller until
   // it is restored at the end.
   GUI.matrix = Matrix4x4.Scale(_v3Scale2 * _fDeviceScale);

    GUI.DrawTexture(_rHelper02, m_2txtHorseStatsWindow[_languageManager.GetLanguageIndex()], ScaleMode.ScaleToFit);
    
   GUI.BeginGroup( _rHelper02 );

    string name = horse.GetName();
    GlobalMethods.FixCharacters( ref name, false);
    GUI.Label(_rHelper03, name, "horse_name");
    
    switch (horse.GetGender())
    {
      case "Etalon":
      GUI.Label(_rHelper04, _languageManager.GetWording("etalon"), "horse_data");
      break;
      case "Jument":
      GUI.Label(_rHelper04, _languageManager.GetWording("jument"), "horse_data");
      break;
    }
    
    string breed = horse.GetBreed();
    GlobalMethods.FixCharacters(ref breed, false);
    GUI.Label(_rHelper05, breed, "horse_data");
    GUI.Label(_rHelper06, horse.GetAge() + " " + (horse.GetAge() > 1 ? _languageManager.GetWording("stat_type_age_pluriel") : _languageManager.GetWording("stat_type_age_singulier")), "horse_data");
    
    GUI.Label(_rHelper07, horse.GetLevel().ToString(), "horse_name");

    DrawStatusBar(50, 215, true, horse.GetEnergy(), 100);
    GUI.Label(_rHelper09, _languageManager.GetWording("stat_type_energie"), "health_name");
    GUI.DrawTexture(_rHelper10, m_2txtEnergyIcon);

    DrawStatusBar(50, 265, true, horse.GetMorals(), 100);
    GUI.Label(_rHelper11, _languageManager.GetWording("stat_type_moral"), "health_name");
    GUI.DrawTexture(_rHelper12, m_2txtMoralsIcon);

    DrawStatusBar(50, 315, false, horse.GetJump(), 20);
    GUI.Label(_rHelper13, _languageManager.GetWording("stat_type_saut"), "attribute_name");
    GUI.DrawTexture(_rHelper14, m_2txtJumpIcon[_languageManager.GetLanguageIndex()]);
    
    DrawStatusBar(50, 365, false, horse.GetTraining(), 20);
    GUI.Label(_rHelper15, _languageManager.GetWording("stat_type_dressage"), "attribute_name");
    GUI.DrawTexture(_rHelper16, m_2txtTrainingIcon[_languageManager.GetLanguageIndex()]);

    DrawStatusBar(50, 415, false, horse.GetSpeed(), 20);
    GUI.Label(_rHelper17, _languageManager.GetWording("stat_type_vitesse"), "attribute_name");
    GUI.DrawTexture(_rHelper18, m_2txtSpeedIcon[_languageManager.GetLanguageIndex()]);

    DrawStatusBar(50, 465, false, horse.GetStamina(), 20);
    GUI.Label(_rHelper19, _languageManager.GetWording("stat_type_endurance"), "attribute_name");
    GUI.DrawTexture(_rHelper20, m_2txtStaminaIcon[_languageManager.GetLanguageIndex()]);

    GUI.EndGroup();
   
    GUI.matrix = _m4guiMatrix2;
  }
 
 /// <summary>
 /// Draws a bar on the canvas at (xPosition, yPosition) with a fill up to 210 px wide, followed by
 /// the numeric value.
 /// </summary>
 public void DrawStatusBar(float xPosition, float yPosition, bool isHealthBar, int current, int maxValue)
 {
   Texture txtFillColor;
   
   if( isHealthBar )
     txtFillColor = m_txtBarFillHealth;
   else
     txtFillColor = m_txtBarFillAttributes;

   _rHelper21.x = xPosition;
   _rHelper21.y = yPosition;
   GUI.DrawTexture(_rHelper21, m_2txtBarCanvas);

   float value;
   // Values above the maximum fill the bar completely, and a zero or negative maximum leaves it
   // empty.
   if ( current <= maxValue )
   {
     if (maxValue > 0)
     {
       // Integer division truncates before the result becomes a float. For current 7 and max 20,
       // 7*210 = 1470 and 1470/20 = 73.
       value = current * 210 / maxValue;
     }
     else
     {
       value = 0;
     }

   }
   else
   {
     value = 210;
   }

   _rHelper22.Set(xPosition + 15, yPosition + 9, value, 16);
   // The texture's horizontal coordinate span is one eighth of the fill width in pixels, so 73 px
   // spans 9.125 units. Span grows with length rather than stretching one copy.
   _rHelper23.Set(0.0f, 0.0f, 0.125f * _rHelper22.width, 1);
   GUI.DrawTextureWithTexCoords(_rHelper22, txtFillColor, _rHelper23);

   // The value label follows the end of the fill, 10 px after it.
   _rHelper24.x = xPosition + value + 10;
   _rHelper24.y = yPosition+4;
   
   GUI.Label(_rHelper24, current.ToString(), "attribute_top");

 }

  /// <summary>
  /// Convenience overload for the account's currently selected horse.
  /// </summary>
  public void DrawHorseImage(Rect drawingArea)
  {
    CHorse horse = _gameManager.UserAccount.GetSelectedHorseObject();
    DrawHorseImage(horse, drawingArea);
  }
  
  public bool HasFinishedDownloadingHorse()
  {
    return !_assetLoadingManager.IsDownloadingImages() && !_assetLoadingManager.IsReadingFromDiskEnded();
  }

  /// <summary>
  /// Draws nothing but a loading label while the asset loader reports it is busy. Otherwise it
  /// composes the portrait from stacked full-size layers in drawingArea.
  /// </summary>
  public void DrawHorseImage(CHorse horse, Rect drawingArea)
  {
    if ( !_assetLoadingManager.IsDownloadingImages() && !_assetLoadingManager.IsReadingFromDiskEnded() )
    {
      // Builds the horse's layer textures on demand before any of them are read.
      horse.CreateHorseTexturesIfNeeded();
     
      // Adult horses are composed from layers, while colts use a single texture.
      if (!horse.IsHorseAColt())
	    {
	      if( horse.GetTextureBase() != null )
	        GUI.DrawTexture(drawingArea, horse.GetTextureBase());
	      
	      if( horse.GetTextureBody() != null )
	        GUI.DrawTexture(drawingArea, horse.GetTextureBody());

	      if( horse.GetTextureHead() != null )
	        GUI.DrawTexture(drawingArea, horse.GetTextureHead());
	      
	      if( horse.GetTextureEyes() != null )
	        GUI.DrawTexture(drawingArea, horse.GetTextureEyes());

	      if( horse.GetTextureLeg() != null )
	        GUI.DrawTexture(drawingArea, horse.GetTextureLeg());

	      if( horse.GetTextureShoe() != null )
	        GUI.DrawTexture(drawingArea, horse.GetTextureShoe());

	      // The base hair layer is drawn only when there is no mane texture, since the mane is
	      // drawn separately above the contour.
	      if( horse.GetTextureHorseHair() != null && horse.GetManeTexture() == null)
	        GUI.DrawTexture(drawingArea, horse.GetTextureHorseHair());

	      // The contour is drawn over the body layers but under the mane and accessories, so layer
	      // order decides which lines are visible.
	      GUI.DrawTexture(drawingArea, m_2txtHorseContour);
	      
	      if( horse.GetManeTexture() != null )
	        GUI.DrawTexture(drawingArea, horse.GetManeTexture());

	      if (!_bHideAccesories)
	      {
	        if( horse.GetHeadTexture() != null )
	          GUI.DrawTexture(drawingArea, horse.GetHeadTexture());
	     
	        if( horse.GetCarpetTexture() != null )
	          GUI.DrawTexture(drawingArea, horse.GetCarpetTexture());
	        
	        if( horse.GetSeatTexture() != null )
	          GUI.DrawTexture(drawingArea, horse.GetSeatTexture());
	        
	        if( horse.GetLegsTexture() != null )
	          GUI.DrawTexture(drawingArea, horse.GetLegsTexture());

	        if( horse.GetBridleTexture() != null )
	          GUI.DrawTexture(drawingArea, horse.GetBridleTexture());
	      }
	    }
	    else
	    {
	      if( horse.GetTextureColt() != null )
	        GUI.DrawTexture(drawingArea, horse.GetTextureColt() );
	    }
    }
    else
    {
      // The label style depends on whether the loaded scene's name is "Boutique".
      GUI.Label(drawingArea, _languageManager.GetWording("fiche_cheval_label_chargement"), Application.loadedLevelName == "Boutique" ? "loading_horse_dark" : "loading_horse");
    }
  }

  bool _bShowSellHorseConfirmation;
  /// <summary>
  /// Window function for the sell confirmation. It runs while DrawHorseStats keeps
  /// _bShowSellHorseConfirmation true, and each of its buttons clears that flag.
  /// </summary>
  private void GUISellHorseConfirmation(int windowId)
  {
    GUI.DrawTexture(_rHelper01c, m_2txtOccluder,ScaleMode.StretchToFill);
    GUI.DrawTexture(_rHelper39, m_2txtConfirmationWindow, ScaleMode.ScaleToFit);

    if (GUI.Button(_rHelper42, string.Empty, "close_button"))
    {
      _bShowSellHorseConfirmation = false;
    }

    GUI.BeginGroup(_rHelper39);
    GUI.Label(_rHelper40, _languageManager.GetWording("fiche_cheval_disclaimer_vente"), "dialog_normal");
    // Shows the value returned by the selected horse's GetRanchs under the disclaimer.
    GUI.Label(_rHelper43, _gameManager.UserAccount.GetSelectedHorseObject().GetRanchs(), "ranch_bonus_small");

    if(GUI.Button(_rHelper41, _languageManager.GetWording("interface_ok"), "button_green"))
    {
      // Sends the sale request. The account is changed only when the reply reaches OnSellHorse.
      StartCoroutine(_serverListenerManager.OnTrySellHorse(_gameManager.UserAccount.GetSelectedHorseId()));
      _bShowSellHorseConfirmation = false;
    }

    GUI.EndGroup();

    // The back button both closes the dialog and loads the main menu level.
    if(GUI.Button(_rHelper02b, _languageManager.GetWording("interface_retour"), "option_button"))
    {
      _bShowSellHorseConfirmation = false;
      _gameManager.LoadLevel ("MainMenu");
    }
  }

  /// <summary>
  /// Prefixes a sign and picks a style by magnitude. "-150" becomes "- 150" with the small negative
  /// style, and "42" becomes "+ 42" with the normal positive style. Unparsable text leaves num at 0
  /// and is returned as "+ " plus the original text.
  /// </summary>
  public string FormatBonus(string number, out GUIStyle resultStyle)
  {
    // Side effect: sets the active GUI skin to the game manager's skin.
    GUI.skin = _gameManager.GetGUISkin();

    int num;
    int.TryParse(number, out num);

    if( num < 0 )
    {
      number = "- " + Mathf.Abs(num);
      if(num < -99)
      {
	resultStyle = _gameManager.GetGUISkin().FindStyle("attribute_negative_small");
      }
      else
      { 
	resultStyle = _gameManager.GetGUISkin().FindStyle("attribute_negative");
      }	
    }
    else
    {
      number = "+ " + number;
      
      if(num > 99)
      {
	resultStyle = _gameManager.GetGUISkin().FindStyle("attribute_positive_small");
      }
      else
      { 
	resultStyle = _gameManager.GetGUISkin().FindStyle("attribute_positive");
      }	

    }

    return number;

  }

  /// <summary>
  /// Opens the blocking busy window while the selected horse is unavailable or a jackpot is
  /// pending.
  /// </summary>
  public void ShowBusyWindow()
  {
    if ( !_gameManager.UserAccount.IsHorseAvailable() || _gameManager.UserAccount.IsPendingJackpot())
    {
      GUI.Window(54, _rHelper01, GUIBusyWindow, string.Empty, "flat_button");
      // Raises window 839 and the top bar above the busy window so that they stay usable.
      GUI.BringWindowToFront(839);
      _gameManager.BringTopBarToFront();
    }
  }

  /// <summary>
  /// Has two modes. Without a pending jackpot it shows the current activity, its cooldown and a
  /// cancel button. With one it runs the jackpot animation, then shows the prize panel once
  /// _bShowPrize is set.
  /// </summary>
  public void GUIBusyWindow(int windowId)
  {

    GUI.DrawTexture(_rHelper01, m_2txtOccluder, ScaleMode.ScaleToFit);

    if(GUI.Button(_rHelper01b, _languageManager.GetWording("interface_retour"),"option_button"))
    {
      _gameManager.LoadLevel ("MainMenu");
    }

    GUI.DrawTexture(_rHelper25, m_2txtWindowBusy, ScaleMode.ScaleToFit);

    // The won horse's stats are drawn before the group opens, so _v2Helper01 is in window
    // coordinates.
    if (_gameManager.UserAccount.IsPendingJackpot() && _bShowPrize && _jackpotResult != null && _jackpotResult.GetWinType() == "horse")
    {
      DrawHorseStats(_horse, _v2Helper01, 318);
    }
    
    GUI.BeginGroup(_rHelper25);
    string str;

    if (!_gameManager.UserAccount.IsPendingJackpot() )
    {
      string horseName;
      _gameManager.UserAccount.GetHorseName(out horseName);
      GlobalMethods.FixCharacters( ref horseName, false);

      string activity = _gameManager.UserAccount.GetHorseActivityString();
      GlobalMethods.FixCharacters( ref activity, false);

      // XXX and YYY in the localized text are replaced by the horse name and activity.
      GUI.Label(_rHelper26, _languageManager.GetWording("fiche_cheval_label_activite").Replace("XXX", horseName).Replace("YYY", activity), "label_activity");

      string cooldown = GlobalMethods.FormatTime(_gameManager.UserAccount.GetActivityCooldown());
    
      _gcHelper1.text = _languageManager.GetWording("fiche_cheval_label_timer_activite") + "\n" + cooldown;
      GUI.Label(_rHelper27, _gcHelper1, "label_busy");

      // A negative offset that grows with time scrolls the running animation continuously.
      _rHelper29.x = -0.08f * Time.time; 
      GUI.DrawTextureWithTexCoords(_rHelper28, txtAnimationRunning, _rHelper29);
	
      // No cancel button is offered when the activity string equals this literal. A click sends a
      // request only when the selected horse has an activity id other than -1.
      if (activity != "Cours (Vitesse)" && GUI.Button(_rHelper30, _languageManager.GetWording("interface_annuler"), "button_red"))
      {
	      int activityToCancel = _gameManager.UserAccount.GetSelectedHorseActivityId();
	      if (activityToCancel != -1)
	      {
		      StartCoroutine(_serverListenerManager.OnTryCancelActivity(_gameManager.UserAccount.GetSelectedHorseId(), activityToCancel));
        }
      }
    }
    else
    {
      if (_bShowPrize)
      {
        // Refreshes _jackpotResult from the jackpot each frame before the prize is shown.
        _jackpot.GetJackpotResult(ref _jackpotResult);
        
        // In prize mode the header text is the result's name.
        str = _jackpotResult.GetName();

        switch (_jackpotResult.GetWinType())
        {
          // Every accept button in the cases below resets the jackpot, clears the pending flag and
          // reports to the server, so the busy window closes on the next frame.
          case "balls":
            GUI.Label(_rHelper34, _jackpotResult.GetGain(), "activity_time");
            GUI.Label(_rHelper33, m_txt2Balls, "flat_button");

            if(GUI.Button(_rHelper36, _languageManager.GetWording("interface_ok"), "button_red"))
            {
              // Balls are added to the local food total immediately, and the server is then told
              // the win was taken.
              _gameManager.UserAccount.UpdateFood(_gameManager.UserAccount.GetFood() + _jackpotResult.GetValue());
              _bShowPrize = false;
              _jackpot.Reset();
              _gameManager.UserAccount.SetPendingJackpot(false);
              StartCoroutine(_serverListenerManager.OnTryGetWin(_gameManager.UserAccount.GetSelectedHorseId(), -1, -1));
            }
            break;
          case "horse":
            _jackpotResult.GetHorse(ref _horse);

            DrawHorseImage(_horse, _rHelper38);

            // The accept button appears only when a free stable slot exists. It sends the won
            // horse's id as the third argument.
            if(_gameManager.UserAccount.GetAvailableHorseSlots() > 0 && GUI.Button(_rHelper36, _languageManager.GetWording("interface_accepter"), "button_red"))
            {
              _bShowPrize = false;
              _jackpot.Reset();
              _gameManager.UserAccount.SetPendingJackpot(false);
              StartCoroutine(_serverListenerManager.OnTryGetWin(_gameManager.UserAccount.GetSelectedHorseId(), -1, _horse.GetID()));
            }
            // Reselling credits the horse's ranch value locally and asks the server to reset the
            // jackpot instead of granting the horse.
            if (GUI.Button(_rHelper37, _languageManager.GetWording("fiche_cheval_bouton_revendre"), "button_red"))
            {
              _gameManager.UserAccount.AddRanchs(_horse.GetRanchsInt());
              _bShowPrize = false;
              _jackpot.Reset();
              _gameManager.UserAccount.SetPendingJackpot(false);
              StartCoroutine(_serverListenerManager.OnTryResetJackpot(_gameManager.UserAccount.GetSelectedHorseId(), _horse.GetID()));
            }
            break;

          case "collection":
            GUI.Label(_rHelper33, _jackpotResult.GetImage(), "item");
	          GUI.Label(_rHelper34, _jackpotResult.GetGain(), "activity_time");

	          if(GUI.Button(_rHelper32, _languageManager.GetWording("interface_ok"), "button_red"))
	          {
	            _bShowPrize = false;
	            _jackpot.Reset();
	            _gameManager.UserAccount.SetPendingJackpot(false);
	            StartCoroutine(_serverListenerManager.OnTryGetWin(_gameManager.UserAccount.GetSelectedHorseId(), -1, -1));
	          }
            break;
          
          case "ranch":
	          GUI.Label(_rHelper35, "+ " + _jackpotResult.GetValue(), "ranch_bonus_big");
	          GUI.Label(_rHelper34, _jackpotResult.GetGain(), "activity_time");

	          if(GUI.Button(_rHelper32, _languageManager.GetWording("interface_ok"), "button_red"))
	          {
	            _gameManager.UserAccount.AddRanchs(_jackpotResult.GetValue());
	            _bShowPrize = false;
	            _jackpot.Reset();
	            _gameManager.UserAccount.SetPendingJackpot(false);
	            StartCoroutine(_serverListenerManager.OnTryGetWin(_gameManager.UserAccount.GetSelectedHorseId(), -1, -1));
	          }
            break;

            case "replay":

              // A replay clears the pending state and requests a new draw. The reply arrives in
              // OnReplayJackpot, which sets the horse pending again.
              if(GUI.Button(_rHelper32, _languageManager.GetWording("interface_rejouer"), "button_red"))
              {
                _bShowPrize = false;
                _jackpot.Reset();
                _gameManager.UserAccount.SetPendingJackpot(false);
                StartCoroutine(_serverListenerManager.OnTryReplayJackpot(_gameManager.UserAccount.GetSelectedHorseId()));
              }
          break;
        }
      }
      else
      {
        str = _languageManager.GetWording("balade_message_fin");
        _rHelper29.x = -0.08f * Time.time; 
        GUI.DrawTextureWithTexCoords(_rHelper28, txtAnimationRunning, _rHelper29);
        
        // The selected horse's jackpot replaces _jackpot, so the back-reference is set again
        // before drawing.
        if (_gameManager.UserAccount.GetJackpotOfSelectedHorse(ref _jackpot))
        {
          _jackpot.SetGUIManager(this);
          _jackpot.Draw();
          if (_jackpot.GotResult())
          {
            if (_jackpot.HasWon())
            {
              str = _languageManager.GetWording("balade_message_gagne");
              // The win button only moves to the prize panel; the server is contacted from there.
              if(GUI.Button(_rHelper31, _languageManager.GetWording("balade_bouton_gagner"), "button_red"))
              {
                _bShowPrize = true;
              }
            }
            else
            {
              // A loss is reported with -1 for both extra arguments, the same as a taken prize
              // that carries no horse.
              str = _languageManager.GetWording("balade_message_perdu");
              if(GUI.Button(_rHelper31, _languageManager.GetWording("balade_bouton_fermer"), "button_red"))
              {
                _bShowPrize = false;
                _jackpot.Reset();
                _gameManager.UserAccount.SetPendingJackpot(false);
                StartCoroutine(_serverListenerManager.OnTryGetWin(_gameManager.UserAccount.GetSelectedHorseId(), -1, -1));
              }
            }
          }
        }
      }
     
      GUI.Label(_rHelper26, str, "label_activity");
    }

    GUI.EndGroup();
  }

  /// <summary>
  /// Maps a screen position to isometric grid coordinates, inverting MapGridToScreen. For example,
  /// (2260, -198) is 100 and 50 from the origin, which gives cell counts (2, 2) and returns (0, 2).
  /// MapGridToScreen(0, 2) gives back (2260, -198).
  /// </summary>
  public Vector2 ScreenToMapGrid(Vector2 position)
  {
    Vector2 v2Aux;
    Vector2 v2Off;
    Vector2 v2Grid;
    Vector2 v2Aux2;

    v2Aux = position - _v2GridOrigin;
    // C# % keeps the sign of the dividend, so the offsets are negative for positions left of or
    // above the origin.
    v2Off = new Vector2(v2Aux.x % 50.0f, v2Aux.y % 25.0f);
    // Whole steps of 50 px across and 25 px down from the origin.
    v2Grid = new Vector2((v2Aux.x - v2Off.x) / 50, (v2Aux.y - v2Off.y) / 25);

    v2Aux2 = Vector2.zero;
    // A non-zero remainder is tested against lines of slope plus or minus one half, the diamond
    // edges, to choose a correction to add to the result. A zero remainder needs none.
    if (v2Off != Vector2.zero)
    {
      if (v2Off.y >= -1.0f * 0.5f * v2Off.x)
      {
        v2Aux2.x = 0.000f;
        v2Aux2.y = 1.000f;
        if (v2Off.y >= 1  * 0.5f * v2Off.x)
        {
          v2Aux2.x = 1.000f;
          v2Aux2.y = 1.000f;
        }
      }
      else
      {
        if (v2Off.y >= 1 * 0.5f * v2Off.x)
        {
          v2Aux2.x = 1.000f;
          v2Aux2.y = 0.000f;
        }
        else
        {
          if (v2Off.y <= 1 * 0.5f * v2Off.x - 50)
          {
            v2Aux2.x = -1.000f;
            v2Aux2.y = 1.000f;
          }
          else
          {
            if (v2Off.y <= -1 * 0.5f * v2Off.x - 50)
            {
              v2Aux2.x = 0.000f;
              v2Aux2.y = -1.000f;
            }
            else
            {
              v2Aux2.x = 0.000f;
              v2Aux2.y = 0.000f;
            }
          }
        }
      }
    }

    // Solves x = 50*(gy-gx) and y = 25*(gx+gy): gx = 0.5*(ySteps - xSteps) and gy = 0.5*(ySteps +
    // xSteps). For steps (1, 2) this gives (0.5, 1.5) before correction.
    return new Vector2(v2Aux2.x + (0.5f*(v2Grid.y - v2Grid.x)), v2Aux2.y + (0.5f*(v2Grid.y + v2Grid.x)));
  }

  /// <summary>
  /// Each grid x step moves the screen point 50 left and 25 down, and each grid y step moves it 50
  /// right and 25 down, from the origin (2160, -248).
  /// </summary>
  public Vector2 MapGridToScreen(Vector2 a_v2position)
  {
    Vector2 v2C;

    v2C = Vector2.zero;
    v2C.x = 2160 + 50 * (a_v2position.y - a_v2position.x);
    v2C.y = -248 + 25 * (a_v2position.x + a_v2position.y);

    return v2C;
  }

  public Vector2 ScreenToMapGrid(float a_X, float a_Y)
  {
     return ScreenToMapGrid (new Vector2(a_X,a_Y));
  }


  /// <summary>
  /// An empty or missing error field means success, and the message's activity data updates the
  /// horse. Otherwise the error text is shown in a dialog.
  /// </summary>
  public void OnCancelActivity(ref JSONInStream a_rstrServerJsonMsg)
  {
    string error = string.Empty;

    a_rstrServerJsonMsg.ContentOptional("error", ref error);

    if (string.IsNullOrEmpty(error))
    {
      _gameManager.UserAccount.UpdateHorseActivity(ref a_rstrServerJsonMsg);
    }
    else
    {
      GlobalMethods.FixCharacters(ref error, false);
      _gameManager.ShowDialog(error, false, string.Empty, false);

    }
  }

  public void OnSellHorse(ref JSONInStream a_rstrServerJsonMsg)
  {
    int ranchs = 0;
    // The server's ranch credit for the sale is added before the horse is removed.
    a_rstrServerJsonMsg.Content("ranch", out ranchs);
    FlurryAndroid.logEvent("SOLD_HORSE", false);
    _gameManager.UserAccount.AddRanchs(ranchs);
    // Equipment is released while the sold horse is still the selected one, and only then is the
    // horse removed.
    _gameManager.UserAccount.ReleaseEquipment();
    _gameManager.UserAccount.RemoveSelectedHorse();
  }
  
  /// <summary>
  /// Parses a new jackpot draw for the selected horse. Each Start or StartListOptional is closed by
  /// a matching End below, and the horse is marked pending only when a slot list is present.
  /// </summary>
  public void OnReplayJackpot( ref JSONInStream a_rjsonServerMsg)
  {
    CHorse horse = _gameManager.UserAccount.GetSelectedHorseObject();

    a_rjsonServerMsg.Start("horse");
    {
      if( a_rjsonServerMsg.StartListOptional("slot") != null )
      {

	horse.SetPendingJackpot( true );
	string str;

	// The three slot images are read by index 0 to 2, so the icons list needs at least three
	// string entries.
	if ( a_rjsonServerMsg.IsValidList("icons" ) )
	{
		JSONListFieldValue icons = (JSONListFieldValue)a_rjsonServerMsg.node.GetField("icons");
		JSONStringFieldValue icon = (JSONStringFieldValue)icons.value[0];
	  string source = icon.value;
	  horse.SetJackpotSlotImage( ref source , 0 );

	  icon = (JSONStringFieldValue)icons.value[1];
	  source = icon.value;
	  horse.SetJackpotSlotImage( ref source, 1 );

	  icon = (JSONStringFieldValue)icons.value[2];
	  source = icon.value;
	  horse.SetJackpotSlotImage( ref source, 2 );

	}
		a_rjsonServerMsg.Content("result", out str);
	  CJackpotResult result = new CJackpotResult(ref _serverListenerManager);
	  result.SetResult( ref str );

	  // Only the result text "win" marks the horse a winner and reads the win object; any other
	  // text stores a loss.
	  if( str == "win")
	  {
	    horse.SetJackpotResult(true);

	    a_rjsonServerMsg.Start( "win" );
	    {
		    a_rjsonServerMsg.Content("name", out str );
	      result.SetName( ref str );
	      a_rjsonServerMsg.Content("type", out str);
	      result.SetWinType( ref str );

	      switch ( str )
	      {
	        case "horse":
	         {
		  // A won horse's data sits in the nested value object and is loaded into a new CHorse
		  // that the result keeps.
		  a_rjsonServerMsg.Start("value");
		  {
	            CHorse horseWon = new CHorse(ref _serverListenerManager);
			  _gameManager.UserAccount.RecoverHorseWonInJackpot(ref a_rjsonServerMsg, ref horseWon );
		    result.SetHorse( ref horseWon );
		  }
		  a_rjsonServerMsg.End();
	        }
	        break;

	        case "replay":
	        {

		  break;
	        }
	        // These three prize types each carry a gain text and an integer value.
	        case "balls":
	        case "ranch":
	        case "collection":
	          {
	            a_rjsonServerMsg.Content("gain", out str );
	            result.SetGain( ref str );
	            {
	              int val;
	              a_rjsonServerMsg.Content("value", out val );
	              result.SetValue( val );
	            }
	          }
	          break;
      }
     
      // The image field is optional; when it is absent an empty string is stored.
      str = string.Empty;
      a_rjsonServerMsg.ContentOptional("image", ref str );
      result.SetImage( ref str );

    }
    a_rjsonServerMsg.End();
  }
	else
	{
	  horse.SetJackpotResult(false);
	}
	horse.SetJackpotResult(ref result);
      }
      a_rjsonServerMsg.End();
    }
    a_rjsonServerMsg.End();
    
    // Both optional mission objects are handled the same way. A mis_id that does not parse becomes
    // 0, and a mission is shown only when the account finds it.
    IJSONFieldValue missionField = a_rjsonServerMsg.node.GetField("mission_nb");
    if (missionField != null)
    {
	    JSONObjectFieldValue missionObject = (JSONObjectFieldValue)missionField;
			JSONNode missionNode = missionObject.value;
        JSONInStream missionStream = new JSONInStream(missionNode);
       
        string str;
        missionStream.Content("mis_id", out str);
        int misId;
        int.TryParse(str, out misId);
        CMission mission = null;

         if(_gameManager.UserAccount.GetMission(ref mission, misId))
         {
           _gameManager.ShowMission(ref mission);
         }
    }

    missionField = a_rjsonServerMsg.node.GetField("mission_gain");
    if (missionField != null)
    {
	    JSONObjectFieldValue missionObject = (JSONObjectFieldValue)missionField;
			JSONNode missionNode = missionObject.value;
        JSONInStream missionStream = new JSONInStream(missionNode);
       
        string str;
        missionStream.Content("mis_id", out str);
        int misId;
        int.TryParse(str, out misId);
        CMission mission = null;

         if(_gameManager.UserAccount.GetMission(ref mission, misId))
         {
           _gameManager.ShowMission(ref mission);
         }
    }

  }

  /// <summary>
  /// Adds horses listed in the reply to the stable as jackpot winnings, then refreshes the slots
  /// array so that counts such as free slots reflect them.
  /// </summary>
  public void OnRecoverHorses(ref JSONInStream serverJsonMsg)
  {
    _gameManager.UserAccount.RecoverHorses( ref serverJsonMsg, HorseRecoveringSource.ToAddToStableFromJackpot, -1);
    _gameManager.UserAccount.UpdateSlotsArray();
  }

  /// <summary>
  /// A win value of 1 triggers a fresh request for the user's horses; then any mission objects in
  /// the reply are shown as in OnReplayJackpot.
  /// </summary>
  public void OnGetWinJackpot(ref JSONInStream serverJsonMsg)
  {
    int win = 0;
    serverJsonMsg.Content("win", out win);
    if (win == 1)
    {
      StartCoroutine(_serverListenerManager.OnTryGetUserHorses(_gameManager.UserAccount.GetID(), true));
    }

    IJSONFieldValue missionField = serverJsonMsg.node.GetField("mission_nb");
    if (missionField != null)
    {
       JSONObjectFieldValue missionObject = (JSONObjectFieldValue)missionField;
       JSONNode missionNode = missionObject.value;
        JSONInStream missionStream = new JSONInStream(missionNode);
       
        string str;
        missionStream.Content("mis_id", out str);
        int misId;
        int.TryParse(str, out misId);
        CMission mission = null;

         if(_gameManager.UserAccount.GetMission(ref mission, misId))
         {
           _gameManager.ShowMission(ref mission);
         }
    }

    missionField = serverJsonMsg.node.GetField("mission_gain");
    if (missionField != null)
    {
	    JSONObjectFieldValue missionObject = (JSONObjectFieldValue)missionField;
			JSONNode missionNode = missionObject.value;
        JSONInStream missionStream = new JSONInStream(missionNode);
       
        string str;
        missionStream.Content("mis_id", out str);
        int misId;
        int.TryParse(str, out misId);
        CMission mission = null;

         if(_gameManager.UserAccount.GetMission(ref mission, misId))
         {
           _gameManager.ShowMission(ref mission);
         }
    }


  }

  /// <summary>
  /// The reset reply only writes a log line. Local state was already changed when the resell button
  /// was clicked.
  /// </summary>
  public void OnResetJackpot(ref JSONInStream serverJsonMsg)
  {
    Debug.Log("return function");
  }


}

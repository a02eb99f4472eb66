/*
 * Runs a step-by-step tutorial overlay that stays alive across scene loads and walks the player
 * through numbered steps on the main menu, stable, shop and competition screens. Start sizes the
 * GUI area from the screen width and fills two per-step tables of arrow and click-target
 * rectangles. Update prepares the current step once per step, and only after no level is loading.
 * OnGUI then draws it as a modal window while displayTutorial is set. A click runs goToNextStep,
 * which performs the scene change or server request tied to the step, clears stepInitialized and
 * increments stepId, so the next Update prepares the following step. endTutorial restores the
 * gallery, records the finished state and destroys the object.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


public class TutorialManager : MonoBehaviour {
	//UI variables for GUI display
	private Texture2D speakerTexture;
	public Texture2D ArrowTexture;

	private GameObject mainMenuSliderManagerObject;
	/// <summary>
	/// Cached gallery component. It is looked up lazily in displayMainMenuElementById and
	/// endTutorial, and looked up again whenever level index 2 loads.
	/// </summary>
	private UniflowGallery mainMenuSliderManager;

	/// <summary>
	/// Area covered by the modal tutorial window. Start sets it from Screen.width, and every arrow
	/// and target rectangle is scaled from it.
	/// </summary>
	private Rect fullScreen = new Rect(0.0f,0.0f,0.0f,0.0f);
	/// <summary>
	/// Reset by initializeStep on each step from arrowPositions. When it equals the zero rectangle,
	/// tutorialStep draws no arrow.
	/// </summary>
	public Rect ArrowPosition = new Rect(0.0f,0.0f,0.0f,0.0f);
	/// <summary>
	/// Reset by initializeStep on each step from targetPositions, or the zero rectangle when the
	/// step has no entry. It is used as a clickable button only while nextButtonVisible is false.
	/// </summary>
	public Rect TargetPosition = new Rect(0.0f,0.0f,0.0f,0.0f);
	private Rect nextButton;
	private Rect skipButton;
	
	/// <summary>
	/// Per-step strings. The switch cases in initializeStep that leave targetWording and targetSkin
	/// unset keep the values from the previous step.
	/// </summary>
	private string targetWording, targetSkin, bubbleContent, horseName;
	
	/// <summary>
	/// Arrow rectangles keyed by stepId. Steps with no key, such as 1, 7, 10, 15 and 19, show no
	/// arrow.
	/// </summary>
	private Dictionary<int, Rect> arrowPositions = new Dictionary<int, Rect>();
	/// <summary>
	/// Click-target rectangles keyed by stepId. The keys are exactly the steps whose next button is
	/// hidden (2, 3, 5, 6, 8–13, 15–18), so each of those steps always has a target to click.
	/// </summary>
	private Dictionary<int, Rect> targetPositions = new Dictionary<int, Rect>();

	private bool skipButtonVisible = true;
	/// <summary>
	/// True shows an advance button inside the bubble; false makes TargetPosition the only way to
	/// advance. Steps whose switch case leaves it unset inherit it, e.g. step 3 stays hidden from
	/// step 2, and steps 9 to 13 stay hidden from step 8.
	/// </summary>
	private bool nextButtonVisible = true;

	private GUISkin theSkin;

	//GameManager & managers references
	private CGameManager _gameManager;
	private CLanguageManager _languageManager;
	private CSoundManager _soundManager;
	private CServerListenerManager _serverListenerManager;

	//Tutorial flow variables
	private int stepId = 1;
	/// <summary>
	/// Set only at the end of initializeStep and cleared by goToNextStep. It gates both Update's
	/// one-time setup and tutorialStep's drawing.
	/// </summary>
	private bool stepInitialized = false;
	/// <summary>
	/// Stays false until launchTutorial runs. Until then OnGUI draws nothing, although Update still
	/// prepares step 1.
	/// </summary>
	private bool displayTutorial = false;

	// Use this for initialization
	private void Start () {
		// Keeps the tutorial object alive through the scene loads that steps 2, 7, 8, 10, 11, 15,
		// 16 and 19 trigger. Without this the flow would stop at the first LoadLevel.
		DontDestroyOnLoad(this);

		// Each manager is found by object name. GameObject.Find returns null when the object is
		// absent, and GetComponent on that null would throw here.
		_serverListenerManager = GameObject.Find("_serverListener_manager").GetComponent<CServerListenerManager>();
		_languageManager = GameObject.Find("_language_manager").GetComponent<CLanguageManager>();
		_gameManager = GameObject.Find("_game_manager").GetComponent<CGameManager>();
		_soundManager = _gameManager.GetSoundManager();

		// At a 2048-pixel width every custom style's font size is doubled, to match the doubled
		// fullScreen size. The change is made on the loaded skin asset itself.
		theSkin = Resources.Load("Textures/Tutorial/GUI Elements/Tutorial_GUISkin",typeof(GUISkin)) as GUISkin ;
		if(Screen.width == 2048)
		{
			for(int i = 0; i < theSkin.customStyles.Length; i++)
			{
				theSkin.customStyles[i].fontSize*=2;
			}
		}

		//Définir la zone de GUI en référence à la largeur de l'écran (largeur < hauteur)
		switch(Screen.width)
		{
		// Known widths get a matching area, e.g. 1136 gives 1136x640. Any other width falls back
		// to 1024x768 whatever the real screen size is.
		case 960:
			fullScreen = new Rect(0.0f, 0.0f, 960.0f, 640.0f);
			break;
		case 1024:
			fullScreen = new Rect(0.0f, 0.0f, 1024.0f, 768.0f);
			break;
		case 1136:
			fullScreen = new Rect(0.0f, 0.0f, 1136.0f, 640.0f);
			break;
		case 2048:
			fullScreen = new Rect(0.0f, 0.0f, 2048.0f, 1536.0f);
			break;
		default:
			fullScreen = new Rect(0.0f, 0.0f, 1024.0f, 768.0f);
			break;
		}

		// Positions are written in pixels of a reference layout and scaled by fullScreen. The
		// default branch (widths 1024, 2048 and unknown) uses a 1024x768 reference. For step 2 at
		// 2048, the arrow lands at x = 460/1024*2048 = 920 and y = 560/768*1536 = 1120.
		switch(Screen.width)
		{
		default:
			// Instanciation des positions des flèches sur l'écran
			arrowPositions.Add(2, new Rect((460f/1024f)*fullScreen.width, (560f/768f)*fullScreen.height, fullScreen.width*0.2f, fullScreen.height*0.2f));
			arrowPositions.Add(3, new Rect((840f/1024f)*fullScreen.width, (610f/768f)*fullScreen.height, fullScreen.width*0.2f, fullScreen.height*0.2f));
			arrowPositions.Add(4, new Rect((300f/1024f)*fullScreen.width, (580f/768f)*fullScreen.height, fullScreen.width*0.2f, fullScreen.height*0.2f));
			arrowPositions.Add(5, new Rect((840f/1024f)*fullScreen.width, (500f/768f)*fullScreen.height, fullScreen.width*0.2f, fullScreen.height*0.2f));
			arrowPositions.Add(6, new Rect((350f/1024f)*fullScreen.width, (435f/768f)*fullScreen.height, fullScreen.width*0.2f, fullScreen.height*0.2f));
			arrowPositions.Add(8, new Rect((460f/1024f)*fullScreen.width, (560f/768f)*fullScreen.height, fullScreen.width*0.2f, fullScreen.height*0.2f));
			arrowPositions.Add(9, new Rect((375f/1024f)*fullScreen.width, (600f/768f)*fullScreen.height, fullScreen.width*0.2f, fullScreen.height*0.2f));
			arrowPositions.Add(11, new Rect((460f/1024f)*fullScreen.width, (560f/768f)*fullScreen.height, fullScreen.width*0.2f, fullScreen.height*0.2f));
			arrowPositions.Add(12, new Rect((840f/1024f)*fullScreen.width, (240f/768f)*fullScreen.height, fullScreen.width*0.2f, fullScreen.height*0.2f));
			arrowPositions.Add(13, new Rect((110f/1024f)*fullScreen.width, (475f/768f)*fullScreen.height, fullScreen.width*0.2f, fullScreen.height*0.2f));
			arrowPositions.Add(14, new Rect((225f/1024f)*fullScreen.width, (100f/768f)*fullScreen.height, fullScreen.width*0.2f, fullScreen.height*0.2f));
			arrowPositions.Add(16, new Rect((460f/1024f)*fullScreen.width, (560f/768f)*fullScreen.height, fullScreen.width*0.2f, fullScreen.height*0.2f));
			arrowPositions.Add(17, new Rect((840f/1024f)*fullScreen.width, (360f/768f)*fullScreen.height, fullScreen.width*0.2f, fullScreen.height*0.2f));
			arrowPositions.Add(18, new Rect((570f/1024f)*fullScreen.width, (590f/768f)*fullScreen.height, fullScreen.width*0.2f, fullScreen.height*0.2f));

			// Instanciation des positions des calques des cibles sur l'écran
			targetPositions.Add(2, new Rect((460f/1024f)*fullScreen.width, (320f/768f)*fullScreen.height, (240f/1024f)*fullScreen.width, (240f/768f)*fullScreen.height));
			targetPositions.Add(3, new Rect((900f/1024f)*fullScreen.width, (500f/768f)*fullScreen.height, (110f/1024f)*fullScreen.width, (110f/768f)*fullScreen.height));
			targetPositions.Add(5, new Rect((900f/1024f)*fullScreen.width, (380f/768f)*fullScreen.height, (110f/1024f)*fullScreen.width, (110f/768f)*fullScreen.height));
			targetPositions.Add(6, new Rect((241f/1024f)*fullScreen.width, (342f/768f)*fullScreen.height, (414f/1024f)*fullScreen.width, (106f/768f)*fullScreen.height));
			targetPositions.Add(8, new Rect((460f/1024f)*fullScreen.width, (320f/768f)*fullScreen.height, (240f/1024f)*fullScreen.width, (240f/768f)*fullScreen.height));
			targetPositions.Add(9, new Rect((360f/1024f)*fullScreen.width, (310f/768f)*fullScreen.height, (245f/1024f)*fullScreen.width, (330f/768f)*fullScreen.height));
			targetPositions.Add(10, new Rect((920f/1024f)*fullScreen.width, (666f/768f)*fullScreen.height, (80f/1024f)*fullScreen.width, (80f/768f)*fullScreen.height));
			targetPositions.Add(11, new Rect((460f/1024f)*fullScreen.width, (320f/768f)*fullScreen.height, (240f/1024f)*fullScreen.width, (240f/768f)*fullScreen.height));
			targetPositions.Add(12, new Rect((900f/1024f)*fullScreen.width, (131f/768f)*fullScreen.height, (110f/1024f)*fullScreen.width, (110f/768f)*fullScreen.height));
			targetPositions.Add(13, new Rect((100f/1024f)*fullScreen.width, (315f/768f)*fullScreen.height, (190f/1024f)*fullScreen.width, (190f/768f)*fullScreen.height));
			targetPositions.Add(15, new Rect((920f/1024f)*fullScreen.width, (666f/768f)*fullScreen.height, (80f/1024f)*fullScreen.width, (80f/768f)*fullScreen.height));
			targetPositions.Add(16, new Rect((460f/1024f)*fullScreen.width, (320f/768f)*fullScreen.height, (240f/1024f)*fullScreen.width, (240f/768f)*fullScreen.height));
			targetPositions.Add(17, new Rect((900f/1024f)*fullScreen.width, (255f/768f)*fullScreen.height, (110f/1024f)*fullScreen.width, (110f/768f)*fullScreen.height));
			targetPositions.Add(18, new Rect((580f/1024f)*fullScreen.width, (544f/768f)*fullScreen.height, (213f/1024f)*fullScreen.width, (48f/768f)*fullScreen.height));
			break;
		// Here fullScreen is exactly 960x640, so each ratio multiplies back to its literal pixel
		// value, e.g. 430/960*960 = 430.
		case 960:
			// Instanciation des positions des flèches sur l'écran
			arrowPositions.Add(2, new Rect((430f/960f)*fullScreen.width, (460f/640f)*fullScreen.height, fullScreen.width*0.2f, fullScreen.height*0.2f));
			arrowPositions.Add(3, new Rect((790f/960f)*fullScreen.width, (575f/640f)*fullScreen.height, fullScreen.width*0.2f, fullScreen.height*0.2f));
			arrowPositions.Add(4, new Rect((300f/960f)*fullScreen.width, (510f/640f)*fullScreen.height, fullScreen.width*0.2f, fullScreen.height*0.2f));
			arrowPositions.Add(5, new Rect((790f/960f)*fullScreen.width, (450f/640f)*fullScreen.height, fullScreen.width*0.2f, fullScreen.height*0.2f));
			arrowPositions.Add(6, new Rect((320f/960f)*fullScreen.width, (370f/640f)*fullScreen.height, fullScreen.width*0.2f, fullScreen.height*0.2f));
			arrowPositions.Add(8, new Rect((430f/960f)*fullScreen.width, (460f/640f)*fullScreen.height, fullScreen.width*0.2f, fullScreen.height*0.2f));
			arrowPositions.Add(9, new Rect((340f/960f)*fullScreen.width, (550f/640f)*fullScreen.height, fullScreen.width*0.2f, fullScreen.height*0.2f));
			arrowPositions.Add(11, new Rect((430f/960f)*fullScreen.width, (460f/640f)*fullScreen.height, fullScreen.width*0.2f, fullScreen.height*0.2f));
			arrowPositions.Add(12, new Rect((790f/960f)*fullScreen.width, (240f/640f)*fullScreen.height, fullScreen.width*0.2f, fullScreen.height*0.2f));
			arrowPositions.Add(13, new Rect((85f/960f)*fullScreen.width, (420f/640f)*fullScreen.height, fullScreen.width*0.2f, fullScreen.height*0.2f));
			arrowPositions.Add(14, new Rect((225f/960f)*fullScreen.width, (100f/640f)*fullScreen.height, fullScreen.width*0.2f, fullScreen.height*0.2f));
			arrowPositions.Add(16, new Rect((430f/960f)*fullScreen.width, (460f/640f)*fullScreen.height, fullScreen.width*0.2f, fullScreen.height*0.2f));
			arrowPositions.Add(17, new Rect((790f/960f)*fullScreen.width, (360f/640f)*fullScreen.height, fullScreen.width*0.2f, fullScreen.height*0.2f));
			arrowPositions.Add(18, new Rect((570f/960f)*fullScreen.width, (550f/640f)*fullScreen.height, fullScreen.width*0.2f, fullScreen.height*0.2f));

			// Instanciation des positions des calques des cibles sur l'écran
			targetPositions.Add(2, new Rect((440f/960f)*fullScreen.width, (270f/640f)*fullScreen.height, (200f/960f)*fullScreen.width, (200f/640f)*fullScreen.height));
			targetPositions.Add(3, new Rect((840f/960f)*fullScreen.width, (460f/640f)*fullScreen.height, (110f/960f)*fullScreen.width, (110f/640f)*fullScreen.height));
			targetPositions.Add(5, new Rect((840f/960f)*fullScreen.width, (345f/640f)*fullScreen.height, (110f/960f)*fullScreen.width, (110f/640f)*fullScreen.height));
			targetPositions.Add(6, new Rect((225f/960f)*fullScreen.width, (280f/640f)*fullScreen.height, (390f/960f)*fullScreen.width, (95f/640f)*fullScreen.height));
			targetPositions.Add(8, new Rect((440f/960f)*fullScreen.width, (270f/640f)*fullScreen.height, (200f/960f)*fullScreen.width, (200f/640f)*fullScreen.height));
			targetPositions.Add(9, new Rect((325f/960f)*fullScreen.width, (245f/640f)*fullScreen.height, (245f/960f)*fullScreen.width, (330f/640f)*fullScreen.height));
			targetPositions.Add(10, new Rect((865f/960f)*fullScreen.width, (545f/640f)*fullScreen.height, (72f/960f)*fullScreen.width, (72f/640f)*fullScreen.height));
			targetPositions.Add(11, new Rect((440f/960f)*fullScreen.width, (270f/640f)*fullScreen.height, (200f/960f)*fullScreen.width, (200f/640f)*fullScreen.height));
			targetPositions.Add(12, new Rect((840f/960f)*fullScreen.width, (120f/640f)*fullScreen.height, (110f/960f)*fullScreen.width, (110f/640f)*fullScreen.height));
			targetPositions.Add(13, new Rect((95f/960f)*fullScreen.width, (255f/640f)*fullScreen.height, (180f/960f)*fullScreen.width, (180f/640f)*fullScreen.height));
			targetPositions.Add(15, new Rect((865f/960f)*fullScreen.width, (545f/640f)*fullScreen.height, (72f/960f)*fullScreen.width, (72f/640f)*fullScreen.height));
			targetPositions.Add(16, new Rect((440f/960f)*fullScreen.width, (270f/640f)*fullScreen.height, (200f/960f)*fullScreen.width, (200f/640f)*fullScreen.height));
			targetPositions.Add(17, new Rect((840f/960f)*fullScreen.width, (240f/640f)*fullScreen.height, (110f/960f)*fullScreen.width, (110f/640f)*fullScreen.height));
			targetPositions.Add(18, new Rect((545f/960f)*fullScreen.width, (510f/640f)*fullScreen.height, (200f/960f)*fullScreen.width, (45f/640f)*fullScreen.height));	
			break;
		// Same step keys as the other branches, with x values widened for the 1136 reference
		// layout; fullScreen is 1136x640, so values come out unscaled.
		case 1136:
			// Instanciation des positions des flèches sur l'écran
			arrowPositions.Add(2, new Rect((500f/1136f)*fullScreen.width, (460f/640f)*fullScreen.height, fullScreen.width*0.2f, fullScreen.height*0.2f));
			arrowPositions.Add(3, new Rect((950f/1136f)*fullScreen.width, (575f/640f)*fullScreen.height, fullScreen.width*0.2f, fullScreen.height*0.2f));
			arrowPositions.Add(4, new Rect((300f/1136f)*fullScreen.width, (510f/640f)*fullScreen.height, fullScreen.width*0.2f, fullScreen.height*0.2f));
			arrowPositions.Add(5, new Rect((950f/1136f)*fullScreen.width, (450f/640f)*fullScreen.height, fullScreen.width*0.2f, fullScreen.height*0.2f));
			arrowPositions.Add(6, new Rect((380f/1136f)*fullScreen.width, (370f/640f)*fullScreen.height, fullScreen.width*0.2f, fullScreen.height*0.2f));
			arrowPositions.Add(8, new Rect((500f/1136f)*fullScreen.width, (460f/640f)*fullScreen.height, fullScreen.width*0.2f, fullScreen.height*0.2f));
			arrowPositions.Add(9, new Rect((430f/1136f)*fullScreen.width, (550f/640f)*fullScreen.height, fullScreen.width*0.2f, fullScreen.height*0.2f));
			arrowPositions.Add(11, new Rect((500f/1136f)*fullScreen.width, (460f/640f)*fullScreen.height, fullScreen.width*0.2f, fullScreen.height*0.2f));
			arrowPositions.Add(12, new Rect((950f/1136f)*fullScreen.width, (240f/640f)*fullScreen.height, fullScreen.width*0.2f, fullScreen.height*0.2f));
			arrowPositions.Add(13, new Rect((150f/1136f)*fullScreen.width, (420f/640f)*fullScreen.height, fullScreen.width*0.2f, fullScreen.height*0.2f));
			arrowPositions.Add(14, new Rect((225f/1136f)*fullScreen.width, (100f/640f)*fullScreen.height, fullScreen.width*0.2f, fullScreen.height*0.2f));
			arrowPositions.Add(16, new Rect((500f/1136f)*fullScreen.width, (460f/640f)*fullScreen.height, fullScreen.width*0.2f, fullScreen.height*0.2f));
			arrowPositions.Add(17, new Rect((950f/1136f)*fullScreen.width, (360f/640f)*fullScreen.height, fullScreen.width*0.2f, fullScreen.height*0.2f));
			arrowPositions.Add(18, new Rect((615f/1136f)*fullScreen.width, (550f/640f)*fullScreen.height, fullScreen.width*0.2f, fullScreen.height*0.2f));

			// Instanciation des positions des calques des cibles sur l'écran
			targetPositions.Add(2, new Rect((525f/1136f)*fullScreen.width, (270f/640f)*fullScreen.height, (200f/1136f)*fullScreen.width, (200f/640f)*fullScreen.height));
			targetPositions.Add(3, new Rect((1015f/1136f)*fullScreen.width, (460f/640f)*fullScreen.height, (110f/1136f)*fullScreen.width, (110f/640f)*fullScreen.height));
			targetPositions.Add(5, new Rect((1015f/1136f)*fullScreen.width, (345f/640f)*fullScreen.height, (110f/1136f)*fullScreen.width, (110f/640f)*fullScreen.height));
			targetPositions.Add(6, new Rect((315f/1136f)*fullScreen.width, (280f/640f)*fullScreen.height, (390f/1136f)*fullScreen.width, (95f/640f)*fullScreen.height));
			targetPositions.Add(8, new Rect((525f/1136f)*fullScreen.width, (270f/640f)*fullScreen.height, (200f/1136f)*fullScreen.width, (200f/640f)*fullScreen.height));
			targetPositions.Add(9, new Rect((420f/1136f)*fullScreen.width, (245f/640f)*fullScreen.height, (245f/1136f)*fullScreen.width, (330f/640f)*fullScreen.height));
			targetPositions.Add(10, new Rect((1040f/1136f)*fullScreen.width, (545f/640f)*fullScreen.height, (72f/1136f)*fullScreen.width, (72f/640f)*fullScreen.height));
			targetPositions.Add(11, new Rect((525f/1136f)*fullScreen.width, (270f/640f)*fullScreen.height, (200f/1136f)*fullScreen.width, (200f/640f)*fullScreen.height));
			targetPositions.Add(12, new Rect((1015f/1136f)*fullScreen.width, (120f/640f)*fullScreen.height, (110f/1136f)*fullScreen.width, (110f/640f)*fullScreen.height));
			targetPositions.Add(13, new Rect((185f/1136f)*fullScreen.width, (255f/640f)*fullScreen.height, (180f/1136f)*fullScreen.width, (180f/640f)*fullScreen.height));
			targetPositions.Add(15, new Rect((1040f/1136f)*fullScreen.width, (545f/640f)*fullScreen.height, (72f/1136f)*fullScreen.width, (72f/640f)*fullScreen.height));
			targetPositions.Add(16, new Rect((525f/1136f)*fullScreen.width, (270f/640f)*fullScreen.height, (200f/1136f)*fullScreen.width, (200f/640f)*fullScreen.height));
			targetPositions.Add(17, new Rect((1015f/1136f)*fullScreen.width, (240f/640f)*fullScreen.height, (110f/1136f)*fullScreen.width, (110f/640f)*fullScreen.height));
			targetPositions.Add(18, new Rect((635f/1136f)*fullScreen.width, (510f/640f)*fullScreen.height, (200f/1136f)*fullScreen.width, (45f/640f)*fullScreen.height));	
			break;
		}
	}

	/// <summary>
	/// Waiting for the level load to finish means initializeStep's GameObject.Find calls, such as
	/// _GUI_ecurie at step 13, see objects from the newly loaded scene.
	/// </summary>
	private void Update ()
	{
		if (!stepInitialized && !Application.isLoadingLevel)
		{
			initializeStep();
		}
	}

	/// <summary>
	/// The skin is assigned on every GUI pass because GUI.skin is not kept between passes. The
	/// empty GUIStyle and blank title leave the window itself without a frame.
	/// </summary>
	private void OnGUI()
	{
		GUI.skin = theSkin;

		if(displayTutorial)
		{
			GUI.ModalWindow(1000, fullScreen, tutorialStep, string.Empty, new GUIStyle());
		}
	}

	private void launchTutorial ()
	{
		displayTutorial = true;
	}

	/// <summary>
	/// Window callback for the modal window. It draws nothing while a step is being prepared or a
	/// level is loading, so stale rectangles and wording are never shown.
	/// </summary>
	private void tutorialStep (int windowId)
	{
		if (!Application.isLoadingLevel && stepInitialized)
		{
			GUILayout.BeginVertical("tutorial_area");
			// Step 14 pushes the bubble down by 256 pixels, or 512 at width 2048, to match the
			// doubled layout.
			if(stepId == 14)
			{
				GUILayout.Space((Screen.width == 2048)?512:256);
			}
			GUILayout.BeginHorizontal("bubble_area");
			GUILayout.Box(speakerTexture, "speaker_thumbnail");
			GUILayout.BeginVertical("tutorial_bubble");
			// An empty wording string skips the text box but still draws the speaker and the
			// bubble.
			if (!bubbleContent.Equals(string.Empty))
			{
				GUILayout.Box(bubbleContent, "tutorial_text");
			}
			// The in-bubble advance button uses the step's targetWording and targetSkin. It plays
			// a click sound and then advances.
			if (nextButtonVisible)
			{
				GUILayout.BeginHorizontal();
				GUILayout.FlexibleSpace();
				if (GUILayout.Button(targetWording, targetSkin))
				{
					_soundManager.PlayClickSound();
					goToNextStep();
				}
				GUILayout.EndHorizontal();
			}
			GUILayout.EndVertical();
			GUILayout.EndHorizontal();
			GUILayout.FlexibleSpace();

			// The skip button ends the tutorial from any step.
			if(skipButtonVisible)
			{
				if (GUILayout.Button(_languageManager.GetWording("tuto_mobile_passer"), "normal_button"))
				{
					endTutorial();
				}
			}
			GUILayout.EndVertical();

			// With the bubble button hidden, an absolutely positioned button at TargetPosition,
			// normally "empty_button" with no text, is the advance control for the step.
			if(!nextButtonVisible)
			{
				if (GUI.Button(TargetPosition, targetWording, targetSkin))
				{
					_soundManager.PlayClickSound();
					goToNextStep();
				}
			}
			// The arrow is drawn after the layout controls, so it appears above them.
			if (ArrowPosition != new Rect(0.0f,0.0f,0.0f,0.0f))
			{
				GUI.DrawTexture(ArrowPosition, ArrowTexture, ScaleMode.ScaleToFit);
			}
		}
	}

	/// <summary>
	/// Runs the action tied to leaving the current step, then always clears stepInitialized and
	/// increments stepId. Steps 1 and 14 only advance. Step 20 calls endTutorial, whose Destroy
	/// takes effect after the current frame, so the two lines after the switch still run.
	/// </summary>
	private void goToNextStep()
	{
		switch (stepId)
		{
		case 1:
		case 14:
			break;
		case 2:
			_gameManager.LoadLevel("Ecurie");
			break;
		case 3:
			// Each branch that changes the stable screen looks up _GUI_ecurie again. The component
			// belongs to the currently loaded scene.
			GameObject.Find ("_GUI_ecurie").GetComponent<CGUIEcurie>().SetActiveScreen(4);
			break;
		case 4:
			GameObject.Find ("_GUI_ecurie").GetComponent<CGUIEcurie>().SetActiveScreen(0);
			break;
		case 5:
			GameObject.Find ("_GUI_ecurie").GetComponent<CGUIEcurie>().SetActiveScreen(3);
			GameObject.Find ("_GUI_ecurie").GetComponent<CGUIEcurie>().SetActiveSubScreen(2);
			break;
		case 6:
			// Step 6 sends the activity request for the selected horse and then returns the stable
			// to screen 0.
			launchActivity(ActivityType.LightJumpTraining);
			GameObject.Find ("_GUI_ecurie").GetComponent<CGUIEcurie>().SetActiveScreen(0);
			break;
		case 7:
		// Steps 7, 10, 15 and 19 all return to the main menu.
		case 10:
		case 15:
		case 19:
			_gameManager.LoadLevel("MainMenu");
			break;
		case 8:
			_gameManager.LoadLevel("Boutique");
			break;
		case 9:
			buyFirstEquipement();
			break;
		case 11:
			_gameManager.LoadLevel("Ecurie");
			break;
		case 12:
			GameObject.Find ("_GUI_ecurie").GetComponent<CGUIEcurie>().SetActiveScreen(1);
			break;
		case 13:
			equipFirstEquipement();
			break;
		case 16:
			_gameManager.LoadLevel("Competition");
			break;
		case 17:
			GameObject.Find ("_GUI_competition").GetComponent<CGUICompetition>().SetActiveScreen(1);
			break;
		case 18:
			participateFirstCompetition();
			break;
		case 20:
			endTutorial();
			break;
		default:
			break;
		}

		stepInitialized = false;
		++stepId;
	}

	/// <summary>
	/// Builds the current step's state. The bubble text key is "tuto_mobile_" plus stepId, e.g.
	/// "tuto_mobile_12" at step 12. The rectangles come from the tables, or the zero rectangle when
	/// the step has no entry. The switch then sets speaker, skin, wording and button mode for the
	/// steps that change them.
	/// </summary>
	private void initializeStep()
	{
		bubbleContent = _languageManager.GetWording("tuto_mobile_"+stepId);

		if (targetPositions.ContainsKey(stepId))
		{
			TargetPosition = targetPositions[stepId];
		}
		else
		{
			TargetPosition = new Rect(0.0f,0.0f,0.0f,0.0f);
		}
		
		if (arrowPositions.ContainsKey(stepId))
		{
			ArrowPosition = arrowPositions[stepId];
		}
		else
		{
			ArrowPosition = new Rect(0.0f,0.0f,0.0f,0.0f);
		}

		switch (stepId)
		{
		// Step 1 sets the first speaker, shows main menu element 2 with the gallery locked, and
		// logs the tutorial start event.
		case 1:
			speakerTexture = Resources.Load("Textures/Tutorial/Characters/Emile",typeof(Texture2D)) as Texture2D ;
			displayMainMenuElementById(2);
			targetSkin = "normal_button";
			targetWording = _languageManager.GetWording("tuto_mobile_suivant");
			nextButtonVisible = true;
			FlurryAndroid.logEvent("TUTORIAL_START", false);
			break;
		case 2:
		// These steps hide the bubble button so that only the target rectangle advances the
		// tutorial.
		case 5:
		case 15:
			targetSkin = "empty_button";
			targetWording = string.Empty;
			nextButtonVisible = false;
			break;
		// Steps with empty cases keep the speaker, skin, wording and button mode set by an earlier
		// step.
		case 3:
			break;
		case 4:
		case 7:
		case 19:
			targetSkin = "normal_button";
			targetWording = _languageManager.GetWording("tuto_mobile_suivant");
			nextButtonVisible = true;
			break;
		case 14:
			targetSkin = "normal_button";
			targetWording = _languageManager.GetWording("tuto_mobile_suivant");
			nextButtonVisible = true;
			break;
		// Step 8 changes speaker, shows main menu element 5 and switches to target-only advancing,
		// which steps 9 to 13 inherit.
		case 8:
			speakerTexture = Resources.Load("Textures/Tutorial/Characters/Lena",typeof(Texture2D)) as Texture2D ;
			displayMainMenuElementById(5);
			targetSkin = "empty_button";
			targetWording = string.Empty;
			nextButtonVisible = false;
			break;
		case 6:
			break;
		case 9:
			break;
		case 11:
			displayMainMenuElementById(2);
			break;
		case 12:
			// Step 12 selects horse 1, reads the selected id back, and puts that horse's name in
			// place of every "XXX" in the bubble text.
			_gameManager.UserAccount.SetSelectedHorse(1);
			int tempHorseId = _gameManager.UserAccount.GetSelectedHorseId();
			_gameManager.UserAccount.GetHorseName(tempHorseId, out horseName);
			bubbleContent = bubbleContent.Replace("XXX", horseName);
			break;
		case 13:
			// The stable GUI's method is called once while step 13 is prepared, before the equip
			// action in goToNextStep.
			GameObject.Find ("_GUI_ecurie").GetComponent<CGUIEcurie>().HackToFixScrollWhileInTutorial();
			break;
		case 16:
			displayMainMenuElementById(1);
			break;
		case 18:
			// Step 18 reads whichever horse is selected, normally the one chosen at step 12, for
			// the same "XXX" replacement.
			int tempHorseId2 = _gameManager.UserAccount.GetSelectedHorseId();
			_gameManager.UserAccount.GetHorseName(tempHorseId2, out horseName);
			bubbleContent = bubbleContent.Replace("XXX", horseName);
			break;
		case 20:
			// The last step returns to the first speaker and shows a closing button, which
			// goToNextStep turns into endTutorial.
			speakerTexture = Resources.Load("Textures/Tutorial/Characters/Emile",typeof(Texture2D)) as Texture2D ;
			targetSkin = "normal_button";
			targetWording = _languageManager.GetWording("tuto_mobile_termine");
			nextButtonVisible = true;
			break;
		default:
			break;
		}

		// Set last, so that tutorialStep only draws once every field for the step is filled.
		stepInitialized = true;
	}

	/// <summary>
	/// Runs the activity request as a coroutine hosted by this component, so it runs only as long
	/// as this object exists.
	/// </summary>
	private void launchActivity(ActivityType activity)
	{
		int horseId = _gameManager.UserAccount.GetSelectedHorseId(); 

		StartCoroutine(_serverListenerManager.OnTryUpdateActivity(horseId, activity));
	}
	
	private void buyFirstEquipement()
	{
		// The shop GUI is given the purchase id, type and localized name before the buy request
		// starts. Item id 116 is also the id equipped in equipFirstEquipement, so the two must
		// change together.
		GameObject.Find ("_GUI_boutique").GetComponent<CGUIBoutique>().SetPurchasedObjectId(116);
		GameObject.Find ("_GUI_boutique").GetComponent<CGUIBoutique>().SetPurchasedObjectType(InventoryItemType.Equipement);
		GameObject.Find ("_GUI_boutique").GetComponent<CGUIBoutique>().SetPurchasedObjectName(_languageManager.GetWording("tuto_nom_objet"));
		StartCoroutine(_serverListenerManager.OnTryBuy(116, 0));
	}
	
	private void equipFirstEquipement()
	{
		// Equips item 116 in the "selle" slot of the currently selected horse, through a server
		// coroutine.
		StartCoroutine(_serverListenerManager.OnTryUpdateHorseEquipment( _gameManager.UserAccount.GetSelectedHorseId(), "selle", 116));
	}
	
	private void participateFirstCompetition()
	{
		// The competition type and the 0 argument are passed straight to the competition GUI.
		GameObject.Find ("_GUI_competition").GetComponent<CGUICompetition>().ParticipateCompetition(enumCompetitionType.Obstacles, 0);
	}

	private void discardPopup()
	{
		GameObject popup = GameObject.Find ("_GUI_boutique");
	}

	/// <summary>
	/// Finds the gallery on first use, disables clicking and scrolling, then shows the requested
	/// element. Input is turned back on only in endTutorial's main-menu branch.
	/// </summary>
	private void displayMainMenuElementById(int elementId)
	{
		if (mainMenuSliderManager == null)
		{
			mainMenuSliderManager = (UniflowGallery)GameObject.FindObjectOfType(typeof(UniflowGallery));
		}

		mainMenuSliderManager.EnableClicking(false);
		mainMenuSliderManager.EnableScrolling(false);
		mainMenuSliderManager.DisplayElementById(elementId);
	}

	/// <summary>
	/// A gallery cached from an earlier scene belongs to a destroyed object, so loading level index
	/// 2 looks the gallery up again.
	/// </summary>
	void OnLevelWasLoaded(int levelId)
	{
		if (levelId == 2)
		{
			mainMenuSliderManager = (UniflowGallery)GameObject.FindObjectOfType(typeof(UniflowGallery));
		}
	}

	/// <summary>
	/// Outside the main menu, this loads MainMenu without touching the gallery. Inside it, this
	/// turns scrolling and clicking back on. In both cases it stores state "-1" locally and on the
	/// server, logs the end event, and destroys the whole game object.
	/// </summary>
	private void endTutorial ()
	{
		if (!Application.loadedLevelName.Equals("MainMenu"))
		{
			_gameManager.LoadLevel("MainMenu");
		}
		else
		{
			if (mainMenuSliderManager == null)
			{
				mainMenuSliderManager = (UniflowGallery)GameObject.FindObjectOfType(typeof(UniflowGallery));
			}
			
			mainMenuSliderManager.EnableScrolling(true);
			mainMenuSliderManager.EnableClicking(true);
		}

		_gameManager.UserAccount.SetMobileTutorialState("-1");
		FlurryAndroid.logEvent("TUTORIAL_END", false);
		StartCoroutine(_serverListenerManager.OnTryUpdateUserMobileTutorialState(-1));

		Destroy(this.gameObject);
	}
}

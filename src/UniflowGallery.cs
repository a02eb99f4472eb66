/*
 * Drives a row of thumbnails that the player drags or swipes sideways; the row snaps so the
 * nearest thumbnail is centred, and the selected thumbnail can be zoomed to fill the camera view.
 * Each LateUpdate turns raw mouse or touch motion into a world movement along the gallery's right
 * axis (ManageInputScrolling), slides the gallery by that amount (ScrollGallery), then works out
 * the selected index from where the gallery now sits (UpdateGallery). The scroll position is held
 * twice: in m_fScrollingOffset and in the transform's real localPosition, which the recentering
 * effect animates. CurrentScrolling reads the transform back, and the two must be kept in
 * agreement. Zooming runs in two phases, SetupThumbnailZoom and then PostZoomInSetup or
 * PostZoomOutSetup, with scrolling blocked between them. Optional delegates can veto clicks and
 * recentering, or observe each step.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Thumbnails are children of this object, laid out along its local x axis. Scrolling moves the
/// whole object and never the thumbnails, so thumbnail i is centred when the offset equals
/// ThumbnailIndex2ScrollingOffset(i).
/// </summary>
public class UniflowGallery : MonoBehaviour
{
	// PUBLIC FIELDS
	public const string mc_oZoomMaterialPath = "Materials/mat_UniflowThumbnailAlwaysVisible";
	public const string mc_oUnselectedMaterialpath = "Materials/mat_UniflowThumbnail";
	public const string mc_oThumbnailWithNotificationPrefabPath = "Prefabs/prefab_UniflowThumbnail_notification";
	public const string mc_oThumbnailPrefabPath = "Prefabs/prefab_UniflowThumbnail";
	public const string mc_oBackgroundPrefabPath = "Prefabs/prefab_UniflowBackground";
	public const string mc_oGizmoIconPath = "icon_Uniflow.png";

	// PUBLIC STATIC FIELDS
	public static Material ms_oZoomedThumbnailMaterial;
	/// <summary>
	/// Both shared materials are loaded once, by whichever gallery wakes first.
	/// AddThumbnailToGallery copies them for each thumbnail, so every copy can carry its own
	/// texture without changing the shared template.
	/// </summary>
	public static Material ms_oUnselectedThumbnailMaterial;


	// PRIVATE attribute
	private CGUIMainMenu _mainMenu;

	// PUBLIC FIELDS
	public List<Texture2D> photoList;
	/// <summary>
	/// photoList sets the thumbnail count. photoListUnselected and sceneList are read with the same
	/// index, so each needs at least as many entries as photoList.
	/// </summary>
	public List<Texture2D> photoListUnselected;
	public List<string> sceneList;

	/// <summary>
	/// The nine flipping fields are reset and refilled by the galleryLayout setter. Every scale
	/// ends up 0 in every layout.
	/// </summary>
	[HideInInspector]
	public Vector3 leftFlippingPosition;
	[HideInInspector]
	public Vector3 leftFlippingRotation;
	[HideInInspector]
	public float leftFlippingScale;

	[HideInInspector]
	public Vector3 centeredFlippingPosition;
	[HideInInspector]
	public Vector3 centeredFlippingRotation;
	[HideInInspector]
	public float centeredFlippingScale;

	[HideInInspector]
	public Vector3 rightFlippingPosition;
	[HideInInspector]
	public Vector3 rightFlippingRotation;
	[HideInInspector]
	public float rightFlippingScale;

	/// <summary>
	/// Only used while no click handler is registered; once one exists, ShouldZoom ignores this
	/// flag.
	/// </summary>
	public bool zoomThumbnailOnClick = true;
	public Color ambientColor = Color.grey;

	// need access to this at design time
	public float m_fMaxRightX = 7.8f;
	public float m_fMaxLeftX = 4.8f;
	/// <summary>
	/// Half the height of the band around the gallery axis in which a drag counts.
	/// ManageInputScrolling measures the pointer's distance from the axis against it.
	/// </summary>
	public float m_fPlaneColliderHalfSize = 1.5f;

	/// <summary>
	/// Multiplies the thumbnail's x scale, so 1.5 makes each thumbnail one and a half times wider
	/// than the prefab.
	/// </summary>
	public float m_fThumbnailRatio = 1f;
	// need access to this at design time

	// PROTECTED FIELDS
	// INSPECTOR FIELDS
	[SerializeField]
	[HideInInspector]
	private int m_iSelectedThumbnailAtStart = 0;
	/// <summary>
	/// Not set directly; UpdateGallery derives it every frame from the gallery's position.
	/// </summary>
	[SerializeField]
	[HideInInspector]
	private int m_iSelectedThumbnailIndex = 0;
	/// <summary>
	/// Serialized so the inspector value survives, but only the galleryLayout setter turns it into
	/// flipping values.
	/// </summary>
	[SerializeField]
	[HideInInspector]
	private EUniflowGalleryLayout m_eGalleryLayout = EUniflowGalleryLayout.Horizontal;
	/// <summary>
	/// Distance between neighbouring thumbnails in gallery local units. PostZoomInSetup replaces it
	/// while zoomed and SetupThumbnailZoom restores it.
	/// </summary>
	[SerializeField]
	[HideInInspector]
	private float m_fThumbnailSpacing = 0.35f;

	// PUBLIC DELEGATES 
	public delegate void OnSelectedThumbnailUpdate(UniflowGallery a_rGallery, UniflowThumbnail a_rThumbnailPrevious, UniflowThumbnail a_rThumbnailSelected);
	/// <summary>
	/// Click handlers vote: ShouldZoom zooms only if every registered handler returns true.
	/// </summary>
	public delegate bool OnThumbnailClickEvent(UniflowGallery a_rGallery, UniflowThumbnail a_rThumbnailClicked);
	public delegate void OnThumbnailZoomInEffectEnd(UniflowGallery a_rGallery, UniflowThumbnail a_rThumbnailZoomedIn);
	public delegate void OnThumbnailZoomInEffectStart(UniflowGallery a_rGallery, UniflowThumbnail a_rThumbnailZoomedIn);
	public delegate void OnThumbnailZoomOutEffectEnd(UniflowGallery a_rGallery, UniflowThumbnail a_rThumbnailZoomedOut);
	public delegate void OnThumbnailZoomOutEffectStart(UniflowGallery a_rGallery, UniflowThumbnail a_rThumbnailZoomedOut);
	/// <summary>
	/// Recentering handlers vote the same way; ShouldRecenter cancels the move if any returns
	/// false.
	/// </summary>
	public delegate bool OnRecenteringEvent(UniflowGallery a_rGallery, UniflowThumbnail a_rThumbnailFrom, UniflowThumbnail a_rThumbnailTo);
	public delegate void OnRecenteringEffectEnd(UniflowGallery a_rGallery, UniflowThumbnail a_rThumbnailSelected);

	public delegate void OnRecenteringEffectStart(UniflowGallery a_rGallery, UniflowThumbnail a_rThumbnailFrom, UniflowThumbnail a_rThumbnailTo);
	// EVENT HANDLERS
	private OnSelectedThumbnailUpdate m_dOnSelectedThumbUpdateHandler;
	private OnThumbnailClickEvent m_dOnThumbClickEventHandler;
	private OnThumbnailZoomInEffectStart m_dOnThumbZoomInEffectStartHandler;
	private OnThumbnailZoomInEffectEnd m_dOnThumbZoomInEffectEndHandler;
	private OnThumbnailZoomOutEffectStart m_dOnThumbZoomOutEffectStartHandler;
	private OnThumbnailZoomOutEffectEnd m_dOnThumbZoomOutEffectEndHandler;
	private OnRecenteringEvent m_dOnRecenteringEventHandler;
	private OnRecenteringEffectStart m_dOnRecenteringEffectStartHandler;
	private OnRecenteringEffectEnd m_dOnRecenteringEffectEndHandler;

	// REQUIRED COMPONENTS
	private List<UniflowThumbnail> m_rThumbnails;

	// PRIVATE FIELDS
	private int m_iThumbnailCount;
	/// <summary>
	/// Animates the gallery toward the offset given through finalPositionOffset; its end callback
	/// is EndOfRecenteringEffect.
	/// </summary>
	private UIEffectTransformRelativeCoords m_rUIEffectRecentring;
	/// <summary>
	/// The local position at which offset 0 centres thumbnail 0. Zooming moves it, and leaving zoom
	/// restores it.
	/// </summary>
	private Vector3 m_f3BasePosition;
	/// <summary>
	/// Negative in normal use: each step of -spacing*scale brings the next index to the centre.
	/// </summary>
	private float m_fScrollingOffset;
	/// <summary>
	/// Set while a drag moves the gallery. Once the drag ends, ScrollGallery answers it with one
	/// recentering.
	/// </summary>
	private bool m_bIsRecenteringPending;
	private bool m_bZoomMode;
    private bool m_bCanScroll = true;
    //if the current galery should allow scrolling
    private bool m_bIsUserScrolling;
    /// <summary>
    /// Kept true after a fast frame until a slow-but-moving frame clears it, so a flick still
    /// counts when the finger stops just before release.
    /// </summary>
    private bool m_bIsUserSwipePending;
    /// <summary>
    /// Latched once the pointer has moved m_fScrollingThreshold pixels from where the press began,
    /// and reset as soon as input stops.
    /// </summary>
    private bool m_bUserScrolledEnough;
    private bool m_bUserInput;
	/// <summary>
	/// The selected index recorded before the drag passed the threshold. The release logic compares
	/// against it to tell which way the drag has already moved the selection.
	/// </summary>
	private int m_iIndexScrollingStartedOn;
	/// <summary>
	/// Signed swipe speed in world units per second along the gallery's right axis.
	/// </summary>
	private float m_fSwipeMovement;
	private float m_fSwipeScrollingFactor = 0.2f;
	// distance to move mouse for a scrolling to count
	private float m_fScrollingThreshold = 7f;
	/// <summary>
	/// Cap on the snap distance used at release: the prefab renderer's width, measured before the
	/// gallery's scale is applied.
	/// </summary>
	private float m_fMaxScrollingThresholdToNextThumbnail;
	/// <summary>
	/// Speed of the pointer on screen, in pixels per second, at or above which a frame counts as a
	/// swipe.
	/// </summary>
	private float m_fMinSpeedToSwipe = 175f;
	/// <summary>
	/// Frames between this speed and m_fMinSpeedToSwipe cancel a pending swipe; slower frames
	/// leave it untouched.
	/// </summary>
	private float m_fSwipeLowPassFilter = 10f;
	private Vector3 m_f3FirstInputPosition;
	private Vector3 m_f3PreviousInputPosition;
	private Transform m_rCachedTransform;
	/// <summary>
	/// The gallery's x scale at Awake, used to turn local spacing into parent-space distance. A
	/// scale change made later is not picked up.
	/// </summary>
	private float m_fCachedScaledRightMagnitude;
	private float m_fSavedThumbnailSpacing;
	private float m_fRecenteringDuration = 0.25f;
	private float m_fFlippingDuration = 0.45f;
	private float m_fZoomingDuration = 0.3f;

	/// <summary>
	/// The four saved and zoom-mode pose fields carry state from SetupThumbnailZoom to
	/// PostZoomInSetup and back, so they must stay untouched between those calls.
	/// </summary>
	private Vector3 m_f3SavedLocalBasePosition;
	private Vector3 m_f3ZoomModeWorldPosition;
	private Quaternion m_oSavedLocalRotation;
	private Quaternion m_oZoomModeWorldRotation;

	private GameObject m_rGalleryBackground;
	private GameObject m_rThumbnailPrefab;
	private GameObject m_rGalleryBackgroundPrefab;

    //whether the gallery should respond to a click event
    private bool m_bCanBeClicked = true;
	/// <summary>
	/// Used only for index 0, the thumbnail that shows the notification count.
	/// </summary>
	private GameObject m_rThumbnailWithNotificationPrefab;

	#region FIELDS_ACCESSORS
	public int selectedThumbnailAtStart
	{
		get { return m_iSelectedThumbnailAtStart; }
		set
		{
			// Clamps to the last valid photo index; with 4 photos, a value of 9 becomes 3. An
			// empty list allows only 0.
			int l_iMaxIndex = photoList.Count;
			if (l_iMaxIndex > 0)
				l_iMaxIndex--;
			m_iSelectedThumbnailAtStart = Mathf.Clamp(value, 0, l_iMaxIndex);
		}
	}

	public int selectedThumbnail
	{
		get { return m_iSelectedThumbnailIndex; }
		set
		{
            // Setting the index does not change m_iSelectedThumbnailIndex directly. It starts an
            // animated recentering, and UpdateGallery moves the index as the gallery passes each
            // thumbnail. The value is ignored while scrolling is disabled.
            if(m_bCanScroll)
            {
                int l_iSelectedThumb = Mathf.Clamp(value, 0, m_iThumbnailCount - 1);
                StartRecentering(l_iSelectedThumb);
            }
		}
	}

	/// <summary>
	/// The lower bound of float.Epsilon keeps the x scale from reaching zero or turning negative.
	/// </summary>
	public float thumbnailRatio { get { return m_fThumbnailRatio; } set { m_fThumbnailRatio = Mathf.Clamp(value, float.Epsilon, float.MaxValue); } }
	public float thumbnailSpacing { get { return m_fThumbnailSpacing; } set { m_fThumbnailSpacing = Mathf.Clamp(value, float.Epsilon, float.PositiveInfinity); } }
	/// <summary>
	/// Exposed as a full size but stored as a half size: setting 3 stores 1.5.
	/// </summary>
	public float planeColliderSize
	{
		get { return m_fPlaneColliderHalfSize * 2; }
		set { m_fPlaneColliderHalfSize = Mathf.Clamp(value * 0.5f, float.Epsilon, float.PositiveInfinity); }
	}

    public EUniflowGalleryLayout galleryLayout
    {
        get { return m_eGalleryLayout; }
        set
        {
            // All nine values are zeroed first, so each layout only has to set its non-zero
            // components.
            leftFlippingPosition = Vector3.zero;
            centeredFlippingPosition = Vector3.zero;
            rightFlippingPosition = Vector3.zero;

            leftFlippingRotation = Vector3.zero;
            centeredFlippingRotation = Vector3.zero;
            rightFlippingRotation = Vector3.zero;

            leftFlippingScale = 0;
            centeredFlippingScale = 0;
            rightFlippingScale = 0;

			switch (value)
			{
				case EUniflowGalleryLayout.Horizontal:
					leftFlippingPosition.x = -0.75f;
					leftFlippingRotation.y = 0;

					centeredFlippingPosition.z = -0.5f;

					rightFlippingPosition.x = 0.75f;
					rightFlippingRotation.y = 0;
					break;
				case EUniflowGalleryLayout.Vertical:
					leftFlippingPosition.x = -0.75f;
					leftFlippingRotation.y = -80;
					leftFlippingRotation.z = -90;

					centeredFlippingPosition.z = -0.5f;
					centeredFlippingRotation.z = -90;

					rightFlippingPosition.x = 0.75f;
					rightFlippingRotation.y = 80f;
					rightFlippingRotation.z = -90f;
					break;
				case EUniflowGalleryLayout.DiagonalUpLeft:
					leftFlippingPosition.x = -0.75f;
					leftFlippingRotation.y = -80f;

					centeredFlippingPosition.z = -0.5f;
					centeredFlippingRotation.z = -45f;

					rightFlippingPosition.x = 0.75f;
					rightFlippingRotation.y = 80f;
					break;
				case EUniflowGalleryLayout.DiagonalUpRight:
					leftFlippingPosition.x = -0.75f;
					leftFlippingRotation.y = -80f;

					centeredFlippingPosition.z = -0.5f;
					centeredFlippingRotation.z = 45f;

					rightFlippingPosition.x = 0.75f;
					rightFlippingRotation.y = 80f;
					break;
				case EUniflowGalleryLayout.JukeboxLeft:
					leftFlippingPosition.x = -0.75f;
					leftFlippingRotation.y = -90f;
					leftFlippingRotation.z = -270f;

					centeredFlippingPosition.z = 1.5f;
					centeredFlippingRotation.y = -90f;

					rightFlippingPosition.x = 0.75f;
					rightFlippingRotation.y = -90f;
					rightFlippingRotation.z = -270f;
					break;
				case EUniflowGalleryLayout.JukeboxRight:
					leftFlippingPosition.x = -0.75f;
					leftFlippingRotation.y = -90f;
					leftFlippingRotation.z = -270f;

					centeredFlippingPosition.z = -1.5f;
					centeredFlippingRotation.y = -90f;

					rightFlippingPosition.x = 0.75f;
					rightFlippingRotation.y = -90f;
					rightFlippingRotation.z = -270f;
					break;
				default:
					break;
			}

			// Only the setter fills the flipping fields; a layout deserialized straight into
			// m_eGalleryLayout does not recompute them.
			m_eGalleryLayout = value;
		}
	}

	#region DELEGATE_HANDLER_ACCESSORS
	public OnSelectedThumbnailUpdate onSelectedThumbnailUpdateHandler { get { return m_dOnSelectedThumbUpdateHandler; } set { m_dOnSelectedThumbUpdateHandler = value; } }
	public OnThumbnailClickEvent onThumbnailClickEventHandler { get { return m_dOnThumbClickEventHandler; } set { m_dOnThumbClickEventHandler = value; } }
	public OnThumbnailZoomInEffectStart onThumbnailZoomInEffectStartHandler { get { return m_dOnThumbZoomInEffectStartHandler; } set { m_dOnThumbZoomInEffectStartHandler = value; } }
	public OnThumbnailZoomInEffectEnd onThumbnailZoomInEffectEndHandler { get { return m_dOnThumbZoomInEffectEndHandler; } set { m_dOnThumbZoomInEffectEndHandler = value; } }
	public OnThumbnailZoomOutEffectStart onThumbnailZoomOutEffectStartHandler { get { return m_dOnThumbZoomOutEffectStartHandler; } set { m_dOnThumbZoomOutEffectStartHandler = value; } }
	public OnThumbnailZoomOutEffectEnd onThumbnailZoomOutEffectEndHandler { get { return m_dOnThumbZoomOutEffectEndHandler; } set { m_dOnThumbZoomOutEffectEndHandler = value; } }
	public OnRecenteringEvent onRecenteringEventHandler { get { return m_dOnRecenteringEventHandler; } set { m_dOnRecenteringEventHandler = value; } }
	public OnRecenteringEffectStart onRecenteringEffectStartHandler { get { return m_dOnRecenteringEffectStartHandler; } set { m_dOnRecenteringEffectStartHandler = value; } }
	public OnRecenteringEffectEnd onRecenteringEffectEndHandler { get { return m_dOnRecenteringEffectEndHandler; } set { m_dOnRecenteringEffectEndHandler = value; } }
	#endregion // DELEGATE_HANDLER_ACCESSORS

	public bool isZoomed { get { return m_bZoomMode; } }
	public bool isScrolling { get { return m_bIsUserScrolling; } }
	public float flippingDuration { get { return m_fFlippingDuration; } }
	public float zoomingDuration { get { return m_fZoomingDuration; } }

	/// <summary>
	/// The gallery's right axis expressed in its parent's space, so it can be added to
	/// localPosition. Without a parent, world space is the local frame.
	/// </summary>
	private Vector3 localRight
	{
		get
		{
			if (m_rCachedTransform.parent != null)
				return m_rCachedTransform.parent.InverseTransformDirection(m_rCachedTransform.right).normalized;
			return m_rCachedTransform.right;
		}
	}
    #endregion // FIELDS_ACCESSORS

	#region METHODS

	#region MONOBEHAVIOUR_METHODS
	/// <summary>
	/// Requires a scene object named "_GUI_main_menu" carrying CGUIMainMenu, since its notification
	/// count is read every frame. Also builds one thumbnail per photo and a hidden zoom backdrop.
	/// </summary>
	public void Awake()
	{
		_mainMenu = GameObject.Find("_GUI_main_menu").GetComponent<CGUIMainMenu>() ;

		if (ms_oZoomedThumbnailMaterial == null)
			ms_oZoomedThumbnailMaterial = Resources.Load(mc_oZoomMaterialPath, typeof(Material)) as Material;

		if (ms_oUnselectedThumbnailMaterial == null)
			ms_oUnselectedThumbnailMaterial = Resources.Load(mc_oUnselectedMaterialpath, typeof(Material)) as Material;
		
		m_rCachedTransform = transform;

		m_f3BasePosition = m_rCachedTransform.localPosition;
		// Vector3.Scale with Vector3.right keeps only the x scale, so a scale of (2, 1, 1) gives
		// 2, and an x scale of -2 also gives 2.
		m_fCachedScaledRightMagnitude = Vector3.Scale(m_rCachedTransform.localScale, Vector3.right).magnitude;

		m_rUIEffectRecentring = gameObject.AddComponent<UIEffectTransformRelativeCoords>();
		m_rUIEffectRecentring.Init();
		// Subscribing here keeps m_fScrollingOffset in step with the gallery's position whenever
		// an animation completes.
		m_rUIEffectRecentring.effectEndedDelegate += EndOfRecenteringEffect;

		m_rThumbnailPrefab = Resources.Load(mc_oThumbnailPrefabPath, typeof(GameObject)) as GameObject;
		m_rThumbnailWithNotificationPrefab = Resources.Load(mc_oThumbnailWithNotificationPrefabPath, typeof(GameObject)) as GameObject;

		m_iThumbnailCount = photoList.Count;
		m_rThumbnails = new List<UniflowThumbnail>();
		for (int i = 0; i < m_iThumbnailCount; i++)
		{
			if (i == 0)
				AddThumbnailToGallery(m_rThumbnailWithNotificationPrefab, i);
			else
				AddThumbnailToGallery(m_rThumbnailPrefab, i);
		}

		m_rGalleryBackgroundPrefab = Resources.Load(mc_oBackgroundPrefabPath, typeof(GameObject)) as GameObject;
		// Instantiated at the world origin and not parented to the gallery. Init links it back to
		// this gallery, and it stays inactive until a zoom fades it in.
		m_rGalleryBackground = Instantiate(m_rGalleryBackgroundPrefab, Vector3.zero, m_rGalleryBackgroundPrefab.transform.localRotation) as GameObject;

		UniflowZoomBackground l_oNewZoomBackground = m_rGalleryBackground.GetComponent<UniflowZoomBackground>();
		l_oNewZoomBackground.Init(this);
		m_rGalleryBackground.SetActive(false);

		// Read from the prefab asset rather than an instance, so it is the unscaled width.
		m_fMaxScrollingThresholdToNextThumbnail = m_rThumbnailPrefab.renderer.bounds.size.x;
	}

	public virtual void Start()
	{
		m_f3PreviousInputPosition = Input.mousePosition;

		m_iSelectedThumbnailIndex = m_iSelectedThumbnailAtStart;
		m_fScrollingOffset = ThumbnailIndex2ScrollingOffset(m_iSelectedThumbnailIndex);
		// Thumbnails before the start index flip left and those after it flip right, with the
		// animation forced to its end. For index 0 the first range runs from 0 to -1 and does
		// nothing.
		UpdateUnselectedThumbnails(0, m_iSelectedThumbnailIndex - 1, UniflowThumbnail.EThumbnailFlippingAnimation.Left, true);
		UpdateUnselectedThumbnails(m_iSelectedThumbnailIndex + 1, m_iThumbnailCount - 1, UniflowThumbnail.EThumbnailFlippingAnimation.Right, true);
		UpdateSelectedThumb(m_iSelectedThumbnailIndex, true);


		// Places the gallery at once, with no animation, so the start thumbnail is centred from
		// the first frame.
		m_rCachedTransform.localPosition = CurrentGalleryLocalPosition();
	}

	void LateUpdate()
	{
		// Assumes at least one thumbnail; the count is pushed every frame.
		m_rThumbnails [0].SetNotificationText (_mainMenu.GetNumberOfNotif());

		Vector3 l_f3RawInputPosition = Vector3.zero;
		Vector3 l_f3RawInputMovement = Vector3.zero;
		// Only the first touch is read on mobile; any other platform is treated as a mouse.
		switch (Application.platform)
		{
			case RuntimePlatform.XBOX360:
			case RuntimePlatform.PS3:
				Debug.LogWarning("/!\\ !!! Uniflow Gallery: consoles are not supported !!! /!\\");
				break;
			case RuntimePlatform.IPhonePlayer:
			case RuntimePlatform.Android:
				if (Input.touchCount > 0)
				{
					Touch l_2DInputTouch = Input.touches[0];

					// On the first frame of a touch, the previous position is set to the current
					// one, so that frame produces zero movement instead of a jump from the last
					// release point.
					if (m_bUserInput == false)
					{
						m_f3PreviousInputPosition.x = l_2DInputTouch.position.x;
						m_f3PreviousInputPosition.y = l_2DInputTouch.position.y;
						m_f3PreviousInputPosition.z = 0;
						m_f3FirstInputPosition = m_f3PreviousInputPosition;
					}
					m_bUserInput = true;

					l_f3RawInputPosition.x = l_2DInputTouch.position.x;
					l_f3RawInputPosition.y = l_2DInputTouch.position.y;
					l_f3RawInputMovement = l_f3RawInputPosition - m_f3PreviousInputPosition;
					m_f3PreviousInputPosition = l_f3RawInputPosition;
				}
				else
				{
					m_bUserInput = false;
				}

				break;
			default:
				if (Input.GetMouseButton(0))
				{
					if (m_bUserInput == false)
					{
						m_f3FirstInputPosition = Input.mousePosition;
					}
					m_bUserInput = true;

					// The mouse position is taken as is, including its z component.
					l_f3RawInputPosition = Input.mousePosition;
					l_f3RawInputMovement = l_f3RawInputPosition - m_f3PreviousInputPosition;
				}
				else
				{
					m_bUserInput = false;
				}

				// Refreshed every frame even without a press, so on the press frame the movement
				// is the mouse motion since the last frame.
				m_f3PreviousInputPosition = Input.mousePosition;
				break;
		}

		// The order matters: the gallery must move before UpdateGallery reads its position back to
		// choose the index.
		float l_fScrollingMovement = ManageInputScrolling(l_f3RawInputPosition, l_f3RawInputMovement, m_bUserInput);
		ScrollGallery(l_fScrollingMovement);
		UpdateGallery();
	}

	#endregion // MONOBEHAVIOUR_METHODS

	#region HELPER_METHODS

	/// <summary>
	/// Parents a new thumbnail to the gallery and gives it its own material copies. The index
	/// chooses its position, its photo and its scene name.
	/// </summary>
	public GameObject AddThumbnailToGallery(GameObject a_rThumbnailPrefab, int a_iIndex)
	{
		GameObject l_oNewThumbnailGameobject = Instantiate(a_rThumbnailPrefab, Vector3.zero, Quaternion.identity) as GameObject;
		UniflowThumbnail l_oNewThumbnail = l_oNewThumbnailGameobject.GetComponent<UniflowThumbnail>();
		if (l_oNewThumbnail == null)
			l_oNewThumbnail = l_oNewThumbnailGameobject.AddComponent<UniflowThumbnail>();

        l_oNewThumbnailGameobject.transform.parent = m_rCachedTransform;
		Vector3 l_f3ScaleRatio = new Vector3(m_fThumbnailRatio, 1, 1);
		// The prefab's scale is kept and only x is multiplied by the ratio: with a prefab of (1,
		// 0.6, 1) and a ratio of 1.5, the thumbnail gets (1.5, 0.6, 1).
		l_oNewThumbnailGameobject.transform.localScale = Vector3.Scale(l_f3ScaleRatio, a_rThumbnailPrefab.transform.localScale);

		l_oNewThumbnailGameobject.transform.localPosition = ThumbnailLocalPositionFromIndex(a_iIndex);
		// The prefab's world rotation is used as the local rotation, so thumbnails follow the
		// gallery's orientation.
		l_oNewThumbnailGameobject.transform.localRotation = a_rThumbnailPrefab.transform.rotation;

		l_oNewThumbnail
			._strSceneNameToLoad = sceneList[a_iIndex];

		// Both copies are handed to the thumbnail through Init; the renderer keeps showing
		// photoList meanwhile.
		Material l_oNewMaterialForZoomed = Instantiate(ms_oZoomedThumbnailMaterial) as Material;
		l_oNewMaterialForZoomed.mainTexture = photoList[a_iIndex];

		Material l_oNewMaterialForUnselected = Instantiate(ms_oUnselectedThumbnailMaterial) as Material;
		l_oNewMaterialForUnselected.mainTexture = photoListUnselected[a_iIndex];

		l_oNewThumbnailGameobject.renderer.material.mainTexture = photoList[a_iIndex];

		l_oNewThumbnail.Init(this, a_iIndex, l_oNewMaterialForZoomed, l_oNewMaterialForUnselected);
		m_rThumbnails.Add(l_oNewThumbnail);

		// Keeps a thumbnail added at runtime from showing when the gallery itself is switched off.
		if (enabled == false || gameObject.activeSelf == false)
		    l_oNewThumbnailGameobject.SetActive(false);

		return l_oNewThumbnailGameobject;
	}

	/// <summary>
	/// Both ends are inclusive; a start above the end gives an empty range.
	/// </summary>
	void UpdateUnselectedThumbnails(int a_iStartIndex, int a_iEndIndex, UniflowThumbnail.EThumbnailFlippingAnimation a_eThumbnailAnimation, bool a_bForceEndOfAnimation)
	{
		for (int i = a_iStartIndex; i <= a_iEndIndex; i++)
		{
			UniflowThumbnail l_rThumbTransition = m_rThumbnails[i];
			l_rThumbTransition.Flip(a_eThumbnailAnimation, a_bForceEndOfAnimation);
			l_rThumbTransition.selected = false;
		}
	}

	void UpdateSelectedThumb(int a_iThumbIndex, bool a_bForceEndOfAnimation)
	{
		UniflowThumbnail l_rThumbTransition = m_rThumbnails[a_iThumbIndex];
		l_rThumbTransition.Flip(UniflowThumbnail.EThumbnailFlippingAnimation.Centered, a_bForceEndOfAnimation);
		l_rThumbTransition.selected = true;
	}

	/// <summary>
	/// Returns this frame's drag distance in world units along the gallery axis. It also updates
	/// the scrolling, threshold and swipe flags that ScrollGallery reads.
	/// </summary>
	float ManageInputScrolling(Vector3 a_f3RawInputPosition, Vector3 a_f3RawInputMovement, bool a_bUserInput)
	{
		float l_fScrollingMovement = 0.0f;

		m_bIsUserScrolling = false;
		// Any frame without input, or with scrolling or clicking disabled, resets the threshold
		// latch.
		if(a_bUserInput && m_bCanScroll && m_bCanBeClicked)
		{
			Camera l_oMainCamera = Camera.main;

			// The previous screen position is rebuilt from the current one minus this frame's
			// movement, so both rays come from one input sample.
			Vector3 l_f3LastRawInput = (a_f3RawInputPosition - a_f3RawInputMovement);
			Ray l_oLastRay = l_oMainCamera.ScreenPointToRay(l_f3LastRawInput);
			Ray l_oNewRay = l_oMainCamera.ScreenPointToRay(a_f3RawInputPosition);

			Vector3 l_f3GalleryToCamera = m_rCachedTransform.position - l_oMainCamera.transform.position;
			// Applying the cross product twice leaves the part of the camera-to-gallery direction
			// that is at right angles to the gallery axis. The plane therefore contains the axis
			// and faces the camera, so sideways pointer motion maps onto the axis whatever the
			// camera angle.
			Vector3 l_f3AcrossGalleryAxis = Vector3.Cross(m_rCachedTransform.right, l_f3GalleryToCamera);
			Vector3 l_f3PlaneNormal = Vector3.Cross(m_rCachedTransform.right, l_f3AcrossGalleryAxis);
			Plane l_oPlaneHit = new Plane(l_f3PlaneNormal.normalized, m_rCachedTransform.position);

			float l_fRayLastEnter;
			float l_fRayNewEnter;
			if (l_oPlaneHit.Raycast(l_oLastRay, out l_fRayLastEnter) && l_oPlaneHit.Raycast(l_oNewRay, out l_fRayNewEnter))
			{
				// Until the latch is set, the index is recorded every frame; once the drag passes
				// 7 pixels, m_iIndexScrollingStartedOn freezes.
				if (m_bUserScrolledEnough == false)
				{
					m_bUserScrolledEnough = Vector3.Distance(m_f3FirstInputPosition, a_f3RawInputPosition) >= m_fScrollingThreshold;

					m_iIndexScrollingStartedOn = m_iSelectedThumbnailIndex;
				}

				Vector3 l_f3LastCollisionPositionWorld = l_oLastRay.origin + l_oLastRay.direction * l_fRayLastEnter;
				Vector3 l_f3NewCollisionPositionWorld = (l_oNewRay.origin + l_oNewRay.direction * l_fRayNewEnter);

				// Measures the current hit point's distance from the gallery's axis line. Drags
				// outside the band of m_fPlaneColliderHalfSize produce no movement.
				Vector3 l_f3DirectionToCenterAxis = l_f3NewCollisionPositionWorld - m_rCachedTransform.position;
				Vector3 l_f3PointOnGalleryAxis = m_rCachedTransform.position + Vector3.Project(l_f3DirectionToCenterAxis, m_rCachedTransform.right);
				float l_fDistanceToGalleryCenter = Vector3.Distance(l_f3PointOnGalleryAxis, l_f3NewCollisionPositionWorld);
				if (l_fDistanceToGalleryCenter <= m_fPlaneColliderHalfSize)
				{
					Vector3 l_f3MovementInWorld = l_f3NewCollisionPositionWorld - l_f3LastCollisionPositionWorld;
					l_fScrollingMovement = Vector3.Dot(l_f3MovementInWorld, m_rCachedTransform.right);

					m_bIsUserScrolling = m_bUserScrolledEnough;

					// Converts the pixel movement into pixels per second. At 60 fps, 5 pixels
					// gives 300, which is above 175 and so counts as a swipe; 0.1 pixels gives 6,
					// which is below 10 and leaves the swipe flag as it was.
					float l_fRawInputSpeed = a_f3RawInputMovement.magnitude / Time.deltaTime;
					if (l_fRawInputSpeed >= m_fMinSpeedToSwipe)
					{
						m_bIsUserSwipePending = true;
						m_fSwipeMovement = l_fScrollingMovement / Time.deltaTime;
					}
					else if (l_fRawInputSpeed >= m_fSwipeLowPassFilter)
					{
						m_bIsUserSwipePending = false;
					}
				}
			}
		}
		else
		{
			m_bUserScrolledEnough = false;
		}

		return l_fScrollingMovement;
	}

	/// <summary>
	/// Drags move the gallery directly. Once the drag ends, a pending drag or swipe is turned into
	/// a single StartRecentering toward the chosen index.
	/// </summary>
	public void ScrollGallery(float a_fScrollingMovement)
	{
		if(m_bCanScroll)
		{
			if (m_bIsUserScrolling)
			{
				// A new drag takes over from an animation that is still running. StopRecentering
				// freezes the offset where the gallery stands, so the drag continues from there.
				if (m_rUIEffectRecentring.isPlaying)
				{
					StopRecentering();
				}

				// This code is making the Uniflow move left and right according to the user swipes
				// user scrolling is constrained to the plane defined on the gallery
				/************************************************************/
				if (transform.position.x > m_fMaxRightX)
				{
					// Past a limit, the movement becomes the signed distance back to the limit:
					// at x = 8.0 with a right limit of 7.8 it is -0.2 whatever the drag.
					float l_fMaxRight = m_fMaxRightX - transform.position.x;
					a_fScrollingMovement -= (a_fScrollingMovement - l_fMaxRight);
				}
				else if (transform.position.x < m_fMaxLeftX)
				{
					a_fScrollingMovement = m_fMaxLeftX - transform.position.x;
				}

				m_fScrollingOffset += a_fScrollingMovement;
				// Clamped between the last thumbnail's offset and 0. With 5 thumbnails and a step
				// of 0.7, that range is -2.8 to 0.
				if (m_bZoomMode)
				{
					// clamp scrolling in zoom mode because current thumb is parented one
					// so cannot exceed it
					m_fScrollingOffset = Mathf.Clamp(m_fScrollingOffset, ThumbnailIndex2ScrollingOffset(m_iThumbnailCount - 1), 0);
				}

				// update the thumbnail position
				Vector3 l_f3NewGalleryLocalPosition = CurrentGalleryLocalPosition();
				// Keeps the recentering effect's target equal to where the drag left the gallery,
				// so a later Pause or Restart starts from the real position.
				Vector3 l_f3OffsetAccordingToStationary = l_f3NewGalleryLocalPosition - m_f3BasePosition;
				m_rCachedTransform.localPosition = l_f3NewGalleryLocalPosition;
				m_rUIEffectRecentring.finalPositionOffset = l_f3OffsetAccordingToStationary;
				m_bIsRecenteringPending = true;
			}
			else if (m_bIsRecenteringPending || m_bIsUserSwipePending)
			{
				// do not change selected thumbnail index while we test shit etc ...
				int l_iNewThumbnailIndex = m_iSelectedThumbnailIndex;

				// Swipe speed is in world units per second; a negative swipe moves toward higher
				// indices.
				if (m_bIsUserSwipePending)
				{
					if (m_bZoomMode)
					{
						// Zoomed: the swipe advances at most one thumbnail. With a step of 0.7,
						// index 1 (target -0.7), scrolling at -0.75 and speed -4, the error is
						// +0.05. Its sign is the opposite of the swipe's, so the index becomes 2
						// and the duration becomes min(0.25, 0.65/4) = 0.1625.
						float l_fEstimatedRecenteringDuration = m_fRecenteringDuration;

						float l_fCurrentScrolling = CurrentScrolling();
						float l_fScrollingOffsetError = ThumbnailIndex2ScrollingOffset(l_iNewThumbnailIndex) - l_fCurrentScrolling;

						int l_iScrollingOffsetErrorSign = (int)Mathf.Sign(l_fScrollingOffsetError);
						int l_iSwipeSign = (int)Mathf.Sign(m_fSwipeMovement);

						// When the error already points the way of the swipe, the gallery snaps
						// back to the current thumbnail instead.
						if (l_fScrollingOffsetError == 0 || l_iScrollingOffsetErrorSign != l_iSwipeSign)
						{
							l_iNewThumbnailIndex -= l_iSwipeSign;
							l_iNewThumbnailIndex = Mathf.Clamp(l_iNewThumbnailIndex, 0, m_iThumbnailCount - 1);

							float l_fNewScrollingOffsetError = ThumbnailIndex2ScrollingOffset(l_iNewThumbnailIndex) - l_fCurrentScrolling;
							if (l_fNewScrollingOffsetError != 0)
							{
								float l_fNewRecenteringDuration = Mathf.Abs(l_fNewScrollingOffsetError / m_fSwipeMovement);
								l_fEstimatedRecenteringDuration = Mathf.Min(l_fNewRecenteringDuration, l_fEstimatedRecenteringDuration);
							}
						}

						StartRecentering(l_iNewThumbnailIndex, l_fEstimatedRecenteringDuration, gkInterpolate.EaseType.EaseOutSine);
					}
					else
					{
						// Not zoomed: the landing point is predicted and then snapped. A speed of
						// -20 gives -20*0.25*0.2 = -1.0; from -0.7 that lands at -1.7, which
						// rounds to index 2.
						float l_fExpectedLocalMovement = m_fSwipeMovement * m_fRecenteringDuration * m_fSwipeScrollingFactor;
						float l_fExpectedScrollingAfterSwipe = CurrentScrolling() + l_fExpectedLocalMovement;
						l_iNewThumbnailIndex = ScrollingOffset2ThumbnailIndex(l_fExpectedScrollingAfterSwipe);
						StartRecentering(l_iNewThumbnailIndex);
					}
					m_bIsUserSwipePending = false;
					m_fSwipeMovement = 0;
				}
				else
				{
					// A release without a swipe uses a threshold of half the step, capped by half
					// the prefab's width.
					float l_fRealSpacing = m_fCachedScaledRightMagnitude * m_fThumbnailSpacing;
					float l_fCurrentScrolling = CurrentScrolling();
					float l_fScrollingOffsetError = ThumbnailIndex2ScrollingOffset(m_iSelectedThumbnailIndex) - l_fCurrentScrolling;

					int l_iScrollingOffsetErrorSign = (int)Mathf.Sign(l_fScrollingOffsetError);
					int l_iIndexOffsetSigned = m_iSelectedThumbnailIndex - m_iIndexScrollingStartedOn;
					int l_iIndexOffsetSign = (int)Mathf.Sign(l_iIndexOffsetSigned);

					if (l_fRealSpacing > m_fMaxScrollingThresholdToNextThumbnail)
					{
						l_fRealSpacing = m_fMaxScrollingThresholdToNextThumbnail;
					}
					l_fRealSpacing *= 0.5f;

					// With a step of 0.7 and a prefab 0.4 wide, the threshold is 0.2. Dragging
					// from index 1 (target -0.7) to -1.0 gives an error of +0.3, so the gallery
					// advances to index 2 although the nearest thumbnail is still 1.
					if (l_fScrollingOffsetError != 0 && Mathf.Abs(l_fScrollingOffsetError) >= l_fRealSpacing)
					{
						// If the drag has already changed the index, an error pointing the other
						// way adds no step.
						if (l_iIndexOffsetSigned == 0 || l_iScrollingOffsetErrorSign == l_iIndexOffsetSign)
						{
							l_iNewThumbnailIndex += l_iScrollingOffsetErrorSign;
							l_iNewThumbnailIndex = Mathf.Clamp(l_iNewThumbnailIndex, 0, m_iThumbnailCount - 1);
						}
					}

					StartRecentering(l_iNewThumbnailIndex);
				}
			}
		}
	}

	/// <summary>
	/// Derives the selected index from the gallery's real position. It flips every thumbnail passed
	/// over, even when a fast scroll skips several in one frame.
	/// </summary>
	void UpdateGallery()
	{
		int l_iPreviousIndex = m_iSelectedThumbnailIndex;
		float l_fCurrentScrolling = CurrentScrolling();
		m_iSelectedThumbnailIndex = ScrollingOffset2ThumbnailIndex(l_fCurrentScrolling);

		if (l_iPreviousIndex != m_iSelectedThumbnailIndex)
		{
			UpdateSelectedThumb(m_iSelectedThumbnailIndex, false);
			// Moving up flips the old selection and those in between to the left; moving down
			// flips them to the right.
			if (l_iPreviousIndex < m_iSelectedThumbnailIndex)
			{
				UpdateUnselectedThumbnails(l_iPreviousIndex, m_iSelectedThumbnailIndex - 1, UniflowThumbnail.EThumbnailFlippingAnimation.Left, false);
			}
			else
			{
				UpdateUnselectedThumbnails(m_iSelectedThumbnailIndex + 1, l_iPreviousIndex, UniflowThumbnail.EThumbnailFlippingAnimation.Right, false);
			}

			// Reports only real changes, with the previous and new thumbnails.
			if (m_dOnSelectedThumbUpdateHandler != null)
			{
                m_dOnSelectedThumbUpdateHandler.Invoke(this, m_rThumbnails[l_iPreviousIndex], m_rThumbnails[m_iSelectedThumbnailIndex]);
			}
		}
	}
	#endregion // HELPER_METHODS

	#region THUMBNAIL_ZOOM

	/// <summary>
	/// Toggles zoom on the selected thumbnail. Zooming in only starts the thumbnail's ZoomIn move;
	/// PostZoomInSetup rebuilds the gallery around it afterwards.
	/// </summary>
	public void SetupThumbnailZoom()
	{
		bool l_bShouldZoom = false;
		// Refused during a drag, a recentering animation, or after the pointer passed the
		// threshold; click handlers are then not even asked.
		if (m_bIsUserScrolling == false && m_rUIEffectRecentring.isPlaying == false && m_bUserScrolledEnough == false)
		{
			l_bShouldZoom = ShouldZoom();
		}

		if (l_bShouldZoom)
		{
			if (m_rUIEffectRecentring.isPlaying)
			{
				StopRecentering();
			}
			m_bIsUserSwipePending = false;

			UniflowThumbnail l_rSelectedThumb = m_rThumbnails[m_iSelectedThumbnailIndex];

			Camera l_oMainCamera = Camera.main;
			if (m_bZoomMode == false)
			{
				m_bZoomMode = true;
				// Scrolling stays blocked until PostZoomInSetup re-enables it.
				m_bCanScroll = false;

				UniflowZoomBackground l_oUniflowZoomBackground = m_rGalleryBackground.GetComponent<UniflowZoomBackground>();
				l_oUniflowZoomBackground.FadeIn();

				// Half sizes of one thumbnail after the ratio and the gallery scale are applied.
				float l_fThumbnailHalfHeight = m_rThumbnailPrefab.renderer.bounds.extents.y * m_rCachedTransform.localScale.y;
				float l_fThumbnailHalfWidth = m_rThumbnailPrefab.renderer.bounds.extents.x * m_fThumbnailRatio * m_rCachedTransform.localScale.x;
				float l_fZoomDepth;
				// The thumbnail's width fits the screen when the camera is at least as narrow as
				// the thumbnail's aspect ratio (half width over half height); otherwise its height
				// fits. A 16:9 camera (1.78) with a square thumbnail takes the height branch.
				if (l_oMainCamera.aspect <= l_fThumbnailHalfWidth / l_fThumbnailHalfHeight)
				{
					l_fZoomDepth = UniflowUtils.DistanceToCameraFromFrustumWidth(l_oMainCamera, l_fThumbnailHalfWidth);
				}
				else
				{
					l_fZoomDepth = UniflowUtils.DistanceToCameraFromFrustumHeight(l_oMainCamera, l_fThumbnailHalfHeight);
				}

				m_f3ZoomModeWorldPosition = l_oMainCamera.transform.position + (l_oMainCamera.transform.forward * l_fZoomDepth);
				// A half turn about the camera's up axis from the camera's own rotation.
				m_oZoomModeWorldRotation = Quaternion.AngleAxis(180.0f, l_oMainCamera.transform.up) * l_oMainCamera.transform.rotation;

				l_rSelectedThumb.ZoomIn(m_f3ZoomModeWorldPosition, m_oZoomModeWorldRotation);
				if (m_dOnThumbZoomInEffectStartHandler != null)
				{
					m_dOnThumbZoomInEffectStartHandler.Invoke(this, l_rSelectedThumb);
				}
			}
			else
			{
				m_bZoomMode = false;
				m_bCanScroll = false;

				// Restores the base and spacing saved by PostZoomInSetup, then recomputes the
				// offset so the selected thumbnail stays centred.
				m_f3BasePosition = m_f3SavedLocalBasePosition;
				m_fThumbnailSpacing = m_fSavedThumbnailSpacing;
				m_fScrollingOffset = ThumbnailIndex2ScrollingOffset(m_iSelectedThumbnailIndex);

				UniflowZoomBackground l_oUniflowZoomBackground = m_rGalleryBackground.GetComponent<UniflowZoomBackground>();
				l_oUniflowZoomBackground.FadeOut();

				// Every thumbnail returns to its normal local slot, and the neighbours flip aside
				// at once; only the selected one animates back.
				for (int i = 0; i < m_iThumbnailCount; i++)
				{
					UniflowThumbnail l_rThumb = m_rThumbnails[i];
					l_rThumb.Replace(ThumbnailLocalPositionFromIndex(i));
					l_rThumb.isZoomed = false;
				}
				UpdateUnselectedThumbnails(0, m_iSelectedThumbnailIndex - 1, UniflowThumbnail.EThumbnailFlippingAnimation.Left, true);
				UpdateUnselectedThumbnails(m_iSelectedThumbnailIndex + 1, m_iThumbnailCount - 1, UniflowThumbnail.EThumbnailFlippingAnimation.Right, true);
				UpdateSelectedThumb(m_iSelectedThumbnailIndex, true);

				m_rCachedTransform.localRotation = m_oSavedLocalRotation;

				m_rCachedTransform.localPosition = CurrentGalleryLocalPosition();
				// Re-aims the recentering effect at the restored layout so a later Restart begins
				// from there.
				m_rUIEffectRecentring.startPosition = m_f3BasePosition;
				m_rUIEffectRecentring.startRotation = m_rCachedTransform.localRotation;
				m_rUIEffectRecentring.finalPositionOffset = m_fScrollingOffset * localRight;
				l_rSelectedThumb.ZoomOut(m_f3ZoomModeWorldPosition, m_oZoomModeWorldRotation);
				if (m_dOnThumbZoomOutEffectStartHandler != null)
				{
					m_dOnThumbZoomOutEffectStartHandler.Invoke(this, l_rSelectedThumb);
				}
			}
		}
	}

	/// <summary>
	/// Does nothing unless in zoom mode. It moves and re-spaces the whole gallery so the zoomed
	/// thumbnail becomes its centred item and neighbours can be scrolled in at full size.
	/// </summary>
	public void PostZoomInSetup()
	{
		if (m_bZoomMode)
		{
			Camera l_oMainCamera = Camera.main;
			UniflowThumbnail l_rSelectedThumb = m_rThumbnails[m_iSelectedThumbnailIndex];
			Transform l_rSelectedThumbTransform = l_rSelectedThumb.transform;
			// Setting the parent keeps the world pose, so detaching the thumbnail first keeps it
			// fixed on screen while the gallery is moved underneath it.
			l_rSelectedThumbTransform.parent = null;

			m_f3SavedLocalBasePosition = m_f3BasePosition;
			m_oSavedLocalRotation = m_rCachedTransform.localRotation;

			// Shifts the base by the distance from the thumbnail's slot to the zoom pose,
			// converted into parent space when there is a parent, so the gallery axis passes
			// through the zoomed thumbnail.
			Vector3 l_f3DistanceToSelectedPosition = m_f3ZoomModeWorldPosition - ThumbnailWorldPositionFromIndex(m_iSelectedThumbnailIndex);
			if (m_rCachedTransform.parent != null)
			{
				m_f3BasePosition += m_rCachedTransform.parent.InverseTransformDirection(l_f3DistanceToSelectedPosition);
			}
			else
			{
				m_f3BasePosition += l_f3DistanceToSelectedPosition;
			}
			m_rCachedTransform.localRotation = Quaternion.AngleAxis(180.0f, l_rSelectedThumbTransform.up) * l_rSelectedThumbTransform.localRotation;

			m_rCachedTransform.localPosition = CurrentGalleryLocalPosition();
			l_rSelectedThumbTransform.parent = m_rCachedTransform;

			m_fSavedThumbnailSpacing = m_fThumbnailSpacing;
			// Fitting the width puts neighbours exactly one thumbnail width apart. Fitting the
			// height uses the frustum width at the zoom depth, divided by the x scale to get local
			// units, so each neighbour sits just off screen.
			if (l_oMainCamera.aspect <= m_rThumbnailPrefab.renderer.bounds.extents.x * m_fThumbnailRatio * m_rCachedTransform.localScale.x / (m_rThumbnailPrefab.renderer.bounds.extents.y * m_rCachedTransform.localScale.y))
			{
				float l_fThumbnailHalfWidth = m_rThumbnailPrefab.renderer.bounds.extents.x * m_fThumbnailRatio;
				m_fThumbnailSpacing = 2 * l_fThumbnailHalfWidth;
			}
			else
			{
				float l_fFrustrumHalf = Mathf.Tan(UniflowUtils.HorizontalFOV(l_oMainCamera) * 0.5f);

				float l_fThumbnailHalfHeight = m_rThumbnailPrefab.renderer.bounds.extents.y * m_rCachedTransform.localScale.y;
				float l_fDistanceForZoom = UniflowUtils.DistanceToCameraFromFrustumHeight(l_oMainCamera, l_fThumbnailHalfHeight);
				m_fThumbnailSpacing = 2 * (l_fFrustrumHalf * l_fDistanceForZoom / m_fCachedScaledRightMagnitude);
			}

			m_fScrollingOffset = ThumbnailIndex2ScrollingOffset(m_iSelectedThumbnailIndex);

			// Every thumbnail, including the zoomed one, gets the zoom flip, its new slot and the
			// zoomed flag.
			for (int i = 0; i < m_iThumbnailCount; i++)
			{
				UniflowThumbnail l_rThumb = m_rThumbnails[i];
				l_rThumb.Flip(UniflowThumbnail.EThumbnailFlippingAnimation.Zoom, true);
				l_rThumb.Replace(ThumbnailLocalPositionFromIndex(i));
				l_rThumb.isZoomed = true;
			}

			m_bCanScroll = true;
			m_rCachedTransform.localPosition = CurrentGalleryLocalPosition();
			m_rUIEffectRecentring.startPosition = m_f3BasePosition;
			m_rUIEffectRecentring.startRotation = m_rCachedTransform.localRotation;
			m_rUIEffectRecentring.finalPositionOffset = m_fScrollingOffset * localRight;
			if (m_dOnThumbZoomInEffectEndHandler != null)
			{
				m_dOnThumbZoomInEffectEndHandler.Invoke(this, l_rSelectedThumb);
			}
		}
	}

	public void PostZoomOutSetup()
	{
		// Ends the scroll block that SetupThumbnailZoom set when zooming out.
		m_bCanScroll = true;
		if (m_dOnThumbZoomOutEffectEndHandler != null)
		{
			m_dOnThumbZoomOutEffectEndHandler.Invoke(this, m_rThumbnails[m_iSelectedThumbnailIndex]);
		}
	}

	/// <summary>
	/// Centres the backdrop between the first and last slots, with a small z step. With 5
	/// thumbnails and spacing 0.35 the last slot is at x 1.4, so the backdrop goes to (0.7, 0, 0.1)
	/// with x scale 5*ratio.
	/// </summary>
	void ToggleGalleryBackground(bool a_bEnable)
	{
		if (a_bEnable)
		{
			Vector3 l_f3LastThumbnailLocalPosition = ThumbnailLocalPositionFromIndex(m_iThumbnailCount - 1);
			Vector3 l_f3BackgroundPosition = l_f3LastThumbnailLocalPosition * 0.5f;
			l_f3BackgroundPosition.z += 0.1f;

			Vector3 l_f3ScaleVector = Vector3.one;
			l_f3ScaleVector.x = m_fThumbnailRatio * m_iThumbnailCount;
			m_rGalleryBackground.transform.localPosition = l_f3BackgroundPosition;
			m_rGalleryBackground.transform.localScale = l_f3ScaleVector;
			m_rGalleryBackground.SetActive(true);
		}
		else
		{
			m_rGalleryBackground.SetActive(false);
		}
	}

	bool ShouldZoom()
	{
		bool l_bShouldZoom = zoomThumbnailOnClick;
		if (m_dOnThumbClickEventHandler != null)
		{
			l_bShouldZoom = true;

			UniflowThumbnail l_rSelectedThumb = m_rThumbnails[m_iSelectedThumbnailIndex];
			// Every handler is called even after one says no, because its result is read before
			// the combined flag.
			foreach (OnThumbnailClickEvent l_oClickHandler in m_dOnThumbClickEventHandler.GetInvocationList())
			{
				bool l_bHandlerShouldZoom = l_oClickHandler(this, l_rSelectedThumb);
				l_bShouldZoom = (l_bShouldZoom && l_bHandlerShouldZoom);
			}
		}

		return l_bShouldZoom;
	}

	 #endregion // THUMBNAIL_ZOOM

	#region THUMBNAIL_RECENTERING

	/// <summary>
	/// Default recentering: 0.25 seconds with circular ease-out.
	/// </summary>
	void StartRecentering(int a_iThumbnailIndex)
	{
		StartRecentering(a_iThumbnailIndex, m_fRecenteringDuration, gkInterpolate.EaseType.EaseOutCirc);
	}

	void StartRecentering(int a_iThumbnailIndex, float a_fRecenteringDuration, gkInterpolate.EaseType a_eEasing)
	{
		if (ShouldRecenter(a_iThumbnailIndex))
		{
			// If an animation is still running, m_fScrollingOffset is taken from the gallery's
			// current position so the new move starts from there.
			if (m_rUIEffectRecentring.isPlaying)
			{
				m_fScrollingOffset = CurrentScrolling();
			}

			float l_fWantedScrollingOffset = ThumbnailIndex2ScrollingOffset(a_iThumbnailIndex);

			m_rUIEffectRecentring.Pause();
			m_rUIEffectRecentring.time = m_rUIEffectRecentring.duration;
			m_rUIEffectRecentring.finalPositionOffset = m_fScrollingOffset * localRight;
			m_rUIEffectRecentring.time = m_rUIEffectRecentring.duration;
			m_rUIEffectRecentring.finalPositionOffset = l_fWantedScrollingOffset * localRight;

			// Duration and easing are set before Restart so they apply to this move.
			m_rUIEffectRecentring.duration = a_fRecenteringDuration;

			m_rUIEffectRecentring.easing = a_eEasing;
			m_rUIEffectRecentring.Restart();

			if (m_dOnRecenteringEffectStartHandler != null)
			{
				// The from thumbnail is the current selection, which UpdateGallery updates as the
				// move passes each one.
				m_dOnRecenteringEffectStartHandler.Invoke(this, m_rThumbnails[m_iSelectedThumbnailIndex], m_rThumbnails[a_iThumbnailIndex]);
			}
		}
		// Cleared even when a handler vetoes, so the release is not tried again every frame.
		m_bIsRecenteringPending = false;
	}

	void StopRecentering()
	{
		// Freezes the offset where the gallery stands. The end handler fires even though the move
		// did not finish.
		m_fScrollingOffset = CurrentScrolling();
		m_rUIEffectRecentring.Pause();
		m_bIsRecenteringPending = false;

		if (m_dOnRecenteringEffectEndHandler != null)
		{
			m_dOnRecenteringEffectEndHandler.Invoke(this, m_rThumbnails[m_iSelectedThumbnailIndex]);
		}
	}

	/// <summary>
	/// Called by the effect when a move completes.
	/// </summary>
	void EndOfRecenteringEffect(bool a_bEffectPlayedForward)
	{
		m_bIsRecenteringPending = false;
		m_fScrollingOffset = CurrentScrolling();

		if (m_dOnRecenteringEffectEndHandler != null)
		{
			m_dOnRecenteringEffectEndHandler.Invoke(this, m_rThumbnails[m_iSelectedThumbnailIndex]);
		}
	}

	bool ShouldRecenter(int a_iThumbnailIndex)
	{
		bool l_bShouldRecenter = true;
		// With no handlers registered, every recentering is allowed.
		if (m_dOnRecenteringEventHandler != null)
		{
			UniflowThumbnail l_rRecenteringFrom = m_rThumbnails[m_iSelectedThumbnailIndex];
			UniflowThumbnail l_rRecenteringTo = m_rThumbnails[a_iThumbnailIndex];
			foreach (OnRecenteringEvent l_oRecenteringHandler in m_dOnRecenteringEventHandler.GetInvocationList())
			{
				bool l_bHandlerShouldRecenter = l_oRecenteringHandler(this, l_rRecenteringFrom, l_rRecenteringTo);
				l_bShouldRecenter = (l_bShouldRecenter && l_bHandlerShouldRecenter);
			}
		}

		return l_bShouldRecenter;
	}

	#endregion // THUMBNAIL_RECENTERING

	#region UTILITY_METHODS

	/// <summary>
	/// The fractional index of the current position: -1.0 with a step of 0.7 gives about 1.43.
	/// </summary>
	float CurrentThumbnailFloatIndex()
	{
		float l_fScrollingOffset = CurrentScrolling();
		float l_fThumbLocalSpacing = -m_fThumbnailSpacing * m_fCachedScaledRightMagnitude;
		float l_fIndex = l_fScrollingOffset / l_fThumbLocalSpacing;

		return l_fIndex;
	}

	Vector3 ThumbnailLocalPositionFromIndex(int a_iThumbnailIndex)
	{
		// Unscaled local slot: index 3 with spacing 0.35 gives x 1.05.
		return (a_iThumbnailIndex * m_fThumbnailSpacing * Vector3.right);
	}

	Vector3 ThumbnailWorldPositionFromIndex(int a_iThumbnailIndex)
	{
		return m_rCachedTransform.localToWorldMatrix.MultiplyPoint(ThumbnailLocalPositionFromIndex(a_iThumbnailIndex));
	}

	Vector3 CurrentGalleryLocalPosition()
	{
		// The offset is added along localRight, so a negative offset moves the gallery toward its
		// left.
		return m_f3BasePosition + (m_fScrollingOffset * localRight);
	}

	/// <summary>
	/// Rounds to the nearest index. With a step of -0.7, an offset of -1.0 gives floor((-1.0 -
	/// 0.35) / -0.7) = floor(1.93) = 1, and -1.1 gives 2. Offsets at or above 0 return 0.
	/// </summary>
	int ScrollingOffset2ThumbnailIndex(float a_fScrollingOffset)
	{
		if (a_fScrollingOffset < 0)
		{
			float l_fThumbLocalSpacing = -m_fThumbnailSpacing * m_fCachedScaledRightMagnitude;
			float l_fScrollingOffsetPlusThumbHalfSpacing = a_fScrollingOffset + l_fThumbLocalSpacing * 0.5f;
			return Mathf.Clamp(Mathf.FloorToInt(l_fScrollingOffsetPlusThumbHalfSpacing / l_fThumbLocalSpacing), 0, m_iThumbnailCount - 1);
		}
		else
		{
			return 0;
		}
	}

	float ThumbnailIndex2ScrollingOffset(int a_iThumbnailIndex)
	{
		// Index 3 with spacing 0.35 and x scale 2 gives -2.1.
		return -a_iThumbnailIndex * m_fThumbnailSpacing * m_fCachedScaledRightMagnitude;
	}

	float CurrentScrolling()
	{
		Vector3 l_f3CurrentToBase = m_rCachedTransform.localPosition - m_f3BasePosition;
		// Positions past the first thumbnail on the positive side read as 0.
		float l_fCurrentScrolling = Mathf.Clamp(Vector3.Dot(localRight, l_f3CurrentToBase), float.NegativeInfinity, 0.0f);
		return l_fCurrentScrolling;
	}
	#endregion // UTILITY_METHODS

	#region DEBUG_METHODS
	void OnDrawGizmos()
	{
		// Needs a main camera even in the editor.
		Camera l_oMainCamera = Camera.main;

		// This portion of code is used for debugging purpose
		///////////////////////////////////////////////////////////////
		Vector3 l_f3GalleryInitialPosition = transform.position;
		Vector3 l_f3GalleryAxis = transform.right;
		Vector3 l_f3GalleryToCamera = l_f3GalleryInitialPosition - l_oMainCamera.transform.position;
		// The point on the gallery axis nearest the camera.
		Vector3 l_f3PositionOfCenterOfGallery = l_f3GalleryInitialPosition + Vector3.Project(-l_f3GalleryToCamera, l_f3GalleryAxis);


		// The same in-plane direction that ManageInputScrolling measures against, so the two green
		// lines mark the edges of the drag band, 5 units along the axis each way.
		Vector3 l_f3AcrossGalleryAxis = Vector3.Cross(l_f3GalleryAxis, l_f3GalleryToCamera);
		l_f3AcrossGalleryAxis = l_f3AcrossGalleryAxis.normalized;

		Vector3 l_f3HalfPlanePosition1 = l_f3PositionOfCenterOfGallery + (m_fPlaneColliderHalfSize * l_f3AcrossGalleryAxis);
		Vector3 l_f3HalfPlanePosition2 = l_f3PositionOfCenterOfGallery - (m_fPlaneColliderHalfSize * l_f3AcrossGalleryAxis);

		Gizmos.color = Color.green;
		Gizmos.DrawLine(l_f3HalfPlanePosition1 - (5 * transform.right), l_f3HalfPlanePosition1 + (5 * transform.right));
		Gizmos.DrawLine(l_f3HalfPlanePosition2 - (5 * transform.right), l_f3HalfPlanePosition2 + (5 * transform.right));
		///////////////////////////////////////////////////////////////


		Vector3 l_f3VisibleGalleryVisibleSurface = transform.localScale;
		// Red outline of one thumbnail-shaped box in the gallery's own space, with its width
		// multiplied by the ratio.
		l_f3VisibleGalleryVisibleSurface.x *= m_fThumbnailRatio;
		l_f3VisibleGalleryVisibleSurface.y *= 1;
		l_f3VisibleGalleryVisibleSurface.z *= 0.1f;
		Gizmos.matrix = transform.localToWorldMatrix;
		Gizmos.color = Color.red;
		Gizmos.DrawWireCube(Vector3.zero, l_f3VisibleGalleryVisibleSurface);
	}


	#endregion // DEBUG_METHODS

	//public methods
	public void DisplayElementById(int id)
	{
		// Unlike the selectedThumbnail setter, this recenters without clamping the index and
		// without checking whether scrolling is allowed.
		StartRecentering(id);
	}

	public void EnableScrolling(bool scrollingStatus)
	{
		// Zooming sets this flag itself, so a value set here can be overwritten by the next zoom
		// in or out.
		m_bCanScroll = scrollingStatus;
	}

	public void EnableClicking(bool clickingStatus)
	{
		// Within this class it only gates drag input in ManageInputScrolling.
		m_bCanBeClicked = clickingStatus;
	}

    public bool CanBeClicked()
    {
        return m_bCanBeClicked;
    }

    public bool CanBeScrolled()
    {
        return m_bCanScroll;
    }
	#endregion // METHODS

    /// <summary>
    /// Each value has its own case in the galleryLayout setter.
    /// </summary>
    public enum EUniflowGalleryLayout
    {
        Horizontal = 0,
        Vertical = 1,
        DiagonalUpLeft = 2,
        DiagonalUpRight = 3,
        JukeboxLeft = 4,
        JukeboxRight = 5,
    }
}

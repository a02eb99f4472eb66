/*
 * Turns a mesh into one card of a UniflowGallery, which sets it up through Init and then drives it
 * through Flip, ZoomIn, ZoomOut, Replace and the selected and isZoomed properties. Three effect
 * components added in Init do the animation: one moves, rotates and scales the card for flips, one
 * fades its emission colour, and one carries it to and from the zoom pose. When the flip and zoom
 * effects end, OnFlipEnd and OnZoomEnd call back into the gallery. A tap selects the card or, if
 * it is already selected, loads its scene. Init must run before any flip, zoom or tap, because the
 * gallery reference and the effects are created there.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class UniflowThumbnail : MonoBehaviour, IClickEventListener
{
	/// <summary>
	/// Looked up in Start from the object named "_game_manager"; it is used only before loading the
	/// "Competition" scene.
	/// </summary>
	CGameManager _gameManager;
	
    void Start()
    {
        //Create a reference to the GameManager script object, used for setting the current screen level
       _gameManager = GameObject.Find("_game_manager").GetComponent<CGameManager>();
    }

    /// <summary>
    /// The card's slot in the gallery; it is compared with the gallery's selectedThumbnail.
    /// </summary>
    private int m_iThumbnailIndex;
    private UniflowGallery m_rParentGallery;
    /// <summary>
    /// Cleared by the isZoomed setter, by deselection and by every flip end. When it is still set
    /// on a selected card as a flip ends, the gallery is asked to set up the zoom.
    /// </summary>
    private bool m_bIsZoomPending;
    private bool m_bIsZoomed;
    private bool m_bIsSelected;
    /// <summary>
    /// The material the renderer had when Init ran; it is restored when the card is selected and
    /// when a zoom out ends.
    /// </summary>
    private Material m_rNormalThumbnailMaterial;
    private Material m_rZoomedThumbnailMaterial;
    private Material m_rUnselectedThumbnailMaterial;
    /// <summary>
    /// Emission fade, flip transform and zoom transform effects, all added to this object by Init.
    /// </summary>
    private UIEffectColor m_rUIEffectColorFade;
    private UIEffectTransformRelativeCoords m_rUIEffectZoom;
    private UIEffectTransformRelativeCoords m_rUIEffectFlipping;

    public string _strSceneNameToLoad;
    /// <summary>
    /// Badge count; the badge appears only while it is above zero, and only on the card with index
    /// 0.
    /// </summary>
    public int _iNotifications;
    private MeshRenderer _mrNotificationCircle;
    private TextMesh _tmNotifications;

    public bool isZoomed
    {
        get { return m_bIsZoomed; }
        set
        {
            // Materials are swapped here only while the zoom effect is idle and this card is not
            // the gallery's selected one.
            if (!m_rUIEffectZoom.isPlaying && m_iThumbnailIndex != m_rParentGallery.selectedThumbnail)
            {
                if (value) { gameObject.renderer.material = m_rZoomedThumbnailMaterial; }
                else { gameObject.renderer.material = m_rNormalThumbnailMaterial; }
            }

            m_bIsZoomed = value;
            m_bIsZoomPending = false;
        }
    }

    public bool selected
    {
        get { return m_bIsSelected; }
        set
        {
            m_bIsSelected = value;

            // Deselecting drops any pending zoom, so a later flip end cannot trigger one.
            if (!value)
            {
                m_bIsZoomPending = false;
            }
        }
    }

    public int thumbnailIndex
    {
        get { return m_iThumbnailIndex; }
        set { m_iThumbnailIndex = value; }
    }

    /// <summary>
    /// Only stores the count; Update copies it into the badge text.
    /// </summary>
    public void SetNotificationText(int a_iNumber)
    {
        _iNotifications = a_iNumber;
    }

    public enum EThumbnailFlippingAnimation
    {
        Left,
        Centered,
        Right,
        Zoom,
    }

    public void Init(UniflowGallery a_rUniflowGallery, int a_iThumbnailIndex,
                     Material a_rZoomedThumbnailMaterial, Material a_rUnselectedThumbnailMaterial)
    {
        m_rParentGallery = a_rUniflowGallery;
        // Read before any other material is assigned, so the normal material is whatever the
        // renderer carried at setup.
        m_rNormalThumbnailMaterial = renderer.material;
        m_rUnselectedThumbnailMaterial = a_rUnselectedThumbnailMaterial;
        m_rZoomedThumbnailMaterial = a_rZoomedThumbnailMaterial;

        // Two effects of the same type sit on one object; each is reached only through its own
        // field.
        m_rUIEffectZoom = gameObject.AddComponent<UIEffectTransformRelativeCoords>();
        m_rUIEffectFlipping = gameObject.AddComponent<UIEffectTransformRelativeCoords>();

        m_rUIEffectFlipping.Init();
        m_rUIEffectFlipping.easing = gkInterpolate.EaseType.EaseOutCirc;
        m_rUIEffectFlipping.duration = m_rParentGallery.flippingDuration;
        m_rUIEffectFlipping.effectEndedDelegate = OnFlipEnd;

        m_rUIEffectColorFade = gameObject.AddComponent<UIEffectColor>();

        m_rUIEffectColorFade.Init();
        // The colour fades on the shader's "_Emission" property, starting from grey toward the
        // gallery's ambient colour.
        m_rUIEffectColorFade.colorName = "_Emission";
        m_rUIEffectColorFade.colorIn = Color.grey;
        m_rUIEffectColorFade.colorOut = m_rParentGallery.ambientColor;
        m_rUIEffectColorFade.easing = gkInterpolate.EaseType.EaseOutCirc;
        m_rUIEffectColorFade.duration = m_rParentGallery.flippingDuration;

        m_iThumbnailIndex = a_iThumbnailIndex;

        // Only the first card looks up the badge children. Other cards keep a null renderer, so
        // Update skips the badge for them.
        if (m_iThumbnailIndex == 0)
        {
            _mrNotificationCircle = transform.Find("notification").GetComponent<MeshRenderer>();
            _tmNotifications = transform.Find("notification/notification_text").GetComponent<TextMesh>();
        }
    }

    public void Flip(EThumbnailFlippingAnimation a_eFlippingAnimation, bool a_bForceEndOfAnimation)
    {
        // Both effects are paused before they are given new targets. Each fade then starts from
        // currentColor, so a flip that interrupts another carries on from the colour it had
        // reached.
        m_rUIEffectFlipping.Pause();
        m_rUIEffectColorFade.Pause();

        // A zoomed card ignores flips, and its effects stay paused.
        if (!m_bIsZoomed)
        {
            switch (a_eFlippingAnimation)
            {
                case EThumbnailFlippingAnimation.Left:
                    m_rUIEffectFlipping.finalEulerAnglesOffset = m_rParentGallery.leftFlippingRotation;
                    m_rUIEffectFlipping.finalScaleOffset = m_rParentGallery.leftFlippingScale * Vector3.one;
                    m_rUIEffectFlipping.finalPositionOffset = m_rParentGallery.leftFlippingPosition;
                    m_rUIEffectColorFade.colorIn = m_rUIEffectColorFade.currentColor;
                    m_rUIEffectColorFade.colorOut = m_rParentGallery.ambientColor;
                    break;

                case EThumbnailFlippingAnimation.Right:
                    m_rUIEffectFlipping.finalEulerAnglesOffset = m_rParentGallery.rightFlippingRotation;
                    m_rUIEffectFlipping.finalScaleOffset = m_rParentGallery.rightFlippingScale * Vector3.one;
                    m_rUIEffectFlipping.finalPositionOffset = m_rParentGallery.rightFlippingPosition;
                    m_rUIEffectColorFade.colorIn = m_rUIEffectColorFade.currentColor;
                    m_rUIEffectColorFade.colorOut = m_rParentGallery.ambientColor;
                    break;

                case EThumbnailFlippingAnimation.Centered:
                    m_rUIEffectFlipping.finalEulerAnglesOffset = m_rParentGallery.centeredFlippingRotation;
                    m_rUIEffectFlipping.finalScaleOffset = m_rParentGallery.centeredFlippingScale * Vector3.one;
                    // The centred card gets an extra offset of -0.5 on z, added to the gallery's
                    // centred position.
                    Vector3 f3PositionOffset = new Vector3(0.0f, 0.0f, -0.5f);
                    m_rUIEffectFlipping.finalPositionOffset = m_rParentGallery.centeredFlippingPosition + f3PositionOffset;
                    m_rUIEffectColorFade.colorIn = m_rUIEffectColorFade.currentColor;
                    // The centred and zoom poses fade the emission back to grey, while the side
                    // poses fade it to the ambient colour.
                    m_rUIEffectColorFade.colorOut = Color.grey;
                    break;

                case EThumbnailFlippingAnimation.Zoom:
                    m_rUIEffectFlipping.finalEulerAnglesOffset = Vector3.zero;
                    m_rUIEffectFlipping.finalScaleOffset = Vector3.zero;
                    m_rUIEffectFlipping.finalPositionOffset = Vector3.zero;
                    m_rUIEffectColorFade.colorIn = m_rUIEffectColorFade.currentColor;
                    m_rUIEffectColorFade.colorOut = Color.grey;
                    break;
            }

            // With a forced end, both effects are set to their full duration, so the card jumps to
            // the final pose without animating.
            if (!a_bForceEndOfAnimation)
            {
                m_rUIEffectFlipping.Restart();
                m_rUIEffectColorFade.Restart();
            }
            else
            {
                m_rUIEffectFlipping.time = m_rParentGallery.flippingDuration;
                m_rUIEffectColorFade.time = m_rParentGallery.flippingDuration;
            }
        }
    }

    public void OnClickEvent()
    {
        // The first tap on an unselected card makes it the selected one, but only while the
        // gallery is not scrolling and the card is not zoomed. A tap on the selected card loads
        // its scene if the gallery allows clicks.
        if (!m_bIsSelected)
        {
            if (!m_rParentGallery.isScrolling && !m_bIsZoomed)
            {
                m_rParentGallery.selectedThumbnail = m_iThumbnailIndex;
            }
        }
        else
        {
            if (m_rParentGallery.CanBeClicked())
            {
				// An exact, case-sensitive match; any other scene name loads without setting a
				// screen level.
				if (_strSceneNameToLoad == "Competition")
				{
					//Set screen level to 2 (Competition Screen)
                    _gameManager.SetScreenLevel(2);
				}
				
                Application.LoadLevel(_strSceneNameToLoad);
            }
        }
    }

    public void ZoomIn(Vector3 a_f3ZoomToWorldPosition, Quaternion a_oZoomToWorldRotation)
    {
        // The target is converted into the gallery's local space, because the offsets below are
        // built from local coordinates.
        Vector3 f3ZoomToLocalPosition = m_rParentGallery.transform.InverseTransformPoint(a_f3ZoomToWorldPosition);

        // The target world rotation is applied for a moment only to read it as local Euler angles,
        // then the original angles are put back, so the card does not visibly rotate. The
        // difference is passed through ShortestEulerAnglesRotation before it is used as the
        // offset.
        Vector3 f3LocalEulerAngles = transform.localEulerAngles;
        transform.rotation = a_oZoomToWorldRotation;
        Vector3 f3LocalRotatedEulerAngles = transform.localEulerAngles;
        transform.localEulerAngles = f3LocalEulerAngles;

        Vector3 f3ZoomToLocalEulerAngles = UniflowUtils.ShortestEulerAnglesRotation(f3LocalRotatedEulerAngles - f3LocalEulerAngles);

        m_rUIEffectZoom.Init();
        m_rUIEffectZoom.duration = m_rParentGallery.zoomingDuration;
        m_rUIEffectZoom.easing = gkInterpolate.EaseType.EaseOutCirc;
        // The offset is the target minus the current local position, and the scale offset of zero
        // keeps the card's size.
        m_rUIEffectZoom.finalPositionOffset = f3ZoomToLocalPosition - transform.localPosition;
        m_rUIEffectZoom.finalEulerAnglesOffset = f3ZoomToLocalEulerAngles;
        m_rUIEffectZoom.finalScaleOffset = Vector3.zero;
        gameObject.renderer.material = m_rZoomedThumbnailMaterial;
        m_rUIEffectZoom.effectEndedDelegate = OnZoomEnd;
        m_rUIEffectZoom.Play();
    }

    public void ZoomOut(Vector3 a_f3ZoomFromWorldPosition, Quaternion a_oZoomFromWorldRotation)
    {
        // The offsets are built the same way as in ZoomIn, but here they describe the pose the
        // card zooms out from.
        Vector3 f3ZoomFromLocalPosition = m_rParentGallery.transform.InverseTransformPoint(a_f3ZoomFromWorldPosition);

        Vector3 f3LocalEulerAngles = transform.localEulerAngles;
        transform.rotation = a_oZoomFromWorldRotation;
        Vector3 f3LocalRotatedEulerAngles = transform.localEulerAngles;
        transform.localEulerAngles = f3LocalEulerAngles;

        Vector3 f3ZoomFromLocalEulerAngles = UniflowUtils.ShortestEulerAnglesRotation(f3LocalRotatedEulerAngles - f3LocalEulerAngles);

        m_rUIEffectZoom.Init();
        m_rUIEffectZoom.duration = m_rParentGallery.zoomingDuration;
        m_rUIEffectZoom.easing = gkInterpolate.EaseType.EaseOutCirc;
        // The time is set to the full duration and the effect is played backwards, so it runs from
        // startPosition plus the offset back to startPosition, the card's position when this is
        // called.
        m_rUIEffectZoom.startPosition = transform.localPosition;
        m_rUIEffectZoom.finalPositionOffset = f3ZoomFromLocalPosition - transform.localPosition;
        m_rUIEffectZoom.finalEulerAnglesOffset = f3ZoomFromLocalEulerAngles;
        m_rUIEffectZoom.finalScaleOffset = Vector3.zero;
        m_rUIEffectZoom.effectEndedDelegate = OnZoomEnd;
        m_rUIEffectZoom.time =m_rParentGallery.zoomingDuration;
        m_rUIEffectZoom.PlayBackwards();
    }

    public void OnHoverEvent(bool a_bIsHovered)
    {
    }

    /// <summary>
    /// A forward end means a zoom in has finished. A backward end means a zoom out has finished, so
    /// the normal material comes back before the gallery is told.
    /// </summary>
    public void OnZoomEnd(bool a_bEffectPlayedForward)
    {
        if (a_bEffectPlayedForward)
        {
            m_rParentGallery.PostZoomInSetup();
        }
        else
        {
            gameObject.renderer.material = m_rNormalThumbnailMaterial;
            m_rParentGallery.PostZoomOutSetup();
        }
    }

    /// <summary>
    /// Every flip end clears the pending flag; the gallery's zoom setup runs only if the card is
    /// still selected.
    /// </summary>
    public void OnFlipEnd(bool a_bEffectPlayedForward)
    {
        if (m_bIsSelected && m_bIsZoomPending)
        {
            m_bIsZoomPending = false;
            m_rParentGallery.SetupThumbnailZoom();
        }
        else
        {
            m_bIsZoomPending = false;
        }
    }

    public void Replace(Vector3 a_f3ReplacedPosition)
    {
        // The flip effect is paused before the position is set directly.
        m_rUIEffectFlipping.Pause();
        transform.localPosition = a_f3ReplacedPosition;
    }

    // Update is called once per frame
    void Update()
    {

        // This runs every frame, so it picks the material that is shown between frames: zoomed
        // while zooming or zoomed, else normal for the selected card, unselected for the others.
        if (m_bIsZoomed || m_rUIEffectZoom.isPlaying)
        {
            gameObject.renderer.material = m_rZoomedThumbnailMaterial;
        }
        else if (m_bIsSelected)
        {
            gameObject.renderer.material = m_rNormalThumbnailMaterial;

        }
        else
        {
            gameObject.renderer.material = m_rUnselectedThumbnailMaterial;

        }

        // Only the card that found the badge in Init reaches this.
        if (_mrNotificationCircle != null)
        {
            if (_iNotifications > 0)
            {
                _mrNotificationCircle.renderer.enabled = true;

                if (_tmNotifications != null)
                {
                    // The text and its red colour are rewritten every frame while the count is
                    // positive.
                    _tmNotifications.text = _iNotifications.ToString();
                    _tmNotifications.color = Color.red;
                }
            }
            else
            {
                _mrNotificationCircle.renderer.enabled = false;
            }
        }
    }
}

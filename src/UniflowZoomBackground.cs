/*
 * Keeps a full-screen backdrop just past the main camera's near plane and parented to the camera.
 * It fades the backdrop's "_Color" between clear and black during zooms. Awake fits it to the view
 * and hides it, and Init matches the fade to the gallery's zoom duration. FadeIn and FadeOut show
 * it, and a backward fade hides it again when it ends.
 */
using UnityEngine;

public class UniflowZoomBackground : MonoBehaviour
{
    private UIEffectColor m_rUIEffectColorFader;
    private float fNearPlaneEpsilon = 0.1f;

    private void Awake()
    {
        // An existing UIEffectColor is reused, and one is added only when none is found.
        UIEffectColor rColorEffect = (UIEffectColor)gameObject.GetComponent("UIEffectColor");
        if (rColorEffect == null)
        {
            rColorEffect = (UIEffectColor)gameObject.AddComponent("UIEffectColor");
        }

        rColorEffect.Init();
        rColorEffect.colorName = "_Color";
        rColorEffect.colorIn = Color.clear;
        rColorEffect.colorOut = Color.black;
        rColorEffect.easing = gkInterpolate.EaseType.EaseOutCirc;
        rColorEffect.effectEndedDelegate = OnFadeEnd;

        m_rUIEffectColorFader = rColorEffect;

        
        Camera rMainCamera = Camera.main;
		
		// The backdrop sits a little past the near plane so it is not clipped; a near plane of 0.3
		// puts it at 0.4. It is scaled to the frustum's width and height at that distance, so it
		// covers the view.
		float fDistance = rMainCamera.nearClipPlane + fNearPlaneEpsilon;
        Vector3 scale = transform.localScale;
		scale.x = UniflowUtils.CameraFrustumWidthAtDistance(fDistance);
		scale.y = UniflowUtils.CameraFrustumHeightAtDistance(fDistance);
		transform.localScale = scale;
		
		// The local rotation is saved before reparenting to the camera and put back after, so the
		// backdrop's orientation is kept relative to the camera.
		Quaternion localRotation = transform.localRotation;
		transform.position = rMainCamera.transform.position + fDistance * rMainCamera.transform.forward;
		transform.parent = rMainCamera.transform;
		transform.localRotation = localRotation;
		
        gameObject.SetActive(false);
    }

    public void Init(UniflowGallery a_rUniflowGallery)
    {
        m_rUIEffectColorFader.duration = a_rUniflowGallery.zoomingDuration;
    }

    public void FadeIn()
    {
        gameObject.SetActive(true);
        m_rUIEffectColorFader.Play();
    }

    public void FadeOut()
    {
        gameObject.SetActive(true);
        m_rUIEffectColorFader.PlayBackwards();
    }

    private void OnFadeEnd(bool a_bEffectPlayedForward)
    {
        if (!a_bEffectPlayedForward)
        {
            gameObject.SetActive(false);
        }
    }
}

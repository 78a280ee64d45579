/*
 * Plays an intro video through a render texture built in Awake, then runs one coroutine that waits
 * videoTime seconds, cross-fades two canvas groups, resizes and moves an icon, signals scene
 * navigation that the intro ended and destroys the texture and this object. Awake must wire the
 * player and raw image to the same texture before playback; Start records the start time and keeps
 * a canvas alive across scene loads.
 */
using System.Collections;
using System.Collections.Generic;
using Talneto.LanraTix.Apps.GeologyApp.AR.Scripts;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;


public class IntroSceneManager : MonoBehaviour
{
    public float videoTime;

    public CanvasGroup fadeIn;
    public CanvasGroup fadeOut;
    public RectTransform lanraTixIcon;

    public int AnimSizeX;
    public int AnimSizeY;

    public Canvas DontRemoveInstantly;

    public VideoPlayer videoPlayer;
    public RawImage videoImage;
    
    #region Private Fields

    private float m_startTime = 0f;
    private RenderTexture m_animTexture;

    public Vector3 endPos;
    
    #endregion
    #region Unity Messages

    private void Awake()
    {
        // Create RenderTexuture
        m_animTexture = new RenderTexture(AnimSizeX, AnimSizeY, 1, RenderTextureFormat.ARGB32);
        m_animTexture.name = "IntroRenderTexture";

        // Set Video Player in Render Texture Mode
        videoPlayer.targetTexture = m_animTexture;

        // Set the Renader Texture to our Raw Image
        videoImage.texture = m_animTexture;
    }

    // Start is called before the first frame update
    void Start()
    {
        m_startTime = Time.time;
        StartCoroutine(AnimateAndDestroy());
        DontDestroyOnLoad(DontRemoveInstantly);
    }

    #endregion

    #region Coroutines

    IEnumerator AnimateAndDestroy()
    {

        // Polls every 0.1 s, so the fade starts up to 0.1 s late; with videoTime 5 started at time
        // 2, it loops until Time.time reaches 7.
        while (m_startTime + videoTime > Time.time)
        {
            yield return new WaitForSeconds(0.1f);
        }
        fadeIn.DOFade(1, 0.5f).SetEase(Ease.InOutCirc);
        fadeOut.DOFade(0, 0.5f).SetEase(Ease.InOutCirc);

        // Lets the 0.5 s fades nearly finish before the icon starts animating.
        yield return new WaitForSeconds(0.4f);

        lanraTixIcon.DOSizeDelta(new Vector2(265, 265), 0.3f);
        lanraTixIcon.DOAnchorPos(endPos, 0.5f).SetEase(Ease.InOutCubic).SetDelay(0.2f);

        // Covers the icon move's 0.2 s delay plus 0.5 s duration, 0.7 s in all.
        yield return new WaitForSeconds(0.75f);
        ARGeologySceneNavigation.OnIntroEnd();
        Destroy(m_animTexture);
        Destroy(gameObject,2);
    }

    #endregion

    /// <summary>
    /// Forces full color alpha so only the renderer alpha matters, snaps that to 0, then fades to
    /// the requested alpha over duration.
    /// </summary>
    public void CrossFadeAlphaFixed(Graphic img,  float alpha,  float duration,  bool ignoreTimeScale)
    {
        // Enable full opacity of the image
        Color color = img.color;
        color.a = 1;
        img.color = color;
        // CrossFade Alpha to 0 without full opacity
        img.CrossFadeAlpha(0,0 ,true);
        // CrossFade to the actual needed alpha
        img.CrossFadeAlpha(alpha,duration, ignoreTimeScale);
    }
}

/*
 * Drives full-screen black fades on a UI Image on the same object, reached as a singleton found
 * lazily. FadeIn and FadeOutToScene start coroutines through Timing.StartProcess; each resets and
 * advances the shared transitionTimer field by Time.deltaTime every frame and lerps the image's
 * alpha, and the fade-out ends in a scene load.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using MovementEffects;
using System.Collections.Generic;

public class ScreenFader : MonoBehaviour
{
    #region Vars

    [SerializeField] private Image FadeImage;
    [SerializeField] private float transitionTimer;

    //Create singleton
    private static ScreenFader _instance;
    /// <summary>
    /// Searches the scene only while the cached reference is null; if no ScreenFader exists it
    /// returns null.
    /// </summary>
    public static ScreenFader Instance { get {
            if (_instance == null)
            {
                _instance = (ScreenFader)FindObjectOfType(typeof(ScreenFader));
            }
            return _instance;
            }}
    #endregion
    #region Monobehavior Methods

    //Called before Start()
    private void Awake()
    {
        FadeImage          = GetComponent<Image>();
        // Starting opaque keeps the screen black until a fade-in runs.
        FadeImage.color    = Color.black;
    }

    //Used for initialization, called after Awake()
    void Start()
    {

    }

    //Called every frame
    void Update()
    {
        AMenu.CreateInstance();
    }

    #endregion

    #region Regular Methods

    public void FadeIn(float fadeInDuration)
    {
        Timing.StartProcess(ScreenFadeIn(fadeInDuration));
    }

    private IEnumerator<float> ScreenFadeIn(float fadeInDuration)
    {
        // The last sibling is drawn on top of the other UI under the same parent.
        transform.SetAsLastSibling();
        // With a zero time scale, Time.deltaTime would stay zero and the fade would never advance.
        Time.timeScale        = 1.0f;

        transitionTimer       = 0.0f;
        FadeImage.enabled = true;
        do
        {
            transitionTimer += Time.deltaTime;
            FadeImage.color = Color.Lerp(Color.black, new Color(0.0f, 0.0f, 0.0f, 0.0f), Mathf.Clamp01(transitionTimer / fadeInDuration));
            // Once fully transparent the image is turned off so it no longer draws.
            if (transitionTimer >= fadeInDuration) FadeImage.enabled = false;
            yield return 0.0f;
        }
        while (transitionTimer <= fadeInDuration);

        // Moves back behind its siblings after the fade.
        transform.SetAsFirstSibling();
    }

    public void FadeOutToScene(float fadeStartTime, float fadeOutDuration, string sceneName)
    {
        Timing.StartProcess(ScreenFadeOutToScene(fadeStartTime, fadeOutDuration, sceneName));
    }

    private IEnumerator<float> ScreenFadeOutToScene(float fadeStartTime, float fadeOutDuration, string sceneName)
    {
        transform.SetAsLastSibling();
        Time.timeScale        = 1.0f;

        transitionTimer       = 0.0f;
        FadeImage.enabled = true;

        do
        {
            transitionTimer += Time.deltaTime;
            // Example: a start time of 1 and a duration of 0.5 keep it clear for one second, give
            // alpha 0.5 at 1.25 and load the scene from 1.5 on.
            if (transitionTimer >= fadeStartTime)
            {
                FadeImage.color = Color.Lerp(new Color(0.0f, 0.0f, 0.0f, 0.0f), Color.black, Mathf.Clamp01((transitionTimer-fadeStartTime)/fadeOutDuration));
                if (transitionTimer >= fadeStartTime + fadeOutDuration)
                {
                    FadeImage.color = Color.black;
                    SceneManager.LoadScene(sceneName);
                }
            }
            yield return 0.0f;
        }
        while (transitionTimer <= fadeStartTime + fadeOutDuration);
    }

    #endregion
}

/*
 * Shows a sequence of logo screens while the next scene loads in the background with activation
 * held back. Start runs three coroutines side by side: one loads the scene, one fades each logo
 * in, holds it and fades it out, and one watches input. When the logos finish, isReady is set and
 * the instruction text starts blinking. A key press, or autoChangeScene, then calls
 * CanvasEffects.FadeIn, waits for its duration and lets the loaded scene activate.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

    public class SplashScreenManager : MonoBehaviour
    {
        [SerializeField] internal bool autoChangeScene;
        [SerializeField] internal string instruction;
        [SerializeField] internal Color backgroundColor;
        [SerializeField] internal Color textColor;
        [SerializeField] internal int sceneToLoadIndex;
        [SerializeField] internal List<SplashSreenLogo> logos = new List<SplashSreenLogo>();
        [SerializeField] internal bool allowSkipping;

        Canvas splashScreenCanvas;
        CanvasGroup textCanvasGroup;
        CanvasGroup imageCanvasGroup;
        Image backgroundPanel;
        Image mainImage;
        Text instructionText;
        bool isReady;
        float totalDuration;
        AsyncOperation async;
        bool skip;
        SplashSreenLogo currentLogo;

        void Start()
        {
            // Child objects are looked up by name, so the hierarchy must contain
            // SplashScreenCanvas/BackgroundPanel with MainImage and InstructionText beneath it,
            // each carrying the component fetched here.
            splashScreenCanvas = transform.FindChild("SplashScreenCanvas").GetComponent<Canvas>();

            backgroundPanel = splashScreenCanvas.transform.FindChild("BackgroundPanel").GetComponent<Image>();
            mainImage = backgroundPanel.transform.FindChild("MainImage").GetComponent<Image>();
            imageCanvasGroup = mainImage.GetComponent<CanvasGroup>();
            imageCanvasGroup.alpha = 0;

            instructionText = backgroundPanel.transform.FindChild("InstructionText").GetComponent<Text>();
            instructionText.text = instruction;
            textCanvasGroup = instructionText.GetComponent<CanvasGroup>();
            textCanvasGroup.alpha = 0;

            foreach (SplashSreenLogo logo in logos)
            {
                totalDuration += logo.DisplayDuration;
            }

            StartCoroutine(SplashScreenDurationCoroutine());
            StartCoroutine(LogoDisplayerCoroutine());
            StartCoroutine(myUpdateCoroutine());
        }

        IEnumerator myUpdateCoroutine()
        {
            while (true)
            {
                // anyKeyDown is true only on the frame a key or button goes down, so holding a key
                // sets skip once.
                if (Input.anyKeyDown)
                {
                    if (allowSkipping)
                    {
                        skip = true;
                    }

                    if (isReady)
                    {
                        // FadeIn lowers the CanvasEffects overlay alpha to 0, and the wait matches
                        // the default fade length before the scene may activate.
                        CanvasEffects.Instance.FadeIn();
                        instructionText.text = string.Empty;
                        yield return new WaitForSeconds(CanvasEffects.Instance.FadeDuration);
                        async.allowSceneActivation = true;
                    }
                }
                // Checked every frame, so with autoChangeScene the scene switches without input as
                // soon as the logos end.
                if (isReady && autoChangeScene)
                {
                    CanvasEffects.Instance.FadeIn();
                    instructionText.text = string.Empty;
                    yield return new WaitForSeconds(CanvasEffects.Instance.FadeDuration);
                    async.allowSceneActivation = true;
                }
                yield return null;
            }
        }

        IEnumerator SplashScreenDurationCoroutine()
        {
            yield return new WaitForEndOfFrame();
            async = Application.LoadLevelAsync(sceneToLoadIndex);
            async.allowSceneActivation = false;
            // With allowSceneActivation false, Unity holds load progress at 0.9, so this loop ends
            // once everything but activation is done.
            while (async.progress < 0.9f)
            {
                yield return null;
            }
        }

        IEnumerator BlinkCoroutine()
        {
            // The text fades in and then out, 2 scaled seconds each way, for as long as the object
            // lives.
            float alpha = 0f;
            float duration = 2f;
            textCanvasGroup.alpha = alpha;
            while (true)
            {
                while (alpha < 1f)
                {
                    alpha = Mathf.Clamp(alpha + (Time.deltaTime / duration), 0f, 1f);
                    textCanvasGroup.alpha = alpha;

                    yield return new WaitForEndOfFrame();
                }

                while (alpha > 0f)
                {
                    alpha = Mathf.Clamp(alpha - (Time.deltaTime / duration), 0f, 1f);
                    textCanvasGroup.alpha = alpha;
                    yield return new WaitForEndOfFrame();
                }
            }
        }
        /// <summary>
        /// Shows the logos in list order. A logo without an image is a blank wait of
        /// DisplayDuration seconds that skipping doesn't shorten.
        /// </summary>
        IEnumerator LogoDisplayerCoroutine()
        {
            float alpha = 0f;
            imageCanvasGroup.alpha = alpha;

            foreach (SplashSreenLogo logo in logos)
            {
                currentLogo = logo;

                // Skip is cleared for each logo, so a press during the previous one doesn't carry
                // over.
                skip = false;

                if (logo.Image == null)
                {
                    yield return new WaitForSeconds(logo.DisplayDuration);
                }
                else
                {
                    // The fade time has a floor of 0.1 seconds, which keeps the per-frame step
                    // finite.
                    float duration = logo.FadeTime;
                    if (duration < 0.1f)
                    {
                        duration = 0.1f;
                    }

                    mainImage.sprite = logo.Image;
                    while (alpha < 1f && !skip)
                    {
                        alpha = Mathf.Clamp(alpha + (Time.deltaTime / duration), 0f, 1f);
                        imageCanvasGroup.alpha = alpha;

                        yield return new WaitForEndOfFrame();
                    }

                    // Forcing full opacity covers both a finished fade and one cut short by a
                    // skip.
                    alpha = 1f;
                    imageCanvasGroup.alpha = alpha;

                    float waitingTime;
                    if (skip)
                    {
                        waitingTime = logo.DisplayDuration / 2f;
                    }
                    else
                    {
                        // The hold is the display time minus both fades, so the whole logo lasts
                        // about DisplayDuration: 3 seconds with 0.5 second fades leaves a 2 second
                        // hold. A skip during the fade-in holds half of DisplayDuration instead.
                        waitingTime = logo.DisplayDuration - (2 * duration);
                    }

                    // With skip cleared, a second key press cuts the hold, and the same press also
                    // ends the fade-out, which then snaps to 0.
                    skip = false;
                    while (waitingTime > 0f && !skip)
                    {
                        waitingTime -= Time.deltaTime;
                        yield return new WaitForEndOfFrame();
                    }

                    while (alpha > 0f && !skip)
                    {
                        alpha = Mathf.Clamp(alpha - (Time.deltaTime / duration), 0f, 1f);
                        imageCanvasGroup.alpha = alpha;

                        yield return new WaitForEndOfFrame();
                    }
                    alpha = 0f;
                    imageCanvasGroup.alpha = alpha;
                }
            }
            // isReady lets the input coroutine begin the scene change.
            isReady = true;
            StartCoroutine(BlinkCoroutine());
        }

    }

    /// <summary>
    /// Marked serializable so logos can be edited as list entries in the inspector, where FadeTime
    /// is limited to 0.1–2 seconds.
    /// </summary>
    [System.Serializable]
    class SplashSreenLogo
    {
        [SerializeField] Sprite image;
        [SerializeField] float displayDuration;
        [SerializeField, Range(0.1f, 2f)] float fadeTime;

        internal Sprite Image
        {
            get
            {
                return image;
            }
            set
            {
                image = value;
            }
        }

        internal float DisplayDuration
        {
            get
            {
                return displayDuration;
            }
            set
            {
                displayDuration = value;
            }
        }

        public float FadeTime
        {
            get
            {
                return fadeTime;
            }
            set
            {
                fadeTime = value;
            }
        }
    }

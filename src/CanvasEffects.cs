/*
 * Drives a full-screen fade overlay and a flash overlay through coroutines that use unscaled time,
 * so they keep running while Time.timeScale is zero. The public FadeOut, FadeIn and FadeOutIn
 * methods clamp and default their arguments, stop the coroutine stored in fadeCoroutine, and start
 * a new one, so only one fade runs at a time; Flash keeps its own coroutine slot. The fade canvas
 * is the canvas parented directly to this object, and its sort order is placed relative to every
 * other canvas in the scene. That placement is recomputed in Start and again on each active scene
 * change. The AffectUI mode then moves the canvas above all UI, below all UI, or back to its
 * computed default.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

    public class CanvasEffects : MBSingletonGlobal<CanvasEffects>
    {
        [Header("Fade properties")]
        [SerializeField, Range(0.1f, 10f)]
        float fadeDuration = 2f;
        [SerializeField]
        CanvasGroup fadeCanvasGroup;
        [SerializeField]
        AnimationCurve fadeOutCurve;
        [SerializeField]
        AnimationCurve fadeInCurve;

        [Header("Flash properties")]
        [SerializeField, Range(0.1f, 5f)]
        float flashDuration = 1f;
        [SerializeField]
        CanvasGroup flashCanvasGroup;

        /// <summary>
        /// Canvases with these tags are raised one sort order above the fade canvas in
        /// SetFadeCanvasSortOrder, so they stay visible over it.
        /// </summary>
        [HideInInspector]
        public List<string> selectedTags = new List<string>();
        /// <summary>
        /// Selects the default placement of the fade canvas: 0 puts it just above the highest other
        /// canvas, -1 just below the lowest; any other value keeps the previous default.
        /// </summary>
        [HideInInspector]
        public int tagResult;

        bool isFading;
        bool disable;
        int canvasDefaultSortOrder;
        int lowestSortOrder;
        int highestSortOrder;
        List<Canvas> gameCanvas;
        Canvas eCanvas;
        /// <summary>
        /// Handle of the running fade coroutine, kept so the next fade call can stop it before
        /// starting another.
        /// </summary>
        IEnumerator fadeCoroutine;
        IEnumerator flashCoroutine;
        /// <summary>
        /// Last mode applied by ChangeAffectUIMode; a call that requests the same mode skips
        /// re-sorting.
        /// </summary>
        AffectUI currentMode;

        public float FadeDuration
        {
            get { return fadeDuration; }
        }

        public float FlashDuration
        {
            get { return flashDuration; }
        }

        public bool IsFading
        {
            get { return isFading; }
        }
        #region Unity Callbacks
        void OnEnable()
        {
            // Re-scanning canvases on each active scene change keeps the sort orders correct for
            // canvases that the new scene brings in.
            SceneManager.activeSceneChanged += Initialize;
        }

        void Start()
        {
            // Raycasts stay unblocked until a fade-out begins, so an idle overlay doesn't swallow
            // clicks.
            if (fadeCanvasGroup != null)
                fadeCanvasGroup.blocksRaycasts = false;
            // Order matters: the canvas list and eCanvas must exist before the sort bounds are
            // read, and the bounds must exist before the default order is set.
            gameCanvas = GetOtherCanvas();
            GetHighestAndLowestCanvasSortOrder();
            SetFadeCanvasSortOrder();
        }

        void OnDisable()
        {
            SceneManager.activeSceneChanged -= Initialize;
        }
        #endregion

        #region Coroutines
        /// <summary>
        /// Raises overlay alpha from its start value to p_fadingAmount, with progress shaped by
        /// fadeOutCurve. Run time scales with the distance left: with p_fadingDuration 2, target 1
        /// and a current alpha of 0.5, duration is 2 * 0.5 = 1 second. Raycasts are blocked from
        /// the start and are not released here, so they stay blocked until FadeInCoroutine or
        /// FadeOutInCoroutine finishes.
        /// </summary>
        IEnumerator FadeOutCoroutine(float p_fadingAmount, float p_fadingDuration, bool p_resetFade)
        {
            if (fadeCanvasGroup == null)
                yield break;
            
            isFading = true;
            fadeCanvasGroup.blocksRaycasts = true;

            float alpha = 0f;
            float duration = 0f;
            float initialFade = 0f;

            float timeSinceStarted = 0f;
            float startTime = Time.unscaledTime;
            
            if(p_resetFade)
            {
                alpha = 0f;
                fadeCanvasGroup.alpha = alpha;
            }
            else
            {
                // Without a reset, the fade continues from whatever alpha the overlay currently
                // shows, for example part way through an interrupted fade.
                alpha = GetActualFade();
            }

            initialFade = alpha;
            duration = p_fadingDuration * Mathf.Abs(p_fadingAmount - initialFade);
            
            while (alpha < 1f)
            {
                timeSinceStarted = Time.unscaledTime - startTime;
                // A zero duration, meaning the overlay is already at the target, jumps straight to
                // full progress and avoids dividing by zero.
                alpha = duration > 0f ? Mathf.Clamp01(timeSinceStarted / duration) : 1f;

                alpha = fadeOutCurve.Evaluate(alpha);

                // Interpolates from initialFade to the target, so alpha here holds the curve's
                // progress value, not the shown opacity.
                fadeCanvasGroup.alpha = Mathf.Lerp(initialFade, p_fadingAmount, alpha);
                
                // The loop condition tests the curve's output, so it exits once fadeOutCurve
                // evaluates to 1 or more.
                yield return new WaitForEndOfFrame();
            }
            
            isFading = false;
        }
        /// <summary>
        /// Lowers the overlay alpha to 0 along fadeInCurve. Duration is proportional to the current
        /// alpha: with p_fadingDuration 2 and alpha 0.25, the fade takes 0.5 seconds. Raycast
        /// blocking is released only when the fade finishes.
        /// </summary>
        IEnumerator FadeInCoroutine(float p_fadingDuration, bool p_resetFade)
        {
			if (fadeCanvasGroup == null)
                yield break;
            
            isFading = true;

            float t = 0f;
            float duration = 0f;
            float initialFade = 1f;

            float timeSinceStarted = 0f;
            float startTime = Time.unscaledTime;

			if(p_resetFade)
			{
                fadeCanvasGroup.alpha = 1f;
			}
			else
			{
                initialFade = GetActualFade();
			}
			
			// An overlay already at 0 gives a duration of 0, which the else branch handles by
			// setting alpha directly instead of dividing by zero.
			duration = p_fadingDuration * initialFade;
			
            if (duration > 0f)
            {
				while (t < 1f)
                {
                    timeSinceStarted = Time.unscaledTime - startTime;
                    t = Mathf.Clamp01(timeSinceStarted / duration);

                    t = fadeInCurve.Evaluate(t);

                    fadeCanvasGroup.alpha = Mathf.Lerp(initialFade, 0f, t);

                    yield return new WaitForEndOfFrame();
                }
            }
            else
			{
                fadeCanvasGroup.alpha = 0f;
			}
            isFading = false;
            fadeCanvasGroup.blocksRaycasts = false;
        }
        /// <summary>
        /// Raises alpha to 1, holds it for p_fadedDuration, then lowers it to finalFade. finalFade
        /// is the starting alpha when p_fadeBackToInitial is set and 0 otherwise; with p_resetFade
        /// both the start and the end are 0. Both ramps are linear and use no curves.
        /// </summary>
        IEnumerator FadeOutInCoroutine(float p_fadedDuration, float p_fadingInDuration, float p_fadingOutDuration, bool p_fadeBackToInitial, bool p_resetFade)
        {
            if (fadeCanvasGroup == null)
                yield break;
            
            isFading = true;
            fadeCanvasGroup.blocksRaycasts = true;

            float alpha;
            float initialFade;
            float finalFade;
            
            if (p_resetFade)
            {
                alpha = 0f;
                fadeCanvasGroup.alpha = alpha;
                initialFade = alpha;
                finalFade = alpha;
            }
            else
            {
                alpha = GetActualFade();
                initialFade = alpha;
                if(p_fadeBackToInitial)
                    finalFade = alpha;
                else
                    finalFade = 0f;
            }

            // The per-frame step unscaledDeltaTime * (1 - initialFade) / duration reduces to
            // unscaledDeltaTime / p_fadingInDuration. Starting at 0.5 with a 2 second setting,
            // duration is 1 and alpha climbs 0.5 per second, reaching 1 after 1 second.
            float duration = p_fadingInDuration * (1f - initialFade);
            while (alpha < 1f)
            {
                alpha = Mathf.Clamp(alpha + (Time.unscaledDeltaTime * (1f - initialFade) / duration), 0f, 1f);
                fadeCanvasGroup.alpha = alpha;

                yield return new WaitForEndOfFrame();
            }

            // WaitForSeconds counts scaled time, so this hold follows Time.timeScale, unlike the
            // unscaled ramps around it.
            yield return new WaitForSeconds(p_fadedDuration);

            // The same reduction applies on the way down: the ramp from 1 to finalFade takes
            // p_fadingOutDuration * (1 - finalFade) seconds.
            duration = p_fadingOutDuration * (1f - finalFade);
            while (alpha > finalFade)
            {
                alpha = Mathf.Clamp(alpha - (Time.unscaledDeltaTime * (1f - finalFade) / duration), 0f, 1f);
                fadeCanvasGroup.alpha = alpha;

                yield return new WaitForEndOfFrame();
            }
            
            isFading = false;
            fadeCanvasGroup.blocksRaycasts = false;
        }
        /// <summary>
        /// Snaps the flash overlay to full opacity, then fades it linearly to 0 over p_duration
        /// unscaled seconds.
        /// </summary>
        IEnumerator FlashCoroutine(float p_duration)
        {
            flashCanvasGroup.alpha = 1f;
            while (flashCanvasGroup.alpha > 0f)
            {
                flashCanvasGroup.alpha = Mathf.Clamp(flashCanvasGroup.alpha - (Time.unscaledDeltaTime / p_duration), 0f, 1f);
                yield return new WaitForEndOfFrame();
            }
            yield return null;
        }
        #endregion

        #region Effect Methods
        /// <summary>
        /// Clamps the target to 0–1, substitutes fadeDuration for a non-positive duration and
        /// applies the requested AffectUI mode. It then replaces any running fade with a new
        /// fade-out.
        /// </summary>
        public void FadeOut(float p_fadingAmount = 1f, float p_fadingDuration = 0f, bool p_resetFade = false, AffectUI p_affectUI = AffectUI.DEFAULT)
        {
            if (disable)
                return;
            
            if (p_fadingAmount > 1f)
                p_fadingAmount = 1f;
            if (p_fadingAmount < 0f)
                p_fadingAmount = 0f;
            if (p_fadingDuration <= 0f)
                p_fadingDuration = fadeDuration;
            if (p_affectUI != currentMode)
                ChangeAffectUIMode(p_affectUI);

            if (fadeCoroutine != null)
                StopCoroutine(fadeCoroutine);
            fadeCoroutine = FadeOutCoroutine(p_fadingAmount, p_fadingDuration, p_resetFade);
            StartCoroutine(fadeCoroutine);
        }
        /// <summary>
        /// Replaces any running fade with one that clears the overlay to alpha 0. It takes no
        /// AffectUI mode, so the canvas keeps the last mode that was set.
        /// </summary>
        public void FadeIn(float p_fadingDuration = 0f, bool p_resetFade = false)
        {
            if (disable)
                return;
            
            if (p_fadingDuration <= 0f)
                p_fadingDuration = fadeDuration;
            if (fadeCoroutine != null)
                StopCoroutine(fadeCoroutine);
            fadeCoroutine = FadeInCoroutine(p_fadingDuration, p_resetFade);
            StartCoroutine(fadeCoroutine);
        }
        /// <summary>
        /// A negative hold time is treated as zero, while non-positive ramp times fall back to
        /// fadeDuration.
        /// </summary>
        public void FadeOutIn(float p_fadedDuration = 0f, float p_fadingInDuration = 0f, float p_fadingOutDuration = 0f, bool p_fadeBackToInitial = true, bool p_resetFade = false, AffectUI p_affectUI = AffectUI.DEFAULT)
        {
            if (disable)
                return;
            
            if (p_fadedDuration < 0f)
                p_fadedDuration = 0f;
            if (p_fadingInDuration <= 0f)
                p_fadingInDuration = fadeDuration;
            if (p_fadingOutDuration <= 0f)
                p_fadingOutDuration = fadeDuration;
            if (p_affectUI != currentMode)
                ChangeAffectUIMode(p_affectUI);

            if (fadeCoroutine != null)
                StopCoroutine(fadeCoroutine);
            fadeCoroutine = FadeOutInCoroutine(p_fadedDuration, p_fadingInDuration, p_fadingOutDuration, p_fadeBackToInitial, p_resetFade);
            StartCoroutine(fadeCoroutine);
        }
        #endregion

        /// <summary>
        /// Reports 0 when effects are disabled or no fade group is assigned, and the coroutines
        /// then treat the overlay as fully clear.
        /// </summary>
        public float GetActualFade()
        {
            if(disable || fadeCanvasGroup == null)
                return 0f;
            
            return fadeCanvasGroup.alpha;
        }
        public void ResetFade()
        {
            // Passing 0 makes FadeIn use the default fadeDuration.
            FadeIn(0f, false);
        }
        /// <summary>
        /// The default duration is fadeDuration. The flash uses its own coroutine slot, so it can
        /// overlap a running fade.
        /// </summary>
        public void Flash(float duration = 0f, AffectUI affectUI = AffectUI.DEFAULT)
        {
            if (duration <= 0f)
                duration = fadeDuration;

            if (affectUI != currentMode)
                ChangeAffectUIMode(affectUI);

            if (flashCoroutine != null)
                StopCoroutine(flashCoroutine);
            flashCoroutine = FlashCoroutine(duration);
            StartCoroutine(flashCoroutine);
        }

        void Initialize(Scene scene, Scene scene2)
        {
            gameCanvas = GetOtherCanvas();
            GetHighestAndLowestCanvasSortOrder();
            SetFadeCanvasSortOrder();
        }
        /// <summary>
        /// Collects every loaded Canvas, records as eCanvas the one whose parent is this object
        /// (the last one, if several match), and returns the rest. If none matches, eCanvas keeps
        /// its previous value, and removing it changes nothing unless it is in the list.
        /// </summary>
        List<Canvas> GetOtherCanvas()
        {
            List<Canvas> foundCanvas = FindObjectsOfType<Canvas>().ToList();
            foreach (var c in foundCanvas)
            {
                if (c.transform.parent == this.transform)
                {
                    eCanvas = c;
                }
            }
            foundCanvas.Remove(eCanvas);
            return foundCanvas;
        }
        /// <summary>
        /// Seeds both bounds with the fade canvas's own order, then widens them with each game
        /// canvas. When eCanvas is null, the bounds start from their values after the previous
        /// scan, or from 0 the first time.
        /// </summary>
        void GetHighestAndLowestCanvasSortOrder()
        {
            if (eCanvas != null)
            {
                lowestSortOrder = eCanvas.sortingOrder;
                highestSortOrder = eCanvas.sortingOrder;
            }
            foreach (var c in gameCanvas)
            {
                if (c.sortingOrder < lowestSortOrder)
                {
                    lowestSortOrder = c.sortingOrder;
                }
                else if (c.sortingOrder > highestSortOrder)
                {
                    highestSortOrder = c.sortingOrder;
                }
            }
        }
        /// <summary>
        /// Example: with other canvases at orders 0 and 5 and tagResult 0, the default becomes 6,
        /// and a canvas tagged in selectedTags at order 3 is then raised to 7.
        /// </summary>
        void SetFadeCanvasSortOrder()
        {
            if (tagResult == 0)
            {
                canvasDefaultSortOrder = highestSortOrder + 1;
            }
            else if (tagResult == -1)
            {
                canvasDefaultSortOrder = lowestSortOrder - 1;
            }
            if (eCanvas != null)
            {
                eCanvas.sortingOrder = canvasDefaultSortOrder;
            }
            if (selectedTags.Count > 0)
            {
                foreach (var c in gameCanvas)
                {
                    foreach (var tag in selectedTags)
                    {
                        if (c.tag == tag && c.sortingOrder <= canvasDefaultSortOrder)
                        {
                            c.sortingOrder = (canvasDefaultSortOrder + 1);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// ALL places the fade canvas 10 orders above the highest canvas and NONE places it 10
        /// below the lowest, so the overlay either covers all UI or sits behind it. DEFAULT
        /// restores the order computed from tagResult.
        /// </summary>
        void ChangeAffectUIMode(AffectUI p_newMode)
        {
            switch(p_newMode)
            {
                case AffectUI.DEFAULT:
                    eCanvas.sortingOrder = canvasDefaultSortOrder;
                    break;
                case AffectUI.ALL:
                    eCanvas.sortingOrder = highestSortOrder + 10;
                    break;
                case AffectUI.NONE:
                    eCanvas.sortingOrder = lowestSortOrder - 10;
                    break;
                default:
                    break;
            }
            currentMode = p_newMode;
        }
    }

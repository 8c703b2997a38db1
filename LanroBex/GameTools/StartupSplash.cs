/*
 * Plays an intro splash. It starts music, optionally fades a logo in, then shows each configured
 * message by fading a text CanvasGroup in, holding it and fading it out. Afterwards it fades the
 * logo and the music out, then either loads a scene or activates an object. Start launches a
 * single coroutine, PlayIntroSequence, which yields on each fade coroutine in turn, so every step
 * finishes before the next one begins. FadeCanvasGroup and FadeOutMusic both advance by
 * Time.deltaTime once per frame and snap to their end value when done.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;
using LanroBex.EditorTools;

namespace LanroBex.GameTools
{
    public class StartupSplash : MonoBehaviour
    {
        #region Inspector

        [StyledBox(text: "🎬 Startup Splash Screen", iconName: "logo", backgroundColor: "#008B8B",
            isFooter: false, showProperty: false, textColor: "#FFFFFF",
            alignment: TextAnchor.MiddleCenter, height: 36f, iconSize: 32f, fontSize: 16)]
        public string headerDummy;

        [Tooltip("UI Text (TextMeshProUGUI) to update.")]
        public TextMeshProUGUI displayText;

        [Tooltip("CanvasGroup attached to the text element.")]
        public CanvasGroup textGroup;

        [Separator(title: "🖼️ Logo Splash (Optional)")]
        [Tooltip("Logo CanvasGroup to fade in/out.")]
        public CanvasGroup logoGroup;

        [Tooltip("Enable fade effect for logo.")]
        public bool fadeLogo;

        [Separator(title: "🎵 Intro Music")]
        [Tooltip("AudioSource for intro music.")]
        public AudioSource introMusic;

        [Separator(title: "📝 Intro Texts Sequence")]
        [Tooltip("List of messages to display with fade effect.")]
        public List<IntroText> introSequence = new();

        [Separator(title: "🌫️ Fade Settings")]
        [Tooltip("Duration of fade in/out transitions for text and logo.")]
        public float fadeDuration = 1f;

        [Tooltip("Enable fade out of music after splash.")]
        public bool fadeOutMusic = true;

        [ShowIf("fadeOutMusic", true)]
        [Tooltip("Duration of music fade out (in seconds).")]
        public float fadeOutDuration = 1.5f;

        [ShowIf("fadeOutMusic", true)]
        [Tooltip("Stop the music entirely after fade out.")]
        public bool stopMusicAfterFade = true;

        [Separator(title: "🚪 Exit Mode")]
        [Tooltip("Load a scene automatically after splash sequence.")]
        public bool useSceneLoading = false;

        [ShowIf("useSceneLoading", true)]
        [Tooltip("Name of the scene to load.")]
        public string sceneToLoad;

        [Tooltip("Object to enable at the end of the splash (if no scene).")]
        public GameObject objectToEnableAfterSplash;

        [Separator(title: "TEAM ALEX & SAM")]
        [StyledBox(text: "(c) LanroBex", iconName: null, backgroundColor: "#CCCCCC",
            isFooter: false, showProperty: false, textColor: "#000000",
            alignment: TextAnchor.MiddleLeft, height: 36f, iconSize: 0f, fontSize: 10)]
        [HideInInspector] public string teamDummy1;

        #endregion


        #region Unity Callbacks

        private void Start()
        {
            if (introMusic != null)
                introMusic.Play();

            // Hides the text before the sequence starts, because the optional logo fade runs first
            // and the text's own fade sets its alpha only when its turn comes.
            if (textGroup != null)
                textGroup.alpha = 0f;

            StartCoroutine(PlayIntroSequence());
        }

        #endregion


        #region Coroutines

        IEnumerator PlayIntroSequence()
        {
            // Optional logo fade in
            if (logoGroup != null && fadeLogo)
            {
                logoGroup.alpha = 0;
                // The logo object is activated here, so it may start inactive in the scene.
                // Without fadeLogo it is neither activated nor faded.
                logoGroup.gameObject.SetActive(true);
                yield return StartCoroutine(FadeCanvasGroup(logoGroup, 0f, 1f, fadeDuration));
            }

            // Text sequence with fade in/fade out
            foreach (var intro in introSequence)
            {
                // Each message replaces the previous one while the group sits at alpha 0 after the
                // prior fade out.
                displayText.text = intro.message;
                yield return StartCoroutine(FadeCanvasGroup(textGroup, 0f, 1f, fadeDuration));
                // Each entry takes fadeDuration + displayTime + fadeDuration in total, so the
                // defaults give 1 + 2 + 1 = 4 seconds. WaitForSeconds counts scaled time.
                yield return new WaitForSeconds(intro.displayTime);
                yield return StartCoroutine(FadeCanvasGroup(textGroup, 1f, 0f, fadeDuration));
            }

            // Logo fade out
            if (logoGroup != null && fadeLogo)
            {
                yield return StartCoroutine(FadeCanvasGroup(logoGroup, 1f, 0f, fadeDuration));
            }

            // Music fade out
            if (introMusic != null && fadeOutMusic)
            {
                yield return StartCoroutine(FadeOutMusic());
            }

            OnSplashFinished();
        }

        void OnSplashFinished()
        {
            // Scene loading takes precedence. An empty scene name falls through to enabling the
            // object, and with neither configured the splash just ends.
            if (useSceneLoading && !string.IsNullOrEmpty(sceneToLoad))
            {
                SceneManager.LoadScene(sceneToLoad);
            }
            else if (objectToEnableAfterSplash != null)
            {
                objectToEnableAfterSplash.SetActive(true);
            }
        }

        #endregion


        #region Utilities

        IEnumerator FadeCanvasGroup(CanvasGroup canvasGroup, float from, float to, float duration)
        {
            // A missing group skips the fade at once, so the sequence still moves on to its next
            // step.
            if (canvasGroup == null) yield break;
            float time = 0f;
            canvasGroup.alpha = from;
            // With a duration of 0 or less, the loop never runs and alpha jumps straight to the
            // target.
            while (time < duration)
            {
                // time / duration stays below 1 inside the loop, so the exact end value is set
                // afterwards. For example, a fade in with duration 1 and 0.25-second frames gives
                // 0, 0.25, 0.5, 0.75, then 1.
                canvasGroup.alpha = Mathf.Lerp(from, to, time / duration);
                time += Time.deltaTime;
                yield return null;
            }
            canvasGroup.alpha = to;
        }

        IEnumerator FadeOutMusic()
        {
            // Fades from whatever volume the source has at this moment, not from a fixed level.
            float startVolume = introMusic.volume;
            float time = 0f;
            while (time < fadeOutDuration)
            {
                introMusic.volume = Mathf.Lerp(startVolume, 0f, time / fadeOutDuration);
                time += Time.deltaTime;
                yield return null;
            }
            introMusic.volume = 0f;
            // When stopMusicAfterFade is off, the source keeps playing at volume 0.
            if (stopMusicAfterFade)
                introMusic.Stop();
        }

        #endregion


        [System.Serializable]
        public class IntroText
        {
            [Tooltip("📝 Text to display during the intro.")]
            public string message;

            [Tooltip("⏱️ Duration to display the text before it fades out.")]
            public float displayTime = 2f;
        }
    }
}

/*
 * Offers two actions, quitting the application and loading a menu scene, triggered either by
 * polling legacy key codes in Update or by InputAction callbacks. useNewInputSystem chooses the
 * path: Update checks it every frame, while OnEnable reads it only on enable, to decide whether to
 * enable and subscribe the actions. Both paths end in the public QuitGame and ReturnToMenu
 * methods, which can also be called directly.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using LanroBex.EditorTools;

namespace LanroBex.GameTools
{
    public class QuitGameManager : MonoBehaviour
    {
        [StyledBox("🚪 Quit Game Manager", "logo", "#008B8B", false, false, "#FFFFFF", TextAnchor.MiddleCenter, 36f, 32f, 16)]
        public string headerDummy;

        [Separator("⌨️ Old Input System", "#000000", TextAnchor.MiddleLeft, 12)]
        [ShowIf("useNewInputSystem", false)]
        [Tooltip("Key to quit the application (only in build).")]
        public KeyCode quitKey = KeyCode.Escape;

        [ShowIf("useNewInputSystem", false)]
        [Tooltip("Key to return to menu scene.")]
        public KeyCode returnToMenuKey = KeyCode.M;

        //------------------------------------------------------------------------------

        [Separator("🎬 Scene Settings", "#000000", TextAnchor.MiddleLeft, 12)]
        [Tooltip("Scene name to load when returning to menu.")]
        public string menuSceneName = "MainMenu";

        //------------------------------------------------------------------------------

        [Separator("🐞 Debug", "#000000", TextAnchor.MiddleLeft, 12)]
        [Tooltip("Enable logs for testing.")]
        public bool debugLogs = false;

        //------------------------------------------------------------------------------

        [Separator("🆕 New Input System", "#000000", TextAnchor.MiddleLeft, 12)]
        [Tooltip("Use new Input System instead of legacy.")]
        public bool useNewInputSystem = false;

        [ShowIf("useNewInputSystem", true)]
        [Tooltip("Input Action to quit the game.")]
        public UnityEngine.InputSystem.InputAction quitAction;

        [ShowIf("useNewInputSystem", true)]
        [Tooltip("Input Action to return to menu scene.")]
        public UnityEngine.InputSystem.InputAction returnToMenuAction;

        private void OnEnable()
        {
            // Both actions must be assigned when the flag is on. OnDisable unhooks them whatever
            // the flag holds then.
            if (useNewInputSystem)
            {
                // Actions must be enabled before they raise performed, so enabling comes first.
                quitAction.Enable();
                returnToMenuAction.Enable();

                quitAction.performed += OnQuitPerformed;
                returnToMenuAction.performed += OnReturnToMenuPerformed;
            }
        }

        private void OnDisable()
        {
            quitAction.performed -= OnQuitPerformed;
            returnToMenuAction.performed -= OnReturnToMenuPerformed;

            // Handlers are removed before the actions are disabled.
            quitAction.Disable();
            returnToMenuAction.Disable();
        }

        private void OnQuitPerformed(UnityEngine.InputSystem.InputAction.CallbackContext ctx)
        {
            QuitGame();
        }

        private void OnReturnToMenuPerformed(UnityEngine.InputSystem.InputAction.CallbackContext ctx)
        {
            ReturnToMenu();
        }

        private void Update()
        {
            if (!useNewInputSystem)
            {
                // GetKeyDown is true only on the frame the key goes down, so holding it does not
                // repeat. Both checks are independent, so both keys pressed in one frame call
                // QuitGame and then ReturnToMenu.
                if (Input.GetKeyDown(quitKey))
                {
                    QuitGame();
                }

                if (Input.GetKeyDown(returnToMenuKey))
                {
                    ReturnToMenu();
                }
            }
        }

        /// <summary>
        /// Quit the application.
        /// </summary>
        public void QuitGame()
        {
            if (debugLogs)
            {
                Debug.Log("[QuitGameManager] Quitting application.");
            }

            Application.Quit();
        }

        /// <summary>
        /// Load menu scene.
        /// </summary>
        public void ReturnToMenu()
        {
            // A null or empty name loads nothing; the warning appears only when debugLogs is on.
            if (!string.IsNullOrEmpty(menuSceneName))
            {
                if (debugLogs)
                {
                    Debug.Log("[QuitGameManager] Loading menu scene: " + menuSceneName);
                }

                // Loads by name in single mode, replacing the open scenes; the scene must be
                // listed in the build settings.
                SceneManager.LoadScene(menuSceneName);
            }
            else
            {
                if (debugLogs)
                {
                    Debug.LogWarning("[QuitGameManager] Menu scene name is empty!");
                }
            }
        }

        [Separator("TEAM ANNA & PAUL", "#000000", TextAnchor.MiddleLeft, 12)]
        [StyledBox("(c) LanroBex", null, "#CCCCCC", false, false, "#000000", TextAnchor.MiddleLeft, 36f, 0f, 10)]
        [HideInInspector] public string teamDummy1;
    }
}

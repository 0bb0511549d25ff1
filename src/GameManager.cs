/*
 * Coordinates the level flow of the game. It owns the LevelHandler children, selects the current
 * one, and sequences other singletons (timer, inventory, statement, result panels, player, camera)
 * through setup, play, end, restart and next-level transitions. Pausing dims the screen through
 * CanvasEffects and freezes Time.timeScale. PlayLevelEvent is raised each time play mode starts
 * from an idle state.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

    public class GameManager : MBSingletonGlobal<GameManager>
    {
        #region Events & Delegates
        public delegate void GameManagerEvent();
        /// <summary>
        /// The event is static, so subscribers outlive any single manager and must unsubscribe
        /// themselves. It fires before play mode is flagged and before the character starts moving.
        /// </summary>
        public static event GameManagerEvent PlayLevelEvent;
        #endregion

        #region Private variables
        LevelHandler currentLevel;
        bool isPlayMode;

        #region Game Property
        [SerializeField] Level.LevelID startLevel;
        /// <summary>
        /// Applied in Start as the world's Y gravity, so a downward pull needs a negative value.
        /// </summary>
        [Space(15), SerializeField] float gravity;
        [SerializeField] int numberOfFallsAutorized;
        [SerializeField] GameObject toothedWheel;

        [SerializeField]
        Dropdown levelSelectDropDown;
        [SerializeField]
        Dropdown endGameLevelSelectDropDown;
        [SerializeField]
        Button levelValidateButton;

        LevelHandler[] levelHandlers;

        GameObject pausePanel;
        bool isPaused;
        bool isStarted;
        #endregion
        
        #endregion

        #region Public properties
        public LevelHandler CurrentLevel
        {
            get { return currentLevel; }
        }
        public LevelHandler[] LevelHandlers
        {
            get { return levelHandlers; }
        }
        public int NumberOfFallsAutorized
        {
            get { return numberOfFallsAutorized; }
        }
        public bool IsPlayMode
        {
            get { return isPlayMode; }
            set { isPlayMode = value; }
        }
        public GameObject ToothedWheel
        {
            get { return toothedWheel; }
        }
        #endregion

        #region Unity Callbacks
        void Start()
        {
            Physics.gravity = new Vector3(0.0f, gravity, 0.0f);
            // GameObject.Find only returns active objects, so the panel must be active in the
            // scene when Start runs; it is hidden a few lines later.
            pausePanel = GameObject.Find("Pause Panel");
            levelHandlers = GetComponentsInChildren<LevelHandler>();
            isPaused = false;
            pausePanel.SetActive(false);
            LevelResultManager.Instance.Display(false);
            LevelResultManager.Instance.EndGamePanelDisplay(false);
            // Level setup runs before the drop-downs are filled, and PopulateDropDown hides the
            // validate button for both of them.
            SetLevel(startLevel, true);
            PopulateDropDown(levelSelectDropDown, false);
            PopulateDropDown(endGameLevelSelectDropDown, true);
        }
        void Update()
        {
            // While paused, pressing L toggles the level selector and its validate button.
            if (isPaused && Input.GetKeyDown(KeyCode.L))
            {
                levelSelectDropDown.gameObject.SetActive(!levelSelectDropDown.gameObject.activeSelf);
                levelValidateButton.gameObject.SetActive(!levelValidateButton.gameObject.activeSelf);
            }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Clears the timer, then activates the handler whose LevelID matches. If none matches,
        /// currentLevel stays unchanged but the statement and inventory are still redrawn. With
        /// teleport, the camera is reattached before the level is set.
        /// </summary>
        public void SetLevel(Level.LevelID levelID, bool teleport)
        {
            TimerManager.Instance.StopTimer();
            TimerManager.Instance.EraseTimer();
            TimerManager.Instance.DisplayTimer(false);
            isStarted = false;
            for (int i = 0; i < levelHandlers.Length; i++)
            {
                if (levelHandlers[i].LevelID == levelID)
                {
                    if(teleport)
                        CameraManager.Instance.AttachCamera(true);
                    currentLevel = levelHandlers[i];
                    currentLevel.SetLevel(teleport);
                    break;
                }
            }
            StatementManager.Instance.Draw();
            Inventory.Instance.Draw();
        }
        public void PlayLevel()
        {
            // Repeat calls are ignored while already in play mode, so the event and the character
            // start run once per attempt.
            if (isPlayMode)
                return;

            if (PlayLevelEvent != null)
                PlayLevelEvent();

            isPlayMode = true;
            PlayerController.Instance.StartParcour(currentLevel.DelayBeforeCharacterMoves);
            if (Inventory.Instance.IsActive)
                Inventory.Instance.Toggle();
            if (StatementManager.Instance.IsActive)
                StatementManager.Instance.Display(false);

        }

        public void IntroLevel()
        {
            // LEVEL_5 has no intro; reaching it ends the game instead.
            if (currentLevel.LevelID == Level.LevelID.LEVEL_5)
            {
                EndGame();
            }
            else
            {
                StatementManager.Instance.Display(true);
            }
        }

        public void StartLevel()
        {
            StatementManager.Instance.Display(false);
            // The statement panel is closed even when the timer has already started.
            if (isStarted)
                return;
            TimerManager.Instance.DisplayTimer(true);
            TimerManager.Instance.PlayTimer();
        }

        /// <summary>
        /// Fades the overlay to half opacity when pausing and clears it when resuming.
        /// CanvasEffects uses unscaled time, so both fades run even with Time.timeScale at 0. A
        /// call with the current value does nothing.
        /// </summary>
        public void Pause(bool value)
        {
            if (isPaused == value)
                return;

            if (value)
                CanvasEffects.Instance.FadeOut(0.5f, 0.0f);
            else
                CanvasEffects.Instance.FadeIn();
            isPaused = value;
            pausePanel.SetActive(value);
            Time.timeScale = value ? 0.0f : 1.0f;
            InterfaceManager.Instance.Display(!value);
        }
        public void EndLevel()
        {
            // Does nothing unless play mode is on. Play mode itself stays on until a restart, next
            // level or level selection turns it off.
            if (!isPlayMode)
                return;

            TimerManager.Instance.StopTimer();
            TimerManager.Instance.EraseTimer();
            TimerManager.Instance.DisplayTimer(false);
            if (Inventory.Instance.IsActive)
                Inventory.Instance.Toggle();
            InterfaceManager.Instance.Display(false);
            LevelResultManager.Instance.Display(true);
        }
        public void RestartLevel()
        {
            // Leaving play mode first lets PlayLevel run again after the reset.
            if (isPlayMode)
                isPlayMode = false;
            PointerManager.Instance.CancelCurrentDrag();
            TimerManager.Instance.StopTimer();
            TimerManager.Instance.EraseTimer();
            TimerManager.Instance.DisplayTimer(false);
            LevelResultManager.Instance.Display(false);
            PlayerController.Instance.ReplaceCharacter(false);
            currentLevel.Reset(true);

            Inventory.Instance.Draw();
            StatementManager.Instance.Draw();
            // Ends by showing the intro again, or by ending the game on LEVEL_5.
            IntroLevel();
        }
        public void NextLevel()
        {
            isPlayMode = false;
            // The move is made without teleport, so the camera is not reattached.
            SetLevel(currentLevel.LevelID.Next(), false);
            LevelResultManager.Instance.Display(false);
        }

        void EndGame()
        {
            PlayerController.Instance.Success();
            // Invoke counts scaled time, so the two-second delay stalls while the game is paused.
            Invoke("PlayEndGameVideo", 2.0f);
        }

        void PlayEndGameVideo()
        {
            LevelResultManager.Instance.EndGamePanelDisplay(true);
        }
        #endregion

        #region Callbacks to GUI

        public void QuitGame()
        {
            Application.Quit();
        }

        public void LinkToURL()
        {
            Application.OpenURL(currentLevel.TheoryLink);
        }

        void PopulateDropDown(Dropdown dropDown, bool setActive)
        {
            dropDown.ClearOptions();
            // Options are the LevelID names in Enum.GetValues order. The validate methods cast the
            // selected index straight back to LevelID, which matches only when the enum values run
            // 0, 1, 2 and so on in that order.
            dropDown.AddOptions(Enum.GetValues(typeof(Level.LevelID)).Cast<Level.LevelID>().Select(v => v.ToString()).ToList());
            dropDown.gameObject.SetActive(setActive);
            levelValidateButton.gameObject.SetActive(false);
        }

        public void LevelSelectValidate()
        {
            isPlayMode = false;
            SetLevel((Level.LevelID)levelSelectDropDown.value, true);
            LevelResultManager.Instance.Display(false);
            levelSelectDropDown.gameObject.SetActive(false);
            levelValidateButton.gameObject.SetActive(false);
            // Pause(false) resumes time and clears the overlay after the new level is set.
            Pause(false);
        }
        public void EndGameLevelSelectValidate()
        {
            LevelResultManager.Instance.EndGamePanelDisplay(false);
            SetLevel((Level.LevelID)endGameLevelSelectDropDown.value, true);
        }

        #endregion
    }

/*
 * Runs the main menu: each button handler shows one panel and transitions the others out, and it
 * reads and writes SettingsData through SaveData on every use instead of keeping a copy.
 * Show(true) loads the settings, then opens either the language panel (first play), the game type
 * menu (when LevelLogic asks to skip the first menu) or the first menu. The path to play goes
 * ShowGameTypeMenu, then a SelectGameType method that sets gameType, then ShowGameModeMenu, then a
 * SelectGameMode method that sets selectedGameMode, and finally SelectGameModeAndPlay, which hands
 * the mode to LevelLogic. The fields gameType, selectedGameMode, mobileInterfaceTemp and the two
 * "enabled" flags carry state between these calls. One-shot unlock flags on LevelLogic are cleared
 * here before the matching reveal coroutine starts, so each reveal plays once.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Base;

namespace Game
{
    /// <summary>
    /// Every public field is a scene reference that must be assigned before use, because the
    /// handlers dereference them with no null checks.
    /// </summary>
    public class MainMenuPanelLogic : BaseMonoBehaviour
    {
        public Text muteButtonText;
        public GameObject confirmText, continueButton, exitButton, confirmPanel, settingPanel, gameNamePanel, firstMenuPanel, controlsButton, languagePanel, achievementsButton, leaderboardsButton;

        public GameObject gameModePanel, gameModeDescriptionPanel;

        /// <summary>
        /// Gates SelectGameModeAndPlay. Only SetGameModeSelectButtonEnabled writes it, and that
        /// method also dims or restores the select button to match.
        /// </summary>
        bool gameModeSelectButtonEnabled;
        public GameObject gameModeSelectButton, gameModeSelectButtonImage;
        public Text gameModeSelectButtonText;
        public Button gameModeEasyButton, gameModeNormalButton, gameModeHardButton;

        /// <summary>
        /// Completion and bonus markers for each difficulty. ShowGameModeMenu sets each one to
        /// alpha 1 when its saved flag is true and 0.3 when it is false.
        /// </summary>
        public GameObject easyCompleted, easyBonus1, easyBonus2;
        public GameObject normalCompleted, normalBonus1, normalBonus2;
        public GameObject normalIcon;
        public Sprite normalIconUnlocked;
        /// <summary>
        /// Reveal effect for the normal difficulty. ShowGameModeMenu calls Prepare on it each time,
        /// and UnlockWarriorMode starts it.
        /// </summary>
        public UnlockEffect normalUnlocked;
        public GameObject hardCompleted, hardBonus1, hardBonus2;
        public GameObject hardIcon;
        public Sprite hardIconUnlocked, gameModeLockedIcon;
        public UnlockEffect hardUnlocked;

        public Sprite unselectedModeImage, selectedModeImage;
        public Text gameModeObjective1Text, gameModeObjective2Text, gameModeObjective3Text, gameModeLockedText;

        public GameObject gameTypePanel, lockTypeDefense, lockTypeAttack;

        public GameObject medalTypeNormal, medalTypeDefense, medalTypeAttack;
        public Text percentageNormal, percentageDefense, percentageAttack;

        public GameObject controlsPanel;

        public GameObject selectControlsButton, selectControlsButtonImage;
        public Text selectControlsButtonText;
        /// <summary>
        /// Gates SelectControls the same way gameModeSelectButtonEnabled gates play. Only
        /// SetSelectControlsButtonEnabled writes it.
        /// </summary>
        bool selectControlsButtonEnabled;

        public Text controlsDescription;
        public Image controlsPcButtonImage, controlsMobileButtonImage;
        public Sprite unselectedControlImage, selectedControlImage;

        
        /// <summary>
        /// Set to 1, 2 or 3 by SelectGameTypeRegular, SelectGameTypeDefense and
        /// SelectGameTypeAttack. The switch statements treat any value other than 2 or 3 as
        /// regular. The ternaries treat any value other than 1 or 2 as attack, and the gameType ==
        /// 1 layout check treats anything else as non-regular.
        /// </summary>
        int gameType;

        /// <summary>
        /// The controls choice the player has made but not yet committed. ShowControlPanel resets
        /// it to the saved value, and only SelectControls writes it to SettingsData.
        /// </summary>
        bool mobileInterfaceTemp;

        /// <summary>
        /// Written by the three SelectGameMode handlers, even when the chosen difficulty is locked,
        /// and read by SelectGameModeAndPlay.
        /// </summary>
        GameMode selectedGameMode;

        /// <summary>
        /// Hides the exit button on web player, editor and WebGL builds, and hides the controls
        /// button on mobile platforms. As a result, the PC/mobile controls panel can only be
        /// reached from the menu on other platforms.
        /// </summary>
        void Awake()
        {
            if (Application.isWebPlayer || Application.isEditor || Application.platform == RuntimePlatform.WebGLPlayer)
            {
                exitButton.SetActive(false);
            }

            if (Application.isMobilePlatform)
            {
                controlsButton.SetActive(false);
            }
        }
        
        /// <summary>
        /// When a game is in progress or loaded, this opens confirmPanel and leaves the next step
        /// to Confirm(true). Otherwise it goes straight to the game type menu. Either way, the
        /// existing game is not touched until SelectGameModeAndPlay runs.
        /// </summary>
        public void ConfirmNewGame()
        {
            InputManager.instance.uiClicked = true;
            UILogic.instance.PlaySound("click");            
            if (LevelLogic.instance.gameStarted || LevelLogic.instance.loaded)
            {
                confirmPanel.TransitionIn();
            }
            else
            {
                ShowGameTypeMenu();                
            }
        }

        /// <summary>
        /// The analytics exit event is sent only when LevelLogic reports a started game. The title
        /// and first menu are transitioned out before LevelLogic.WaitQuit is asked to quit.
        /// </summary>
        public void Exit()
        {
            InputManager.instance.uiClicked = true;
            UILogic.instance.PlaySound("click");
            if (LevelLogic.instance.gameStarted)
            {
                AnalyticsManager.ExitGame();
            }
            gameNamePanel.TransitionOut();
            firstMenuPanel.TransitionOut();
            LevelLogic.instance.WaitQuit();
        }

        /// <summary>
        /// On "yes", ShowGameTypeMenu deactivates confirmPanel with SetActive(false) before the
        /// TransitionOut call below runs on it. On "no", the panel just transitions out and the
        /// current screen stays.
        /// </summary>
        public void Confirm(bool confirmed)
        {
            InputManager.instance.uiClicked = true;
            UILogic.instance.PlaySound("click");
            if (confirmed)
            {
                ShowGameTypeMenu();
            }
            confirmPanel.TransitionOut();            
        }
        
        /// <summary>
        /// The sound flag is false when Show opens this panel automatically on first play, so no
        /// click is played and uiClicked is not set in that case. confirmPanel is deactivated at
        /// once rather than transitioned, as the other panel switchers also do.
        /// </summary>
        public void ShowLanguagePanel(bool sound)
        {
            firstMenuPanel.TransitionOut();
            languagePanel.TransitionIn();
            confirmPanel.SetActive(false);
            settingPanel.TransitionOut();
            controlsPanel.TransitionOut();
            gameTypePanel.TransitionOut();
            gameModePanel.TransitionOut();
            if (sound)
            {
                InputManager.instance.uiClicked = true;
                UILogic.instance.PlaySound("click");
            }
            if (!gameNamePanel.activeSelf)
            {
                gameNamePanel.TransitionIn();
            }
        }

        /// <summary>
        /// Codes not listed in the switch leave the stored language unchanged. On first play the
        /// firstPlay flag is cleared, so the next Show goes to the first menu instead of this
        /// panel. Otherwise the player came from settings and is sent back there.
        /// </summary>
        public void SelectLanguage(string language)
        {
            SettingsData settingsData = SaveData.GetSettingsData();

            switch (language)
            {
                case "en":
                settingsData.language = TextLanguage.EN;
                break;
                case "es":
                settingsData.language = TextLanguage.ES;
                break;
                case "ch":
                settingsData.language = TextLanguage.CH;
                break;
                case "ja":
                settingsData.language = TextLanguage.JA;
                break;
                case "ru":
                settingsData.language = TextLanguage.RU;
                break;
            }

            TextLogic.instance.ChangeLanguage(settingsData.language);

            if (settingsData.firstPlay)
            {
                settingsData.firstPlay = false;
                ShowFirstMenu(false);
            }
            else
            {
                ShowSettingsMenu();
            }
            
            // The settings must be saved before LoadData, because LoadData reads them back from
            // SaveData. LoadData then reapplies the language and rewrites the mute button label in
            // the new language.
            SaveData.SaveSettingsData(settingsData);
            LoadData();
        }

        /// <summary>
        /// Toggles the saved muteSounds flag and closes the controls and language panels, leaving
        /// the settings panel open. The click sound plays only on the unmute path, and only after
        /// MuteMaster(false, …) has run.
        /// </summary>
        public void MuteSounds()
        {
            InputManager.instance.uiClicked = true;
            controlsPanel.TransitionOut();
            languagePanel.TransitionOut();
            SettingsData settingsData = SaveData.GetSettingsData();

            // The branch is chosen on the current saved state. Muted means this click unmutes, and
            // the label switches to the "on" text.
            if (settingsData.muteSounds)
            {
                muteButtonText.text = TextLogic.instance.Settings_Sound_On.GetText().ToUpper();
                SoundManager.instance.MuteMaster(false, true);
                settingsData.muteSounds = false;
                
                SaveData.SaveSettingsData(settingsData);
                UILogic.instance.PlaySound("click");
            }
            else
            {   
                settingsData.muteSounds = true;
                SaveData.SaveSettingsData(settingsData);
                SoundManager.instance.MuteMaster(true, false);
                muteButtonText.text = TextLogic.instance.Settings_Sound_Off.GetText().ToUpper();                
            }
        }

        /// <summary>
        /// Starts each visit with the saved choice selected and the select button disabled, because
        /// no change has been made yet. Setting mobileInterfaceTemp back to the saved value
        /// discards any choice left from an earlier visit that was never confirmed.
        /// </summary>
        public void ShowControlPanel()
        {
            InputManager.instance.uiClicked = true;
            UILogic.instance.PlaySound("click");
            firstMenuPanel.TransitionOut();
            languagePanel.TransitionOut();
            confirmPanel.SetActive(false);
            settingPanel.TransitionOut();
            controlsPanel.TransitionIn();
            gameTypePanel.TransitionOut();
            gameModePanel.TransitionOut();            
            gameNamePanel.TransitionOut();

            SetSelectControlsButtonEnabled(false);
            SettingsData settingsData = SaveData.GetSettingsData();
            mobileInterfaceTemp = settingsData.mobileInterface;
            if (settingsData.mobileInterface)
            {                
                controlsMobileButtonImage.sprite = selectedControlImage;
                controlsPcButtonImage.sprite = unselectedControlImage;
                controlsDescription.text = TextLogic.instance.ControlsDescription_Mobile.GetText();
            }
            else
            {
                controlsMobileButtonImage.sprite = unselectedControlImage;
                controlsPcButtonImage.sprite = selectedControlImage;
                controlsDescription.text = TextLogic.instance.ControlsDescription_PC.GetText();
            }
            // Transitioning the description out and straight back in replays its entrance with the
            // new text.
            controlsDescription.gameObject.TransitionOut();
            controlsDescription.gameObject.TransitionIn();
        }

        /// <summary>
        /// Enabled means alpha 1 and disabled means alpha 0.2. With the mobile interface the alpha
        /// goes on selectControlsButtonImage, otherwise on selectControlsButton itself. The text
        /// keeps the RGB of gameModeSelectButtonText's colour, and only its alpha changes.
        /// </summary>
        void SetSelectControlsButtonEnabled(bool enabled)
        {
            SettingsData settingsData = SaveData.GetSettingsData();
            if (enabled)
            {
                selectControlsButtonEnabled = true;
                if (settingsData.mobileInterface)
                {
                    selectControlsButtonImage.SetColor2DAlpha(1);
                }
                else
                {
                    selectControlsButton.SetColor2DAlpha(1);
                }                
                selectControlsButtonText.color = new Color(gameModeSelectButtonText.color.r, gameModeSelectButtonText.color.g, gameModeSelectButtonText.color.b, 1f);
            }
            else
            {
                selectControlsButtonEnabled = false;
                if (settingsData.mobileInterface)
                {
                    selectControlsButtonImage.SetColor2DAlpha(.2f);
                }
                else
                {
                    selectControlsButton.SetColor2DAlpha(.2f);
                }
                selectControlsButtonText.color = new Color(gameModeSelectButtonText.color.r, gameModeSelectButtonText.color.g, gameModeSelectButtonText.color.b, 0.2f);
            }
        }

        /// <summary>
        /// Brings the select button back in if it is inactive or in the middle of transitioning
        /// out. It enables the button even when mobile is already the saved choice; SelectControls
        /// then ignores the click because nothing differs.
        /// </summary>
        public void SelectControlsMobile()
        {
            controlsDescription.text = TextLogic.instance.ControlsDescription_Mobile.GetText();
            controlsDescription.gameObject.TransitionOut();
            controlsDescription.gameObject.TransitionIn();
            if (!selectControlsButton.activeSelf || selectControlsButton.GetComponent<BaseTransitionUI>().onTransitionOut)
            {
                selectControlsButton.TransitionIn();
            }
            controlsMobileButtonImage.sprite = selectedControlImage;
            controlsPcButtonImage.sprite = unselectedControlImage;
            mobileInterfaceTemp = true;
            SetSelectControlsButtonEnabled(true);
        }

        /// <summary>
        /// Mirrors SelectControlsMobile for the PC option and sets the pending choice to false.
        /// </summary>
        public void SelectControlsPC()
        {
            controlsDescription.text = TextLogic.instance.ControlsDescription_PC.GetText();
            controlsDescription.gameObject.TransitionOut();
            controlsDescription.gameObject.TransitionIn();
            if (!selectControlsButton.activeSelf || selectControlsButton.GetComponent<BaseTransitionUI>().onTransitionOut)
            {
                selectControlsButton.TransitionIn();
            }
            controlsMobileButtonImage.sprite = unselectedControlImage;
            controlsPcButtonImage.sprite = selectedControlImage;
            mobileInterfaceTemp = false;
            SetSelectControlsButtonEnabled(true);
        }

        /// <summary>
        /// SelectControls saves only after a choice other than the saved one has enabled the
        /// button, and then switches the canvas through UILogic.
        /// </summary>
        public void SelectControls()
        {
            if (selectControlsButtonEnabled && mobileInterfaceTemp != SaveData.GetSettingsData().mobileInterface)
            {
                SettingsData settingsData = SaveData.GetSettingsData();
                settingsData.mobileInterface = mobileInterfaceTemp;                
                SaveData.SaveSettingsData(settingsData);

                UILogic.instance.SetCanvas(true);
            }            
        }
        
        /// <summary>
        /// Opens settings over the title panel and closes every other panel. The title is
        /// transitioned in only when it is inactive, so its entrance is not replayed when it is
        /// already showing.
        /// </summary>
        public void ShowSettingsMenu()
        {
            InputManager.instance.uiClicked = true;
            UILogic.instance.PlaySound("click");
            firstMenuPanel.TransitionOut();
            languagePanel.TransitionOut();
            confirmPanel.SetActive(false);
            settingPanel.TransitionIn();
            controlsPanel.TransitionOut();
            gameTypePanel.TransitionOut();
            gameModePanel.TransitionOut();

            if (!gameNamePanel.activeSelf)
            {
                gameNamePanel.TransitionIn();
            }            
        }
        
        /// <summary>
        /// On PC builds the achievements and leaderboards buttons are deactivated. Nothing in this
        /// class activates them again.
        /// </summary>
        public void ShowFirstMenu(bool sound)
        {
            if(sound)
            {
                InputManager.instance.uiClicked = true;
                UILogic.instance.PlaySound("click");
            }
            if (LevelLogic.instance.pc)
            {
                achievementsButton.SetActive(false);
                leaderboardsButton.SetActive(false);
            }
            firstMenuPanel.TransitionIn();
            
            confirmPanel.SetActive(false);
            settingPanel.TransitionOut();
            controlsPanel.TransitionOut();
            gameTypePanel.TransitionOut();
            languagePanel.TransitionOut();
            gameModePanel.TransitionOut();
            gameTypePanel.TransitionOut();

            if (!gameNamePanel.activeSelf)
            {
                gameNamePanel.TransitionIn();
            }
        }

        /// <summary>
        /// Rebuilds the lock overlays and progress labels from the saved flags every time it opens.
        /// Defense unlocks after classic normal is completed, and attack unlocks after defend
        /// normal is completed.
        /// </summary>
        public void ShowGameTypeMenu()
        {
            firstMenuPanel.TransitionOut();
            languagePanel.TransitionOut();
            gameModePanel.TransitionOut();
            confirmPanel.SetActive(false);
            settingPanel.TransitionOut();
            controlsPanel.TransitionOut();
            gameNamePanel.TransitionOut();
            gameTypePanel.TransitionIn();

            SettingsData data = SaveData.GetSettingsData();

            // When LevelLogic's one-shot unlockDefenseMode is set, the lock is left visible and
            // the flag is cleared before the coroutine removes the lock. This way the reveal plays
            // once, and the next visit takes the plain unlocked branch.
            if (data.normalCompleted)
            {
                if (LevelLogic.instance.unlockDefenseMode)
                {
                    lockTypeDefense.SetActive(true);
                    LevelLogic.instance.unlockDefenseMode = false;
                    StartCoroutine("UnlockGameType", lockTypeDefense);
                }
                else
                {
                    lockTypeDefense.SetActive(false);                    
                }
            }
            else
            {
                lockTypeDefense.SetActive(true);
            }

            if (data.normalDefendCompleted)
            {
                if (LevelLogic.instance.unlockAttackMode)
                {
                    lockTypeAttack.SetActive(true);
                    LevelLogic.instance.unlockAttackMode = false;
                    StartCoroutine("UnlockGameType", lockTypeAttack);
                }
                else
                {
                    lockTypeAttack.SetActive(false);
                }
            }
            else
            {
                lockTypeAttack.SetActive(true);
            }

            // The classic medal needs all six bonus flags; the completion flags are not checked.
            // Without the medal, progress counts nine flags. For example, 4 true flags gives
            // 4/9*100 = 44.4, which rounds to "44%". A count of 0 hides the label instead of
            // showing "0%".
            if (data.easyBonus1 && data.easyBonus2 && data.normalBonus1 && data.normalBonus2 && data.hardBonus1 && data.hardBonus2)
            {
                medalTypeNormal.SetActive(true);
                percentageNormal.gameObject.SetActive(false);
            }
            else
            {
                medalTypeNormal.SetActive(false);
                int percentage = Convert.ToInt32(data.easyCompleted) + Convert.ToInt32(data.easyBonus1) + Convert.ToInt32(data.easyBonus2) + Convert.ToInt32(data.normalCompleted) + Convert.ToInt32(data.normalBonus1) + Convert.ToInt32(data.normalBonus2) + Convert.ToInt32(data.hardCompleted) + Convert.ToInt32(data.hardBonus1) + Convert.ToInt32(data.hardBonus2);
                percentage = Convert.ToInt32(Math.Round((float)percentage / 9 * 100));
                if (percentage == 0)
                {
                    percentageNormal.gameObject.SetActive(false);
                }
                else
                {
                    percentageNormal.text = percentage + "%";
                    percentageNormal.gameObject.SetActive(true);
                }
            }
            // Defense uses four bonus flags for the medal and six flags for the percentage. For
            // example, 3 of 6 gives 50%, and 1 of 6 gives 16.67, which rounds to 17%.
            if (data.normalDefendBonus1 && data.normalDefendBonus2 && data.hardDefendBonus1 && data.hardDefendBonus2)
            {
                medalTypeDefense.SetActive(true);
                percentageDefense.gameObject.SetActive(false);
            }
            else
            {
                medalTypeDefense.SetActive(false);
                int percentage = Convert.ToInt32(data.normalDefendCompleted) + Convert.ToInt32(data.normalDefendBonus1) + Convert.ToInt32(data.normalDefendBonus2) + Convert.ToInt32(data.hardDefendCompleted) + Convert.ToInt32(data.hardDefendBonus1) + Convert.ToInt32(data.hardDefendBonus2);
                percentage = Convert.ToInt32(Math.Round((float)percentage / 6 * 100));
                if (percentage == 0)
                {
                    percentageDefense.gameObject.SetActive(false);
                }
                else
                {
                    percentageDefense.text = percentage + "%";
                    percentageDefense.gameObject.SetActive(true);
                }
            }
            // Attack follows the same six-flag rule as defense, using the attack flags.
            if (data.normalAttackBonus1 && data.normalAttackBonus2 && data.hardAttackBonus1 && data.hardAttackBonus2)
            {
                medalTypeAttack.SetActive(true);
                percentageAttack.gameObject.SetActive(false);
            }
            else
            {
                medalTypeAttack.SetActive(false);
                int percentage = Convert.ToInt32(data.normalAttackCompleted) + Convert.ToInt32(data.normalAttackBonus1) + Convert.ToInt32(data.normalAttackBonus2) + Convert.ToInt32(data.hardAttackCompleted) + Convert.ToInt32(data.hardAttackBonus1) + Convert.ToInt32(data.hardAttackBonus2);
                percentage = Convert.ToInt32(Math.Round((float)percentage / 6 * 100));
                if (percentage == 0)
                {
                    percentageAttack.gameObject.SetActive(false);
                }
                else
                {
                    percentageAttack.text = percentage + "%";
                    percentageAttack.gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Started by its string name from ShowGameTypeMenu, so renaming this method stops the
        /// unlock from playing without any compile error. It waits 1.5 seconds, then plays the
        /// unlock sound and transitions the lock overlay out.
        /// </summary>
        IEnumerator UnlockGameType(GameObject lockObject)
        {
            yield return BaseQuick.WaitTime(1.5f);
            UILogic.instance.PlaySound("unlockLevel");
            lockObject.TransitionOut();
        }
        
        public void SelectGameTypeRegular()
        {
            InputManager.instance.uiClicked = true;
            UILogic.instance.PlaySound("click");
            gameType = 1;
            ShowGameModeMenu();
        }

        /// <summary>
        /// gameType is set to 2 even when defense is still locked. In that case the menu stays
        /// where it is, and the new value only matters once ShowGameModeMenu is reached.
        /// </summary>
        public void SelectGameTypeDefense()
        {
            InputManager.instance.uiClicked = true;
            UILogic.instance.PlaySound("click");
            gameType = 2;
            SettingsData data = SaveData.GetSettingsData();
            if (data.normalCompleted)
            {
                ShowGameModeMenu();
            }            
        }

        /// <summary>
        /// Attack is gated on normalDefendCompleted, the same condition ShowGameTypeMenu uses for
        /// lockTypeAttack.
        /// </summary>
        public void SelectGameTypeAttack()
        {
            InputManager.instance.uiClicked = true;
            UILogic.instance.PlaySound("click");
            gameType = 3;
            SettingsData data = SaveData.GetSettingsData();
            if (data.normalDefendCompleted)
            {
                ShowGameModeMenu();
            }
        }
        
        /// <summary>
        /// Lays out the difficulty buttons for the current gameType and clears any selection. The
        /// select button is therefore disabled at the end, until a SelectGameMode handler runs.
        /// </summary>
        public void ShowGameModeMenu()
        {
            firstMenuPanel.TransitionOut();
            confirmPanel.SetActive(false);
            normalUnlocked.Prepare();
            hardUnlocked.Prepare();
            settingPanel.TransitionOut();
            controlsPanel.TransitionOut();
            gameTypePanel.TransitionOut();
            gameModePanel.TransitionIn();
            languagePanel.TransitionOut();
            gameNamePanel.TransitionOut();

            gameModeDescriptionPanel.SetActive(false);
            gameModeLockedText.gameObject.SetActive(false);

            SettingsData data = SaveData.GetSettingsData();

            // The regular type shows three buttons: normal at x 0, hard at 260 (mobile) or 230
            // (PC). The other types hide easy and centre two buttons at ±130 (mobile) or ±110
            // (PC). The description panel x values are tuned to each layout, and y and z are kept.
            if (gameType == 1)
            {
                gameModeEasyButton.gameObject.SetActive(true);
                if (data.mobileInterface)
                {
                    gameModeNormalButton.transform.localPosition = new Vector3(0, gameModeNormalButton.transform.localPosition.y, gameModeNormalButton.transform.localPosition.z);
                    gameModeHardButton.transform.localPosition = new Vector3(260, gameModeHardButton.transform.localPosition.y, gameModeHardButton.transform.localPosition.z);
                    gameModeDescriptionPanel.transform.localPosition = new Vector3(-90, gameModeDescriptionPanel.transform.localPosition.y, gameModeDescriptionPanel.transform.localPosition.z);
                }
                else
                {
                    gameModeNormalButton.transform.localPosition = new Vector3(0, gameModeNormalButton.transform.localPosition.y, gameModeNormalButton.transform.localPosition.z);
                    gameModeHardButton.transform.localPosition = new Vector3(230, gameModeHardButton.transform.localPosition.y, gameModeHardButton.transform.localPosition.z);
                    gameModeDescriptionPanel.transform.localPosition = new Vector3(-47, gameModeDescriptionPanel.transform.localPosition.y, gameModeDescriptionPanel.transform.localPosition.z);
                }
            }
            else
            {
                gameModeEasyButton.gameObject.SetActive(false);
                if (data.mobileInterface)
                {
                    gameModeNormalButton.transform.localPosition = new Vector3(-130, gameModeNormalButton.transform.localPosition.y, gameModeNormalButton.transform.localPosition.z);
                    gameModeHardButton.transform.localPosition = new Vector3(130, gameModeHardButton.transform.localPosition.y, gameModeHardButton.transform.localPosition.z);
                    gameModeDescriptionPanel.transform.localPosition = new Vector3(38, gameModeDescriptionPanel.transform.localPosition.y, gameModeDescriptionPanel.transform.localPosition.z);
                }
                else
                {
                    gameModeNormalButton.transform.localPosition = new Vector3(-110, gameModeNormalButton.transform.localPosition.y, gameModeNormalButton.transform.localPosition.z);
                    gameModeHardButton.transform.localPosition = new Vector3(110, gameModeHardButton.transform.localPosition.y, gameModeHardButton.transform.localPosition.z);
                    gameModeDescriptionPanel.transform.localPosition = new Vector3(75, gameModeDescriptionPanel.transform.localPosition.y, gameModeDescriptionPanel.transform.localPosition.z);
                }
            }
            gameModeEasyButton.image.sprite = unselectedModeImage;
            gameModeNormalButton.image.sprite = unselectedModeImage;
            gameModeHardButton.image.sprite = unselectedModeImage;
            
            // The easy markers always use the classic flags, even when the easy button is hidden
            // for the defense and attack types.
            easyCompleted.SetColor2DAlpha(data.easyCompleted ? 1 : 0.3f);
            easyBonus1.SetColor2DAlpha(data.easyBonus1 ? 1 : 0.3f);
            easyBonus2.SetColor2DAlpha(data.easyBonus2 ? 1 : 0.3f);
            // Picks the normal-difficulty flags for the current type. For example, gameType 2
            // reads normalDefendCompleted, normalDefendBonus1 and normalDefendBonus2.
            bool normalCompl = gameType == 1 ? data.normalCompleted : (gameType == 2 ? data.normalDefendCompleted : data.normalAttackCompleted);
            bool normalBon1 = gameType == 1 ? data.normalBonus1 : (gameType == 2 ? data.normalDefendBonus1 : data.normalAttackBonus1);
            bool normalBon2 = gameType == 1 ? data.normalBonus2 : (gameType == 2 ? data.normalDefendBonus2 : data.normalAttackBonus2);
            normalIcon.SetActive(true);
            // Normal opens on data.easyCompleted for every game type. While a warrior unlock is
            // pending, normal is drawn locked, so the coroutine can reveal it.
            if (data.easyCompleted && !LevelLogic.instance.unlockWarriorMode)
            {
                normalCompleted.SetColor2DAlpha(normalCompl ? 1 : 0.3f);
                normalBonus1.SetColor2DAlpha(normalBon1 ? 1 : 0.3f);
                normalBonus2.SetColor2DAlpha(normalBon2 ? 1 : 0.3f);
                normalIcon.GetComponent<Image>().sprite = normalIconUnlocked;
                normalCompleted.SetActive(true);
                normalBonus1.SetActive(true);
                normalBonus2.SetActive(true);
            }
            else
            {
                normalIcon.GetComponent<Image>().sprite = gameModeLockedIcon;
                normalCompleted.SetActive(false);
                normalBonus1.SetActive(false);
                normalBonus2.SetActive(false);
                // The flag is cleared before the coroutine starts so that reopening the menu does
                // not queue the reveal twice.
                if(LevelLogic.instance.unlockWarriorMode)
                {
                    LevelLogic.instance.unlockWarriorMode = false;
                    StartCoroutine("UnlockWarriorMode");
                }
            }
            hardIcon.SetActive(true);
            // Hard opens on the current type's normal completion. The same pending-unlock handling
            // applies, using unlockSageMode.
            if (normalCompl && !LevelLogic.instance.unlockSageMode)
            {
                bool hardCompl = gameType == 1 ? data.hardCompleted : (gameType == 2 ? data.hardDefendCompleted : data.hardAttackCompleted);
                bool hardBon1 = gameType == 1 ? data.hardBonus1 : (gameType == 2 ? data.hardDefendBonus1 : data.hardAttackBonus1);
                bool hardBon2 = gameType == 1 ? data.hardBonus2 : (gameType == 2 ? data.hardDefendBonus2 : data.hardAttackBonus2);
                hardIcon.GetComponent<Image>().sprite = hardIconUnlocked;
                hardCompleted.SetColor2DAlpha(hardCompl ? 1 : 0.3f);
                hardBonus1.SetColor2DAlpha(hardBon1 ? 1 : 0.3f);
                hardBonus2.SetColor2DAlpha(hardBon2 ? 1 : 0.3f);
                hardCompleted.SetActive(true);
                hardBonus1.SetActive(true);
                hardBonus2.SetActive(true);
            }
            else
            {
                hardIcon.GetComponent<Image>().sprite = gameModeLockedIcon;
                hardCompleted.SetActive(false);
                hardBonus1.SetActive(false);
                hardBonus2.SetActive(false);
                // The reveal is started only when normal is complete for the current type.
                // Otherwise unlockSageMode stays set and the reveal waits for a later visit that
                // meets the condition.
                if (LevelLogic.instance.unlockSageMode && normalCompl)
                {
                    LevelLogic.instance.unlockSageMode = false;
                    StartCoroutine("UnlockSageMode");
                }
            }
            SetGameModeSelectButtonEnabled(false);
        }

        /// <summary>
        /// Started by name from ShowGameModeMenu. After 1.5 seconds it plays the unlock sound,
        /// swaps the lock icon for the effect, and 0.5 seconds later transitions the hard markers
        /// in at alpha 0.3, which shows them as not yet done.
        /// </summary>
        IEnumerator UnlockSageMode()
        {
            yield return BaseQuick.WaitTime(1.5f);
            UILogic.instance.PlaySound("unlockLevel");
            hardIcon.TransitionOut();
            hardUnlocked.StartTransition();
            yield return BaseQuick.WaitTime(0.5f);
            hardCompleted.SetColor2DAlpha(0.3f);
            hardBonus1.SetColor2DAlpha(0.3f);
            hardBonus2.SetColor2DAlpha(0.3f);
            
            hardCompleted.TransitionIn();
            hardBonus1.TransitionIn();
            hardBonus2.TransitionIn();
        }

        /// <summary>
        /// The same reveal sequence as UnlockSageMode, applied to the normal difficulty's icon,
        /// effect and markers.
        /// </summary>
        IEnumerator UnlockWarriorMode()
        {
            yield return BaseQuick.WaitTime(1.5f);
            UILogic.instance.PlaySound("unlockLevel");
            normalIcon.TransitionOut();
            normalUnlocked.StartTransition();
            yield return BaseQuick.WaitTime(0.5f);
            normalCompleted.SetColor2DAlpha(0.3f);
            normalBonus1.SetColor2DAlpha(0.3f);
            normalBonus2.SetColor2DAlpha(0.3f);

            normalCompleted.TransitionIn();
            normalBonus1.TransitionIn();
            normalBonus2.TransitionIn();
        }

        /// <summary>
        /// Easy has no lock check, so choosing it always enables the select button. The third
        /// objective's "$1" is replaced with the easy bonus time from LevelLogic's config.
        /// </summary>
        public void SelectGameModeEasy()
        {
            InputManager.instance.uiClicked = true;
            UILogic.instance.PlaySound("click");
            selectedGameMode = GameMode.EASY;
            gameModeEasyButton.image.sprite = selectedModeImage;
            gameModeNormalButton.image.sprite = unselectedModeImage;
            gameModeHardButton.image.sprite = unselectedModeImage;
            gameModeObjective1Text.text = TextLogic.instance.GameMode_Objective_Classic_Main.GetText();
            gameModeObjective2Text.text = TextLogic.instance.GameMode_Objective_Classic_Bonus_1.GetText();
            gameModeObjective3Text.text = TextLogic.instance.GameMode_Objective_Classic_Bonus_2.GetText().Replace("$1", LevelLogic.instance.config.bonus_timeEasy.ToString());
            if (!gameModeSelectButtonEnabled)
            {
                SetGameModeSelectButtonEnabled(true);
            }
            gameModeLockedText.gameObject.TransitionOut();
            gameModeDescriptionPanel.TransitionOut();
            gameModeDescriptionPanel.TransitionIn();
        }
        
        /// <summary>
        /// The mode and objective texts depend on gameType, and the "$1" placeholder is filled with
        /// that mode's bonus time. The lock test here reads data.easyCompleted for every type,
        /// matching how ShowGameModeMenu shows normal.
        /// </summary>
        public void SelectGameModeNormal()
        {
            InputManager.instance.uiClicked = true;
            UILogic.instance.PlaySound("click");
            switch (gameType)
            {
                case 2:
                    selectedGameMode = GameMode.DEFEND_NORMAL;
                    gameModeObjective1Text.text = TextLogic.instance.GameMode_Objective_Defend_Main.GetText();
                    gameModeObjective2Text.text = TextLogic.instance.GameMode_Objective_Defend_Bonus_1.GetText();
                    gameModeObjective3Text.text = TextLogic.instance.GameMode_Objective_Defend_Bonus_2.GetText().Replace("$1", LevelLogic.instance.config.bonus_timeDefendNormal.ToString());
                    break;
                case 3:
                    selectedGameMode = GameMode.ATTACK_NORMAL;
                    gameModeObjective1Text.text = TextLogic.instance.GameMode_Objective_Attack_Main.GetText();
                    gameModeObjective2Text.text = TextLogic.instance.GameMode_Objective_Attack_Bonus_1.GetText();
                    gameModeObjective3Text.text = TextLogic.instance.GameMode_Objective_Attack_Bonus_2.GetText().Replace("$1", LevelLogic.instance.config.bonus_timeAttackNormal.ToString());
                    break;
                default:
                    selectedGameMode = GameMode.NORMAL;
                    gameModeObjective1Text.text = TextLogic.instance.GameMode_Objective_Classic_Main.GetText();
                    gameModeObjective2Text.text = TextLogic.instance.GameMode_Objective_Classic_Bonus_1.GetText();
                    gameModeObjective3Text.text = TextLogic.instance.GameMode_Objective_Classic_Bonus_2.GetText().Replace("$1", LevelLogic.instance.config.bonus_timeNormal.ToString());
                    break;
            }
            
            gameModeEasyButton.image.sprite = unselectedModeImage;
            gameModeNormalButton.image.sprite = selectedModeImage;
            gameModeHardButton.image.sprite = unselectedModeImage;
            SettingsData data = SaveData.GetSettingsData();
            if (data.easyCompleted)
            {
                if (!gameModeSelectButtonEnabled)
                {
                    SetGameModeSelectButtonEnabled(true);
                }
                gameModeLockedText.gameObject.TransitionOut();
                gameModeDescriptionPanel.TransitionOut();
                gameModeDescriptionPanel.TransitionIn();
            }
            else
            {
                gameModeLockedText.text = TextLogic.instance.GameMode_Locked_Warrior.GetText();
                gameModeLockedText.gameObject.TransitionIn();
                gameModeDescriptionPanel.TransitionOut();
                SetGameModeSelectButtonEnabled(false);
            }
        }

        /// <summary>
        /// Like SelectGameModeNormal, but the lock test uses the current type's normal completion,
        /// the same one ShowGameModeMenu uses to show hard as open.
        /// </summary>
        public void SelectGameModeHard()
        {
            InputManager.instance.uiClicked = true;
            UILogic.instance.PlaySound("click");
            switch (gameType)
            {
                case 2:
                    selectedGameMode = GameMode.DEFEND_HARD;
                    gameModeObjective1Text.text = TextLogic.instance.GameMode_Objective_Defend_Main.GetText();
                    gameModeObjective2Text.text = TextLogic.instance.GameMode_Objective_Defend_Bonus_1.GetText();
                    gameModeObjective3Text.text = TextLogic.instance.GameMode_Objective_Defend_Bonus_2.GetText().Replace("$1", LevelLogic.instance.config.bonus_timeDefendHard.ToString());
                    break;
                case 3:
                    selectedGameMode = GameMode.ATTACK_HARD;
                    gameModeObjective1Text.text = TextLogic.instance.GameMode_Objective_Attack_Main.GetText();
                    gameModeObjective2Text.text = TextLogic.instance.GameMode_Objective_Attack_Bonus_1.GetText();
                    gameModeObjective3Text.text = TextLogic.instance.GameMode_Objective_Attack_Bonus_2.GetText().Replace("$1", LevelLogic.instance.config.bonus_timeAttackHard.ToString());
                    break;
                default:
                    selectedGameMode = GameMode.HARD;
                    gameModeObjective1Text.text = TextLogic.instance.GameMode_Objective_Classic_Main.GetText();
                    gameModeObjective2Text.text = TextLogic.instance.GameMode_Objective_Classic_Bonus_1.GetText();
                    gameModeObjective3Text.text = TextLogic.instance.GameMode_Objective_Classic_Bonus_2.GetText().Replace("$1", LevelLogic.instance.config.bonus_timeHard.ToString());
                    break;
            }
            gameModeEasyButton.image.sprite = unselectedModeImage;
            gameModeNormalButton.image.sprite = unselectedModeImage;
            gameModeHardButton.image.sprite = selectedModeImage;
            SettingsData data = SaveData.GetSettingsData();
            bool normalCompl = gameType == 1 ? data.normalCompleted : (gameType == 2 ? data.normalDefendCompleted : data.normalAttackCompleted);
            if (normalCompl)
            {
                gameModeDescriptionPanel.TransitionOut();
                gameModeDescriptionPanel.TransitionIn();
                if (!gameModeSelectButtonEnabled)
                {
                    SetGameModeSelectButtonEnabled(true);
                }
                gameModeLockedText.gameObject.TransitionOut();
            }
            else
            {
                gameModeLockedText.text = TextLogic.instance.GameMode_Locked_Sage.GetText();
                gameModeLockedText.gameObject.TransitionIn();
                gameModeDescriptionPanel.TransitionOut();
                SetGameModeSelectButtonEnabled(false);
            }
        }

        /// <summary>
        /// Same dimming scheme as SetSelectControlsButtonEnabled: alpha 0.2 when disabled and 1
        /// when enabled, on the image for the mobile interface and on the button object otherwise.
        /// </summary>
        void SetGameModeSelectButtonEnabled(bool enable)
        {
            SettingsData settingsData = SaveData.GetSettingsData();
            if (enable)
            {
                gameModeSelectButtonEnabled = true;
                if (settingsData.mobileInterface)
                {
                    gameModeSelectButtonImage.SetColor2DAlpha(1);
                }
                else
                {
                    gameModeSelectButton.SetColor2DAlpha(1);
                }                
                gameModeSelectButtonText.color = new Color(gameModeSelectButtonText.color.r, gameModeSelectButtonText.color.g, gameModeSelectButtonText.color.b, 1f);
            }
            else
            {
                gameModeSelectButtonEnabled = false;
                if (settingsData.mobileInterface)
                {
                    gameModeSelectButtonImage.SetColor2DAlpha(.2f);
                }
                else
                {
                    gameModeSelectButton.SetColor2DAlpha(.2f);
                }
                gameModeSelectButtonText.color = new Color(gameModeSelectButtonText.color.r, gameModeSelectButtonText.color.g, gameModeSelectButtonText.color.b, 0.2f);                
            }            
        }

        /// <summary>
        /// Does nothing while the select button is disabled. It also separately refuses classic
        /// HARD unless classic normal is completed.
        /// </summary>
        public void SelectGameModeAndPlay()
        {
            if (gameModeSelectButtonEnabled)
            {
                InputManager.instance.uiClicked = true;
                UILogic.instance.PlaySound("click");

                if (!(selectedGameMode == GameMode.HARD && !SaveData.GetSettingsData().normalCompleted))
                {
                    GameMode previousGame = LevelLogic.instance.gameMode;
                    LevelLogic.instance.gameMode = selectedGameMode;

                    // Shortcut for the first game of the session: if nothing was loaded and the
                    // chosen mode equals LevelLogic's current one, the camera zooms into the level
                    // as it is and the menu closes, with no re-initialisation.
                    if (LevelLogic.instance.firstGame && !LevelLogic.instance.loaded && previousGame == selectedGameMode)
                    {
                        LevelLogic.instance.firstGame = false;
                        LevelLogic.instance.FirstZoomIn();
                        Show(false);
                    }
                    else
                    {
                        // Any other path discards the saved game, counts it in gamesLost, reports
                        // the restart under the previous mode and re-initialises the level.
                        SaveData.ClearSavedGame();
                        LevelLogic.instance.firstGame = false;
                        SettingsData data = SaveData.GetSettingsData();
                        data.gamesLost++;
                        SaveData.SaveSettingsData(data);
                        AnalyticsManager.RestartGame(previousGame);
                        LevelLogic.instance.Init(false);
                    }
                    // Settings are read again here so that the gamesLost increment just saved is
                    // kept when gamesStarted is saved. The analytics "first game" argument is true
                    // only when this start brings the counter to 1.
                    SettingsData data2 = SaveData.GetSettingsData();
                    data2.gamesStarted++;
                    SaveData.SaveSettingsData(data2);
                    AnalyticsManager.StartGame(selectedGameMode, data2.gamesStarted == 1);
                }                
            }
        }

        /// <summary>
        /// Applies the saved language and mute state, and writes the mute label in that language.
        /// It returns firstPlay so that Show can decide whether to open the language panel.
        /// </summary>
        public bool LoadData()
        {
            SettingsData settingsData = SaveData.GetSettingsData();

            TextLogic.instance.ChangeLanguage(settingsData.language);
            if (!settingsData.muteSounds)
            {
                muteButtonText.text = TextLogic.instance.Settings_Sound_On.GetText().ToUpper();
                SoundManager.instance.MuteMaster(false, false);
            }
            else
            {
                SoundManager.instance.MuteMaster(true, false);
                muteButtonText.text = TextLogic.instance.Settings_Sound_Off.GetText().ToUpper();
            }

            return settingsData.firstPlay;
        }

        /// <summary>
        /// Showing re-reads the settings. The continue button is shown only when a game is started
        /// or loaded. The sub-panels are deactivated outright so that none start from an old state,
        /// and then the menu is routed and the camera is centred and zoomed to zoomMax.
        /// </summary>
        public void Show(bool show)
        {
            if (show)
            {

                bool firstPlay = LoadData();

                continueButton.SetActive(LevelLogic.instance.gameStarted || LevelLogic.instance.loaded);
                confirmPanel.SetActive(false);
                controlsPanel.SetActive(false);
                settingPanel.SetActive(false);
                gameModePanel.SetActive(false);
                gameTypePanel.SetActive(false);
                TransitionIn();

                if (firstPlay)
                {
                    ShowLanguagePanel(false);
                }
                else
                {
                    languagePanel.TransitionOut();
                    // skipFirstMenu is a one-shot request from LevelLogic. It is cleared after
                    // use, so the next Show returns to the first menu.
                    if (LevelLogic.instance.skipFirstMenu)
                    {
                        ShowGameTypeMenu();
                        LevelLogic.instance.skipFirstMenu = false;
                    }
                    else
                    {
                        ShowFirstMenu(false);
                    }
                }
                UILogic.instance.CenterCamera(false);
                UILogic.instance.cameraLogic.ZoomCamera(UILogic.instance.cameraLogic.zoomMax, UILogic.instance.config.interactiveSpeedZoom);
            }
            else
            {
                confirmPanel.TransitionOut();
                languagePanel.TransitionOut();
                controlsPanel.TransitionOut();
                gameModePanel.TransitionOut();
                gameTypePanel.TransitionOut();
                settingPanel.TransitionOut();
                firstMenuPanel.TransitionOut();
                gameNamePanel.TransitionOut();
                TransitionOut();
            }            
        }

        /// <summary>
        /// Resumes the paused level and closes the menu, then zooms to half of zoomMax and moves
        /// the camera to the sage tile's position. Setting gameStarted makes a later ConfirmNewGame
        /// ask for confirmation.
        /// </summary>
        public void ContinueButton()
        {
            InputManager.instance.uiClicked = true;
            UILogic.instance.PlaySound("click");
            LevelLogic.instance.Pause(false, false);
            Show(false);            

            UILogic.instance.cameraLogic.ZoomCamera(UILogic.instance.cameraLogic.zoomMax / 2, 1);
            UILogic.instance.cameraLogic.MoveCamera(TileLogic.instance.sageTile.GetPos(), 1.5f);
            LevelLogic.instance.gameStarted = true;
        }

        /// <summary>
        /// Hands off to SocialManager. On PC the button that calls this is hidden by ShowFirstMenu.
        /// </summary>
        public void ShowLeaderBoard()
        {
            InputManager.instance.uiClicked = true;
            UILogic.instance.PlaySound("click");
            SocialManager.instance.ShowLeaderBoards();
        }
        
        /// <summary>
        /// Hands off to SocialManager, just like ShowLeaderBoard. The button that calls this is
        /// hidden on PC as well.
        /// </summary>
        public void ShowAchievements()
        {
            InputManager.instance.uiClicked = true;
            UILogic.instance.PlaySound("click");
            SocialManager.instance.ShowAchievements();
        }
    }
}

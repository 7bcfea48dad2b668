/*
 * Fills in and drives the pause panel. Show writes the objective, bonus, game time and sound
 * labels from LevelLogic, TextLogic and saved settings, then transitions in. The button handlers
 * toggle sound, open the main menu, resume the game, or restart in two steps through confirmPanel.
 * The sound, save-quit and continue handlers set InputManager's uiClicked before acting.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

using Base;

namespace Game
{
    public class PausePanelLogic : BaseMonoBehaviour
    {
        public Text objectiveText;
        public Text bonusObjectiveText1;
        public Text bonusObjectiveText2;
        public Text soundButtonText;
        public Text gameTimeText;

        public GameObject confirmPanel;


        public void Show(bool show)
        {
            // Hiding the confirmation both when showing and when hiding means a restart
            // confirmation left open never comes back with the panel.
            this.confirmPanel.SetActive(false);            

            if (show)
            {
                // If none of the three game-type checks match, both objective labels keep their
                // earlier text.
                if (LevelLogic.instance.IsClassicGame())
                {
                    this.objectiveText.text = TextLogic.instance.GameMode_Objective_Classic_Main.GetText();
                    this.bonusObjectiveText1.text = TextLogic.instance.GameMode_Objective_Classic_Bonus_1.GetText();
                }
                else if (LevelLogic.instance.IsDefendGame())
                {
                    this.objectiveText.text = TextLogic.instance.GameMode_Objective_Defend_Main.GetText();
                    this.bonusObjectiveText1.text = TextLogic.instance.GameMode_Objective_Defend_Bonus_1.GetText();
                }
                else if (LevelLogic.instance.IsAttackGame())
                {
                    this.objectiveText.text = TextLogic.instance.GameMode_Objective_Attack_Main.GetText();
                    this.bonusObjectiveText1.text = TextLogic.instance.GameMode_Objective_Attack_Bonus_1.GetText();
                }

                // Every mode uses the same Classic_Bonus_2 text, with "$1" replaced by that mode's
                // bonus time from config. For example, in HARD with bonus_timeHard 300 the label
                // reads with "300" in place of "$1". A mode outside these seven cases leaves the
                // label unchanged.
                switch (LevelLogic.instance.gameMode)
                {
                    case GameMode.EASY:
                        this.bonusObjectiveText2.text = TextLogic.instance.GameMode_Objective_Classic_Bonus_2.GetText().Replace("$1", LevelLogic.instance.config.bonus_timeEasy.ToString());
                        break;

                    case GameMode.NORMAL:
                        this.bonusObjectiveText2.text = TextLogic.instance.GameMode_Objective_Classic_Bonus_2.GetText().Replace("$1", LevelLogic.instance.config.bonus_timeNormal.ToString());
                        break;

                    case GameMode.HARD:
                        this.bonusObjectiveText2.text = TextLogic.instance.GameMode_Objective_Classic_Bonus_2.GetText().Replace("$1", LevelLogic.instance.config.bonus_timeHard.ToString());
                        break;

                    case GameMode.ATTACK_NORMAL:
                        this.bonusObjectiveText2.text = TextLogic.instance.GameMode_Objective_Classic_Bonus_2.GetText().Replace("$1", LevelLogic.instance.config.bonus_timeAttackNormal.ToString());
                        break;

                    case GameMode.ATTACK_HARD:
                        this.bonusObjectiveText2.text = TextLogic.instance.GameMode_Objective_Classic_Bonus_2.GetText().Replace("$1", LevelLogic.instance.config.bonus_timeAttackHard.ToString());
                        break;

                    case GameMode.DEFEND_NORMAL:
                        this.bonusObjectiveText2.text = TextLogic.instance.GameMode_Objective_Classic_Bonus_2.GetText().Replace("$1", LevelLogic.instance.config.bonus_timeDefendNormal.ToString());
                        break;

                    case GameMode.DEFEND_HARD:
                        this.bonusObjectiveText2.text = TextLogic.instance.GameMode_Objective_Classic_Bonus_2.GetText().Replace("$1", LevelLogic.instance.config.bonus_timeDefendHard.ToString());
                        break;
                }

                // Game time is floored to whole seconds before formatting, so 125.9 seconds is
                // formatted as 125.
                this.gameTimeText.text = TextLogic.instance.PausePanel_GameTime.GetText() + BaseQuick.SecondsToTimeString(Mathf.FloorToInt(LevelLogic.instance.gameTime), false, false, true, false);

                SettingsData sd = SaveData.GetSettingsData();
                // The label follows the saved mute flag, not the sound manager's current state.
                if (sd.muteSounds)
                {
                    this.soundButtonText.text = TextLogic.instance.Settings_Sound_Off.GetText();
                }
                else
                {
                    this.soundButtonText.text = TextLogic.instance.Settings_Sound_On.GetText();
                }

                this.TransitionIn();
            }
            else
            {
                this.TransitionOut();
            }
        }

        public void SoundButton()
        {
            InputManager.instance.uiClicked = true;
            SettingsData sd = SaveData.GetSettingsData();
            // When unmuting, the master is unmuted before the click plays, so the click can be
            // heard. The muting branch plays no click at all.
            if (sd.muteSounds)
            {
                this.soundButtonText.text = TextLogic.instance.Settings_Sound_On.GetText();
                SoundManager.instance.MuteMaster(false, true);
                sd.muteSounds = false;
                SaveData.SaveSettingsData(sd);

                UILogic.instance.PlaySound("click");
            }
            else
            {
                // When muting, the flag is saved before the master is muted and the label is
                // changed.
                sd.muteSounds = true;
                SaveData.SaveSettingsData(sd);

                SoundManager.instance.MuteMaster(true, false);
                this.soundButtonText.text = TextLogic.instance.Settings_Sound_Off.GetText();
            }
        }

        public void SaveQuitButton()
        {
            InputManager.instance.uiClicked = true;

            UILogic.instance.PlaySound("click");

            this.TransitionOut();
            // This handler only transitions the pause panel out and shows the main menu panel.
            UILogic.instance.canvas.mainMenuPanel.Show(true);
        }

        public void ContinueButton()
        {
            InputManager.instance.uiClicked = true;

            UILogic.instance.PlaySound("click");
            // Resumes through LevelLogic.Pause(false, false). This handler does not hide the panel
            // itself.
            LevelLogic.instance.Pause(false, false);
        }        

        public void RestartGameButton()
        {
            // The confirmation only opens once the game has started; before that the button does
            // nothing.
            if (LevelLogic.instance.gameStarted)
            { this.confirmPanel.TransitionIn(); }           
        }

        public void RestartGameCancel()
        {
            // Closing the confirmation leaves the pause panel itself open.
            this.confirmPanel.TransitionOut();
        }

        public void RestartGameConfirm()
        {
            // Restart goes straight to LevelLogic without closing confirmPanel here. Show hides
            // the confirmation the next time the panel is shown or hidden.
            LevelLogic.instance.RestartGame();           
        }
    }
}

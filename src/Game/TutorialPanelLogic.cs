/*
 * Runs the in-game tutorial as a per-frame state machine with one step field for each game mode:
 * classic, defend and attack. Each Update asks LevelLogic which mode is active. It then calls
 * ShowPanelsClassic, ShowPanelsDefend or ShowPanelsAttack, which moves the step forward from board
 * and level state and opens the panel for that step, and then checks the keyboard. The button
 * handlers and the keyboard move dialog steps forward and then call HidePanels. HidePanels
 * transitions every panel and arrow out, makes the board interactive again and unlocks structures
 * for the classic step reached. Init has to run before the UI opens, so that all three steps start
 * at INTRO_DIALOG and no panel is left showing.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Base;

namespace Game
{
    public class TutorialPanelLogic : BaseMonoBehaviour
    {
        /// <summary>
        /// Arrow that points at a board tile. SetArrowPosition places it in screen pixels. The
        /// ROOTS step positions it once, when roots1 opens, while WATER and NUTRIENTS reposition it
        /// every frame, so it follows the tile as the camera moves.
        /// </summary>
        public GameObject tileArrow;

        // Intro panel
        [Header("TutorialIntro")]
        public GameObject introPanel;
        /// <summary>
        /// SetIntroTexts fills this text with the intro message for the current game mode, and the
        /// text is switched on together with the intro panel.
        /// </summary>
        public Text intro1Text;
        /// <summary>
        /// Activated each time the intro panel opens. In every mode, leaving the intro goes through
        /// IntroContinueButton, and the keyboard reaches the same handler.
        /// </summary>
        public GameObject introButton;

        // Roots1 panel
        [Header("TutorialRoots1")]
        public GameObject roots1Panel;
        /// <summary>
        /// Each hide button is shown only when SaveData.HasGameCompleted() returns true. The check
        /// is made when its panel opens, and the button is hidden again otherwise.
        /// </summary>
        public GameObject roots1HideButton;

        // Roots2 panel
        [Header("TutorialRoots2")]
        public GameObject roots2Panel;
        public GameObject roots2HideButton;
        /// <summary>
        /// Arrow inside the build menu. ActivateBuildArrow shows it in the roots2 and roots3
        /// sub-steps, while tileArrow is pulled away.
        /// </summary>
        public GameObject rootArrow;

        // Roots3 panel
        [Header("TutorialRoots3")]
        public GameObject roots3Panel;
        public GameObject roots3HideButton;

        // Water panel
        [Header("TutorialWater")]
        public GameObject waterPanel;
        public GameObject waterHideButton;
        /// <summary>
        /// Swaps with tileArrow each frame of the WATER step. It shows while the build menu is
        /// open, and tileArrow shows while the menu is closed.
        /// </summary>
        public GameObject waterArrow;

        // Nutrients panel
        [Header("TutorialNutrients")]
        public GameObject nutrientsPanel;
        public GameObject nutrientsHideButton;
        /// <summary>
        /// Build menu arrow for the NUTRIENTS step. It also shows with the menu closed once
        /// tutorialRoot2 is no longer EMPTY.
        /// </summary>
        public GameObject nutrientsArrow;

        // Gather
        [Header("TutorialGather")]
        public GameObject gatherPanel;
        public GameObject gatherHideButton;

        // Protector panel
        [Header("TutorialProtector")]
        public GameObject protectorDialogPanel;
        /// <summary>
        /// From the protector section on, each step pairs a dialog panel, which ContinueButton or
        /// the keyboard confirms, with an action panel. The alert object flashes when the action
        /// panel opens.
        /// </summary>
        public GameObject protectorPanel;
        public GameObject protectorAlert;

        [Header("TutorialSeeder")]
        public GameObject seederDialogPanel;
        /// <summary>
        /// Both seeder texts hold a "$1" placeholder. It is replaced with the number of seeders
        /// needed, and that number depends on difficulty.
        /// </summary>
        public Text seederDialogMessage;
        public GameObject seederPanel;
        public Text seederMessage;
        public GameObject seederAlert;

        // Barracks panel
        [Header("TutorialBarracks")]
        public GameObject barracksDialogPanel;
        public GameObject barracksPanel;
        public GameObject barracksAlert;

        // Purify panel
        [Header("TutorialPurify")]
        public GameObject purifyDialogPanel;
        public GameObject purifyPanel;
        public GameObject purifyAlert;

        // DarkSage panel
        [Header("TutorialDarkSage")]
        public GameObject darkSageDialogPanel;
        public GameObject darkSagePanel;
        public GameObject darkSageAlert;

        // Step
        [HideInInspector]
        public TutorialStepClassic stepClassic;

        /// <summary>
        /// The three step fields are hidden from the inspector, and Init resets them. Update reads
        /// only the field for the mode LevelLogic reports. HideTutorial writes stepClassic whatever
        /// the mode.
        /// </summary>
        [HideInInspector]
        public TutorialStepDefend stepDefend;

        [HideInInspector]
        public TutorialStepAttack stepAttack;

        /// <summary>
        /// You should call this before open the UI
        /// </summary>
        public void Init()
        {
            // Steps
            stepClassic = TutorialStepClassic.INTRO_DIALOG;
            // All three modes restart at INTRO_DIALOG, so the next Update of a started game opens
            // the intro panel for the active mode.
            stepDefend = TutorialStepDefend.INTRO_DIALOG;
            stepAttack = TutorialStepAttack.INTRO_DIALOG;

            // Reminder panel
            UILogic.instance.reminderPanel.Init();

            // Stops any coroutine this behaviour has running before the panels are reset for the
            // new game.
            StopAllCoroutines();

            // Hides the panels at once rather than with transitions, so the new game starts with
            // no tutorial panel or arrow visible.
            DeactivatePanels();
        }

        /// <summary>
        /// Deactivate all the panels
        /// </summary>
        private void DeactivatePanels()
        {
            // SetActive(false) takes effect at once. Unlike HidePanels, this method leaves tile
            // interaction and unlocked structures alone. Init and Show(false) use it.
            introPanel.SetActive(false);
            roots1Panel.SetActive(false);
            roots2Panel.SetActive(false);
            roots3Panel.SetActive(false);
            waterPanel.SetActive(false);
            nutrientsPanel.SetActive(false);
            gatherPanel.SetActive(false);
            protectorDialogPanel.SetActive(false);
            protectorPanel.SetActive(false);
            seederDialogPanel.SetActive(false);
            seederPanel.SetActive(false);
            barracksDialogPanel.SetActive(false);
            barracksPanel.SetActive(false);
            purifyDialogPanel.SetActive(false);
            purifyPanel.SetActive(false);
            darkSageDialogPanel.SetActive(false);
            darkSagePanel.SetActive(false);

            tileArrow.SetActive(false);
            rootArrow.SetActive(false);
            nutrientsArrow.SetActive(false);
            waterArrow.SetActive(false);

            // The reminder panel is part of the tutorial overlay, so it is hidden together with
            // the panels.
            UILogic.instance.reminderPanel.Show(false);
        }

        /// <summary>
        /// Unlocks the structures in the current game
        /// </summary>
        public void UnlockStructures()
        {
            // Only classic games unlock structures here. In defend and attack games,
            // unlockedStructures is left as it is.
            if (LevelLogic.instance.IsClassicGame())
            {
                // The >= tests compare the underlying enum values, so each unlock holds for its
                // own step and for every step declared after it in TutorialStepClassic. For
                // example, a jump from INTRO_DIALOG straight to SEEDER_DIALOG sets every flag
                // whose threshold is declared at or before SEEDER_DIALOG. Flags are only ever set
                // to true here, never cleared.
                if (stepClassic >= TutorialStepClassic.WATER)
                {
                    LevelLogic.instance.unlockedStructures.waterExtractor = true;
                }
                if (stepClassic >= TutorialStepClassic.NUTRIENTS)
                {
                    LevelLogic.instance.unlockedStructures.nutrientsExtractor = true;
                }
                if (stepClassic >= TutorialStepClassic.PROTECTOR_DIALOG)
                {
                    LevelLogic.instance.unlockedStructures.protector = true;
                }
                if (stepClassic >= TutorialStepClassic.SEEDER_DIALOG)
                {
                    LevelLogic.instance.unlockedStructures.seeders = true;
                }
            }
        }

        /// <summary>
        /// Runs every frame while this object is active. The mode checks run in order and at most
        /// one ShowPanels method runs. If no mode matches, only the keyboard is handled.
        /// </summary>
        public void Update()
        {
            // Show right panels
            if (LevelLogic.instance.IsClassicGame())
            {
                ShowPanelsClassic();
            }
            else if (LevelLogic.instance.IsDefendGame())
            {
                ShowPanelsDefend();
            }
            else if (LevelLogic.instance.IsAttackGame())
            {
                ShowPanelsAttack();
            }


            // Keyboard
            ListenKeyboard();
        }

        /// <summary>
        /// Showing only activates the object, and the step logic in later Updates opens the panels.
        /// Hiding deactivates the object and then resets the panels but keeps the step fields.
        /// Unity does not call Update on an inactive object, so the tutorial waits at its current
        /// step until Show(true).
        /// </summary>
        public void Show(bool show)
        {
            if (show)
            {
                gameObject.SetActive(true);
            }
            else
            {
                gameObject.SetActive(false);

                // Panels
                DeactivatePanels();
            }
        }

        /// <summary>
        /// Hides all the panels and arrows
        /// </summary>
        private void HidePanels()
        {
            // Transitions out every panel and arrow, whichever is showing, so each step change
            // starts from an empty overlay. The next Update opens the panel for the new step
            // through the activeSelf guards.
            introPanel.TransitionOut();
            roots1Panel.TransitionOut();
            roots2Panel.TransitionOut();
            roots3Panel.TransitionOut();
            waterPanel.TransitionOut();
            nutrientsPanel.TransitionOut();
            gatherPanel.TransitionOut();
            protectorDialogPanel.TransitionOut();
            protectorPanel.TransitionOut();
            seederDialogPanel.TransitionOut();
            seederPanel.TransitionOut();
            barracksDialogPanel.TransitionOut();
            barracksPanel.TransitionOut();
            purifyDialogPanel.TransitionOut();
            purifyPanel.TransitionOut();
            darkSageDialogPanel.TransitionOut();
            darkSagePanel.TransitionOut();

            tileArrow.TransitionOut();
            rootArrow.TransitionOut();
            nutrientsArrow.TransitionOut();
            waterArrow.TransitionOut();

            UILogic.instance.reminderPanel.Show(false);

            // Undoes the InteractiveTiles(false) calls made when step panels open, so between
            // steps the whole board accepts input again.
            TileLogic.instance.InteractiveTiles(true);

            // The step changes in ShowPanelsClassic and in the button handlers all go through this
            // method, so each new classic step applies its unlocks here. Callers must set the step
            // before they call HidePanels.
            UnlockStructures();
        }

        /// <summary>
        /// Sets the arrow
        /// </summary>
        private void SetArrowPosition(Vector3 pos)
        {
            // Converts the world position to screen pixels on each call, so the arrow follows the
            // tile only as long as the caller keeps calling this method.
            tileArrow.transform.position = Camera.main.WorldToScreenPoint(pos);

            // The transition and the animation reset run only while the arrow is hidden. Repeated
            // per-frame calls therefore only move the arrow and do not restart its animation.
            if (!tileArrow.activeSelf)
            {
                tileArrow.TransitionIn();
                // Fires the "Reset" trigger on the first Animator found on the arrow or its
                // children, each time the arrow appears.
                tileArrow.GetComponentInChildren<Animator>().SetTrigger("Reset");
            }
        }

        /// <summary>
        /// Activates the build menu arrow
        /// </summary>
        private void ActivateBuildArrow(GameObject arrow)
        {
            // Same activeSelf guard as SetArrowPosition but with no repositioning: build menu
            // arrows stay where the layout places them.
            if (!arrow.activeSelf)
            {
                arrow.TransitionIn();
                arrow.GetComponentInChildren<Animator>().SetTrigger("Reset");
            }
        }

        /// <summary>
        /// Sets the intro text for the current game mode.
        /// </summary>
        private void SetIntroTexts()
        {
            // Intro texts
            switch (LevelLogic.instance.gameMode)
            {
                // Picks one localized intro message for each game mode. A mode with no case here
                // leaves intro1Text as it was.
                case GameMode.EASY:
                    intro1Text.text = TextLogic.instance.TutorialIntro_Classic_Easy_Message_1.GetText();
                    break;
                case GameMode.NORMAL:
                    intro1Text.text = TextLogic.instance.TutorialIntro_Classic_Normal_Message_1.GetText();
                    break;
                case GameMode.HARD:
                    intro1Text.text = TextLogic.instance.TutorialIntro_Classic_Hard_Message_1.GetText();
                    break;
                case GameMode.DEFEND_NORMAL:
                    intro1Text.text = TextLogic.instance.TutorialIntro_Defend_Normal_Message_1.GetText();
                    break;
                case GameMode.DEFEND_HARD:
                    intro1Text.text = TextLogic.instance.TutorialIntro_Defend_Hard_Message_1.GetText();
                    break;
                case GameMode.ATTACK_NORMAL:
                    intro1Text.text = TextLogic.instance.TutorialIntro_Attack_Normal_Message_1.GetText();
                    break;
                case GameMode.ATTACK_HARD:
                    intro1Text.text = TextLogic.instance.TutorialIntro_Attack_Hard_Message_1.GetText();
                    break;
            }
        }

        /// <summary>
        /// Shows the panel which need to show for now
        /// </summary>
        private void ShowPanelsClassic()
        {
            // Nothing is shown or advanced until the level has started.
            if (LevelLogic.instance.gameStarted)
            {
                if (!LevelLogic.instance.hideUI)
                {
                    // What step was ended
                    if (stepClassic == TutorialStepClassic.ROOTS && TileLogic.instance.tutorialRoot.type != TileType.EMPTY)
                    {
                        // The completion checks are separate ifs, not else-ifs, and they run
                        // before the display code, so several steps can end in one frame. For
                        // example, if tutorialRoot is no longer EMPTY and tutorialWater is already
                        // a WATER_EXTRACTOR, the step goes from ROOTS to WATER to NUTRIENTS in one
                        // Update and HidePanels is called twice.
                        stepClassic = TutorialStepClassic.WATER;
                        HidePanels();
                    }
                    if (stepClassic == TutorialStepClassic.WATER && TileLogic.instance.tutorialWater.type == TileType.WATER_EXTRACTOR)
                    {
                        stepClassic = TutorialStepClassic.NUTRIENTS;
                        HidePanels();
                    }
                    if (stepClassic == TutorialStepClassic.NUTRIENTS && TileLogic.instance.tutorialNutrients.type == TileType.NUTRIENT_EXTRACTOR)
                    {
                        stepClassic = TutorialStepClassic.GATHER;
                        HidePanels();
                    }
                    // GATHER ends on level state rather than on a player action: as soon as the
                    // level's dark barracks counter is above zero.
                    if (stepClassic == TutorialStepClassic.GATHER && LevelLogic.instance.darkBarracksSpawned > 0)
                    {
                        stepClassic = TutorialStepClassic.PROTECTOR_DIALOG;
                        HidePanels();
                    }
                    // Building a protector ends this part from either the dialog step or the
                    // action step, so the player can build before confirming the dialog and skip
                    // the protector panel.
                    if ((stepClassic == TutorialStepClassic.PROTECTOR_DIALOG || stepClassic == TutorialStepClassic.PROTECTOR) && (LevelLogic.instance.constructed.protectors > 0))
                    {
                        stepClassic = TutorialStepClassic.SEEDER_DIALOG;
                        HidePanels();
                    }
                    // The seeder part ends when barracks become unlocked in unlockedStructures. No
                    // seeder count is read here.
                    if ((stepClassic == TutorialStepClassic.SEEDER_DIALOG || stepClassic == TutorialStepClassic.SEEDER) && LevelLogic.instance.unlockedStructures.barracks)
                    {
                        stepClassic = TutorialStepClassic.BARRACKS_DIALOG;
                        HidePanels();
                    }

                    // Intro
                    if (stepClassic == TutorialStepClassic.INTRO_DIALOG)
                    {
                        // The activeSelf guard runs this block only once while the intro stays up.
                        // Leaving INTRO_DIALOG goes through IntroContinueButton or HideTutorial.
                        if (!introPanel.activeSelf)
                        {
                            SetIntroTexts();

                            // Only easy difficulty zooms in to zoomMin over 1.5 and moves to the
                            // sage tile over 2. Other difficulties keep the current view.
                            if (LevelLogic.instance.IsEasyDifficulty())
                            {
                                UILogic.instance.cameraLogic.ZoomCamera(UILogic.instance.cameraLogic.zoomMin, 1.5F);
                                UILogic.instance.cameraLogic.MoveCamera(TileLogic.instance.sageTile.GetPos(), 2);
                            }

                            introPanel.TransitionIn();
                            intro1Text.gameObject.SetActive(true);
                            introButton.SetActive(true);

                            // The board stays locked while the intro is up. HidePanels unlocks it
                            // once a handler moves past the intro.
                            TileLogic.instance.InteractiveTiles(false);

                            // Build menu
                            UILogic.instance.canvas.buildMenu.Hide();
                        }

                    }
                    // Roots
                    else if (stepClassic == TutorialStepClassic.ROOTS && !UILogic.instance.canvas.buildMenu.gameObject.activeSelf)
                    {
                        // First of three ROOTS sub-steps, chosen from the build menu's state: menu
                        // closed here, menu open with no selected button next, and menu open with
                        // a button selected last. Centering and zooming run every frame of these
                        // steps, not only when the panel opens, so the camera is held in place
                        // throughout.
                        UILogic.instance.CenterCamera(true);
                        UILogic.instance.ZoomToMin(true);

                        if (!roots1Panel.activeSelf)
                        {
                            roots1Panel.TransitionIn();
                            TileLogic.instance.InteractiveTiles(false);
                            // After all tiles are locked, only the tutorial root tile accepts
                            // input, so the build menu can only be opened from that tile.
                            TileLogic.instance.tutorialRoot.interactive = true;
                            roots2Panel.TransitionOut();
                            roots3Panel.TransitionOut();

                            // Ui buildmenu
                            UILogic.instance.canvas.buildMenu.Hide();

                            // Arrow
                            SetArrowPosition(TileLogic.instance.tutorialRoot.transform.position);

                            // Check if has completed
                            roots1HideButton.SetActive(SaveData.HasGameCompleted());
                        }
                    }
                    else if (stepClassic == TutorialStepClassic.ROOTS && UILogic.instance.canvas.buildMenu.selectedButton == null)
                    {
                        UILogic.instance.CenterCamera(true);
                        UILogic.instance.ZoomToMin(true);

                        // The build menu is open with nothing selected. The tile arrow gives way
                        // to rootArrow inside the menu, and the other two root panels transition
                        // out, so one root panel shows at a time.
                        if (!roots2Panel.activeSelf)
                        {
                            roots2Panel.TransitionIn();
                            ActivateBuildArrow(rootArrow);
                            TileLogic.instance.InteractiveTiles(false);
                            roots1Panel.TransitionOut();
                            roots3Panel.TransitionOut();
                            tileArrow.TransitionOut();

                            // Check if has completed
                            roots2HideButton.SetActive(SaveData.HasGameCompleted());
                        }
                    }
                    else if (stepClassic == TutorialStepClassic.ROOTS)
                    {
                        // The build menu is open and a button is selected, so the last roots panel
                        // replaces the other two and rootArrow stays up.
                        UILogic.instance.CenterCamera(true);
                        UILogic.instance.ZoomToMin(true);

                        if (!roots3Panel.activeSelf)
                        {
                            roots3Panel.TransitionIn();
                            ActivateBuildArrow(rootArrow);
                            TileLogic.instance.InteractiveTiles(false);
                            roots1Panel.TransitionOut();
                            roots2Panel.TransitionOut();
                            tileArrow.TransitionOut();

                            // Check if has completed
                            roots3HideButton.SetActive(SaveData.HasGameCompleted());
                        }
                    }
                    // Water
                    else if (stepClassic == TutorialStepClassic.WATER)
                    {
                        // Same camera hold as ROOTS, but with one panel. Only tutorialWater
                        // accepts input once its panel opens.
                        UILogic.instance.CenterCamera(true);
                        UILogic.instance.ZoomToMin(true);

                        if (!waterPanel.activeSelf)
                        {
                            waterPanel.TransitionIn();
                            TileLogic.instance.InteractiveTiles(false);
                            TileLogic.instance.tutorialWater.interactive = true;

                            // Check if has completed
                            waterHideButton.SetActive(SaveData.HasGameCompleted());
                        }

                        // Runs every frame. While the menu is closed, tileArrow tracks the water
                        // tile. Once the menu opens, it switches to waterArrow, and it switches
                        // back if the menu closes again.
                        if (!UILogic.instance.canvas.buildMenu.gameObject.activeSelf)
                        {
                            SetArrowPosition(TileLogic.instance.tutorialWater.transform.position);
                            waterArrow.TransitionOut();
                        }
                        else
                        {
                            ActivateBuildArrow(waterArrow);
                            tileArrow.TransitionOut();
                        }
                    }
                    // Nutrients
                    else if (stepClassic == TutorialStepClassic.NUTRIENTS)
                    {
                        UILogic.instance.CenterCamera(true);
                        UILogic.instance.ZoomToMin(true);

                        if (!nutrientsPanel.activeSelf)
                        {
                            nutrientsPanel.TransitionIn();
                            TileLogic.instance.InteractiveTiles(false);
                            TileLogic.instance.tutorialNutrients.interactive = true;

                            // Check if has completed
                            nutrientsHideButton.SetActive(SaveData.HasGameCompleted());
                        }

                        // Need to make the root first
                        if (!UILogic.instance.canvas.buildMenu.gameObject.activeSelf && TileLogic.instance.tutorialRoot2.type == TileType.EMPTY)
                        {
                            // tileArrow points at the nutrients tile only while the menu is closed
                            // and tutorialRoot2 is still EMPTY. Once tutorialRoot2 holds anything,
                            // the menu arrow shows even with the menu closed.
                            SetArrowPosition(TileLogic.instance.tutorialNutrients.transform.position);
                            nutrientsArrow.TransitionOut();
                        }
                        else
                        {
                            ActivateBuildArrow(nutrientsArrow);
                            tileArrow.TransitionOut();
                        }
                    }
                    // Gather
                    else if (stepClassic == TutorialStepClassic.GATHER)
                    {
                        // No tile is locked or unlocked here, so the board keeps the full
                        // interaction that the last HidePanels gave it.
                        if (!gatherPanel.activeSelf)
                        {
                            // A smaller orthographicSize means the camera is closer. For example,
                            // with zoomMax 20 the threshold is 10: a size of 6 zooms out to 10 and
                            // hides the build menu, while a size of 12 is left alone.
                            if (UILogic.instance.cameraLogic.cam.orthographicSize < UILogic.instance.cameraLogic.zoomMax / 2)
                            {
                                UILogic.instance.cameraLogic.ZoomCamera(UILogic.instance.cameraLogic.zoomMax / 2, UILogic.instance.config.interactiveSpeedZoom);
                                UILogic.instance.canvas.buildMenu.Hide();
                            }

                            gatherPanel.TransitionIn();

                            // Check if has completed
                            gatherHideButton.SetActive(SaveData.HasGameCompleted());
                        }
                    }
                    // Protector
                    else if (stepClassic == TutorialStepClassic.PROTECTOR_DIALOG)
                    {
                        if (!protectorDialogPanel.activeSelf)
                        {
                            // This assumes a DarkBarracks exists. GATHER only advances once
                            // darkBarracksSpawned is above zero. If none is found,
                            // FindObjectOfType returns null and .gameObject throws.
                            GameObject go = FindObjectOfType<DarkBarracks>().gameObject;
                            if (UILogic.instance.cameraLogic.cam.orthographicSize < UILogic.instance.cameraLogic.zoomMax / 2)
                            {
                                UILogic.instance.cameraLogic.ZoomCamera(UILogic.instance.cameraLogic.zoomMax / 2, UILogic.instance.config.interactiveSpeedZoom);
                            }
                            // Moves the camera onto the first DarkBarracks found at
                            // interactiveSpeed, after any zoom-out, so the player sees the spawned
                            // enemy while the dialog is up.
                            UILogic.instance.cameraLogic.MoveCamera(go.transform.position, UILogic.instance.config.interactiveSpeed);
                            protectorDialogPanel.TransitionIn();

                            // The reminder panel shows together with the protector dialog and
                            // action panels. HidePanels hides it again on the next step change.
                            UILogic.instance.reminderPanel.Show(true);

                            // Build menu
                            UILogic.instance.canvas.buildMenu.Hide();
                        }
                    }
                    else if (stepClassic == TutorialStepClassic.PROTECTOR)
                    {
                        if (!protectorPanel.activeSelf)
                        {
                            protectorPanel.TransitionIn();

                            // Any running effect is stopped before restarting, so repeated
                            // openings do not stack flashes. The alert flashes 3 times, 1.5
                            // seconds each, and then fades out.
                            if (protectorAlert.GetComponent<BaseSimpleEffectsUI>() != null)
                            {
                                protectorAlert.GetComponent<BaseSimpleEffectsUI>().Stop();
                            }

                            protectorAlert.SetActive(true);

                            BaseSimpleEffectsUI.StartEffect(protectorAlert, BaseSimpleEffectsUI.EffectUIType.flash, 3, 1.5f, () =>
                            {
                                protectorAlert.TransitionOut();
                            });

                            UILogic.instance.reminderPanel.Show(true);
                        }
                    }
                    // Seeder
                    else if (stepClassic == TutorialStepClassic.SEEDER_DIALOG)
                    {
                        if (!seederDialogPanel.activeSelf)
                        {
                            // Easy games use barracks_seedersNeededEasy and other difficulties use
                            // barracks_seedersNeeded. For example, a value of 4 turns every "$1"
                            // in the dialog text into "4".
                            int seedersNeeded = LevelLogic.instance.IsEasyDifficulty() ? LevelLogic.instance.config.barracks_seedersNeededEasy : LevelLogic.instance.config.barracks_seedersNeeded;
                            seederDialogMessage.text = TextLogic.instance.TutorialSeeder_Dialog_Message.GetText().Replace("$1", seedersNeeded.ToString());

                            seederDialogPanel.TransitionIn();
                            UILogic.instance.reminderPanel.Show(true);
                        }
                    }
                    else if (stepClassic == TutorialStepClassic.SEEDER)
                    {
                        if (!seederPanel.activeSelf)
                        {
                            // Worked out again the same way as for the dialog, because the action
                            // panel has its own message with the same placeholder.
                            int seedersNeeded = LevelLogic.instance.IsEasyDifficulty() ? LevelLogic.instance.config.barracks_seedersNeededEasy : LevelLogic.instance.config.barracks_seedersNeeded;
                            seederMessage.text = TextLogic.instance.TutorialSeeder_Message.GetText().Replace("$1", seedersNeeded.ToString());

                            seederPanel.TransitionIn();

                            // The same stop, show and three-flash sequence as the protector alert.
                            if (seederAlert.GetComponent<BaseSimpleEffectsUI>() != null)
                            {
                                seederAlert.GetComponent<BaseSimpleEffectsUI>().Stop();
                            }

                            seederAlert.SetActive(true);

                            BaseSimpleEffectsUI.StartEffect(seederAlert, BaseSimpleEffectsUI.EffectUIType.flash, 3, 1.5f, () =>
                            {
                                seederAlert.TransitionOut();
                            });

                            UILogic.instance.reminderPanel.Show(true);
                        }
                    }
                    // Barracks
                    else if (stepClassic == TutorialStepClassic.BARRACKS_DIALOG)
                    {
                        // Unlike the protector and seeder dialogs, the barracks dialog does not
                        // show the reminder panel.
                        if (!barracksDialogPanel.activeSelf)
                        {
                            barracksDialogPanel.TransitionIn();
                        }
                    }
                    else if (stepClassic == TutorialStepClassic.BARRACKS)
                    {
                        // No completion check in this method moves past BARRACKS, which is also
                        // the step the hideUI branch below forces.
                        if (!barracksPanel.activeSelf)
                        {
                            barracksPanel.TransitionIn();

                            if (barracksAlert.GetComponent<BaseSimpleEffectsUI>() != null)
                            {
                                barracksAlert.GetComponent<BaseSimpleEffectsUI>().Stop();
                            }

                            barracksAlert.SetActive(true);

                            BaseSimpleEffectsUI.StartEffect(barracksAlert, BaseSimpleEffectsUI.EffectUIType.flash, 3, 1.5f, () =>
                            {
                                barracksAlert.TransitionOut();
                            });
                        }
                    }
                }
                else // hide all panels
                {
                    // While hideUI is set, every started frame forces the last classic step,
                    // transitions everything out and unpauses the game.
                    stepClassic = TutorialStepClassic.BARRACKS;
                    HidePanels();

                    // Unpause the game
                    LevelLogic.instance.Pause(false, false);
                }
            }
        }

        /// <summary>
        /// Shows the panel which need to show for now
        /// </summary>
        private void ShowPanelsDefend()
        {
            // Defend mode has no completion checks: its step moves only through
            // IntroContinueButton, ContinueButton, the keyboard and the hideUI branch.
            if (LevelLogic.instance.gameStarted)
            {
                if (!LevelLogic.instance.hideUI)
                {
                    // Intro
                    if (stepDefend == TutorialStepDefend.INTRO_DIALOG)
                    {
                        // Intro texts
                        SetIntroTexts();

                        // In defend and attack modes the intro text is set every frame, before the
                        // activeSelf guard, while classic sets it only when the panel opens.
                        if (!introPanel.activeSelf)
                        {
                            introPanel.TransitionIn();
                            intro1Text.gameObject.SetActive(true);
                            introButton.SetActive(true);
                            TileLogic.instance.InteractiveTiles(false);

                            // Build menu
                            UILogic.instance.canvas.buildMenu.Hide();
                        }
                    }
                    // Purify
                    else if (stepDefend == TutorialStepDefend.PURIFY_DIALOG)
                    {
                        // The purify dialog opens together with the reminder panel. ContinueButton
                        // or the keyboard moves it on to PURIFY.
                        if (!purifyDialogPanel.activeSelf)
                        {
                            purifyDialogPanel.TransitionIn();

                            UILogic.instance.reminderPanel.Show(true);
                        }
                    }
                    else if (stepDefend == TutorialStepDefend.PURIFY)
                    {
                        if (!purifyPanel.activeSelf)
                        {
                            purifyPanel.TransitionIn();

                            // The same stop, show and three-flash sequence as the protector alert.
                            if (purifyAlert.GetComponent<BaseSimpleEffectsUI>() != null)
                            {
                                purifyAlert.GetComponent<BaseSimpleEffectsUI>().Stop();
                            }

                            purifyAlert.SetActive(true);

                            BaseSimpleEffectsUI.StartEffect(purifyAlert, BaseSimpleEffectsUI.EffectUIType.flash, 3, 1.5f, () =>
                            {
                                purifyAlert.TransitionOut();
                            });

                            UILogic.instance.reminderPanel.Show(true);
                        }
                    }
                }
                else // hide all panels
                {
                    // While hideUI is set, defend jumps to PURIFY, hides everything and unpauses,
                    // every started frame.
                    stepDefend = TutorialStepDefend.PURIFY;
                    HidePanels();

                    // Unpause the game
                    LevelLogic.instance.Pause(false, false);
                }
            }
        }

        /// <summary>
        /// Shows the panel which need to show for now
        /// </summary>
        private void ShowPanelsAttack()
        {
            // Same structure as defend: the intro, then the DARK_SAGE dialog, then the DARK_SAGE
            // action panel. No completion checks read board state.
            if (LevelLogic.instance.gameStarted)
            {
                if (!LevelLogic.instance.hideUI)
                {
                    // Intro
                    if (stepAttack == TutorialStepAttack.INTRO_DIALOG)
                    {
                        SetIntroTexts();

                        if (!introPanel.activeSelf)
                        {
                            introPanel.TransitionIn();
                            intro1Text.gameObject.SetActive(true);
                            introButton.SetActive(true);
                            TileLogic.instance.InteractiveTiles(false);

                            // Build menu
                            UILogic.instance.canvas.buildMenu.Hide();
                        }
                    }
                    // Dark Sage
                    else if (stepAttack == TutorialStepAttack.DARK_SAGE_DIALOG)
                    {
                        if (!darkSageDialogPanel.activeSelf)
                        {
                            // Unlike the purify dialog, this dialog does not show the reminder
                            // panel.
                            darkSageDialogPanel.TransitionIn();
                        }
                    }
                    else if (stepAttack == TutorialStepAttack.DARK_SAGE)
                    {
                        if (!darkSagePanel.activeSelf)
                        {
                            darkSagePanel.TransitionIn();

                            // The same stop, show and three-flash sequence as the protector alert,
                            // without the reminder panel.
                            if (darkSageAlert.GetComponent<BaseSimpleEffectsUI>() != null)
                            {
                                darkSageAlert.GetComponent<BaseSimpleEffectsUI>().Stop();
                            }

                            darkSageAlert.SetActive(true);

                            BaseSimpleEffectsUI.StartEffect(darkSageAlert, BaseSimpleEffectsUI.EffectUIType.flash, 3, 1.5f, () =>
                            {
                                darkSageAlert.TransitionOut();
                            });
                        }
                    }
                }
                else // hide all panels
                {
                    // While hideUI is set, attack jumps to DARK_SAGE, hides everything and
                    // unpauses, every started frame.
                    stepAttack = TutorialStepAttack.DARK_SAGE;
                    HidePanels();

                    // Unpause the game
                    LevelLogic.instance.Pause(false, false);
                }
            }
        }

        /// <summary>
        /// Leaves the intro. Classic easy goes to ROOTS for the resource steps. Classic at other
        /// difficulties skips to SEEDER_DIALOG. Defend goes to PURIFY_DIALOG and attack goes to
        /// DARK_SAGE_DIALOG.
        /// </summary>
        public void IntroContinueButton()
        {
            // Every handler here, and the keyboard path that closes the build menu, sets this
            // InputManager flag before it does anything else.
            InputManager.instance.uiClicked = true;

            UILogic.instance.PlaySound("click");

            // Return
            if (LevelLogic.instance.IsClassicGame()) 
            {
                if (LevelLogic.instance.IsEasyDifficulty())
                {
                    stepClassic = TutorialStepClassic.ROOTS;
                }
                else
                {
                    // Skipping from INTRO_DIALOG to SEEDER_DIALOG lets the HidePanels call below
                    // unlock, in one go, every structure whose UnlockStructures threshold is at or
                    // before SEEDER_DIALOG.
                    stepClassic = TutorialStepClassic.SEEDER_DIALOG;

                    // Zooms out to half of zoomMax only if the camera is closer than that, the
                    // same threshold as in the GATHER and protector branches.
                    if (UILogic.instance.cameraLogic.cam.orthographicSize < UILogic.instance.cameraLogic.zoomMax / 2)
                    {
                        UILogic.instance.cameraLogic.ZoomCamera(UILogic.instance.cameraLogic.zoomMax / 2, UILogic.instance.config.interactiveSpeedZoom);
                        UILogic.instance.canvas.buildMenu.Hide();
                    }
                }
            }
            else if(LevelLogic.instance.IsDefendGame())
            {
                stepDefend = TutorialStepDefend.PURIFY_DIALOG;

                if (UILogic.instance.cameraLogic.cam.orthographicSize < UILogic.instance.cameraLogic.zoomMax / 2)
                {
                    UILogic.instance.cameraLogic.ZoomCamera(UILogic.instance.cameraLogic.zoomMax / 2, UILogic.instance.config.interactiveSpeedZoom);
                    UILogic.instance.canvas.buildMenu.Hide();
                }
            }
            else if (LevelLogic.instance.IsAttackGame())
            {
                stepAttack = TutorialStepAttack.DARK_SAGE_DIALOG;

                if (UILogic.instance.cameraLogic.cam.orthographicSize < UILogic.instance.cameraLogic.zoomMax / 2)
                {
                    UILogic.instance.cameraLogic.ZoomCamera(UILogic.instance.cameraLogic.zoomMax / 2, UILogic.instance.config.interactiveSpeedZoom);
                    UILogic.instance.canvas.buildMenu.Hide();
                }
            }

            // HidePanels runs after the step is set, so UnlockStructures sees the new step. The
            // game is then unpaused, which is the only unpause among the continue handlers.
            HidePanels();

            // Unpause the game
            LevelLogic.instance.Pause(false, false);
        }

        /// <summary>
        /// Confirms a dialog. Classic moves only from the three dialog steps to their action steps
        /// and leaves any other step as it is. Defend always sets PURIFY and attack always sets
        /// DARK_SAGE, whatever the current step. HidePanels runs in every case. Unlike
        /// IntroContinueButton, this handler does not unpause.
        /// </summary>
        public void ContinueButton()
        {
            InputManager.instance.uiClicked = true;

            UILogic.instance.PlaySound("click");

            // Return
            if (LevelLogic.instance.IsClassicGame())
            {
                if (stepClassic == TutorialStepClassic.PROTECTOR_DIALOG)
                {
                    stepClassic = TutorialStepClassic.PROTECTOR;
                }
                else if (stepClassic == TutorialStepClassic.SEEDER_DIALOG)
                {
                    stepClassic = TutorialStepClassic.SEEDER;
                }
                else if (stepClassic == TutorialStepClassic.BARRACKS_DIALOG)
                {
                    stepClassic = TutorialStepClassic.BARRACKS;
                }
            }
            else if (LevelLogic.instance.IsDefendGame())
            {
                stepDefend = TutorialStepDefend.PURIFY;
            }
            else if (LevelLogic.instance.IsAttackGame())
            {
                stepAttack = TutorialStepAttack.DARK_SAGE;
            }

            HidePanels();
        }

        /// <summary>
        /// Skips the classic tutorial to SEEDER_DIALOG from whatever step it is at, and unpauses
        /// only when that step was the intro.
        /// </summary>
        public void HideTutorial()
        {
            InputManager.instance.uiClicked = true;

            UILogic.instance.PlaySound("click");

            // Hiding the panels
            bool introStep = (stepClassic == TutorialStepClassic.INTRO_DIALOG);
            // introStep is captured before stepClassic is overwritten below. For the three
            // resource steps, which hold the camera close, the view zooms out to half of zoomMax
            // first, with the same threshold as elsewhere.
            if (stepClassic == TutorialStepClassic.ROOTS || stepClassic == TutorialStepClassic.WATER || stepClassic == TutorialStepClassic.NUTRIENTS)
            {
                // Zoom back
                if (UILogic.instance.cameraLogic.cam.orthographicSize < UILogic.instance.cameraLogic.zoomMax / 2)
                {
                    UILogic.instance.canvas.buildMenu.Hide();
                    UILogic.instance.cameraLogic.ZoomCamera(UILogic.instance.cameraLogic.zoomMax / 2, UILogic.instance.config.interactiveSpeedZoom);
                }
            }
            // Written in every game mode. In defend and attack it changes only stepClassic, which
            // those modes' ShowPanels methods do not read, and UnlockStructures ignores
            // non-classic games.
            stepClassic = TutorialStepClassic.SEEDER_DIALOG;
            HidePanels();

            // Unpause the game
            if (introStep)
            {
                LevelLogic.instance.Pause(false, false);
            }
        }

        /// <summary>
        /// Listen keyboard events
        /// </summary>
        private void ListenKeyboard()
        {
            // Return, Escape and Space all act the same. They close the build menu if it is open.
            // Otherwise they confirm the one tutorial dialog that is visible and matches the
            // current step, and if there is none they open the pause panel.
            if (LevelLogic.instance.gameStarted)
            {
                if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Space))
                {
                    // Close construct panel
                    if (UILogic.instance.canvas.buildMenu.gameObject.activeSelf)
                    {
                        InputManager.instance.uiClicked = true;
                        UILogic.instance.PlaySound("click");
                        UILogic.instance.canvas.buildMenu.Hide();
                    }
                    else // Other clicks, the same as buttons' clicks
                    {
                        if (LevelLogic.instance.IsClassicGame())
                        {
                            // Each check needs the panel to be active and the step to match. The
                            // return stops the same key press from also reaching the pause code
                            // below.
                            if (introPanel.activeSelf)
                            {
                                if (stepClassic == TutorialStepClassic.INTRO_DIALOG)
                                {
                                    IntroContinueButton();
                                    return;
                                }
                            }
                            if (protectorDialogPanel.activeSelf)
                            {
                                if (stepClassic == TutorialStepClassic.PROTECTOR_DIALOG)
                                {
                                    ContinueButton();
                                    return;
                                }
                            }
                            if (seederDialogPanel.activeSelf)
                            {
                                if (stepClassic == TutorialStepClassic.SEEDER_DIALOG)
                                {
                                    ContinueButton();
                                    return;
                                }
                            }
                            if (barracksDialogPanel.activeSelf)
                            {
                                if (stepClassic == TutorialStepClassic.BARRACKS_DIALOG)
                                {
                                    ContinueButton();
                                    return;
                                }
                            }
                        }
                        // Same routing for defend: the intro goes to IntroContinueButton and the
                        // purify dialog goes to ContinueButton.
                        if (LevelLogic.instance.IsDefendGame())
                        {
                            if (introPanel.activeSelf)
                            {
                                if (stepDefend == TutorialStepDefend.INTRO_DIALOG)
                                {
                                    IntroContinueButton();
                                    return;
                                }
                            }
                            if (purifyDialogPanel.activeSelf)
                            {
                                if (stepDefend == TutorialStepDefend.PURIFY_DIALOG)
                                {
                                    ContinueButton();
                                    return;
                                }
                            }
                        }
                        // Same routing for attack: the intro goes to IntroContinueButton and the
                        // dark sage dialog goes to ContinueButton.
                        if (LevelLogic.instance.IsAttackGame())
                        {
                            if (introPanel.activeSelf)
                            {
                                if (stepAttack == TutorialStepAttack.INTRO_DIALOG)
                                {
                                    IntroContinueButton();
                                    return;
                                }
                            }
                            if (darkSageDialogPanel.activeSelf)
                            {
                                if (stepAttack == TutorialStepAttack.DARK_SAGE_DIALOG)
                                {
                                    ContinueButton();
                                    return;
                                }
                            }
                        }

                        // Pause
                        if (!UILogic.instance.canvas.pausePanel.gameObject.activeSelf && !StateManager.instance.paused)
                        {
                            // Reached only when no dialog took the key. The game pauses with the
                            // pause panel unless the panel is already open or StateManager already
                            // reports a pause.
                            InputManager.instance.uiClicked = true;

                            UILogic.instance.PlaySound("click");

                            // Pause panel
                            LevelLogic.instance.Pause(true, true);
                        }
                    }
                }
            }
        }
    }
}

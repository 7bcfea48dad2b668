/*
 * Walks the tutorial of each game type by driving the game with Play commands and checking the
 * step enums in TutorialPanelLogic, the unlocked structures and the shown texts. Classic is played
 * through the protector and seeder steps, the Defend and Attack intros through their dialogs, and
 * the skip button is checked before and after Easy counts as completed. Play.Give is called before
 * each extra build, and Play.EmptyNextToNetwork picks the tile to tap.
 */
using System.Linq;
using UnityEngine;
using Game;
using Xunit;

namespace Tests
{
    public class TutorialTests
    {
        /// <summary>
        /// Read through UILogic.instance.canvas on each access, so it follows whichever canvas is
        /// in use.
        /// </summary>
        static TutorialPanelLogic Tutorial => UILogic.instance.canvas.tutorialPanel;
        static UnlockedStructures Unlocked => LevelLogic.instance.unlockedStructures;

        [Fact]
        public void DarkBarracksTurnGatherIntoTheProtectorStepsAndAProtectorOpensTheSeederDialog()
        {
            Play.Boot();
            Play.StartGame();
            TileLogic tiles = TileLogic.instance;
            Play.Do("press IntroContinue", "wait 1");
            Play.Tap(tiles.tutorialRoot);
            Play.Do("press Roots", "wait 0.5");
            Play.Tap(tiles.tutorialWater);
            Play.Do("press Water", "wait 0.5");
            Play.Tap(tiles.tutorialNutrients);
            Play.Do("press Nutrients", "wait 3");
            Assert.Equal(TutorialStepClassic.GATHER, Tutorial.stepClassic);
            // Four more roots are built, but the step stays GATHER, so building alone does not
            // advance it.
            for (int i = 0; i < 4; i++)
            {
                Play.Give(50);
                Play.Tap(Play.EmptyNextToNetwork());
                Play.Do("press Roots", "wait 0.5");
            }
            Assert.Equal(TutorialStepClassic.GATHER, Tutorial.stepClassic);

            // Moving spawnTime to half a second before the first arrival makes a dark barracks
            // arrive during the next one-second wait.
            LevelLogic.instance.spawnTime = LevelLogic.instance.arriveList[0] - 0.5f;
            string shown = Play.Do("wait 1", "look");

            Assert.Equal(TutorialStepClassic.PROTECTOR_DIALOG, Tutorial.stepClassic);
            Vector3 barracks = Object.FindObjectOfType<DarkBarracks>().transform.position;
            // The camera is moved to within one unit of the barracks that arrived.
            Assert.InRange(Vector2.Distance(Camera.main.transform.position, barracks), 0, 1);
            Assert.True(Unlocked.protector);
            Assert.False(Unlocked.seeders);
            Assert.Contains("Dark barracks have arrived! Protectors defend your land.", shown);
            Assert.Contains("[ProtectorContinue]", shown);

            shown = Play.Do("press ProtectorContinue", "wait 1", "look");

            Assert.Equal(TutorialStepClassic.PROTECTOR, Tutorial.stepClassic);
            Assert.Contains("Build a protector near the dark barracks.", shown);
            Assert.DoesNotContain("[ProtectorContinue]", shown);
            Assert.True(Tutorial.protectorAlert.activeSelf);

            Play.Give(50);
            Play.Tap(Play.EmptyNextToNetwork());
            shown = Play.Do("press Protector", "wait 1", "look");

            Assert.Equal(1, LevelLogic.instance.constructed.protectors);
            Assert.Equal(TutorialStepClassic.SEEDER_DIALOG, Tutorial.stepClassic);
            Assert.True(Unlocked.seeders);
            Assert.Contains("Build " + LevelLogic.instance.config.barracks_seedersNeededEasy + " seeders to unlock the barracks.", shown);

            // With the seeder dialog open, the first Return closes the build menu that the tap
            // opened but keeps the dialog. Only the second Return advances to SEEDER.
            Play.Tap(Play.EmptyNextToNetwork());
            Play.Do("key Return", "wait 0.5");
            Assert.False(UILogic.instance.canvas.buildMenu.gameObject.activeSelf);
            Assert.Equal(TutorialStepClassic.SEEDER_DIALOG, Tutorial.stepClassic);
            shown = Play.Do("key Return", "wait 1", "look");
            Assert.Equal(TutorialStepClassic.SEEDER, Tutorial.stepClassic);
            Assert.Contains("Seeders built: " + LevelLogic.instance.config.barracks_seedersNeededEasy + " needed for the barracks.", shown);
        }

        [Fact]
        public void DefendAndAttackIntrosLeadThroughTheirDialogsToPurifyAndDarkSage()
        {
            Play.Boot(developer: true);
            Play.Do("key F5", "key F6");
            string shown = Play.StartGame("Defend", "Normal") + Play.Do("look");
            Assert.Equal(TutorialStepDefend.INTRO_DIALOG, Tutorial.stepDefend);
            Assert.Contains("Darkness covers the corners. Build protectors on purify spots to clear it.", shown);

            shown = Play.Do("press IntroContinue", "wait 1", "look");
            Assert.Equal(TutorialStepDefend.PURIFY_DIALOG, Tutorial.stepDefend);
            Assert.Contains("Purifiers clear the darkness around them.", shown);
            Assert.Contains("[PurifyContinue]", shown);
            // Unlike a pause, the Purify dialog leaves the game running.
            Assert.False(StateManager.instance.paused);

            shown = Play.Do("press PurifyContinue", "wait 1", "look");
            Assert.Equal(TutorialStepDefend.PURIFY, Tutorial.stepDefend);
            Assert.Contains("Build a protector on a purify tile to make a purifier.", shown);
            Assert.DoesNotContain("[PurifyContinue]", shown);

            // Abandons the Defend game for Attack Normal, and wait 6 covers the start before the
            // intro is read.
            shown = Play.Do("key P", "press SaveQuit", "press NewGame", "press Yes", "press Attack", "press Normal", "press Play", "wait 6", "look");
            Assert.Equal(TutorialStepAttack.INTRO_DIALOG, Tutorial.stepAttack);
            Assert.Contains("The dark sage rules the centre. Build seeders to open the paths.", shown);

            shown = Play.Do("press IntroContinue", "wait 1", "look");
            Assert.Equal(TutorialStepAttack.DARK_SAGE_DIALOG, Tutorial.stepAttack);
            Assert.Contains("Find and destroy the dark sage.", shown);
            Assert.Contains("[DarkSageContinue]", shown);

            shown = Play.Do("press DarkSageContinue", "wait 1", "look");
            Assert.Equal(TutorialStepAttack.DARK_SAGE, Tutorial.stepAttack);
            Assert.Contains("Reach the dark sage with your soldiers.", shown);
        }

        [Fact]
        public void SkipTutorialIsOfferedOnlyOnceEasyIsCompletedAndJumpsToTheSeederDialog()
        {
            Play.Boot();
            Play.StartGame();
            // Without key F5 the skip button is missing from the first roots step.
            Assert.DoesNotContain("[HideRoots1]", Play.Do("press IntroContinue", "wait 1", "look"));
            Assert.False(Tutorial.roots1HideButton.activeSelf);

            Play.Boot(developer: true);
            Play.Do("key F5");
            Play.StartGame();
            Assert.Contains("[HideRoots1]", Play.Do("press IntroContinue", "wait 1", "look"));

            string shown = Play.Do("press HideRoots1", "wait 1", "look");

            // Skipping jumps straight to SEEDER_DIALOG and unlocks everything the skipped steps
            // would. Barracks stay locked because they still need the seeders.
            Assert.Equal(TutorialStepClassic.SEEDER_DIALOG, Tutorial.stepClassic);
            Assert.True(Unlocked.waterExtractor && Unlocked.nutrientsExtractor && Unlocked.protector && Unlocked.seeders);
            Assert.False(Unlocked.barracks);
            Assert.DoesNotContain("[HideRoots1]", shown);
            Assert.Contains("Build " + LevelLogic.instance.config.barracks_seedersNeededEasy + " seeders to unlock the barracks.", shown);
        }
    }
}

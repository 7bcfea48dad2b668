/*
 * Drives a fresh Level scene through Play's typed commands and checks how the game flags trouble:
 * edge markers on the notification panel, damage arrows under the tile grid, the alert sound, the
 * dark barracks countdown and trail, and the tutorial reminder arrows. Each test boots first,
 * either to a classic easy game with seven structures or to a developer game with one root built,
 * then changes game state directly (TakeDamage, spawnTime) and advances game time with wait
 * commands before asserting. Level, Canvas and Reminder read singletons that exist only after a
 * boot.
 */
using System;
using System.Linq;
using UnityEngine;
using Game;
using Xunit;

namespace Tests
{
    public class AlertTests
    {
        static LevelLogic Level => LevelLogic.instance;
        static CanvasLogic Canvas => UILogic.instance.canvas;
        static ReminderLogic Reminder => UILogic.instance.reminderPanel;

        /// <summary>
        /// Taps the tile by its grid coordinates, presses the build button, then lets the given
        /// game seconds pass before the next command.
        /// </summary>
        static void Build(Tile t, string button, float wait = 0.5f)
        {
            Play.Do("tap " + t.posX + " " + t.posY, "press " + button, "wait " + wait);
        }

        /// <summary>
        /// Play.EmptyNextToNetwork picks the nearest free tile to the sage, with ties broken by x
        /// and then y, so repeated calls fill tiles in a fixed order.
        /// </summary>
        static void BuildRootsNearSage()
        {
            Build(Play.EmptyNextToNetwork(), "Roots");
        }

        /// <summary>A classic easy game at its gather step with 7 counted structures.</summary>
        static void ClassicEasyWithSeven()
        {
            Play.Boot();
            Play.StartGame();
            Play.Do("press IntroContinue", "wait 1");
            TileLogic tiles = TileLogic.instance;
            Build(tiles.tutorialRoot, "Roots");
            Build(tiles.tutorialWater, "Water");
            Build(tiles.tutorialNutrients, "Nutrients", 3);
            // The countdown test expects one more such root to make the eighth counted structure.
            for (int i = 0; i < 3; i++)
                BuildRootsNearSage();
        }

        /// <summary>Game seconds until the condition holds, or NaN.</summary>
        static float Until(Func<bool> condition, float seconds)
        {
            // Checks the condition before each 0.01-second wait, so a condition that already holds
            // returns 0. Unlike Play.Until, it returns the elapsed time, which lets tests measure
            // intervals.
            for (float start = Time.time; Time.time - start < seconds; Play.Do("wait 0.01"))
            {
                if (condition())
                    return Time.time - start;
            }
            // NaN is the timeout signal; callers assert float.IsNaN is false.
            return float.NaN;
        }

        static Transform[] DamageArrows()
        {
            // Inactive children are included, so the count covers every arrow object whose name
            // starts with the prefix.
            return TileLogic.instance.GetComponentsInChildren<Transform>(true).Where(t => t.name.StartsWith("DamageArrow")).ToArray();
        }

        static Tile FreePlayRoot()
        {
            Play.Boot(developer: true);
            Play.Do("key F5");
            Play.StartGame();
            Play.Do("press IntroContinue", "press HideRoots1", "wait 1", "press SeederContinue", "wait 1");
            Build(TileLogic.instance.tutorialRoot, "Roots");
            return TileLogic.instance.tutorialRoot;
        }

        [Fact]
        public void ADamagedStructureOffScreenGetsAnEdgeMarkerAnArrowAndTheAlertSoundForStayDamageNotification()
        {
            Tile root = FreePlayRoot();
            // Holding D for three seconds must leave the root off camera, which the next line
            // checks; the edge marker is expected only then.
            Play.Do("down D", "wait 3", "up D");
            Assert.False(Utility.InCamera(root.transform.position));

            root.TakeDamage(0.5f);

            // Single fails on zero markers as well as on several.
            AlertMarker marker = Canvas.notificationPanel.GetComponentsInChildren<AlertMarker>().Single();
            Assert.True(marker.image.enabled);
            Assert.True(((RectTransform)marker.transform).anchoredPosition.x < 0);
            // The Vector2 casts drop z. Assert.Equal uses the exact Equals, not the tolerant ==.
            Assert.Equal((Vector2)root.transform.position, (Vector2)DamageArrows().Single().position);
            Assert.Same(UILogic.instance.alertSound, Level.GetComponent<AudioSource>().lastPlayed);
            // The marker must still exist 0.3 s before stayDamageNotification and be gone 0.3 s
            // after it.
            Play.Do("wait " + (UILogic.instance.config.stayDamageNotification - 0.3f));
            Assert.True(marker != null);
            Play.Do("wait 0.6");
            Assert.True(marker == null);
        }

        [Fact]
        public void AnOnScreenHitGetsOnlyTheArrowAndFurtherHitsAlertOnlyAfterWaitDamageNotification()
        {
            Tile root = FreePlayRoot();
            float wait = UILogic.instance.config.waitDamageNotification;

            // With waitDamageNotification at 5, hits land at 0, 4.5 and 5.5 s. Only the first and
            // third add an arrow, and none adds a marker because the root is on screen.
            root.TakeDamage(0.1f);
            Play.Do("wait " + (wait - 0.5f));
            root.TakeDamage(0.1f);
            Assert.Empty(Canvas.notificationPanel.GetComponentsInChildren<AlertMarker>());
            Assert.Single(DamageArrows());

            Play.Do("wait 1");
            root.TakeDamage(0.1f);
            Assert.Equal(2, DamageArrows().Length);
        }

        [Fact]
        public void InClassicEasyTheCountdownStartsAtEightStructuresAndTheArrivalSendsATrailToTheSageAndACountedMarker()
        {
            ClassicEasyWithSeven();
            Play.Do("wait 2");
            // Seven structures are not enough: spawnTime stays 0 and the look output shows no
            // countdown.
            Assert.Equal(0, Level.spawnTime);
            Assert.DoesNotContain("Next dark barracks", Play.Do("look"));

            BuildRootsNearSage();
            Play.Do("wait 2");
            Assert.Contains("Next dark barracks", Play.Do("look"));
            // The panel shows the fraction of the first arrival time, compared to two decimals;
            // spawnTime 2.5 of 50 gives 0.05.
            Assert.Equal(Level.spawnTime / Level.arriveList[0], Canvas.spawnPanel.spawnTime.percent, 2);
            Assert.True(Level.spawnTime > 2);

            // Setting spawnTime 0.05 short of the arrival makes the following 0.1 s wait cross it.
            Level.spawnTime = Level.arriveList[0] - 0.05f;
            Play.Do("wait 0.1");
            Tile db = TileLogic.instance.tiles.SelectMany(r => r).Single(t => t.type == TileType.DARK_BARRACKS);
            DarkTrail trail = UnityEngine.Object.FindObjectOfType<DarkTrail>();
            Assert.True(Vector2.Distance(db.bulletTarget.transform.position, trail.transform.position) < 0.2f);
            Vector2 sage = TileLogic.instance.sageTile.bulletTarget.transform.position;
            Vector2 last = trail.transform.position;
            // Records the trail's position on every poll until the trail compares null, so last
            // holds where it was just before it went.
            Assert.False(float.IsNaN(Until(() => { if (trail == null) return true; last = trail.transform.position; return false; }, 8)));
            Assert.True(Vector2.Distance(last, sage) <= 0.2f, last + " " + sage);

            // Dismisses the dialog and holds S so the barracks leaves the camera, then expects its
            // marker counting one.
            Play.Do("press ProtectorContinue", "down S", "wait 3", "up S");
            EnemyMarker marker = db.GetComponent<DarkBarracks>().enemyMarker;
            Assert.False(Utility.InCamera(db.transform.position));
            Assert.True(marker.image.enabled);
            Assert.Equal("1", marker.countText.text);
        }

        [Fact]
        public void TheProtectorStepPointsAnArrowByTheAltarOfTheDarkBarracksEveryEightSeconds()
        {
            ClassicEasyWithSeven();
            BuildRootsNearSage();
            // Setting spawnTime exactly to the arrival makes it happen within the 0.1 s wait.
            Level.spawnTime = Level.arriveList[0];
            Play.Do("wait 0.1");
            Assert.Equal(TutorialStepClassic.PROTECTOR_DIALOG, Canvas.tutorialPanel.stepClassic);

            GameObject arrow = Reminder.protectorArrow;
            Assert.False(float.IsNaN(Until(() => arrow.activeSelf, 3)));
            // Which altar is used depends on arriveOrder[0]: 0 selects Tile_ALTAR_1, anything else
            // Tile_ALTAR_3.
            Tile altar = TileLogic.instance.GetTileByName("Tile_ALTAR_" + (Level.arriveOrder[0] == 0 ? 1 : 3));
            Vector2[] beside = { TileLogic.instance.GetTile(altar.posX - 1, altar.posY).transform.position, TileLogic.instance.GetTile(altar.posX, altar.posY + 1).transform.position };
            Assert.Contains((Vector2)arrow.transform.position, beside);

            // Measured from the moment the arrow was seen, the hidden time plus the time until it
            // shows again is one full cycle. It must round to 8 at zero decimals, so 3.0 plus 5.02
            // passes.
            float gone = Until(() => !arrow.activeSelf, 8);
            float again = Until(() => arrow.activeSelf, 9);
            Assert.Equal(8, gone + again, 0);
        }

        [Fact]
        public void TheDefendPurifyStepPointsArrowsAtTheFreePurifySlots()
        {
            Play.Boot(developer: true);
            Play.Do("key F5");
            Play.StartGame("Defend", "Normal");
            Play.Do("press IntroContinue", "press PurifyContinue");
            // Only purify slots that are not enemy tiles count as free.
            Vector2[] slots = TileLogic.instance.tiles.SelectMany(r => r).Where(t => t.type == TileType.PURIFY_AVAILABLE && !t.IsEnemyTile()).Select(t => (Vector2)t.transform.position).ToArray();

            Assert.False(float.IsNaN(Until(() => Reminder.purifyArrows.Any(a => a.activeSelf), 3)));

            // Guards against two empty sequences comparing equal.
            Assert.NotEmpty(slots);
            // Both sides are sorted by x only; OrderBy is stable, so slots that share an x must
            // also match in their original order.
            Assert.Equal(slots.OrderBy(p => p.x), Reminder.purifyArrows.Where(a => a.activeSelf).Select(a => (Vector2)a.transform.position).OrderBy(p => p.x));
        }
    }
}

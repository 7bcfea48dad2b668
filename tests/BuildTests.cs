/*
 * Drives whole games through the Play harness's text commands ("press", "tap", "hover", "wait",
 * "look") and then checks the game's singletons, covering the build menu, the classic tutorial's
 * build steps, cost display and refusals, delayed builds along a root path, and what the
 * structures do once built. Each test first calls one setup helper, which boots the game and
 * clicks through dialogs to a known step. Only then are the shortcut properties read. Nearest and
 * Tiles choose target tiles relative to the sage so the tests do not hard-code coordinates.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;
using Game;
using Xunit;

namespace Tests
{
    public class BuildTests
    {
        /// <summary>
        /// These shortcuts go back to the singletons on every access, so they always reach the
        /// objects of the game the latest Boot started.
        /// </summary>
        static BuildMenu Menu { get { return UILogic.instance.canvas.buildMenu; } }
        static TutorialPanelLogic Tutorial { get { return UILogic.instance.canvas.tutorialPanel; } }
        static MapResources Available { get { return ResourceLogic.instance.availableResources; } }

        /// <summary>A classic easy game at the tutorial's roots step.</summary>
        static void Roots()
        {
            Play.Boot();
            Play.StartGame();
            // Continuing the intro and waiting a second leaves the tutorial at its roots step,
            // which the tutorial test and the mouse test rely on.
            Play.Do("press IntroContinue", "wait 1");
        }

        /// <summary>A classic easy game past the skipped tutorial, at its seeder step.</summary>
        static void FreePlay()
        {
            Play.Boot(developer: true);
            // The developer key is pressed before StartGame; the dialog presses afterwards walk
            // from the intro past the roots and seeder dialogs.
            Play.Do("key F5");
            Play.StartGame();
            Play.Do("press IntroContinue", "press HideRoots1", "wait 1", "press SeederContinue", "wait 1");
        }

        /// <summary>A defend normal game (unlocked by the developer key) at its purify step.</summary>
        static void Defend()
        {
            Play.Boot(developer: true);
            Play.Do("key F5");
            // Mode and difficulty are passed by name; the other helpers use StartGame's defaults.
            Play.StartGame("Defend", "Normal");
            Play.Do("press IntroContinue", "press PurifyContinue", "wait 1");
        }

        /// <summary>Roots east of the sage and the nutrients extractor beyond them, through a delayed build.</summary>
        static void Extend()
        {
            // The build target is two columns east of the sage on the same row, the same point
            // Nearest measures from.
            Tile sage = TileLogic.instance.sageTile;
            // Give(n) sets each of the three resources to n, as the "50 - cost" checks elsewhere
            // in this file show.
            Play.Give(50);
            // The three-second wait covers the delayed build of any roots and the extractor; if
            // the build has not finished, the assert below fails.
            Play.Do("tap " + (sage.posX + 2) + " " + sage.posY, "press Nutrients", "wait 3");
            Assert.Equal(TileType.NUTRIENT_EXTRACTOR, TileLogic.instance.GetTile(sage.posX + 2, sage.posY).type);
        }

        /// <summary>The selectable tile of that type nearest the sage's east side, where Extend grows the network.</summary>
        static Tile Nearest(TileType type, bool connected)
        {
            Tile sage = TileLogic.instance.sageTile;
            // Filters by type, visibility and connection, then scores by Manhattan distance from
            // the tile two east of the sage, with column and row as tie-breakers so the pick is
            // stable. With the sage at 6,6 the origin is 8,6, and a tile at 9,7 scores 2. First
            // throws when no matching tile can be selected.
            return Tiles().Where(t => t.type == type && t.gameObject.activeSelf && t.IsConnected(true) == connected)
                .OrderBy(t => Mathf.Abs(t.posX - sage.posX - 2) + Mathf.Abs(t.posY - sage.posY)).ThenBy(t => t.posX).ThenBy(t => t.posY)
                .First(t => t.CanSelect());
        }

        static System.Collections.Generic.IEnumerable<Tile> Tiles()
        {
            // Flattens the column-major tile grid into one sequence, including tiles that are
            // inactive.
            return TileLogic.instance.tiles.SelectMany(column => column);
        }

        [Fact]
        public void TappingATileOpensItsBuildMenuAndTappingTheBackPlaneClosesIt()
        {
            FreePlay();
            Tile tile = Play.EmptyNextToNetwork();

            // The text returned by Tap is joined with a fresh look, so the search below covers
            // both outputs.
            string shown = Play.Tap(tile) + Play.Do("look");

            Assert.Same(tile, Menu.currentTile);
            Assert.Contains("[Protector]", shown);
            // A tapped tile holds highlighted 3, while the other tests expect 1 under the mouse
            // and 2 along a build path.
            Assert.Equal(3, tile.highlighted);

            // An inactive tile's screen point serves as a spot off the active map, so the click
            // lands on the back plane and not on a tile.
            Tile outside = Tiles().First(t => !t.gameObject.activeSelf);
            Vector3 point = Camera.main.WorldToScreenPoint(outside.transform.position);
            Play.Do(Command("click {0} {1}", point.x, point.y), "wait 0.5");

            Assert.Null(Menu.currentTile);
            Assert.False(Menu.gameObject.activeSelf);
            Assert.DoesNotContain("[Protector]", Play.Do("look"));
        }

        [Fact]
        public void TheEasyTutorialLeadsFromPaidRootsThroughTheExtractorsToGather()
        {
            Roots();
            TileLogic tiles = TileLogic.instance;
            // The water tile stays non-interactive until the roots are paid for, which is checked
            // again after the build.
            Assert.False(tiles.tutorialWater.interactive);
            Play.Tap(tiles.tutorialRoot);
            float seeds = Available.seeds, water = Available.water, nutrients = Available.nutrients;
            MapResources cost = LevelLogic.instance.config.roots_cost;
            // Zeroing the seed timer keeps seed income out of the half-second wait, so the seeds
            // after the build equal exactly the old amount minus the roots cost.
            ResourceLogic.instance.resourceTime.seeds = 0;

            string shown = Play.Do("press Roots", "wait 0.5", "look");

            Assert.Equal(TileType.ROOTS, tiles.tutorialRoot.type);
            Assert.Equal(1, LevelLogic.instance.constructed.roots);
            Assert.Equal(seeds - cost.seeds, Available.seeds);
            Assert.Equal(water - cost.water, Available.water);
            Assert.Equal(nutrients - cost.nutrients, Available.nutrients);
            Assert.Equal(TutorialStepClassic.WATER, Tutorial.stepClassic);
            Assert.True(LevelLogic.instance.unlockedStructures.waterExtractor);
            Assert.Contains("Build a water extractor on the marked water tile.", shown);
            Assert.True(tiles.tutorialWater.interactive);

            Play.Tap(tiles.tutorialWater);
            Play.Do("press Water", "wait 0.5");
            Assert.Equal(TileType.WATER_EXTRACTOR, tiles.tutorialWater.type);
            Assert.Equal(1, LevelLogic.instance.constructed.water);
            Assert.Equal(TutorialStepClassic.NUTRIENTS, Tutorial.stepClassic);
            Assert.True(LevelLogic.instance.unlockedStructures.nutrientsExtractor);

            Play.Tap(tiles.tutorialNutrients);
            // Tapping the nutrients tile lays out a one-tile path through tutorialRoot2, which the
            // delayed build turns into roots before the extractor.
            Assert.Equal(new[] { tiles.tutorialRoot2 }, tiles.highlightedPath);
            Play.Do("press Nutrients");
            // Straight after the press the tile is only NUTRIENT_AVAILABLE; Until then polls for
            // up to three seconds for the extractor.
            Assert.Equal(TileType.NUTRIENT_AVAILABLE, tiles.tutorialNutrients.type);
            Assert.True(Play.Until(() => tiles.tutorialNutrients.type == TileType.NUTRIENT_EXTRACTOR, 3));
            shown = Play.Do("wait 0.1", "look");

            Assert.Equal(TileType.ROOTS, tiles.tutorialRoot2.type);
            Assert.Equal(1, LevelLogic.instance.constructed.nutrients);
            Assert.Equal(TutorialStepClassic.GATHER, Tutorial.stepClassic);
            Assert.Contains("Gather resources and spread your roots.", shown);
            // The protector stays locked after the tutorial reaches its gather step.
            Assert.False(LevelLogic.instance.unlockedStructures.protector);
        }

        [Fact]
        public void HoveringABuildButtonShowsItsCostsRedWhenUnaffordable()
        {
            FreePlay();
            // With only 10 of each resource the protector cost is shown; whether each cost line is
            // white or red depends on the amounts.
            Play.Give(10);
            Play.Tap(Play.EmptyNextToNetwork());
            MapResources cost = LevelLogic.instance.config.protector_cost;

            Play.Do("hover Protector");

            DescriptionPanel panel = Menu.descriptionPanel;
            Assert.True(panel.gameObject.activeInHierarchy);
            Assert.Equal("-" + cost.seeds, panel.costSeedsText.text);
            Assert.Equal("-" + cost.water, panel.costWaterText.text);
            Assert.Equal("-" + cost.nutrients, panel.costNutrientsText.text);
            // While nutrients cover the cost the line stays white; dropping them one below the
            // cost must turn that line alone red.
            Assert.Equal(Color.white, panel.costNutrientsText.color);
            Assert.True(Menu.protectorRange.activeSelf);

            Available.nutrients = cost.nutrients - 1;
            // The short wait lets the panel recolour after the resource change.
            Play.Do("wait 0.1");

            Assert.Equal(Color.red, panel.costNutrientsText.color);
            Assert.Equal(Color.white, panel.costSeedsText.color);
            Assert.Equal(Color.white, panel.costWaterText.color);

            Play.Do("hover Roots");
            Assert.Equal("-" + LevelLogic.instance.config.roots_cost.seeds, panel.costSeedsText.text);
            // A zero cost shows as a plain "0" without the minus sign, and hovering roots hides
            // the protector's range marker.
            Assert.Equal("0", panel.costWaterText.text);
            Assert.False(Menu.protectorRange.activeSelf);
        }

        [Fact]
        public void WithoutEnoughResourcesABuildFlashesTheMissingCostAndBuildsNothing()
        {
            FreePlay();
            MapResources cost = LevelLogic.instance.config.protector_cost;
            Play.Give(20);
            // Water one short of the protector cost is the only shortfall, so only the water line
            // should flash.
            Available.water = cost.water - 1;
            Tile tile = Play.EmptyNextToNetwork();
            Play.Tap(tile);
            // Pins the CanBuild result for this tile and structure before the press, so the
            // refusal below starts from a known state.
            Assert.Equal(1, tile.CanBuild(TileType.PROTECTOR, null, tile));

            Play.Do("press Protector", "wait 0.2");

            Assert.Equal(TileType.EMPTY, tile.type);
            Assert.Equal(0, LevelLogic.instance.constructed.protectors);
            Assert.Equal(cost.water - 1, Available.water);
            Assert.Same(tile, Menu.currentTile);
            DescriptionPanel panel = Menu.descriptionPanel;
            Assert.True(panel.gameObject.activeInHierarchy);
            // A lowered alpha on the water cost text is the flash; seeds and nutrients keep full
            // alpha. The menu stays open on the same tile.
            Assert.True(panel.costWaterText.color.a < 0.9f);
            Assert.Equal(1f, panel.costSeedsText.color.a);
            Assert.Equal(1f, panel.costNutrientsText.color.a);
        }

        [Fact]
        public void ABuildAwayFromTheNetworkGrowsRootsAlongThePathThenTheStructure()
        {
            FreePlay();
            Extend();
            // An unconnected empty tile forces a build path of new roots back to the network.
            Tile tile = Nearest(TileType.EMPTY, false);
            Play.Tap(tile);
            Tile[] path = TileLogic.instance.highlightedPath.ToArray();
            Assert.NotEmpty(path);
            // Every path tile carries highlighted 2 while the build is being chosen.
            Assert.All(path, t => Assert.Equal(2, t.highlighted));
            MapResources cost = ResourceLogic.instance.GetCost(TileType.PROTECTOR, TileLogic.instance.highlightedPath, tile);
            // One roots cost is added per path tile: with a path of 3 the seeds are the
            // protector's seeds plus 3 times the roots' seeds.
            Assert.Equal(LevelLogic.instance.config.protector_cost.seeds + path.Length * LevelLogic.instance.config.roots_cost.seeds, cost.seeds);
            Play.Give(50);

            // The whole cost is taken at the press, while the tile stays EMPTY until the delayed
            // build has laid the path.
            Play.Do("press Protector");

            Assert.Equal(50 - cost.seeds, Available.seeds);
            Assert.Equal(50 - cost.water, Available.water);
            Assert.Equal(50 - cost.nutrients, Available.nutrients);
            Assert.Equal(TileType.EMPTY, tile.type);
            // The wait allows about a second per path tile plus two more for the structure.
            // Afterwards the delayed build queue must be empty.
            Play.Do("wait " + (path.Length + 2));
            Assert.All(path, t => Assert.Equal(TileType.ROOTS, t.type));
            Assert.Equal(TileType.PROTECTOR, tile.type);
            Assert.NotNull(tile.protector);
            Assert.False(TileLogic.instance.delayBuild.HasTiles());
        }

        [Fact]
        public void ADelayedPurifierThatCannotConnectIsDroppedAndRefundedInFull()
        {
            Defend();
            Extend();
            // An unconnected purify slot needs the delayed path, which runs through the network
            // Extend grew.
            Tile slot = Nearest(TileType.PURIFY_AVAILABLE, false);
            Play.Tap(slot);
            // This is the extractor Extend built, and the queued build's path depends on it.
            Tile anchor = Tiles().First(t => t.type == TileType.NUTRIENT_EXTRACTOR);
            MapResources cost = ResourceLogic.instance.GetCost(TileType.PROTECTOR, TileLogic.instance.highlightedPath, slot);
            Play.Do("press Protector");
            // Destroying the extractor cuts the queued build off from the network while it is
            // still waiting.
            anchor.TakeDamage(anchor.maxHealth);
            Assert.True(TileLogic.instance.delayBuild.HasTiles());

            MapResources last = null;
            // Each poll records the resources while the queue is still full, so last holds the
            // amounts just before the drop and the refund is measured against them.
            Play.Until(() =>
            {
                if (!TileLogic.instance.delayBuild.HasTiles())
                    return true;
                last = new MapResources { seeds = Available.seeds, water = Available.water, nutrients = Available.nutrients };
                return false;
            }, 4);

            Assert.False(TileLogic.instance.delayBuild.HasTiles());
            // The slot goes back to PURIFY_AVAILABLE, and every resource rises by exactly the cost
            // charged at the press.
            Assert.Equal(TileType.PURIFY_AVAILABLE, slot.type);
            Assert.Equal(last.seeds + cost.seeds, Available.seeds);
            Assert.Equal(last.water + cost.water, Available.water);
            Assert.Equal(last.nutrients + cost.nutrients, Available.nutrients);
        }

        [Fact]
        public void ASeederBlastsCountsAndUnlocksTheBarracks()
        {
            FreePlay();
            Extend();
            // The event count before the build lets Skip(sent) search only the events this seeder
            // sends.
            int sent = Analytics.events.Count;
            Tile seeder = Nearest(TileType.SEEDER_AVAILABLE, false);
            Play.Tap(seeder);

            Play.Do("press Seeder");
            // Polls for up to eight seconds while the delayed build lays the path and then the
            // seeder.
            Play.Until(() => seeder.type == TileType.SEEDER, 8);

            Assert.Equal(TileType.SEEDER, seeder.type);
            Assert.Equal(1, LevelLogic.instance.constructed.seeders);
            Assert.Equal(1, LevelLogic.instance.maxSeeders);
            Assert.NotNull(Object.FindObjectOfType<SeederBlast>());
            // The BuildSeeder event must carry MaxSeeders equal to the new maximum of 1.
            Assert.Contains(Analytics.events.Skip(sent), e => e.name == "BuildSeeder" && (int)e.data["MaxSeeders"] == 1);
            Assert.False(LevelLogic.instance.unlockedStructures.barracks);
            Play.Do("wait 0.1");
            // Precision 0 compares the pause time to the config value rounded to whole units.
            Assert.Equal(LevelLogic.instance.config.darkBarracks_blastPauseTime, LevelLogic.instance.pauseTime, 0);

            // The barracks unlock arrives after the blast, within six more seconds.
            Assert.True(Play.Until(() => LevelLogic.instance.unlockedStructures.barracks, 6));
            string shown = Play.Do("wait 0.1", "look");

            Assert.Equal(TutorialStepClassic.BARRACKS_DIALOG, Tutorial.stepClassic);
            Assert.Contains("Barracks are unlocked! They train soldiers.", shown);
        }

        [Fact]
        public void ABarracksSpawnsASoldierEachCycle()
        {
            FreePlay();
            Play.Give(50);
            // Unlocking the barracks directly skips the seeder step that would normally unlock it.
            LevelLogic.instance.unlockedStructures.barracks = true;
            Tile tile = Play.EmptyNextToNetwork();
            Play.Tap(tile);

            Play.Do("press Barracks", "wait 0.1");

            Assert.Equal(TileType.BARRACKS, tile.type);
            Assert.NotNull(tile.barracks);
            Assert.Equal(0, UnitLogic.instance.spawnedUnits.soldiers);

            // Setting the timer half a second short of the cycle makes the next one-second wait
            // cross the cycle exactly once, which gives one soldier.
            tile.barracks.time = LevelLogic.instance.config.barracks_cycle - 0.5f;
            Play.Do("wait 1");

            Assert.Equal(1, UnitLogic.instance.spawnedUnits.soldiers);
            Assert.Contains(UnitLogic.instance.activeFriendlies, u => u is Soldier && u.gameObject.activeSelf);
        }

        [Fact]
        public void AProtectorShootsADarkSoldierWithABulletThatFliesHitsAndIsPooled()
        {
            FreePlay();
            Play.Give(50);
            Tile tile = Play.EmptyNextToNetwork();
            Play.Tap(tile);
            Play.Do("press Protector", "wait 0.1");
            Assert.Equal(TileType.PROTECTOR, tile.type);
            Assert.Equal(1, LevelLogic.instance.constructed.protectors);
            // The spot lies on the line from the sage through the tower, twice as far out again: a
            // tower at 7,6 with the sage at 6,6 gives 9,6.
            Tile spot = TileLogic.instance.GetTile(tile.posX + 2 * (tile.posX - TileLogic.instance.sageTile.posX), tile.posY + 2 * (tile.posY - TileLogic.instance.sageTile.posY));
            DarkSoldier enemy = UnitLogic.instance.GetDarkSoldier(true);
            // The z coordinate is kept, so only the position on the board moves.
            enemy.transform.position = new Vector3(spot.transform.position.x, spot.transform.position.y, enemy.transform.position.z);
            // standingTile is set alongside the position so the enemy counts as standing on the
            // spot.
            enemy.standingTile = spot;

            Bullet bullet = null;
            // Only a bullet whose parent is this protector counts; Until assigns it from inside
            // the predicate.
            Assert.True(Play.Until(() => (bullet = Object.FindObjectsOfType<Bullet>().FirstOrDefault(b => b.parent == tile)) != null, 5));
            Assert.Equal(BulletType.PROTECTOR, bullet.type);
            Vector3 from = bullet.transform.position;
            float before = Vector2.Distance(from, enemy.bulletTarget.transform.position);
            float health = enemy.health;
            Play.Do("wait 0.05");
            float flown = Vector2.Distance(from, bullet.transform.position);
            // The expected flight in 0.05 s is speed times tile width times time; the band from
            // half to one and a half times allows for frame steps.
            float expected = LevelLogic.instance.config.bullet_speed * UILogic.instance.config.tileSizeX * 0.05f;
            Assert.InRange(flown, expected * 0.5f, expected * 1.5f);

            // The wait is the remaining distance divided by speed, plus 0.1 s, formatted with the
            // invariant culture so the command keeps a dot as decimal separator.
            Play.Do("wait " + (before / (LevelLogic.instance.config.bullet_speed * UILogic.instance.config.tileSizeX) + 0.1f).ToString(System.Globalization.CultureInfo.InvariantCulture));

            Assert.False(bullet.gameObject.activeSelf);
            Assert.Equal(health - LevelLogic.instance.config.protector_damagePerCycle, enemy.health);
            // GetBullet returning the same instance shows that the spent bullet went back to the
            // pool.
            Assert.Same(bullet, UnitLogic.instance.GetBullet(BulletType.PROTECTOR));
        }

        [Fact]
        public void AProtectorOnAPurifySlotInDefendModeBecomesAPurifierThatClearsTheDarkness()
        {
            Defend();
            Extend();
            Tile slot = Nearest(TileType.PURIFY_AVAILABLE, false);
            // The dark tile must be an enemy tile, unconnected, and within purify_distance of the
            // slot, so a purifier built there can reach it.
            Tile dark = Tiles().FirstOrDefault(t => t.darkTile && t.IsEnemyTile() && !t.IsConnected(false) && Utility.TileDistance(slot, t) <= LevelLogic.instance.config.purify_distance);
            Assert.NotNull(dark);
            Play.Tap(slot);
            MapResources cost = ResourceLogic.instance.GetCost(TileType.PROTECTOR, TileLogic.instance.highlightedPath, slot);
            MapResources protector = LevelLogic.instance.config.protector_cost, purify = LevelLogic.instance.config.purify_cost, roots = LevelLogic.instance.config.roots_cost;
            // The cost stacks the protector, purify and per-path roots costs; water has no path
            // term, matching the "0" roots water cost in the hover test.
            Assert.Equal(protector.seeds + purify.seeds + TileLogic.instance.highlightedPath.Count * roots.seeds, cost.seeds);
            Assert.Equal(protector.water + purify.water, cost.water);

            Play.Do("press Protector");
            // Until waits until the delayed build queue is empty; the asserts below then check
            // that the slot became PURIFY and not PROTECTOR.
            Play.Until(() => !TileLogic.instance.delayBuild.HasTiles(), 8);

            Assert.Equal(TileType.PURIFY, slot.type);
            Assert.Equal(1, LevelLogic.instance.constructed.purifiers);
            Assert.Equal(0, LevelLogic.instance.constructed.protectors);
            Assert.True(dark.IsPurified());
            Assert.False(dark.IsEnemyTile());
        }

        [Fact]
        public void PointingTheMouseAtATileHighlightsIt()
        {
            Roots();
            Tile tile = TileLogic.instance.tutorialRoot;
            Vector3 point = Camera.main.WorldToScreenPoint(tile.transform.position);

            // Moving the mouse over the tile only highlights it (level 1) and shows its highlight
            // layer, with no tap.
            Play.Do(Command("mouse {0} {1}", point.x, point.y), "wait 0.1");

            Assert.Equal(1, tile.highlighted);
            Assert.True(tile.highlightLayer.gameObject.activeSelf);

            // Moving to 0 0 takes the pointer off the tile, which must clear both the highlight
            // value and its layer.
            Play.Do("mouse 0 0", "wait 0.1");

            Assert.Equal(0, tile.highlighted);
            Assert.False(tile.highlightLayer.gameObject.activeSelf);
        }

        [Fact]
        public void TheSeederStepPointsArrowsAtTheFreeSeederSlots()
        {
            FreePlay();
            ReminderLogic reminder = UILogic.instance.reminderPanel;
            // The free seeder slots are counted before any are built, so the arrows can be matched
            // one to one.
            int slots = Tiles().Count(t => t.type == TileType.SEEDER_AVAILABLE);

            // Polls for up to 32 seconds until the reminder shows its first seeder arrow.
            Assert.True(Play.Until(() => reminder.seederArrows.Any(a => a.activeSelf), 32));

            Assert.True(reminder.gameObject.activeInHierarchy);
            Assert.Equal(slots, reminder.seederArrows.Count(a => a.activeSelf));
            Tile slot = Tiles().First(t => t.type == TileType.SEEDER_AVAILABLE);
            // Casting to Vector2 drops z, so an arrow counts as on the slot when only x and y
            // match.
            Assert.Contains(reminder.seederArrows, a => a.activeSelf && (Vector2)a.transform.position == (Vector2)slot.transform.position);
        }

        static string Command(string format, float x, float y)
        {
            // Uses the invariant culture so screen coordinates always use a dot as decimal
            // separator, whatever the machine's culture.
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, format, x, y);
        }
    }
}

/*
 * Plays the easy tutorial's first builds and then checks resource income, the resource cap and its
 * panel labels, and builds that are refused, either because the structure is locked or because the
 * tile cannot take it. Set overwrites all three fields of a MapResources. The tests use it to zero
 * ResourceLogic's resourceTime cycle timers, so income lands at known moments. Give and direct
 * writes fix the starting amounts, so every expected value is a known base plus a config amount.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Game;
using Xunit;

namespace Tests
{
    public class EconomyTests
    {
        static BuildMenu Menu { get { return UILogic.instance.canvas.buildMenu; } }
        static MapResources Available { get { return ResourceLogic.instance.availableResources; } }
        static ConfigLevel Config { get { return LevelLogic.instance.config; } }

        static void Set(MapResources r, float seeds, float water, float nutrients)
        {
            r.seeds = seeds;
            r.water = water;
            r.nutrients = nutrients;
        }

        static void Roots()
        {
            Play.Boot();
            Play.StartGame();
            Play.Do("press IntroContinue", "wait 1");
        }

        [Fact]
        public void ResourcesGrowEachCycleFasterWithAnExtractorUpToTheMaximumShownInThePanel()
        {
            Roots();
            TileLogic tiles = TileLogic.instance;
            Play.Tap(tiles.tutorialRoot);
            Play.Do("press Roots", "wait 0.5");
            Play.Tap(tiles.tutorialWater);
            Play.Do("press Water", "wait 0.5");
            Assert.Equal(1, LevelLogic.instance.constructed.water);
            Assert.Equal(0, LevelLogic.instance.constructed.seeders);
            Play.Give(10);
            // Zeroed cycle timers start every resource's income from the beginning of its cycle.
            Set(ResourceLogic.instance.resourceTime, 0, 0, 0);

            Play.Do("wait 4.1");

            // Over 4.1 s seeds and nutrients gain one cycle's income and water two, with one water
            // extractor built and no seeder.
            Assert.Equal(10 + Config.seeder_perCycle, Available.seeds);
            Assert.Equal(10 + 2 * Config.waterExtractor_perCycle, Available.water);
            Assert.Equal(10 + Config.nutrientsExtractor_perCycle, Available.nutrients);

            Available.water = Config.resources_max.water - 1;
            // Water one below the cap with its timer 0.1 s from the end of the cycle would
            // overshoot the cap, so the result must be held at resources_max.
            ResourceLogic.instance.resourceTime.water = Config.waterExtractor_cycle - 0.1f;
            string shown = Play.Do("wait 4.1", "look");

            Assert.Equal(Config.resources_max.water, Available.water);
            ResourcePanelLogic panel = UILogic.instance.canvas.resourcePanel;
            Assert.Equal(Config.resources_max.water.ToString(), panel.waterCountLabel.text);
            Assert.Equal(Available.seeds.ToString(), panel.seedsCountLabel.text);
            Assert.Equal(Available.nutrients.ToString(), panel.nutrientsCountLabel.text);
            // Carriage returns are removed so the label followed by a newline matches with either
            // line ending.
            Assert.Contains(panel.waterCountLabel.text + "\n", shown.Replace("\r", ""));
        }

        [Fact]
        public void AtTheTutorialsEarlyStepsLockedBuildsShowTheLockAndBuildAndPayNothing()
        {
            Roots();
            Tile tile = TileLogic.instance.tutorialRoot;
            Play.Tap(tile);
            Set(ResourceLogic.instance.resourceTime, 0, 0, 0);
            float seeds = Available.seeds, water = Available.water, nutrients = Available.nutrients;

            // At this step all three structures are locked, so the presses must build nothing and
            // spend nothing.
            Play.Do("press Protector", "press Seeder", "press Barracks", "wait 0.2");

            Assert.Equal(TileType.EMPTY, tile.type);
            Assert.Equal(0, LevelLogic.instance.constructed.protectors + LevelLogic.instance.constructed.seeders + LevelLogic.instance.constructed.barracks);
            Assert.Equal(new[] { seeds, water, nutrients }, new[] { Available.seeds, Available.water, Available.nutrients });
            Assert.Same(tile, Menu.currentTile);
            foreach (BuildMenuButton b in new[] { Menu.protectorButtonObject, Menu.seedButtonObject, Menu.barrackButtonObject })
                Assert.Same(Menu.lockedSprite, b.GetComponent<Image>().sprite);
            Assert.Same(Menu.rootButtonObject.originalSprite, Menu.rootButtonObject.GetComponent<Image>().sprite);
            // Locked buttons show lockedSprite while roots keeps its original sprite, and no
            // description panel opens.
            Assert.False(Menu.descriptionPanel.gameObject.activeInHierarchy);
        }

        [Fact]
        public void AStructureTheTileCannotTakeIsRefusedWithItsRequirementFlashing()
        {
            Play.Boot(developer: true);
            Play.Do("key F5");
            Play.StartGame();
            // The same path as BuildTests' FreePlay takes the game past the skipped tutorial to
            // its seeder step.
            Play.Do("press IntroContinue", "press HideRoots1", "wait 1", "press SeederContinue", "wait 1");
            Play.Give(20);
            Tile tile = TileLogic.instance.tutorialRoot;
            Play.Tap(tile);
            Set(ResourceLogic.instance.resourceTime, 0, 0, 0);

            Play.Do("hover Water");
            Text requirement = Menu.descriptionPanel.requirementText;
            Assert.True(requirement.gameObject.activeInHierarchy);
            // The requirement text starts fully opaque; a lowered alpha after the press is its
            // flash, while the seed cost line stays opaque.
            Assert.Equal(1f, requirement.color.a);
            Play.Do("press Water", "wait 0.2");

            Assert.Equal(TileType.EMPTY, tile.type);
            Assert.Equal(0, LevelLogic.instance.constructed.water);
            // The refused water extractor leaves the 20 water from Give untouched.
            Assert.Equal(20f, Available.water);
            Assert.True(requirement.color.a < 0.9f);
            Assert.Equal(1f, Menu.descriptionPanel.costSeedsText.color.a);
        }
    }
}

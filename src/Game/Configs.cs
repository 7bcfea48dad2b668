/*
 * Declares three ScriptableObject asset types that hold tuning data edited in the Unity inspector
 * and created from the Config submenu of the Create menu. ConfigLevel holds map size, resource
 * rings, structure and unit values, arrival lists and scoring values, with separate fields for
 * each difficulty and mode suffix. ConfigColors is one palette; ColorLogic keeps four of them,
 * clones one as its working copy and blends between them. ConfigUI holds layout, camera, audio,
 * notification and UI colour values, including the darkColor that ColorLogic uses as the base of
 * its dark shades. The classes hold no logic; the meaning of each value is set by the code that
 * reads it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// fileName is the default name for a new asset, and order places the entry within the Config
    /// submenu; ConfigColors and ConfigUI share order 2.
    /// </summary>
    [CreateAssetMenu(fileName = "ConfigLevel", menuName = "Config/Level", order = 1)]
    public class ConfigLevel : ScriptableObject
    {
        /// <summary>
        /// Header attributes only group fields in the inspector and change nothing at runtime.
        /// </summary>
        [Header("Map Generation")]
        public int tilesX;
        public int tilesY;

        [Header("Resources")]
        public List<ResourceRing> tiles_ringsEasyResources = new List<ResourceRing>();
        public List<ResourceRing> tiles_ringsResources = new List<ResourceRing>();
        public List<ResourceRing> tiles_ringsDefendResources = new List<ResourceRing>();
        public List<ResourceRing> tiles_ringsAttackResources = new List<ResourceRing>();

        public MapResources resources_start;
        public MapResources resources_max;

        /// <summary>
        /// Values for the Easy, Normal and Hard suffixes and for the Defend and Attack variants sit
        /// side by side. Which one applies is chosen by the code that reads the asset, not here.
        /// </summary>
        public int expandsEasy;
        public int expandsNormal;
        public int expandsHard;

        public int expandsDefendNormal;
        public int expandsDefendHard;

        public int expandsAttackNormal;
        public int expandsAttackHard;

        [Header("Structures")]
        public int barracks_seedersNeededEasy;
        public int barracks_seedersNeeded;
        /// <summary>
        /// Timings and amounts for regeneration, decay and dark tile damage.
        /// </summary>
        public float regeneration_wait;
        public float regeneration_cycle;
        public float regeneration_amount;
        public float decay_cycle;
        public float decay_amount;
        public float darkTile_damage;

        [Header("Sage")]
        public int sage_life;

        [Header("Altar")]
        public int altar_life;

        [Header("Seeder")]
        public int seeder_life;
        public int seeder_perCycle;
        public int seeder_cycle;
        public MapResources seeder_cost;

        [Header("Water Extractor")]
        public int waterExtractor_life;
        public int waterExtractor_perCycle;
        public int waterExtractor_cycle;
        public MapResources waterExtractor_cost;

        [Header("Mineral Extractor")]
        public int nutrientsExtractor_life;
        public int nutrientsExtractor_perCycle;
        public int nutrientsExtractor_cycle;
        public MapResources nutrientsExtractor_cost;
        
        [Header("Roots")]
        public int roots_life;
        public MapResources roots_cost;

        [Header("Protector")]
        public int protector_life;
        public int protector_cycle;
        public int protector_damagePerCycle;
        public int protector_range;
        public MapResources protector_cost;

        [Header("Purify")]
        public int purify_distance;
        public MapResources purify_cost;

        [Header("Barracks")]
        public int barracks_life;
        public int barracks_cycle;
        public int barracks_heavyInterval;
        public MapResources barracks_cost;

        [Header("Dark Barracks")]
        public int darkBarracks_life;
        public int darkBarracks_cycle;
        public int darkBarracks_heavyInterval;

        public int darkBarracks_blastPauseTime;
        public int darkBarracks_maxExpands;

        [Header("Dark Protector")]
        public int darkProtector_life;
        public int darkProtector_cycle;
        public int darkProtector_damagePerCycle;
        public int darkProtector_range;

        [Header("Dark Sage")]
        public int darkSage_life;

        [Header("Units")]
        public int bullet_speed;
        public float unitSearchForTargetTime;

        [Header("Soldier")]
        public int soldier_life;
        public float soldier_speed;
        public int soldier_range;
        public int soldier_damagePerCycle;
        public int soldier_cycle;

        [Header("Dark Soldier")]
        public int darkSoldier_life;
        public float darkSoldier_speed;
        public int darkSoldier_range;
        public int darkSoldier_damagePerCycle;
        public int darkSoldier_cycle;

        [Header("Heavy")]
        public int heavy_life;
        public float heavy_speed;
        public float heavy_range;
        public int heavy_damagePerCycle;
        public int heavy_cycle;

        [Header("Dark Heavy")]
        public int darkHeavy_life;
        public float darkHeavy_speed;
        public float darkHeavy_range;
        public int darkHeavy_damagePerCycle;
        public int darkHeavy_cycle;

        [Header("Difficulty")]
        public List<int> arrivesEasy = new List<int>();
        public List<int> arrivesNormal = new List<int>();
        public List<int> arrivesHard = new List<int>();

        [Header("Difficulty Defend")]
        public List<int> arrivesDefendNormal = new List<int>();
        public List<int> arrivesDefendHard = new List<int>();

        [Header("Difficulty Attack")]
        public List<int> arrivesAttackNormal = new List<int>();
        public List<int> arrivesAttackHard = new List<int>();

        [Header("Score")]
        public int bonus_timeEasy;
        public int bonus_timeNormal;
        public int bonus_timeHard;

        public int bonus_timeAttackNormal;
        public int bonus_timeAttackHard;

        public int bonus_timeDefendNormal;
        public int bonus_timeDefendHard;

        /// <summary>
        /// Score inputs; they are combined by the code that computes the score, not in this class.
        /// </summary>
        public int baseScore;
        public int bonusPerSecond;
        public int bonusPerAltar;
        public int penaltyPerStructureLost;
    }

    [CreateAssetMenu(fileName = "ConfigColors", menuName = "Config/Colors", order = 2)]
    public class ConfigColors : ScriptableObject
    {
        [Header("Tiles")]
        public Color grassColor;
        public Color desertColor;
        
        [Header("Background")]
        public Color backgroundColor;

        [Header("Structures")]
        public Color rootColor;
        public Color trunkColor;
        public Color altarColor;
        public Color waterExtractorColor;
        public Color nutrientsExtractorColor;
        public Color protectorColor;
        public Color barrakcsColor;
    }

    [CreateAssetMenu(fileName = "ConfigUI", menuName = "Config/UI", order = 2)]
    public class ConfigUI : ScriptableObject
    {
        [Header("Tiles")]
        public float tileSizeX;
        public float tileSizeY;
        public float tileXStartOffset;
        public float tileYStartOffset;
        public float tileXStepOffset;
        public float tileYStepOffset;

        [Header("Bars")]
        public float tilesHealthBarOffset;
        public float unitsHealthBarOffset;
        public float heavyHealthBarOffset;
        public float progressBarOffset;

        [Header("Camera")]
        public float zoomMinFactor;
        public float zoomMaxExtra;
        public float zoomStepFactor;
        public float pinchStepFactor;
        public float zoomStartFactor;
        public float dragTolerance;
        public float dragSpeed;
        public float adjustSpeed;
        public float interactiveSpeed;
        public float interactiveSpeedZoom;
        public float dragSpeedZoom;

        [Header("Audio")]
        public float musicVolume;
        public float UIVolume;
        public float tileVolume;
        public float unitVolume;
        public float alertVolume;

        [Header("Notifications")]
        public float percentDamageNotification;
        public float waitDamageNotification;
        public float stayDamageNotification;
        public float stayWarning;

        [Header("Health Bar")]
        public Color healthBarColorFriendly;
        public Color healthBarColorEnemies;
        public Color progressBarColorFriendly;
        public Color progressBarColorEnemies;

        [Header("Terrain")]
        public Color darkColor;

        [Header("Tiles")]
        public Color seederColor;
        public Color purifyColor;

        public Color darkSageColor;
        public Color darkBarracksColor;
        public Color darkProtectorColor;
        public Color darkAltarColor;
    }
}

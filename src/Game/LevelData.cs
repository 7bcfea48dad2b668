/*
 * Serializable snapshot of a level in progress: built and unlocked structures, arrival order, end
 * stats, timers, game mode, resources, colour and enemy markers. Both lists start empty rather
 * than null.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    [System.Serializable]
    public class LevelData
    {
        public string version = "1.20";
        public ConstructedStructures constructed;
        public UnlockedStructures unlocked;
        public List<int> arriveOrder = new List<int>();
        public EndStats endStats;
        public int darkBarracksSpawned;
        public float gameTime;
        public int tutorialStep;
        public float spawnTime;
        public GameMode gameMode;  
        public MapResources availableResources;
        public MapResources resourceTime;
        public int color;
        public int maxSeeders;
        public float pauseTime;
        public List<EnemyMarkerData> enemyMarkerData = new List<EnemyMarkerData>();
    }
}

/*
 * Serializable state of one map tile: type, grid position, timers, unit counts, health and a
 * marker index. New instances start with healthPercent 1, marker -1, an empty name and
 * firstConstructed true.
 */
using UnityEngine;

namespace Game
{
    [System.Serializable]
    public class TileData
    {
        public TileType type;
        public int posX;
        public int posY;
        public bool firstConstructed = true;
        public bool inRoad;
        public float time;
        public bool expands;
        public float expandTime;
        public int darkCount;
        public int enemyCount;
        public float healthPercent = 1f;
        public int marker = -1;
        public int heavyInterval;
        public string name = string.Empty;
        public float extraTime;
        public bool darkTile;
    }
}

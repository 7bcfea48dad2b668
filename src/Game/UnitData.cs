/*
 * Serializable state of one unit: type, timer, world and tile position, and healthPercent starting
 * at 1.
 */
using UnityEngine;

namespace Game
{
    [System.Serializable]
    public class UnitData
    {
        public UnitType type;
        public float time;
        public float posX;
        public float posY;
        public int tilePosX;
        public int tilePosY;
        public float healthPercent = 1f;
    }
}

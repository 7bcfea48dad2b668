/*
 * Serializable record of a marker's id, tile coordinates and count.
 */
using UnityEngine;

namespace Game
{
    [System.Serializable]
    public class EnemyMarkerData
    {
        public int id;
        public int tilePosX;
        public int tilePosY;
        public int count;
    }
}

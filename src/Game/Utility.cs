/*
 * Static helpers for distances on a board whose vertical axis is weighted double, tile and element
 * spacing, camera visibility and depth sorting.
 */
using UnityEngine;

namespace Game
{
    public class Utility
    {
        public static float Distance(Vector2 from, Vector2 to)
        {
            to -= from;
            // Doubling y makes vertical gaps count twice: from (0,0) to (3,2) becomes (3,4),
            // giving 5.
            to.y *= 2.0f;
            return to.magnitude;
        }

        public static Vector2 GetDirection(Vector2 from, Vector2 to)
        {
            to -= from;
            to.y *= 2.0f;
            return to.normalized;
        }

        public static int TileDistance(Tile t1, Tile t2)
        {
            if (t1 != null && t2 != null)
                return Mathf.Max(Mathf.Abs(t1.posX - t2.posX), Mathf.Abs(t1.posY - t2.posY));
            return 1000;
        }

        public static float GameElementDistance(GameElement e1, GameElement e2)
        {
            if (e1 != null && e2 != null)
                return Distance(e1.bulletTarget.transform.position, e2.bulletTarget.transform.position) / UILogic.instance.config.tileSizeX;
            return 1000;
        }

        public static bool InCamera(Vector2 pos)
        {
            Camera cam = Camera.main;

            if (cam != null)
            {
                Vector2 posInView = cam.WorldToScreenPoint(pos);
                // Edges count as inside; a missing main camera returns false.
                if (posInView.x >= 0 && posInView.x <= cam.pixelWidth &&
                    posInView.y >= 0 && posInView.y <= cam.pixelHeight)
                {
                    return true;
                }
            }

            return false;
        }

        public static int GetSortingOrder(float y)
        {
            // Higher y sorts behind: y = 2.35 gives 10000 - 23 = 9977.
            return 10000 - Mathf.FloorToInt(y * 10f);
        }
    }
}

/*
 * Holds pending build orders, each a tile type and a tile, and carries them out from Update. An
 * order's countdown runs only while its tile is connected, and the order is built once that
 * countdown drops below zero. If two seconds pass without an order being built since the last Add
 * or the last completed build, RemoveAll refunds the cost of every pending order and drops them
 * all.
 */
using System.Collections.Generic;

using UnityEngine;

namespace Game
{
    public class DelayBuild
    {
        private List<DelayBuildElement> list = new List<DelayBuildElement>();
        /// <summary>
        /// Seconds since the last Add or completed build; reaching maxWait cancels all pending
        /// orders.
        /// </summary>
        private float wait;
        private float maxWait = 2;
        
        public void Init()
        {
            // Replaces the list, dropping pending orders without a refund.
            list = new List<DelayBuildElement>();
        }

        public void Update()
        {
            if (HasTiles())
            {
                wait += (LevelLogic.instance.gameStarted) ? Time.deltaTime : 0f;
                if (wait >= maxWait)
                {
                    RemoveAll();
                    return;
                }
                // Finished orders are collected and removed after the loop, since removing from a
                // list during foreach throws.
                List<DelayBuildElement> r = null;
                foreach (DelayBuildElement delay in list)
                {
                    if (delay.tile.IsConnected(true))
                    {
                        // The test is strictly below zero, so an order added on a connected tile
                        // with time 0 is built on the second frame; the first frame takes it to
                        // -deltaTime.
                        if (delay.time < 0)
                        {
                            wait = 0;
                            delay.tile.TransformTileTo(delay.type, false);
                            if (r == null)
                            {
                                r = new List<DelayBuildElement>();
                            }
                            r.Add(delay);
                        }
                        else
                        {
                            delay.time -= (LevelLogic.instance.gameStarted) ? Time.deltaTime : 0f;
                        }
                    }
                }
                if (r != null)
                {
                    foreach (DelayBuildElement delay in r)
                    {
                        list.Remove(delay);
                    }
                }
            }
        }

        public void RemoveAll()
        {
            if (HasTiles())
            {
                List<DelayBuildElement> r = new List<DelayBuildElement>();
                foreach (DelayBuildElement delay in list)
                {
                    // DEVOLVER MATTER //
                    MapResources m = ResourceLogic.instance.GetCost(delay.type, null, delay.tile);
                    // Adds each pending order's cost for its type and tile back to the available
                    // seeds, water and nutrients.
                    ResourceLogic.instance.availableResources.seeds += m.seeds;
                    ResourceLogic.instance.availableResources.water += m.water;
                    ResourceLogic.instance.availableResources.nutrients += m.nutrients;

                    r.Add(delay);
                }
                foreach (DelayBuildElement delay in r)
                {
                    list.Remove(delay);
                }
            }
        }

        /// <summary>
        /// Each Add restarts the two-second wait for all pending orders.
        /// </summary>
        public void Add(TileType type, Tile tile)
        {
            wait = 0;
            DelayBuildElement delay = new DelayBuildElement(type, tile);
            list.Add(delay);
        }

        public bool HasTiles()
        {
            return list != null && list.Count > 0;
        }

        /// <summary>
        /// Linear search that compares tiles by reference.
        /// </summary>
        public bool ContainsTile(Tile t)
        {
            if (HasTiles())
            {
                foreach (DelayBuildElement delay in list)
                {
                    if (delay.tile == t)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }

    /// <summary>
    /// One pending order; time is its remaining delay in seconds.
    /// </summary>
    class DelayBuildElement
    {
        public TileType type;
        public float time;
        public Tile tile;

        public DelayBuildElement(TileType type, Tile tile)
        {
            this.type = type;
            // A tile that is already connected starts with no delay; otherwise the delay is 0.7
            // seconds, which counts down only after the tile connects.
            if (tile.IsConnected(true))
            {
                this.time = 0;
            }
            else
            {
                this.time = 0.7f;
            }
            this.tile = tile;
        }
    }
}

/*
 * Tracks the player's seeds, water and nutrients, plus one timer per resource, and exposes them
 * through a static instance set in Awake. Init fills both from a saved level or from the starting
 * config. Once the level has started, each frame advances every timer and pays out a fixed amount
 * when a cycle completes. GetCost prices a structure, including the roots laid along a path to
 * reach it, and BuyTile deducts that price only when every resource covers it.
 */
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

namespace Game
{
	public class ResourceLogic : Base.BaseMonoBehaviour {

		[HideInInspector]
		public MapResources availableResources;
		[HideInInspector]
		public MapResources resourceTime;

		/// <summary>
		/// Assigned in Awake, so other scripts can use it only after this component has awakened; a
		/// second instance replaces the first.
		/// </summary>
		public static ResourceLogic instance = null;

		private void Awake()
		{
			instance = this;
		}

		/// <summary>
		/// With saved data, both objects are taken over by reference, so later changes also alter
		/// levelData's objects. Without saved data, the existing objects are overwritten field by
		/// field and must therefore already exist.
		/// </summary>
		public void Init(LevelData levelData){
			if (levelData != null) {
				availableResources = levelData.availableResources;
				resourceTime = levelData.resourceTime;
			} else {
				availableResources.seeds = LevelLogic.instance.config.resources_start.seeds;
				availableResources.water = LevelLogic.instance.config.resources_start.water;
				availableResources.nutrients = LevelLogic.instance.config.resources_start.nutrients;
				resourceTime.seeds = 0;
				resourceTime.nutrients = 0;
				resourceTime.water = 0;
			}
		}

		private void Update()
		{
			if (LevelLogic.instance.gameStarted) {
				Produce ();
			}
		}

		private void Produce(){
			// Production and its timer pause while the stock is at or above the maximum.
			if (availableResources.seeds < LevelLogic.instance.config.resources_max.seeds) {
				// Each constructed producer adds one to the speed multiplier. For example, with 2
				// seeders and a 0.02 s frame the timer gains 0.06, so a 3 s cycle completes after
				// 50 frames.
				resourceTime.seeds += (LevelLogic.instance.gameStarted ? Time.deltaTime : 0) * (1 + LevelLogic.instance.constructed.seeders);
				if (resourceTime.seeds >= LevelLogic.instance.config.seeder_cycle) {
					availableResources.seeds += LevelLogic.instance.config.seeder_perCycle;
					// Subtracting the cycle instead of zeroing keeps the overshoot, so no time is
					// lost between frames; at most one cycle pays out per frame.
					resourceTime.seeds -= LevelLogic.instance.config.seeder_cycle;
				}
			}
			if (availableResources.water < LevelLogic.instance.config.resources_max.water) {
				resourceTime.water += (LevelLogic.instance.gameStarted ? Time.deltaTime : 0) * (1 + LevelLogic.instance.constructed.water);
				if (resourceTime.water >= LevelLogic.instance.config.waterExtractor_cycle) {
					availableResources.water += LevelLogic.instance.config.waterExtractor_perCycle;
					resourceTime.water -= LevelLogic.instance.config.waterExtractor_cycle;
				}
			}
			if (availableResources.nutrients < LevelLogic.instance.config.resources_max.nutrients) {
				resourceTime.nutrients += (LevelLogic.instance.gameStarted ? Time.deltaTime : 0) * (1 + LevelLogic.instance.constructed.nutrients);
				if (resourceTime.nutrients >= LevelLogic.instance.config.nutrientsExtractor_cycle) {
					availableResources.nutrients += LevelLogic.instance.config.nutrientsExtractor_perCycle;
					resourceTime.nutrients -= LevelLogic.instance.config.nutrientsExtractor_cycle;
				}
			}
			// A payout can overshoot the cap: 9 seeds plus a payout of 5 with a maximum of 10
			// gives 14, which is pulled back to 10 here.
			availableResources.seeds = Mathf.Clamp(availableResources.seeds, 0, LevelLogic.instance.config.resources_max.seeds);
			availableResources.water = Mathf.Clamp(availableResources.water, 0, LevelLogic.instance.config.resources_max.water);
			availableResources.nutrients = Mathf.Clamp(availableResources.nutrients, 0, LevelLogic.instance.config.resources_max.nutrients);

			// The labels receive the timer values, not the stock counts.
			UILogic.instance.canvas.resourcePanel.UpdateAvailableResourceLabels (resourceTime.seeds, resourceTime.water, resourceTime.nutrients);
		}

		public bool HaveEnoughToBuyTile(TileType type, List<Tile> path, Tile tileToBuild){
			MapResources cost = GetCost(type, path, tileToBuild);
			return cost.seeds <= availableResources.seeds && cost.water <= availableResources.water && cost.nutrients <= availableResources.nutrients;
		}

		/// <summary>
		/// type must be one of the six listed structures; otherwise resources is still null when it
		/// is copied below.
		/// </summary>
		public MapResources GetCost(TileType type, List<Tile> path, Tile tileToBuild){
			// what is the cost of this tile?
			MapResources resources = null; 

			if (type == TileType.BARRACKS) {
				resources = LevelLogic.instance.config.barracks_cost;
			} else if (type == TileType.NUTRIENT_EXTRACTOR) {
				resources = LevelLogic.instance.config.nutrientsExtractor_cost;
			} else if (type == TileType.PROTECTOR) {
				resources = LevelLogic.instance.config.protector_cost;
				// if its to purify then add the cost
				if (tileToBuild != null && tileToBuild.type == TileType.PURIFY_AVAILABLE) {
					// Building a protector on a purify-ready tile charges both costs together; for
					// example, 3 seeds plus 2 seeds costs 5.
					MapResources purifyResources = LevelLogic.instance.config.purify_cost;
					resources = new MapResources {
						seeds = resources.seeds + purifyResources.seeds,
						nutrients = resources.nutrients + purifyResources.nutrients,
						water = resources.water + purifyResources.water
					};
				}
			} else if (type == TileType.SEEDER) {
				resources = LevelLogic.instance.config.seeder_cost;
			} else if (type == TileType.WATER_EXTRACTOR) {
				resources = LevelLogic.instance.config.waterExtractor_cost;
			} else if (type == TileType.ROOTS) {
				resources = LevelLogic.instance.config.roots_cost;
			}

			// Copying into a new object keeps the adjustments below from changing the shared
			// config entries.
			MapResources cost = new MapResources();
			cost.seeds = resources.seeds;
			cost.water = resources.water;
			cost.nutrients = resources.nutrients;

			// Building on a tile that already holds roots credits back one roots cost.
			if (tileToBuild != null && tileToBuild.type == TileType.ROOTS) {
				cost.seeds -= GetCost(TileType.ROOTS, null, null).seeds;
				cost.water -= GetCost(TileType.ROOTS, null, null).water;
				cost.nutrients -= GetCost(TileType.ROOTS, null, null).nutrients;
			}

			// add cost for buying tiles in the way
			if (path != null) {
				// Every tile on the path is charged as roots; for example, a 3-tile path with
				// roots costing 2 seeds adds 6 seeds.
				cost.seeds += Mathf.RoundToInt (path.Count * GetCost(TileType.ROOTS, null, null).seeds);
				cost.water += Mathf.RoundToInt (path.Count * GetCost(TileType.ROOTS, null, null).water);
				cost.nutrients += Mathf.RoundToInt (path.Count * GetCost(TileType.ROOTS, null, null).nutrients);
			}

			return cost;
		}

		/// <summary>
		/// Deducts the full cost and returns true only when HaveEnoughToBuyTile approves; otherwise
		/// nothing changes and false is returned. The cost is computed again here with the same
		/// arguments.
		/// </summary>
		public bool BuyTile(TileType type, List<Tile> path, Tile tileToBuild){
			if (HaveEnoughToBuyTile (type, path, tileToBuild)) {
				// what is the cost of this tile
				MapResources resources = GetCost (type, path, tileToBuild); 

				if (resources != null) {
					availableResources.seeds -= resources.seeds;
					availableResources.water -= resources.water;
					availableResources.nutrients -= resources.nutrients;
					return true;
				}

				return false;
			}

			return false;
		}
	}
}

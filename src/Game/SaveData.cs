/*
 * Persists a running game as three binary files in the persistent data folder (level state,
 * changed tiles and living units) and keeps settings as JSON in PlayerPrefs. SaveGame proceeds
 * only when CanSave allows, deletes the old files, then writes level, tiles and units in that
 * order. Each writer logs and rethrows, so SaveGame reports false. Each loader returns null when
 * its file is missing or unreadable. IsLevelSaved needs all three files, so a save that stops
 * partway counts as no save.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections.Generic;
using System;
using UnityEngine;

namespace Game
{
	public class SaveData
	{
		/// <summary>
		/// Saving is refused on the web player, while any SeederBlast exists, before the level has
		/// started, or while delayed builds are still queued.
		/// </summary>
		private static bool CanSave(){
			return (!Application.isWebPlayer && UnityEngine.Object.FindObjectOfType<SeederBlast> () == null && LevelLogic.instance.gameStarted && !TileLogic.instance.delayBuild.HasTiles ());
		}

		public static bool IsLevelSaved(){
			try
			{
				// Every file is fully deserialized just to confirm that it loads; any exception
				// ends in false.
				if(!Application.isWebPlayer) {
					// get saved data
					LevelData saveLevelData = GetLevelData ();
					List<TileData> saveTilesData = GetTilesData ();
					List<UnitData> saveUnitData = GetUnitsData ();
					return (saveLevelData != null && saveTilesData != null && saveUnitData != null);
				}
			} catch(Exception e) {
				Debug.Log("Error finding save game");
				Debug.Log(e.Message);
				Debug.Log(e.StackTrace);
			}
			return false;
		}

		public static bool HasGameCompleted(){
			try{
				// Missing or unreadable settings yield a fresh SettingsData, so the answer then
				// comes from that fresh object's flag.
				SettingsData settingsData = GetSettingsData ();
				return settingsData.easyCompleted;
			} catch(Exception e) {
				Debug.Log("Error Getting Settings");
				Debug.Log(e.Message);
				Debug.Log(e.StackTrace);
			}
			return false;
		}

		public static bool SaveGame(){
			try {
				// Clearing first stops files from an older save from mixing with the new ones if a
				// later step fails.
				if (CanSave ()) {
					// clear out what was previously saved
					ClearSavedGame ();

					// Save Level data
					SaveLevelData ();

					// Save Tiles Data
					SaveTilesData ();

					// Save Units Data
					SaveUnitsData ();

					return true;
				}
			} catch (Exception e) {
				Debug.Log ("Error saving Game");
				Debug.Log (e.Message);
			}

			return false;
		}

		/// <summary>
		/// Each file is deleted only if present. Errors are logged and swallowed, so callers cannot
		/// tell whether deletion succeeded.
		/// </summary>
		public static void ClearSavedGame(){
			try{
				if (File.Exists (Path.Combine (Application.persistentDataPath, "Level.dat"))) {
					File.Delete (Path.Combine(Application.persistentDataPath, "Level.dat"));
				}
				if (File.Exists (Path.Combine (Application.persistentDataPath, "Tiles.dat"))) {
					File.Delete (Path.Combine(Application.persistentDataPath, "Tiles.dat"));
				}
				if (File.Exists (Path.Combine (Application.persistentDataPath, "Units.dat"))) {
					File.Delete (Path.Combine(Application.persistentDataPath, "Units.dat"));
				}
			} catch(Exception e) {
				Debug.Log("Error clearing save");
				Debug.Log(e.Message);
				Debug.Log(e.StackTrace);
			}
		}

		private static void SaveUnitsData(){
			try{
				Unit[] units = UnityEngine.Object.FindObjectsOfType<Unit> ();
				List<UnitData> returnData = new List<UnitData> ();

				foreach (Unit unit in units) {
					// Only living units are written. Each keeps its world position, the
					// coordinates of the tile it stands on, and its health as a fraction of the
					// maximum.
					if (unit.alive) {
						UnitData d = new UnitData ();
						d.type = unit.type;
						d.time = unit.time;
						d.healthPercent = unit.health / unit.maxHealth;
						d.posX = unit.transform.position.x;
						d.posY = unit.transform.position.y;
						d.tilePosX = unit.standingTile.posX;
						d.tilePosY = unit.standingTile.posY;
						returnData.Add (d);
					}
				}

				// The whole list goes into one file, replacing any earlier Units.dat.
				BinaryFormatter bf = new BinaryFormatter ();
				using (FileStream file = File.Create (Path.Combine (Application.persistentDataPath, "Units.dat"))) {
					bf.Serialize (file, returnData);
				}
			} catch(Exception e) {
				Debug.Log("Error saving UnitsData");
				Debug.Log(e.Message);
				Debug.Log(e.StackTrace);
				// Rethrowing lets SaveGame catch the failure and return false.
				throw;
			}
		}

		public static List<UnitData> GetUnitsData(){
			// check load game exists
			if (File.Exists(Path.Combine(Application.persistentDataPath, "Units.dat"))) {
				// The stream is closed on both the success path and the error path; on error the
				// caller gets null instead of an exception.
				FileStream file = null;

				try{
					BinaryFormatter bf = new BinaryFormatter ();
					file = File.Open (Path.Combine(Application.persistentDataPath, "Units.dat"), FileMode.Open);
					List<UnitData> saveData = (List<UnitData>)bf.Deserialize (file);
					file.Close ();
					return saveData;
				} catch(Exception e) {
					Debug.Log("Error loading UnitsData");
					Debug.Log(e.Message);
					Debug.Log(e.StackTrace);
					if(file != null) {
						file.Close();
					}
					return null;
				}
			}
			return null;
		}

		private static void SaveTilesData(){
			try{
				// When tiles is null nothing is written, leaving no Tiles.dat, so IsLevelSaved
				// later reports no save.
				if(TileLogic.instance.tiles != null) {
					List<TileData> returnData = new List<TileData> ();

					// tiles is indexed row first, as tiles[y][x]; null rows are skipped.
					for (int y = 0; y < TileLogic.instance.tiles.Length; y++) {
						if (TileLogic.instance.tiles [y] != null) {
							for (int x = 0; x < TileLogic.instance.tiles [y].Length; x++) {
								Tile t = TileLogic.instance.tiles [y] [x];
								// Only tiles that differ from a fresh one are kept: a non-empty
								// type, a dark or road tile, or a name other than "Tile".
								// Untouched tiles are not stored.
								if (t.type != TileType.EMPTY || t.darkTile || t.inRoad || t.name != "Tile") {
									TileData d = new TileData ();
									d.type = t.type;
									d.posX = t.posX;
									d.posY = t.posY;
									d.inRoad = t.inRoad;
									d.firstConstructed = t.firstConstructed;
									d.time = t.GetTime ();
									d.healthPercent = t.health / t.maxHealth;
									d.darkTile = t.darkTile;
									d.name = t.name;
									// Dark barracks also store their timers and the id of their
									// enemy marker, which links the tile to the marker entries in
									// Level.dat; expandTime is kept only when the barracks
									// expands.
									if (t.darkBarracks != null) {
										if (t.darkBarracks.expands) {
											d.expands = true;
											d.expandTime = t.darkBarracks.expandTime;
										}
										d.extraTime = t.darkBarracks.extraTime;
										d.heavyInterval = t.darkBarracks.interval;
										d.marker = t.darkBarracks.enemyMarker.id;
									}
									// If both barracks kinds are present, this interval overwrites
									// the dark one's.
									if (t.barracks != null) {
										d.heavyInterval = t.barracks.interval;
									}
									returnData.Add (d);
								}
							}
						}
					}

					BinaryFormatter bf = new BinaryFormatter ();
					using (FileStream file = File.Create (Path.Combine (Application.persistentDataPath, "Tiles.dat"))) {
						bf.Serialize (file, returnData);
					}
				}
			} catch(Exception e) {
				Debug.Log("Error saving TilesData");
				Debug.Log(e.Message);
				Debug.Log(e.StackTrace);
				throw;
			}
		}

		public static List<TileData> GetTilesData(){
			// check load game exists
			if (File.Exists(Path.Combine(Application.persistentDataPath, "Tiles.dat"))) {
				FileStream file = null;

				try{
					BinaryFormatter bf = new BinaryFormatter ();
					file = File.Open (Path.Combine(Application.persistentDataPath, "Tiles.dat"), FileMode.Open);
					List<TileData> saveData = (List<TileData>)bf.Deserialize (file);
					file.Close ();
					return saveData;
				} catch(Exception e) {
					Debug.Log("Error loading TilesData");
					Debug.Log(e.Message);
					Debug.Log(e.StackTrace);
					if(file != null) {
						file.Close();
					}
					return null;
				}
			}
			return null;
		}

		private static void SaveLevelData(){
			try{
				LevelData returnData = new LevelData ();

				returnData.constructed = LevelLogic.instance.constructed;
				returnData.unlocked = LevelLogic.instance.unlockedStructures;
				returnData.endStats = LevelLogic.instance.endStats;
				returnData.darkBarracksSpawned = LevelLogic.instance.darkBarracksSpawned;
				returnData.gameTime = LevelLogic.instance.gameTime;
				returnData.maxSeeders = LevelLogic.instance.maxSeeders;

				// The step matching the mode is stored. The attack check is a separate if, so
				// attack wins when both defend and attack report true; with no matching mode the
				// field keeps its default.
				if (LevelLogic.instance.IsClassicGame()) {
					returnData.tutorialStep = (int)UILogic.instance.canvas.tutorialPanel.stepClassic;
				} else if(LevelLogic.instance.IsDefendGame()) {
					returnData.tutorialStep = (int)UILogic.instance.canvas.tutorialPanel.stepDefend;
				} 

				if(LevelLogic.instance.IsAttackGame()) {
					returnData.tutorialStep = (int)UILogic.instance.canvas.tutorialPanel.stepAttack;
				}

				returnData.spawnTime = LevelLogic.instance.spawnTime;


				returnData.gameMode = LevelLogic.instance.gameMode;

				returnData.availableResources = ResourceLogic.instance.availableResources;
				returnData.resourceTime = ResourceLogic.instance.resourceTime;

				returnData.color = ColorLogic.instance.GetColorNumber ();

				returnData.arriveOrder = LevelLogic.instance.arriveOrder;

				returnData.enemyMarkerData = new List<EnemyMarkerData>();
				returnData.pauseTime = LevelLogic.instance.pauseTime;

				// Markers are reduced to plain values (id, count, and the tile given by its
				// coordinates) so that the list can be serialized.
				foreach(EnemyMarker marker in UILogic.instance.canvas.notificationPanel.enemyMarkers) {
					EnemyMarkerData newData = new EnemyMarkerData();
					newData.id = marker.id;
					newData.tilePosX = marker.tile.posX;
					newData.tilePosY = marker.tile.posY;
					newData.count = marker.count;
					returnData.enemyMarkerData.Add(newData);
				}

				BinaryFormatter bf = new BinaryFormatter ();
				using (FileStream file = File.Create (Path.Combine(Application.persistentDataPath, "Level.dat"))) {
					bf.Serialize (file, returnData);
				}
			} catch(Exception e) {
				Debug.Log("Error saving LevelData");
				Debug.Log(e.Message);
				Debug.Log(e.StackTrace);
				throw;
			}
		}

		public static LevelData GetLevelData(){
			// check load game exists
			if (File.Exists(Path.Combine(Application.persistentDataPath, "Level.dat"))) {
				FileStream file = null;

				try{
					BinaryFormatter bf = new BinaryFormatter ();
					file = File.Open (Path.Combine(Application.persistentDataPath, "Level.dat"), FileMode.Open);
					LevelData saveData = (LevelData)bf.Deserialize (file);
					file.Close ();
					return saveData;
				} catch(Exception e) {
					Debug.Log("Error loading LevelData");
					Debug.Log(e.Message);
					Debug.Log(e.StackTrace);
					if(file != null) {
						file.Close();
					}
					return null;
				}
			}
			return null;
		}

		public static void SaveSettingsData(SettingsData settingsData){
			try{
				// PlayerPrefs.Save writes the value to disk right away instead of waiting for the
				// application to quit.
				PlayerPrefs.SetString("SettingsData", JsonUtility.ToJson(settingsData));
				PlayerPrefs.Save();
			} catch(Exception exception) {
				Debug.Log("Error saving SettingsData");
				Debug.Log(exception.Message);
				Debug.Log(exception.StackTrace);
			}
		}

		public static SettingsData GetSettingsData(){
			// A missing key and unreadable JSON both fall back to a new SettingsData.
			if (PlayerPrefs.HasKey ("SettingsData")) {
				try{
					string settingsDataJson = PlayerPrefs.GetString ("SettingsData");
					SettingsData settingsData = JsonUtility.FromJson<SettingsData> (settingsDataJson);
					
					return settingsData;
				} catch(Exception e) {
					Debug.Log("Error loading SettingsData");
					Debug.Log(e.Message);
					Debug.Log(e.StackTrace);
				}
				return new SettingsData(); // return new data
			}
			return new SettingsData(); // return new data
		}
	}
}

/*
 * Shows reminder arrows over seeder-available tiles while a started, non-HARD game with seeders
 * unlocked is on the seeder tutorial dialog. Update adds up frame time and every 60 seconds places
 * one arrow on each such tile, shows it and lets it fade out by itself. Init hides the arrows and
 * resets the timer.
 */
using System.Collections.Generic;
using UnityEngine;
using Base;

namespace Game {
	public class SeederReminderLogic : BaseMonoBehaviour {

		public List<GameObject> arrows;

		private float time = 0f;
		private float maxTime = 60f;

		public void Init () {
			time = 0f;
			foreach (GameObject arrow in arrows) {
				arrow.SetActive(false);
			}
		}

		void Update () {
			bool condition = LevelLogic.instance.gameStarted;
			condition = condition && LevelLogic.instance.gameMode != GameMode.HARD;
			condition = condition && LevelLogic.instance.unlockedStructures.seeders;
			condition = condition && UILogic.instance.canvas.tutorialPanel.stepClassic == TutorialStepClassic.SEEDER_DIALOG;
			if (condition) {

				time += Time.deltaTime;
				if (time > maxTime) {
					// Subtracting keeps the overshoot, so 60.5 seconds leaves 0.5 toward the next
					// reminder.
					time -= maxTime;
					// k takes arrows in tile scan order, so arrows needs one entry per
					// seeder-available tile.
					int k = 0;
					if (TileLogic.instance.tiles != null) {
						for (int i = 0; i < TileLogic.instance.tiles.Length; i++) {
							if (TileLogic.instance.tiles[i] != null) {
								for (int j = 0; j < TileLogic.instance.tiles[i].Length; j++) {
									if (TileLogic.instance.tiles[i][j].type == TileType.SEEDER_AVAILABLE) {
										// Three above the tile's order draws the arrow over it.
										arrows[k].GetComponentInChildren<SpriteRenderer>().sortingOrder = TileLogic.instance.tiles[i][j].order + 3;
										arrows[k].transform.position = TileLogic.instance.tiles[i][j].transform.position;
										arrows[k].ChangeColor2DAlpha(1);
										arrows[k].TransitionIn();
										arrows[k].GetComponent<BaseTransition2D>().transitionOutAutoStart = true;
										k++;
									}
								}
							}
						}
					}
				}
			}
		}

		public void ResetTime () {
			time = 0f;
		}
	}
}

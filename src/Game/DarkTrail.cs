using System;  // Enables the use of the serializable attribute
using UnityEngine;  // Allows utitlization of the Unity game engine

namespace Game {  // The beginning of our Game namespace; as the name impluies, this designates that all code beneath these curly brackets will belong to the Game namespace.

	/// <summary>
	/// Particle trail that flies from where it spawns to the sage tile's bullet target, then stops
	/// emitting and removes itself once its particles fade.
	/// </summary>
	public class DarkTrail : Base.BaseMonoBehaviour {

		public ParticleSystem ps;  // A particle system
		private ParticleSystemRenderer pr;  // The rendering system for the particle system
		public float speed;  // Speed for the particle system!
		private Vector2 direction;  // Direction for the dark trail

		void Awake () {  // Do something before Start

			pr = GetComponent<ParticleSystemRenderer>();  // Assign a variable holding the rendering system for the particle effects
		}

		/// <summary>
		/// Direction is fixed once at Start, so a target that moves later still sets per-axis
		/// speeds from the first direction.
		/// </summary>
		void Start () {  // Set our direction!

			direction = Utility.GetDirection(TileLogic.instance.sageTile.bulletTarget.transform.position, transform.position);  // How about set the direction so the particles are going the right way!
		}

		void Update () {  // Update every frame!

			// Within 0.1 units the trail counts as arrived.
			if (Utility.Distance (TileLogic.instance.sageTile.bulletTarget.transform.position, transform.position) > 0.1f) {  // See how far along the distance the particle system has gone.  If it hasn't reached the target location yet...

				Vector3 goalPosition = new Vector3();  // Time to move it toward the target location

				// Each axis is scaled by that axis's share of the direction, so both axes reach
				// the target together; movement freezes while the game has not started, because
				// the step becomes zero.
				goalPosition.x = Mathf.MoveTowards (transform.position.x, TileLogic.instance.sageTile.bulletTarget.transform.position.x, Mathf.Abs(direction.x) * speed * UILogic.instance.config.tileSizeX * ((LevelLogic.instance.gameStarted) ? Time.deltaTime : 0));  // How to make it go towards the direction on the horizontal (x) axis
				goalPosition.y = Mathf.MoveTowards (transform.position.y, TileLogic.instance.sageTile.bulletTarget.transform.position.y, Mathf.Abs(direction.y) * speed * UILogic.instance.config.tileSizeY * ((LevelLogic.instance.gameStarted) ? Time.deltaTime : 0));  // How to make it go towards the direction on the vertical (y) axis
				goalPosition.z = 0;  // Eh, we're on the plane so let's not make it go behind or in front of the game

				transform.position = goalPosition;  // Set the new position

				// Sorting order 10000 keeps the trail drawn above the sage.
				pr.sortingOrder = 10000;  // It's important to display the dark trail on top of the sage so the player can see how they were being attacked
			}

			else {  // Well if it's at the target point then we need to not display any more particles

				ps.Stop();  // The particle system stops showing up!
			}

			// Destroyed only after remaining particles die out, so the trail fades rather than
			// vanishing on arrival.
			if (!ps.IsAlive(true)) {  // Once all the particles are done rendering...

				Destroy(gameObject);  // It needs to be removed from memory!
			}
		}
	}
}

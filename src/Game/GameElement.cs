using System;  // Enables the use of the serializable attribute
using UnityEngine;  // Allows utitlization of the Unity game engine

namespace Game {  // The beginning of our Game namespace; as the name impluies, this designates that all code beneath these curly brackets will belong to the Game namespace.

	/// <summary>
	/// Shared base for units and structures: holds health, progress and targeting state, and owns
	/// the lazily created health and progress bars.
	/// </summary>
	public abstract class GameElement : Base.BaseMonoBehaviour {  // GameElement derives from the Base.BaseMonoBehaviour class.

		[HideInInspector]  // As this variable is only for sharing information between GameElement instances rather than being set by an end user for a given instance, it is hidden from Unity's editor.
		public bool alive;   // A bool representing whether the element should be updating

		[HideInInspector]  // Again, this isn't set by an end user of Unity and we'd rather not see it in the editor.
		public GameElement blockedBy;   // The GameElement reference for the object that is blocking this one

		[HideInInspector]  // Not something set by the end user, so we hide this another variable.
		public bool hasProgress;   // A bool representing whether the element has progress to display in its progress bar

		[HideInInspector]  // Yup, this one too.
		public float progress;  // A float indicating the element's status in bringing some effect to fruition

		[HideInInspector]  // Hide from Unity as explained above.
		public bool moved;  // A bool representing whether the element has moved

		[HideInInspector]  // We'd rather not see this in the Unity Editor.
		public Tile standingTile;  // The tile reference for the tile that the element is standing on

		[HideInInspector]  // We'd rather not see this in the Unity Editor.
		public float health = 1;  // An element's current health

		[HideInInspector] // We'd rather not see this in the Unity Editor.
		public float maxHealth = 1;  // An element's maximum health

		[HideInInspector]  // As this isn't something that the end user of Unity sets, we didn't want to see it in the Unity Editor.
		public bool isUnit = false;  // Whether the element is a unit or not

		[HideInInspector]  // Unobtrusive on behalf of the end user.
		public bool isHeavy = false;  // Whether the element is a "heavy" or not

		[HideInInspector]  // Unobtrusive on behalf of the end user.
		public bool lookingForTarget;  // Whether the element is still looking for a target

		[HideInInspector]  // Unobtrusive on behalf of the end user.
		public GameElement target;  // The target of the element's attack

		public GameObject bulletTarget;  // The game object from which the element shoots (for units) or sprays (for structures) at its target
		protected GameObject healthBarObject;  // The game object identifying the element's health bar
		protected GameObject progressBarObject;  // The game object identifying the element's progress bar
		protected Base.BaseFillBar2D healthBar;  // The UI reference for the element's health bar
		protected Base.BaseFillBar2D progressBar;  // The UI reference for the element's progress bar

		/// <summary>
		/// Call after any change to health, maxHealth or alive; the bar is built on first need and
		/// afterwards only shown, hidden and refilled.
		/// </summary>
		public void UpdateHealthBar() {  // Updates the element's health bar

			// A bar appears only while health is below maxHealth, so an element at full health
			// shows none; maxHealth must stay non-zero or the fill below divides by zero.
			if (alive && (health < maxHealth)) {  // Checks whether the element is alive and should be displaying a health bar

				if (healthBarObject == null) {  // Checks whether the element's health bar has not been instantiated

					healthBarObject = Instantiate(UILogic.instance.prefabHealthFillBar);  // Instantiates a bar prefab and assigns it to our game object reference for the element's health bar
					healthBar = healthBarObject.GetComponentInChildren<Base.BaseFillBar2D>();  // Assigns the UI reference for the element's health bar
					healthBar.SetParent(this.gameObject);  // Parents the UI element to the GameElement object

					// The heavy offset takes precedence over the unit/tile choice, so a heavy unit
					// uses the heavy offset.
					if (isHeavy) {  // Checks whether the child is a "heavy" element
						healthBarObject.transform.localPosition = new Vector3(0, UILogic.instance.config.heavyHealthBarOffset);  // Sets health bar for a child the position appropriate for a "heavy" element (at configuration defined position below the GameElement game object)
					}

					else {  // Sets health bar for a child the position appropriate for a non-"heavy" element
						healthBarObject.transform.localPosition = new Vector3(0, (isUnit ? UILogic.instance.config.unitsHealthBarOffset : UILogic.instance.config.tilesHealthBarOffset));  // Checks whether the intended position of the health bar is for a unit or non-unit and sets accordingly
					}

					// Any tag other than "Friendly" gets the enemy colour; the colour is set once
					// at creation and not refreshed if the tag later changes.
					healthBar.SetBarColor(this.tag == "Friendly" ? UILogic.instance.config.healthBarColorFriendly : UILogic.instance.config.healthBarColorEnemies);  // Sets the color of the health bar according to whether it belongs to a "Friendly" or "Enemy" race
				}

				healthBarObject.SetActive(true);  // Enables the health bar
				// Fill is a 0..1 fraction, e.g. health 3 of maxHealth 4 gives 0.75.
				healthBar.percent = health/maxHealth;  // Sets the fill amount of the health bar.
			}

			else {  // Hides the GameElement's health bar if the element has full health or is dead

				if (healthBarObject != null) {  // Checks whether the GameElement even has a health bar, in which case we need to hide it
					healthBarObject.SetActive(false);  // Disables the health bar
				}
			}
		}

		/// <summary>
		/// Same lazy build-then-toggle pattern as the health bar, driven by hasProgress instead of
		/// missing health.
		/// </summary>
		public void UpdateProgressBar() {  // Updates the element's progress bar

			if (alive && hasProgress) {  // Checks whether the element is alive and should be displaying a progress bar

				if (progressBarObject == null) {  // Checks whether the element's progress bar has not been instantiated

					progressBarObject = Instantiate(UILogic.instance.prefabProgressFillBar);  // Instantiates a bar prefab and assigns it to our game object reference for the element's progress bar
					progressBar = progressBarObject.GetComponentInChildren<Base.BaseFillBar2D>();  // Assigns the UI reference for the element's progress bar
					progressBar.SetParent(this.gameObject);  // Parents the UI element to the GameElement object
					progressBarObject.transform.localPosition = new Vector3(0, UILogic.instance.config.progressBarOffset);  // Sets the progress bar at the configuration defined position relative to the GameElement game object
					progressBar.SetBarColor(this.tag == "Friendly" ? UILogic.instance.config.progressBarColorFriendly : UILogic.instance.config.progressBarColorEnemies);  // Sets the color of the progress bar according to whether it belongs to a "Friendly" or "Enemy" race
				}

				progressBarObject.SetActive(true);  // Enables the progress bar
				// Progress is passed straight through, so it is expected already in the 0..1 range
				// the bar uses.
				progressBar.percent = progress;  // Sets the fill amount of the progress bar.
			}

			else {  // Hides the GameElement's progress bar if the element has no progress to show or is dead

				if (progressBarObject != null) {  // Checks whether the GameElement even has a progress bar, in which case we need to hide it
					progressBarObject.SetActive(false);  // Disables the progress bar
				}
			}
		}

		/// <summary>
		/// Base does nothing; callers may invoke it on any element, and only overriding types
		/// react.
		/// </summary>
		public virtual void TakeDamage(float damage) {  // Take damage!  Does nothing here; derived elements may override it.
		}

		public virtual void SetTarget(GameElement t) {  // Assigns the target for the GameElement.  Does nothing here; derived elements may override it.
		}
	}
}

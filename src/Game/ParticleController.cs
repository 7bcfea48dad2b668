using UnityEngine;
using System;
using System.Collections;

namespace Game {

	/// <summary>
	/// Plays a particle effect and, once finished, returns it to the pool or destroys it.
	/// </summary>
	public class ParticleController : MonoBehaviour {  // A plain MonoBehaviour that drives pooled or one-off particle effects.

		public ParticleSystem ps;  // Bring on the particle effects!
		public bool pool;  // Should the effects be pooled or destroyed?

		public void SetColor(Color color) {  // Set the particle system colors!

			foreach (ParticleSystem pSystem in GetComponentsInChildren <ParticleSystem>()) {  // For each particle system...

				// Keeps each system's own alpha, so only the hue changes.
				pSystem.startColor = new Color (color.r, color.g, color.b, pSystem.startColor.a);  // Change the color!
			}
		}

		public void SetOrderInLayer(int order) {  // Set the order of the particles in the layer

			foreach (ParticleSystemRenderer pRenderer in GetComponentsInChildren <ParticleSystemRenderer>()) {  // For each particle system renderer...

				pRenderer.sortingOrder = order;  // Set the order of the particles in the layer!
			}
		}

		/// <summary>
		/// Safe to call again on a pooled instance: stopping old coroutines first keeps a second
		/// checker from also returning the object.
		/// </summary>
		public void Init() {  // Initialize the component!

			StopAllCoroutines();  // Stop any coroutines already running on this component, first!

			foreach (ParticleSystem pSystem in GetComponentsInChildren <ParticleSystem>()) {  // Initialize all particle systems

				pSystem.Clear();  // Clear any existing particle effects!
				pSystem.Play();  // Play the particle effects!
			}

			gameObject.SetActive(true);  // Make sure the particle controller is active

			StartCoroutine("CheckIfAlive");  // Initialize the coroutine to check if the particle effects are still going
		}

		IEnumerator CheckIfAlive() {  // Check if the particle effects are still going

			while (true) {  // Continuously do this...

				// Waits before the first check so freshly started particles are counted as alive.
				yield return new WaitForSeconds(0.5f);  // Check it every half second

				if (!ps.IsAlive(true)) {  // If the particle effects are done...
				
					if (pool) {  // And they are meant to be put back into the pool...

						// The loop keeps running after pooling until Init stops it or the object
						// is deactivated, which stops its coroutines.
						ParticleLogic.instance.PoolParticleController(this);  // Then put it back into the pool!
					} 

					else {  // Otherwise they're not pooled...

						Destroy(gameObject);  // Destroy the object (memory management ain't nothing to go around here)!
					}
				}
			}
		}
	}
}

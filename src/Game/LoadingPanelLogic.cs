/*
 * Runs a looping loading animation that reveals a list of images one by one over time and hides
 * itself only after a full cycle. Show(false) only requests hiding; Update performs the transition
 * out once a cycle has completed and no transition is running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Base;

namespace Game
{
	public class LoadingPanelLogic : BaseMonoBehaviour
	{
		public List<UnityEngine.UI.Image> images;
		public float timePerImage;

		BaseTransitionUI tran;
		float time;
		bool completed;
		bool tohide;
		bool completedOnce;

		void Awake()
		{
			tran = GetComponent<BaseTransitionUI>();
		}

		public void Show(bool show)
		{
			if (show)
			{
				foreach (UnityEngine.UI.Image img in images){
					img.gameObject.TransitionOut();
					img.gameObject.SetActive(false);
				}
				// Resetting every flag lets a new Show(true) start a fresh cycle even if a hide
				// was still pending.
				time = 0f;
				completed = false;
				completedOnce = false;
				tohide = false;

				TransitionIn();
			}
			else
			{
				tohide = true;
			}
		}

		void Update(){
			// Update does nothing while the panel itself is transitioning.
			if (!tran.onTransitionIn && !tran.onTransitionOut)
			{
				if (gameObject.activeSelf && completed && tohide)
				{
					TransitionOut();
				}
				else
				{
					// After hiding is requested, time runs ten times faster once a cycle has
					// completed or more than 3 seconds have passed. With tohide set the reset
					// below is skipped, so time keeps growing until completed turns true and the
					// next frame transitions out.
					time += Time.deltaTime * ((tohide && (completedOnce || time > 3f)) ? 10 : 1);
					// With 3 images and timePerImage 1, image i appears once time passes i+1
					// seconds. The cycle is complete from 3 to 4 seconds, then it restarts at 0
					// unless hiding was requested.
					if (time > timePerImage * (images.Count + 1) && !tohide)
					{
						time = 0f;
						completed = false;
					}
					else if (time > timePerImage * images.Count)
					{
						completed = true;
						completedOnce = true;
					}
					for (int i = 0; i < images.Count; i++)
					{
						if (time > timePerImage * (i + 1))
						{
							if (!images[i].gameObject.activeSelf)
							{
								images[i].gameObject.TransitionIn();
							}
						}
						else
						{
							if (images[i].gameObject.activeSelf)
							{
								images[i].gameObject.TransitionOut();
							}
						}
					}
				}
			}
		}
	}
}

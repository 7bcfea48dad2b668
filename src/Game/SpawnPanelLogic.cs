/*
 * Shows the enemy spawn time bar, which the caller fills with a ready-made percent. Show brings
 * the panel in only while hidden is false and, outside classic games, only while
 * darkBarracksSpawned is 0.
 */
using UnityEngine;
using UnityEngine.UI;

using Base;

namespace Game
{
    public class SpawnPanelLogic : BaseMonoBehaviour
    {
        public BaseFillBar2D spawnTime;
        public Image spawnDarkBarracksIcon;
        
        public bool hidden = true;


        public void UpdateSpawnTime(float percent)
        {
            this.spawnTime.percent = percent;
        }

        public void Show(bool show)
        {            
            if (show && !this.hidden)
            {
                if (LevelLogic.instance.IsClassicGame() || LevelLogic.instance.darkBarracksSpawned == 0)
                {
                    // TransitionIn runs only while the panel is inactive, so repeated Show(true)
                    // calls leave a visible panel alone.
                    if (!this.gameObject.activeSelf)
                    { this.TransitionIn(); }
                }
                else
                {
                    TransitionOut();
                }
            }
            else
            {
                TransitionOut();
            }
        }
    }
}

/*
 * Tracks the panel's enemy and alert markers. Init makes fresh lists and calls RemoveChilds on the
 * panel. Each marker added afterwards is parented under the panel and recorded in its list, and
 * Show switches the panel's active state.
 */
using UnityEngine;
using System.Collections.Generic;

using Base;

namespace Game
{
    public class NotificationPanelLogic : BaseMonoBehaviour
    {
        public GameObject enemyMarkerPrefab;
        public GameObject alertMarkerPrefab;

        [HideInInspector]
        public List<EnemyMarker> enemyMarkers;
        [HideInInspector]
        public List<AlertMarker> alertMarkers;


        public void Init()
        {
            this.enemyMarkers = new List<EnemyMarker>();
            this.alertMarkers = new List<AlertMarker>();

            this.gameObject.RemoveChilds();
        }

        /// <summary>
        /// Only the tracking list is cleared, so markers added earlier stay parented under the
        /// panel. Each entry of eMarkers then goes through AddEnemyMarker.
        /// </summary>
        public void SetMarkers(List<EnemyMarker> eMarkers)
        {
            this.enemyMarkers.Clear();
            foreach (EnemyMarker em in eMarkers)
            { this.AddEnemyMarker(em); }
        }

        public void AddEnemyMarker(EnemyMarker em)
        {
            em.transform.SetParent(this.transform);
            // SetParent keeps world scale by default, so the local scale is reset to one to drop
            // any scale taken from the new parent.
            em.transform.localScale = new Vector3(1, 1, 1);
            this.enemyMarkers.Add(em);
        }

        public void AddAlertMarker(AlertMarker am)
        {
            am.transform.SetParent(this.transform);
            am.transform.localScale = new Vector3(1, 1, 1);
            this.alertMarkers.Add(am);
        }


        public void Show(bool show)
        {
            if (show)
            {
                this.gameObject.SetActive(true);
            }
            else
            {
                this.gameObject.SetActive(false);
            }
        }
    }
}

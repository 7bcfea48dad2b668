/*
 * Drives one seeder blast: after 1.5 seconds of game time a wave spreads from this object for
 * another 1.5 seconds, then the object destroys itself. A normal blast damages enemy units and
 * heals damaged friendly tiles; a dark blast damages friendly units and heals nothing. Start
 * handles camera framing, the delayed visual and sound, and the pause only when the AI is
 * disabled, while Update applies the wave in every case.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Base;

namespace Game
{
    public class SeederBlast : BaseMonoBehaviour
    {
        /// <summary>
        /// Seconds counted only while the game is started; drives both the wave radius and the
        /// lifetime.
        /// </summary>
        float time;
        public bool dark;
        /// <summary>
        /// When false, the wave skips unit damage, so a normal blast only heals tiles.
        /// </summary>
        public bool kill = true;
        public bool center = true;

        void Start()
        {
            if (!LevelLogic.instance.ai.enabled)
            {
                // The camera follows when the blast is dark, when it is centered on easy
                // difficulty, or when the UI is hidden; it first zooms out to at least half of
                // zoomMax.
                if (dark || ((center && LevelLogic.instance.IsEasyDifficulty()) || LevelLogic.instance.hideUI)){
                    if (Camera.main.orthographicSize < UILogic.instance.cameraLogic.zoomMax / 2)
                    {
                        UILogic.instance.cameraLogic.ZoomCamera(UILogic.instance.cameraLogic.zoomMax / 2, UILogic.instance.config.interactiveSpeedZoom);
                    }

                    UILogic.instance.cameraLogic.MoveCamera(transform.position, UILogic.instance.config.interactiveSpeed);
                }

                if (!dark)
                {
                    StartCoroutine("ShowBlast");
                    // Only normal blasts set the level's pauseTime.
                    LevelLogic.instance.pauseTime = LevelLogic.instance.config.darkBarracks_blastPauseTime;
                }
                else
                {
                    StartCoroutine("ShowDarkBlast");
                }
            }
        }

        void Update()
        {
            // The counter freezes while gameStarted is false, delaying both the wave and
            // self-destruction.
            time += LevelLogic.instance.gameStarted ? Time.deltaTime : 0;

            if (time > 1.5f)
            {
                if (time <= 3f)
                {
                    if (kill)
                    {
                        GameElement ge;
                        List<GameElement> targetList;

                        if (!dark)
                            targetList = UnitLogic.instance.activeEnemies;
                        else
                            targetList = UnitLogic.instance.activeFriendlies;

                        for (int i = 0; i < targetList.Count; i++)
                        {
                            ge = targetList[i];
                            // The wave radius grows linearly from 0 to 70 distance units over 1.5
                            // s; at time 2.25 the ratio is 0.5, so units closer than 35 are hit. A
                            // unit inside is hit again every frame until time passes 3.
                            if (ge != null && ge.alive && ge.isUnit && Utility.Distance(transform.position, ge.transform.position) / 70f < (time - 1.5f) / 1.5f)
                            {
                                ge.TakeDamage(100f);
                            }
                        }
                    }

                    if (!dark && TileLogic.instance.tiles != null)
                    {
                        for (int i = 0; i < TileLogic.instance.tiles.Length; i++)
                        {
                            for (int j = 0; j < TileLogic.instance.tiles[i].Length; j++)
                            {
                                Tile t = TileLogic.instance.tiles[i][j];
                                if (t.alive && t.health < t.maxHealth && t.tag == "Friendly" && t.type != TileType.ALTAR)
                                {
                                    // Only damaged, living friendly tiles other than altars are
                                    // considered, and each frame one stays inside the wave and
                                    // below max it gets negative damage and a tree-birth effect
                                    // drawn two orders above it.
                                    if (Utility.Distance(transform.position, t.transform.position) / 70f < (time - 1.5f) / 1.5f)
                                    {
                                        t.TakeDamage(-100f);
                                        ParticleLogic.instance.GetTreeBirth(t.transform, UILogic.instance.config.healthBarColorFriendly, t.order + 2);
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    Destroy(gameObject);
                }
            }
        }

        IEnumerator ShowBlast()
        {
            // WaitForSeconds uses Unity's scaled time, not the gameStarted-gated counter in
            // Update.
            yield return new WaitForSeconds(1.5f);
            ParticleLogic.instance.GetBlast(transform);
            UILogic.instance.PlaySound("blast");
        }

        IEnumerator ShowDarkBlast()
        {
            yield return new WaitForSeconds(1.5f);
            ParticleLogic.instance.GetDarkBlast(transform);
            UILogic.instance.PlaySound("blast");
        }
    }
}

/*
 * Pools and spawns particle effects under one shared parent, reached through a static instance set
 * in Awake. Each pooled Get method reuses a deactivated effect from its type's list when one
 * exists, or else instantiates the prefab, names it and parents it here. It then applies color and
 * sorting order, calls Init and places the effect at the given transform with a per-type offset.
 * PoolParticleController is the return path: it deactivates the effect and files it into a list by
 * its object name, so the names given at creation must match its switch cases. Init destroys every
 * child and empties all lists.
 */
using System.Collections.Generic;
using UnityEngine;
using Base;

namespace Game
{
    public class ParticleLogic : BaseMonoBehaviour
    {
        /// <summary>
        /// Prefabs cloned on demand; only six of them have a list below that caches clones for
        /// reuse.
        /// </summary>
        public GameObject blast;
        public GameObject darkBlast;
        public GameObject treeBirth;
        public GameObject treeDeath;
        public GameObject darkTreeBirth;
        public GameObject darkTreeDeath;
        public GameObject stars;
        public GameObject dust;
        public GameObject smoke;
        public GameObject winLight;

        /// <summary>
        /// Idle, deactivated effects waiting for reuse; entries arrive only through
        /// PoolParticleController and are taken from index 0.
        /// </summary>
        private List<ParticleController> blastList = new List<ParticleController>();
        private List<ParticleController> treeBirthList = new List<ParticleController>();
        private List<ParticleController> treeDeathList = new List<ParticleController>();
        private List<ParticleController> darkTreeBirthList = new List<ParticleController>();
        private List<ParticleController> darkTreeDeathList = new List<ParticleController>();
        private List<ParticleController> dustList = new List<ParticleController>();

        /// <summary>
        /// Assigned in Awake, so a caller running before this object's Awake sees null, and a
        /// second ParticleLogic would overwrite it.
        /// </summary>
        public static ParticleLogic instance = null;

        void Awake()
        {
            instance = this;
        }

        public void Init()
        {
            // Clear all children
            int j = transform.childCount;
            // Destroy is deferred until the end of the frame, so childCount and GetChild(i) stay
            // valid while this loop runs.
            for (int i = 0; i < j; i++)
            {
                Destroy(transform.GetChild(i).gameObject);
            }

            stars.SetActive(false);

            // The pooled effects were children destroyed above, so the lists are emptied or later
            // Get calls would hand out destroyed objects.
            blastList.Clear();
            treeBirthList.Clear();
            treeDeathList.Clear();
            darkTreeBirthList.Clear();
            darkTreeDeathList.Clear();
            dustList.Clear();
        }

        public void InitStars()
        {
            // Init deactivates stars, so this has to run after Init for the stars to stay visible.
            stars.transform.position = Camera.main.transform.position;
            stars.SetActive(true);
        }

        /// <summary>
        /// Returns a blast at trans.position; the caller hands it back through
        /// PoolParticleController when finished.
        /// </summary>
        public ParticleController GetBlast(Transform trans)
        {
            ParticleController ps;

            if (blastList.Count > 0)
            {
                // Takes the oldest pooled entry; removing the element just read drops that first
                // slot.
                ps = blastList[0];
                blastList.Remove(blastList[0]);
                ps.gameObject.SetActive(true);
            }
            else
            {
                GameObject g = Instantiate(blast);
                ps = g.GetComponent<ParticleController>();
                // Setting the name renames the GameObject; PoolParticleController matches this
                // exact string to route it back into blastList.
                ps.name = "Blast";
                ps.transform.SetParent(transform);
            }
            // Init runs on both reused and fresh instances, so a pooled effect is restarted the
            // same way as a new one.
            ps.Init();

            ps.transform.position = trans.position;

            return ps;
        }

        /// <summary>
        /// Never pooled: each call instantiates, and because DarkBlast has no case in
        /// PoolParticleController, handing it back destroys the object.
        /// </summary>
        public ParticleController GetDarkBlast(Transform trans)
        {
            GameObject g = Instantiate(darkBlast);
            ParticleController ps = g.GetComponent<ParticleController>();
            ps.name = "DarkBlast";
            ps.transform.SetParent(transform);
            ps.Init();

            ps.transform.position = trans.position;

            return ps;
        }

        /// <summary>
        /// Color and treeOrder are set before Init on every call, so a reused effect does not carry
        /// over the color or order of its previous use.
        /// </summary>
        public ParticleController GetTreeBirth(Transform trans, Color color, int treeOrder)
        {
            ParticleController ps;

            if (treeBirthList.Count > 0)
            {
                ps = treeBirthList[0];
                treeBirthList.Remove(treeBirthList[0]);
                ps.gameObject.SetActive(true);
            }
            else
            {
                GameObject g = Instantiate(treeBirth);
                ps = g.GetComponent<ParticleController>();
                ps.name = "TreeBirth";
                ps.transform.SetParent(transform);
            }
            ps.SetColor(color);
            ps.SetOrderInLayer(treeOrder);
            ps.Init();

            // Placed 0.5 units right of trans; the other tree effects shift upward instead.
            ps.transform.position = new Vector3(trans.position.x + 0.5f, trans.position.y, trans.position.z);

            return ps;
        }

        public ParticleController GetTreeDeath(Transform trans, Color color, int treeOrder)
        {
            ParticleController ps;

            if (treeDeathList.Count > 0)
            {
                ps = treeDeathList[0];
                treeDeathList.Remove(treeDeathList[0]);
                ps.gameObject.SetActive(true);
            }
            else
            {
                GameObject g = Instantiate(treeDeath);
                ps = g.GetComponent<ParticleController>();
                ps.name = "TreeDeath";
                ps.transform.SetParent(transform);
            }
            ps.SetColor(color);
            ps.SetOrderInLayer(treeOrder);
            ps.Init();

            // Example: trans at (4, 2, 0) puts the effect at (4, 3, 0).
            ps.transform.position = new Vector3(trans.position.x, trans.position.y + 1f, trans.position.z);

            return ps;
        }

        /// <summary>
        /// Same pooling as GetTreeBirth, but only the sorting order is set; there is no color
        /// argument.
        /// </summary>
        public ParticleController GetDarkTreeBirth(Transform trans, int treeOrder)
        {
            ParticleController ps;

            if (darkTreeBirthList.Count > 0)
            {
                ps = darkTreeBirthList[0];
                darkTreeBirthList.Remove(darkTreeBirthList[0]);
                ps.gameObject.SetActive(true);
            }
            else
            {
                GameObject g = Instantiate(darkTreeBirth);
                ps = g.GetComponent<ParticleController>();
                ps.name = "DarkTreeBirth";
                ps.transform.SetParent(transform);
            }
            ps.SetOrderInLayer(treeOrder);
            ps.Init();

            ps.transform.position = trans.position;

            return ps;
        }

        public ParticleController GetDarkTreeDeath(Transform trans, int treeOrder)
        {
            ParticleController ps;

            if (darkTreeDeathList.Count > 0)
            {
                ps = darkTreeDeathList[0];
                darkTreeDeathList.Remove(darkTreeDeathList[0]);
                ps.gameObject.SetActive(true);
            }
            else
            {
                GameObject g = Instantiate(darkTreeDeath);
                ps = g.GetComponent<ParticleController>();
                ps.name = "DarkTreeDeath";
                ps.transform.SetParent(transform);
            }
            ps.SetOrderInLayer(treeOrder);
            ps.Init();

            // Example: trans at (4, 2, 0) puts the effect at (4, 2.7, 0).
            ps.transform.position = new Vector3(trans.position.x, trans.position.y + 0.7f, trans.position.z);

            return ps;
        }

        /// <summary>
        /// tileOrder becomes the sorting order, as treeOrder does in the tree effects.
        /// </summary>
        public ParticleController GetDust(Transform trans, Color color, int tileOrder)
        {
            ParticleController ps;

            if (dustList.Count > 0)
            {
                ps = dustList[0];
                dustList.Remove(dustList[0]);
                ps.gameObject.SetActive(true);
            }
            else
            {
                GameObject g = Instantiate(dust);
                ps = g.GetComponent<ParticleController>();
                ps.name = "Dust";
                ps.transform.SetParent(transform);
            }
            ps.SetColor(color);
            ps.SetOrderInLayer(tileOrder);
            ps.Init();

            ps.transform.position = trans.position;

            return ps;
        }

        public void PoolParticleController(ParticleController ps)
        {
            // Deactivated first, so the effect disappears whether it is then pooled or destroyed.
            ps.gameObject.SetActive(false);

            switch (ps.name)
            {
                case "Blast":
                    blastList.Add(ps);
                    break;
                case "TreeBirth":
                    treeBirthList.Add(ps);
                    break;
                case "TreeDeath":
                    treeDeathList.Add(ps);
                    break;
                case "DarkTreeBirth":
                    darkTreeBirthList.Add(ps);
                    break;
                case "DarkTreeDeath":
                    darkTreeDeathList.Add(ps);
                    break;
                case "Dust":
                    dustList.Add(ps);
                    break;
                case "Damage":
                    dustList.Add(ps);
                    break;
                default:
                    // Names with no list, such as DarkBlast, are destroyed rather than kept.
                    Destroy(ps.gameObject);
                    break;
            }
        }

        /// <summary>
        /// Not pooled: returns a fresh smoke clone parented here, so Init's child sweep also
        /// removes it.
        /// </summary>
        public GameObject GetDarkTrail(Transform trans)
        {
            GameObject g = Instantiate(smoke);
            g.transform.SetParent(transform);
            g.transform.position = trans.position;
            return g;
        }

        public GameObject GetWinLight(Transform trans, int order)
        {
            GameObject g = Instantiate(winLight);
            g.transform.SetParent(transform);
            g.transform.position = trans.position;
            // The order goes to the clone's ParticleSystemRenderer so it sorts against other
            // renderers; the clone is not pooled and Init removes it.
            g.GetComponent<ParticleSystemRenderer>().sortingOrder = order;
            return g;
        }
    }
}

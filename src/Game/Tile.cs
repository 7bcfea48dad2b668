/*
 * Models one cell of the level grid as a game element: its sprite layers, grid position, structure
 * type, health timers and links to the tile network kept by TileLogic. Player input enters through
 * Press, which opens the build menu, or through Build, which pays and then either transforms the
 * tile at once or queues roots along a path in TileLogic.delayBuild. Every type change goes
 * through TransformTileTo, which adjusts the LevelLogic.constructed counters and win or loss
 * panels, then calls ShowTransformParticles, AddTransformComponents and StartTransform in that
 * order, because each of them reads the new type. Each frame, Update sets the highlight level and
 * applies decay or regeneration through TakeDamage, and lethal damage sends the tile back through
 * TransformTileTo to EMPTY.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

namespace Game
{
    /// <summary>
    /// A grid cell that is also a damageable game element; health, maxHealth, alive, tag and target
    /// come from GameElement and are rewritten here whenever the type changes.
    /// </summary>
    public class Tile : GameElement
    {

        public LayerStructure structureLayer;
        public LayerTerrain terrainLayer;
        public LayerResource resourcesLayer;
        /// <summary>
        /// Every root sprite in this list is faded, recoloured and transformed together with the
        /// structure and trunk layers.
        /// </summary>
        public List<LayerRoot> rootLayer = new List<LayerRoot>();
        public LayerTrunk trunkLayer;
        /// <summary>
        /// Shown only while highlighted is above zero, with an alpha taken from the highlight
        /// level.
        /// </summary>
        public LayerHighlight highlightLayer;

        [HideInInspector]
        public TileType type;
        [HideInInspector]
        public int posX;
        [HideInInspector]
        public int posY;
        [HideInInspector]
        public bool inRoad;
        [HideInInspector]
        public Dictionary<Tile, Tile> pathTo;
        [HideInInspector]
        public bool expanded;
        /// <summary>
        /// Read by IsConnected for this tile and its four neighbours, and in Update it decides
        /// between decay and regeneration.
        /// </summary>
        [HideInInspector]
        public bool connectedToSeeder;
        /// <summary>
        /// Cleared by ShowTransformParticles once the tile becomes a friendly structure, so the
        /// seeder blast and attack-mode road in TransformTileTo run only on the first build here;
        /// the developer Alpha4 key sets it again.
        /// </summary>
        [HideInInspector]
        public bool firstConstructed = true;
        /// <summary>
        /// When false, Press ignores all input, developer keys included.
        /// </summary>
        [HideInInspector]
        public bool interactive = true;
        /// <summary>
        /// Base sorting order: the trunk draws at order, the structure at order + 1, and transform
        /// particles at order + 2 so they appear above both.
        /// </summary>
        [HideInInspector]
        public int order;
        /// <summary>
        /// Highlight level from 0 to 3 (none, hover, path or queued build, open in build menu),
        /// chosen each frame in Update.
        /// </summary>
        [HideInInspector]
        public int highlighted;
        /// <summary>
        /// Set by OnMouseOver and cleared at the end of Update, so the hover highlight lasts only
        /// while the hover callback keeps firing each frame.
        /// </summary>
        [HideInInspector]
        public bool mouseOver;
        /// <summary>
        /// Heal timer; it only advances after regenerationWait has passed regeneration_wait.
        /// </summary>
        float regenerationTime;
        /// <summary>
        /// Time since the last real hit; TakeDamage sets it back to 0, which delays healing.
        /// </summary>
        float regenerationWait;
        /// <summary>
        /// Decay timer; it is reduced by one decay_cycle per tick so leftover time carries into the
        /// next cycle.
        /// </summary>
        float decayTime;
        /// <summary>
        /// Cooldown in seconds before another damage alert may fire; TakeDamage sets it and Update
        /// counts it down.
        /// </summary>
        float damageAlerted;
        /// <summary>
        /// True from Show(true) until FadeIn reaches full opacity; Show(false) clears it.
        /// </summary>
        [HideInInspector]
        public bool fadingIn;
        [HideInInspector]
        public ASearch aSearch = new ASearch();
        /// <summary>
        /// Makes IsEnemyTile true unless a purifier reaches this tile, see IsPurified.
        /// </summary>
        [HideInInspector]
        public bool darkTile;
        /// <summary>
        /// AddTransformComponents adds and removes this component and the three below it to match
        /// the type; GetTime reads their timers.
        /// </summary>
        [HideInInspector]
        public DarkBarracks darkBarracks;
        [HideInInspector]
        public Protector protector;
        [HideInInspector]
        public DarkProtector darkProtector;
        [HideInInspector]
        public Barracks barracks;

        /// <summary>
        /// Showing restarts the fade from transparent and snaps the layers straight to their built
        /// state with an immediate transform; hiding stops every coroutine on the tile, including
        /// FadeIn and UnlockEffect.
        /// </summary>
        public void Show(bool show)
        {
            if(show)
            {
                // Stops any fade still running so two FadeIn loops never fight over the alpha.
                StopCoroutine("FadeIn");
                fadingIn = true;
                // The object must be active before StartCoroutine, because Unity cannot start
                // coroutines on an inactive object.
                gameObject.SetActive(true);
                StartTransform(true, true);
                StartCoroutine("FadeIn");
            }
            else
            {
                StopAllCoroutines();
                fadingIn = false;
                gameObject.SetActive(false);
            }            
        }

        /// <summary>
        /// Fades the structure, trunk, terrain, resource and root sprites from alpha 0 to 1 in
        /// steps of 0.2 every 0.1 seconds, about five steps or half a second; the highlight layer
        /// is left out.
        /// </summary>
        IEnumerator FadeIn()
        {
            List<SpriteRenderer> renderers = new List<SpriteRenderer>();            
            renderers.Add(structureLayer.GetComponent<SpriteRenderer>());
            renderers.Add(trunkLayer.GetComponent<SpriteRenderer>());
            renderers.Add(terrainLayer.GetComponent<SpriteRenderer>());
            renderers.Add(resourcesLayer.GetComponent<SpriteRenderer>());

            foreach(LayerRoot lRoot in rootLayer)
                renderers.Add(lRoot.GetComponent<SpriteRenderer>());

            // Keeps each sprite's RGB and only zeroes its alpha, so colours set by UpdateColors
            // survive the fade.
            foreach(SpriteRenderer sr in renderers)
                sr.color = new Color(sr.color.r, sr.color.g, sr.color.b, 0);

            float alpha = 0;
            const float inc = 0.2f;
            const float time = 0.1f;

            while(alpha < 1)
            {
                yield return new WaitForSeconds(time);

                alpha += inc;

                foreach(SpriteRenderer sr in renderers)
                    sr.color = new Color(sr.color.r, sr.color.g, sr.color.b, alpha);
            }

            // Forces alpha to exactly 1, whatever value the repeated 0.2 additions ended on.
            foreach(SpriteRenderer sr in renderers)
                sr.color = new Color(sr.color.r, sr.color.g, sr.color.b, 1);

            fadingIn = false;
        }

        /// <summary>
        /// Unity calls this on every frame the cursor is over the tile's collider.
        /// </summary>
        void OnMouseOver()
        {
            mouseOver = true;
        }

        /// <summary>
        /// Works out the highlight level, then, once the game has started, runs decay or
        /// regeneration for live friendly structures.
        /// </summary>
        void Update()
        {

            // While the UI is hidden, every tile drops its highlight.
            if(LevelLogic.instance.hideUI)
                highlighted = 0;
            else
            {

                // Priority order: the tile open in the build menu is 3; a tile on the highlighted
                // path or queued in delayBuild is 2; hovering is 1, but only while no build menu
                // is open.
                if(UILogic.instance.canvas.buildMenu.currentTile == this)
                    highlighted = 3;
                else if(TileLogic.instance.highlightedPath != null && TileLogic.instance.highlightedPath.Contains(this)
                    || TileLogic.instance.delayBuild.ContainsTile(this))
                    highlighted = 2;
                else if(mouseOver && UILogic.instance.canvas.buildMenu.currentTile == null)
                    highlighted = 1;
                else
                    highlighted = 0;

            }

            if(highlighted > 0)
            {
                // The alpha is level divided by 6: hover gives about 0.17, path about 0.33 and the
                // selected tile 0.5.
                highlightLayer.SetColor2DAlpha(highlighted / 6f);

                // Calls SetActive only when the state really changes.
                if(!highlightLayer.gameObject.activeSelf)
                    highlightLayer.gameObject.SetActive(true);
            }
            else
            {
                if(highlightLayer.gameObject.activeSelf)
                    highlightLayer.gameObject.SetActive(false);
            }

            // Cleared after use, so hover has to be reported again on the next frame.
            mouseOver = false;

            if(alive && LevelLogic.instance.gameStarted)
            {

                // Counts the alert cooldown down to zero or below, after which TakeDamage may
                // alert again.
                if(damageAlerted > 0)
                    damageAlerted -= LevelLogic.instance.gameStarted ? Time.deltaTime : 0;

                // Decay: a live friendly non-altar structure that is cut off from the seeders, or
                // sits in enemy territory, loses decay_amount of its maxHealth once per
                // decay_cycle. For example, 0.1 of a maxHealth of 20 is 2 health per cycle.
                if(health > 0
                    && tag == "Friendly"
                    && type != TileType.ALTAR
                    && (!connectedToSeeder || IsEnemyTile()))
                {
                    decayTime += LevelLogic.instance.gameStarted ? Time.deltaTime : 0;

                    if(decayTime >= LevelLogic.instance.config.decay_cycle)
                    {
                        // Damage here is a fraction of maxHealth, so every structure type decays
                        // in the same number of cycles.
                        TakeDamage(LevelLogic.instance.config.decay_amount * maxHealth);

                        decayTime -= LevelLogic.instance.config.decay_cycle;
                    }
                }
                else if(health < maxHealth 
                        && tag == "Friendly"
                        && type != TileType.ALTAR
                        && connectedToSeeder
                        && !IsEnemyTile())
                {
                    regenerationWait += LevelLogic.instance.gameStarted ? Time.deltaTime : 0;

                    if(regenerationWait > LevelLogic.instance.config.regeneration_wait)
                    {
                        regenerationTime += LevelLogic.instance.gameStarted ? Time.deltaTime : 0;

                        if(regenerationTime >= LevelLogic.instance.config.regeneration_cycle)
                        {
                            // Healing is negative damage; TakeDamage clamps the result to
                            // maxHealth and does not count it as a hit.
                            TakeDamage(-LevelLogic.instance.config.regeneration_amount * maxHealth);

                            regenerationTime -= LevelLogic.instance.config.regeneration_cycle;
                        }
                    }
                }
                else
                {
                    // Resets both cycle timers so decay or healing that starts later begins a full
                    // cycle away; regenerationWait is left unchanged.
                    decayTime = 0;
                    regenerationTime = 0;
                }

            }

        }

        /// <summary>
        /// Stores the base order and gives the structure one more than the trunk so the building
        /// sits in front of its trunk.
        /// </summary>
        public void SetOrderInLayer(int order)
        {
            this.order = order;

            trunkLayer.GetComponent<SpriteRenderer>().sortingOrder = order;
            structureLayer.GetComponent<SpriteRenderer>().sortingOrder = order + 1;
        }

        /// <summary>
        /// Single entry point for changing a tile's type; calling it with the current type does
        /// nothing. The first part updates counters and game outcome for the old or new type. The
        /// second part resets the tile to a neutral state and rebuilds it for the new type.
        /// </summary>
        public void TransformTileTo(TileType newType, bool immediate)
        {

            if(newType != type)
            {

                // If the tile lies on the path previewed by the build menu, the menu closes
                // because that preview no longer matches the grid.
                if(TileLogic.instance.highlightedPath != null
                    && TileLogic.instance.highlightedPath.Contains(this))
                    UILogic.instance.canvas.buildMenu.Hide();
                
                // Removing a structure: decrements its counter whether or not immediate is set,
                // and for buildings on resource spots turns the target into the matching
                // _AVAILABLE type so the spot can be built again.
                if(newType == TileType.EMPTY)
                {
                    // Losing the sage shows the defeat panel.
                    if(type == TileType.SAGE)
                        UILogic.instance.canvas.defeatPanel.Show(true);
                    else if(type == TileType.ALTAR
                        || type == TileType.DARK_ALTAR)
                        LevelLogic.instance.constructed.altars--;
                    else if(type == TileType.SEEDER)
                    {
                        LevelLogic.instance.constructed.seeders--;
                        // A destroyed seeder leaves a free seeder spot rather than bare ground.
                        newType = TileType.SEEDER_AVAILABLE;
                    } 
                    else if(type == TileType.WATER_EXTRACTOR)
                    {
                        LevelLogic.instance.constructed.water--;
                        newType = TileType.WATER_AVAILABLE;
                    }
                    else if(type == TileType.NUTRIENT_EXTRACTOR)
                    {
                        LevelLogic.instance.constructed.nutrients--;
                        newType = TileType.NUTRIENT_AVAILABLE;
                    }
                    else if(type == TileType.PROTECTOR)
                    {
                        // Raises ColorLogic's changed flag for protector, purifier, barracks and
                        // dark structures, whether they are added or removed.
                        ColorLogic.instance.changed = true;

                        LevelLogic.instance.constructed.protectors--;
                    }
			        else if(type == TileType.PURIFY)
			        {
			            ColorLogic.instance.changed = true;

			            LevelLogic.instance.constructed.purifiers--;
                        // A destroyed purifier leaves a free purify spot.
                        newType = TileType.PURIFY_AVAILABLE;
			        }
                    else if(type == TileType.ROOTS)
                    {                        
                        LevelLogic.instance.constructed.roots--;
                    }
                    else if(type == TileType.BARRACKS)
                    {
                        ColorLogic.instance.changed = true;

                        LevelLogic.instance.constructed.barracks--;
                    }
                    else if(type == TileType.DARK_BARRACKS)
                    {
                        ColorLogic.instance.changed = true;

                        LevelLogic.instance.constructed.darkBarracks--;

                        if(LevelLogic.instance.IsClassicGame() || LevelLogic.instance.IsDefendGame())
                        {
                            // In classic and defend modes, victory comes when the number of dark
                            // barracks spawned has reached arriveList.Count and none remain. For
                            // example, with three arrivals all spawned, destroying the last dark
                            // barracks brings the counter to 0 and shows the victory panel.
                            if(LevelLogic.instance.darkBarracksSpawned >= LevelLogic.instance.arriveList.Count
                            && LevelLogic.instance.constructed.darkBarracks <= 0)
                                UILogic.instance.canvas.victoryPanel.Show(true);
                        }

                    }
                    else if(type == TileType.DARK_SAGE)
                    {
                        ColorLogic.instance.changed = true;

                        // Destroying the dark sage wins at once, whatever the mode.
                        UILogic.instance.canvas.victoryPanel.Show(true);
                    }
                    else if(type == TileType.DARK_PROTECTOR)
                    {
                        ColorLogic.instance.changed = true;

                        LevelLogic.instance.constructed.darkProtectors--;
                    }
                     
                }
                else if(newType == TileType.SAGE
                    || newType == TileType.ALTAR)
                {
                }
                else
                {
                    if(newType == TileType.SEEDER)
                    {
                        // Immediate transforms skip counters, and this holds for every build
                        // branch below.
                        if(!immediate)
                        {
                            LevelLogic.instance.constructed.seeders++;

                            // maxSeeders is a high-water mark, so the analytics event fires only
                            // when a new peak is reached. With a peak of 4, losing one and
                            // rebuilding brings the count back to 4, which is not greater than 4,
                            // so no event fires.
                            if(LevelLogic.instance.constructed.seeders > LevelLogic.instance.maxSeeders)
                            {
                                LevelLogic.instance.maxSeeders = LevelLogic.instance.constructed.seeders;

                                AnalyticsManager.BuildSeeder();
                            }
                        }

                        if(firstConstructed && !immediate)
                        {

                            // On the first seeder build in attack mode, tiles whose name is not
                            // "Tile" also show and lay a road to the centre tile.
                            if(LevelLogic.instance.IsAttackGame() && name != "Tile")
                            {
                                TileLogic.instance.ShowPath(this);
                                TileLogic.instance.MakeRoad(this, TileLogic.instance.centerTile);
                                TileLogic.instance.ShowTilesOnRoad();
                            }

                            SeederBlast sb = Instantiate(UILogic.instance.prefabSeederBlast).GetComponent<SeederBlast>();
				            sb.transform.position = transform.position;
                        }

                        // The barracks unlock needs a seeder count taken from the easy or normal
                        // config value; UnlockEffect plays the reveal and sets the flag when it
                        // finishes.
                        if(!LevelLogic.instance.unlockedStructures.barracks
                            && ((LevelLogic.instance.IsEasyDifficulty() && LevelLogic.instance.constructed.seeders >= LevelLogic.instance.config.barracks_seedersNeededEasy)
                            || (!LevelLogic.instance.IsEasyDifficulty() && LevelLogic.instance.constructed.seeders >= LevelLogic.instance.config.barracks_seedersNeeded)))
                            StartCoroutine("UnlockEffect");

                    }                
                    else if(newType == TileType.WATER_EXTRACTOR)
                    {
                        if(!immediate)
                            LevelLogic.instance.constructed.water++;
                    }
                    else if(newType == TileType.NUTRIENT_EXTRACTOR)
                    {
                        if(!immediate)
                            LevelLogic.instance.constructed.nutrients++;
                    }
                    else if(newType == TileType.PROTECTOR
                    	|| newType == TileType.PURIFY)
                    {
                        ColorLogic.instance.changed = true;

                    	// The build menu requests PROTECTOR on a purify spot (see CanBuild); here
                    	// that request becomes PURIFY and counts as a purifier instead of a
                    	// protector.
                    	if(type == TileType.PURIFY_AVAILABLE)
                    	{
                    		newType = TileType.PURIFY;

                            if(!immediate)
                    		    LevelLogic.instance.constructed.purifiers++;
                    	}
                    	else
                        {
                            if(!immediate)
                                LevelLogic.instance.constructed.protectors++;
                        }

                    }
                    else if(newType == TileType.ROOTS)
                    {
                        if(!immediate)
                            LevelLogic.instance.constructed.roots++;
                    }
                    else if(newType == TileType.BARRACKS)
                    {
                        ColorLogic.instance.changed = true;

                        if(!immediate)
                            LevelLogic.instance.constructed.barracks++;
                    }
                    else if(newType == TileType.DARK_BARRACKS)
                    {
                        ColorLogic.instance.changed = true;

                        if(!immediate)
                            LevelLogic.instance.constructed.darkBarracks++;
                    }
                    else if(newType == TileType.DARK_PROTECTOR)
                    {
                        ColorLogic.instance.changed = true;

                        if(!immediate)
                            LevelLogic.instance.constructed.darkProtectors++;
                    }
                    else if(newType == TileType.DARK_SAGE)
                    {
                        ColorLogic.instance.changed = true;
                    }

                }

                // The old type is kept so ShowTransformParticles can choose death particles for
                // what was removed.
                TileType oldType = type;
                type = newType;

                // Resets the tile to an untagged, dead element that is in neither unit list;
                // ShowTransformParticles then tags it and re-registers it only if the new type is
                // a structure.
                tag = "Untagged";
                alive = false;
                hasProgress = false;
                blockedBy = null;
                UnitLogic.instance.activeEnemies.Remove(this);
                UnitLogic.instance.activeFriendlies.Remove(this);

                // Must follow the type assignment, because it and AddTransformComponents both
                // switch on the new type.
                bool buildMode = ShowTransformParticles(oldType, immediate);
                AddTransformComponents();

                // The new structure starts at full health, and non-structures end up at 1/1 from
                // the default case.
                maxHealth = health;

                StartTransform(buildMode, immediate);
            }

        }

        /// <summary>
        /// Tags and registers the tile for its new type and plays birth or death particles unless
        /// immediate is set. It returns true when the new type is a dark or friendly structure, so
        /// StartTransform animates the layers in, and false for every other type, so they animate
        /// out.
        /// </summary>
        bool ShowTransformParticles(TileType oldType, bool immediate)
        {

            bool buildMode = true;

            // Dark structures become enemies; the dark altar is tagged Enemy here but IsConnected
            // does not let it spread enemy territory.
            if(type == TileType.DARK_BARRACKS
                || type == TileType.DARK_SAGE
                || type == TileType.DARK_PROTECTOR
                || type == TileType.DARK_ALTAR)
            {
                tag = "Enemy";
                UnitLogic.instance.activeEnemies.Add(this);
                alive = true;

                if(!immediate)
                    ParticleLogic.instance.GetDarkTreeBirth(transform, order + 2);
            }
            else if(type == TileType.SEEDER
                || type == TileType.WATER_EXTRACTOR
                || type == TileType.NUTRIENT_EXTRACTOR
                || type == TileType.PROTECTOR
                || type == TileType.BARRACKS
                || type == TileType.ROOTS
                || type == TileType.SAGE
                || type == TileType.ALTAR
                || type == TileType.PURIFY)
            {
                // Sage and altar are included, so they become friendly targets, although only the
                // sage gets birth particles below; roots and altar get none.
                tag = "Friendly";
                firstConstructed = false;
                UnitLogic.instance.activeFriendlies.Add(this);
                alive = true;

                if(!immediate)
                {
                    if(type == TileType.SEEDER
                        || type == TileType.SAGE)
                        ParticleLogic.instance.GetTreeBirth(transform, UILogic.instance.config.seederColor, order + 2);
                    else if(type == TileType.WATER_EXTRACTOR)
                        ParticleLogic.instance.GetTreeBirth(transform, ColorLogic.instance.configColor.waterExtractorColor, order + 2);
                    else if(type == TileType.NUTRIENT_EXTRACTOR)
                        ParticleLogic.instance.GetTreeBirth(transform, ColorLogic.instance.configColor.nutrientsExtractorColor, order + 2);
                    else if(type == TileType.PROTECTOR)
                        ParticleLogic.instance.GetTreeBirth(transform, ColorLogic.instance.configColor.protectorColor, order + 2);
                    else if(type == TileType.PURIFY)
                        ParticleLogic.instance.GetTreeBirth(transform, UILogic.instance.config.purifyColor, order + 2);
                    else if(type == TileType.BARRACKS)
                        ParticleLogic.instance.GetTreeBirth(transform, ColorLogic.instance.configColor.barrakcsColor, order + 2);

                }
            }
            else
            {
                // Any other type counts as a removal, and the death particles are chosen from the
                // type that was just replaced.
                buildMode = false;

                if(!immediate)
                {
                    if(oldType == TileType.SEEDER
                        || oldType == TileType.SAGE)
                        ParticleLogic.instance.GetTreeDeath(transform, UILogic.instance.config.seederColor, order + 2);
                    else if(oldType == TileType.WATER_EXTRACTOR)
                        ParticleLogic.instance.GetTreeDeath(transform, ColorLogic.instance.configColor.waterExtractorColor, order + 2);
                    else if(oldType == TileType.NUTRIENT_EXTRACTOR)
                        ParticleLogic.instance.GetTreeDeath(transform, ColorLogic.instance.configColor.nutrientsExtractorColor, order + 2);
                    else if(oldType == TileType.PROTECTOR)
                        ParticleLogic.instance.GetTreeDeath(transform, ColorLogic.instance.configColor.protectorColor, order + 2);
                    else if(oldType == TileType.PURIFY)
                        ParticleLogic.instance.GetTreeDeath(transform, UILogic.instance.config.purifyColor, order + 2);
                    else if(oldType == TileType.BARRACKS)
                        ParticleLogic.instance.GetTreeDeath(transform, ColorLogic.instance.configColor.barrakcsColor, order + 2);
                    else if(oldType == TileType.DARK_BARRACKS
                            || oldType == TileType.DARK_PROTECTOR
                            || oldType == TileType.DARK_SAGE)
                        ParticleLogic.instance.GetDarkTreeDeath(transform, order + 2);
                }
            }

            return buildMode;
        }

        /// <summary>
        /// First removes any behaviour component from the previous type, then sets the starting
        /// health for the new type and adds the component it needs. Unity's Destroy takes effect at
        /// the end of the frame.
        /// </summary>
        void AddTransformComponents()
        {
            if(protector != null)
                Destroy(protector);

            if(barracks != null)
                Destroy(barracks);

            if(darkBarracks != null)
                Destroy(darkBarracks);

            if(darkProtector)
                Destroy(darkProtector);

            switch(type)
            {
                case TileType.SAGE:
                    health = LevelLogic.instance.config.sage_life;
                    break;
                case TileType.ALTAR:
                case TileType.DARK_ALTAR:
                    health = LevelLogic.instance.config.altar_life;
                    break;
                case TileType.SEEDER:
                    health = LevelLogic.instance.config.seeder_life;
                    break;
                case TileType.WATER_EXTRACTOR:
                    health = LevelLogic.instance.config.waterExtractor_life;
                    break;
                case TileType.NUTRIENT_EXTRACTOR:
                    health = LevelLogic.instance.config.nutrientsExtractor_life;
                    break;
                case TileType.PROTECTOR:
                    health = LevelLogic.instance.config.protector_life;
                    protector = gameObject.AddComponent<Protector>();
                    break;
                case TileType.PURIFY:
                    // A purifier uses the protector's health and the same Protector behaviour.
                    health = LevelLogic.instance.config.protector_life;
                    protector = gameObject.AddComponent<Protector>();
                    break;
                case TileType.BARRACKS:
                    health = LevelLogic.instance.config.barracks_life;
                    barracks = gameObject.AddComponent<Barracks>();
                    // Barracks are the only type here that turns hasProgress on; TransformTileTo
                    // has already set it to false.
                    hasProgress = true;
                    break;
                case TileType.DARK_BARRACKS:
                    health = LevelLogic.instance.config.darkBarracks_life;
                    darkBarracks = gameObject.AddComponent<DarkBarracks>();
                    break;
                case TileType.DARK_PROTECTOR:
                    health = LevelLogic.instance.config.darkProtector_life;
                    darkProtector = gameObject.AddComponent<DarkProtector>();
                    break;
                case TileType.DARK_SAGE:
                    health = LevelLogic.instance.config.darkSage_life;
                    break;
                default:
                    // Empty ground, roots, the available spots and any other type get 1 health.
                    health = 1;
                    break;
            }

        }

        /// <summary>
        /// When not immediate, refreshes the connection network, this tile's colours, its own and
        /// neighbouring terrain, and the delayed terrain update. Then it plays the layer transition
        /// in or out. An immediate call skips all the refreshing and snaps the layers to their end
        /// state.
        /// </summary>
        public void StartTransform(bool build, bool immediate)
        {
            if(!immediate)
            {
                TileLogic.instance.UpdateConnection();
                UpdateColors();

                UpdateNearTerrains();
                TileLogic.instance.UpdateTerrainsOverTime();
            }

            if(build)
                StartTransformIn(immediate);
            else
                StartTransformOut(immediate);

        }

        /// <summary>
        /// Terrain sprites depend on neighbours, so the four orthogonal neighbours are updated as
        /// well; GetTile results are null-checked at the grid edge.
        /// </summary>
        void UpdateNearTerrains()
        {
            terrainLayer.UpdateTerrain();

            Tile t = TileLogic.instance.GetTile(posX - 1, posY);
            if(t != null)
                t.terrainLayer.UpdateTerrain();

            t = TileLogic.instance.GetTile(posX + 1, posY);
            if(t != null)
                t.terrainLayer.UpdateTerrain();

            t = TileLogic.instance.GetTile(posX, posY - 1);
            if(t != null)
                t.terrainLayer.UpdateTerrain();

            t = TileLogic.instance.GetTile(posX, posY + 1);
            if(t != null)
                t.terrainLayer.UpdateTerrain();

            // A purifier or purify spot also refreshes the resource layer of purify tiles in a
            // square of side 2 × purify_distance + 1, which is 25 cells for a distance of 2.
            // Purify spots count only if they are within TileDistance and joined to this tile by a
            // direct road path.
            if(type == TileType.PURIFY
                || type == TileType.PURIFY_AVAILABLE)
            {
                for(int i = -LevelLogic.instance.config.purify_distance; i <= LevelLogic.instance.config.purify_distance; i++)
                    for(int j = -LevelLogic.instance.config.purify_distance; j <= LevelLogic.instance.config.purify_distance; j++)
                    {
                        t = TileLogic.instance.GetTile(posX + i, posY + j);

                        if(t != null)
                        {
                            if(t.type == TileType.PURIFY
                                || (t.type == TileType.PURIFY_AVAILABLE
                                    && Utility.TileDistance(this, t) <= LevelLogic.instance.config.purify_distance
                                    && TileLogic.instance.FindDirectPathInRoad(this, t, new List<Tile>())))
                                t.resourcesLayer.UpdateResource();
                        }
                    }
            }

        }

        /// <summary>
        /// Updates the resource sprite first, then starts the out-animation on every structure
        /// layer; with immediate set, the end state is applied at once and no animation plays.
        /// </summary>
        void StartTransformOut(bool immediate)
        {
            resourcesLayer.UpdateResource();

            structureLayer.StartTransformOut();
            trunkLayer.StartTransformOut();

            foreach(LayerRoot lRoot in rootLayer)
                lRoot.StartTransformOut(true);

            if(immediate)
                EndTransformOut();

        }

        void EndTransformOut()
        {
            structureLayer.EndTransformOut();
            trunkLayer.EndTransformOut();

            foreach(LayerRoot lRoot in rootLayer)
                lRoot.EndTransformOut();
        }

        /// <summary>
        /// Mirror of StartTransformOut for building: with immediate set, EndTransformIn follows at
        /// once.
        /// </summary>
        void StartTransformIn(bool immediate)
        {
            resourcesLayer.UpdateResource();

            structureLayer.StartTransformIn();
            trunkLayer.StartTransformIn();

            foreach(LayerRoot lRoot in rootLayer)
                lRoot.StartTransformIn(true);

            if(immediate)
                EndTransformIn();
        }

        void EndTransformIn()
        {
            structureLayer.EndTransformIn();
            trunkLayer.EndTransformIn();

            foreach(LayerRoot lRoot in rootLayer)
                lRoot.EndTransformIn();
        }
        
        /// <summary>
        /// Handles a click on the tile. In developer mode, held number keys force types, and most
        /// of them switch between a resource spot and its built form. Otherwise, if the camera
        /// allows presses, a click closes an open build menu or opens one for this tile.
        /// </summary>
        public void Press()
        {
            if(interactive)
            {
                bool developerMode = LevelLogic.instance.developerMode;

                if(developerMode && Input.GetKey(KeyCode.Alpha1))
                    TransformTileTo(TileType.ROOTS, false);
                else if(developerMode && Input.GetKey(KeyCode.Alpha2))
                {
                    if(type == TileType.WATER_AVAILABLE)
                        TransformTileTo(TileType.WATER_EXTRACTOR, false);
                    else
                        TransformTileTo(TileType.WATER_AVAILABLE, false);
                }
                else if(developerMode && Input.GetKey(KeyCode.Alpha3))
                {
                    if(type == TileType.NUTRIENT_AVAILABLE)
                        TransformTileTo(TileType.NUTRIENT_EXTRACTOR, false);
                    else
                        TransformTileTo(TileType.NUTRIENT_AVAILABLE, false);
                }
                else if(developerMode && Input.GetKey(KeyCode.Alpha4))
                {
                    // Re-arms the first-build effects so a forced seeder plays its blast again.
                    firstConstructed = true;
                    if(type == TileType.SEEDER_AVAILABLE)
                        TransformTileTo(TileType.SEEDER, false);
                    else
                        TransformTileTo(TileType.SEEDER_AVAILABLE, false);

                }
                else if(developerMode && Input.GetKey(KeyCode.Alpha5))
                {
                    TransformTileTo(TileType.PROTECTOR, false);

                }
                else if(developerMode && Input.GetKey(KeyCode.Alpha6))
                {
                    if(type == TileType.PURIFY_AVAILABLE)
                        TransformTileTo(TileType.PURIFY, false);
                    else
                        TransformTileTo(TileType.PURIFY_AVAILABLE, false);

                }
                else if(developerMode && Input.GetKey(KeyCode.Alpha7))
                {
                    TransformTileTo(TileType.BARRACKS, false);
                }
                else if(developerMode && Input.GetKey(KeyCode.Alpha8))
                {
                    TransformTileTo(TileType.DARK_BARRACKS, false);
                }
                else if(developerMode && Input.GetKey(KeyCode.Alpha9))
                {
                    TransformTileTo(TileType.DARK_PROTECTOR, false);
                }
                else if(developerMode && Input.GetKey(KeyCode.Alpha0))
                {
                    TransformTileTo(TileType.DARK_SAGE, false);
                }
                else if(developerMode && Input.GetKey(KeyCode.Delete))
                {
                    // The health and progress bars are refreshed by hand because this path
                    // bypasses TakeDamage.
                    TransformTileTo(TileType.EMPTY, false);
                    UpdateProgressBar();
                    UpdateHealthBar();
                }
                else if(UILogic.instance.cameraLogic.canPress)
                {
                    
                    // While any tile's menu is open, a click only closes it; a second click is
                    // needed to select another tile.
                    if(UILogic.instance.canvas.buildMenu.currentTile != null)
                    {
                        UILogic.instance.PlaySound("click");
                        UILogic.instance.canvas.buildMenu.Hide();
                    }
                    else if(CanSelect())
                    {
                        UILogic.instance.PlaySound("click");
                        UILogic.instance.canvas.buildMenu.Show(this);
                    }

                }
            }
        }

        /// <summary>
        /// A tile is selectable when it is buildable ground or a free spot, is not already queued,
        /// is outside enemy territory, and either touches the seeder network or has a path to some
        /// friendly structure.
        /// </summary>
        public bool CanSelect()
        {
            return (type == TileType.EMPTY
                || type == TileType.SEEDER_AVAILABLE
                || type == TileType.WATER_AVAILABLE
                || type == TileType.NUTRIENT_AVAILABLE
                || type == TileType.ROOTS
                || type == TileType.PURIFY_AVAILABLE)
                && !TileLogic.instance.delayBuild.ContainsTile(this)
                && !IsEnemyTile()
                && (IsConnected(true)
                    || TileLogic.instance.FindPathToClosestFriendlyStructure(this) != null);
        }

        /// <summary>
        /// Returns 0 when the build is not allowed, 1 when allowed but unaffordable, and 2 when
        /// allowed and affordable. Allowed pairs: empty to roots, protector or barracks; roots to
        /// protector or barracks; each resource spot to its extractor or seeder; a purify spot to
        /// PROTECTOR. Any other pair, or any enemy tile, gives 0; for example, a seeder on empty
        /// ground returns 0.
        /// </summary>
        public int CanBuild(TileType newType, List<Tile> path, Tile tileToBuild)
        {
            if(!IsEnemyTile())
            {

                if(type == TileType.ROOTS)
                {
                    if(newType == TileType.PROTECTOR
                        || newType == TileType.BARRACKS)
                        return ResourceLogic.instance.HaveEnoughToBuyTile(newType, path, tileToBuild)
                             ? 2
                             : 1;
                }
                else if(type == TileType.EMPTY)
                {
                    if(newType == TileType.ROOTS 
                        || newType == TileType.PROTECTOR
                        || newType == TileType.BARRACKS)
                        return ResourceLogic.instance.HaveEnoughToBuyTile(newType, path, tileToBuild)
                             ? 2
                             : 1;
                }
                else if(type == TileType.WATER_AVAILABLE)
                {
                    if(newType == TileType.WATER_EXTRACTOR)
                        return ResourceLogic.instance.HaveEnoughToBuyTile(newType, path, tileToBuild)
                             ? 2
                             : 1;
                }
                else if(type == TileType.NUTRIENT_AVAILABLE)
                {
                    if(newType == TileType.NUTRIENT_EXTRACTOR)
                        return ResourceLogic.instance.HaveEnoughToBuyTile(newType, path, tileToBuild)
                             ? 2
                             : 1;
                }
                else if(type == TileType.SEEDER_AVAILABLE)
                {
                    if(newType == TileType.SEEDER)
                        return ResourceLogic.instance.HaveEnoughToBuyTile(newType, path, tileToBuild)
                             ? 2
                             : 1;
                }
                else if(type == TileType.PURIFY_AVAILABLE)
                {
                    if(newType == TileType.PROTECTOR)
                        return ResourceLogic.instance.HaveEnoughToBuyTile(newType, path, tileToBuild)
                             ? 2
                             : 1;
                }

            }

            return 0;
        }

        /// <summary>
        /// Friendly mode: true if this tile or one of its four orthogonal neighbours is connected
        /// to a seeder. Enemy mode: true if this tile or one of those neighbours is tagged Enemy
        /// and is not a dark altar. Grid bounds come from config tilesX and tilesY, so neighbours
        /// are not null-checked.
        /// </summary>
        public bool IsConnected(bool friendly)
        {
            bool up = false, down = false, left = false, right = false, center = false;

            if(friendly)
            {

                if(posX > 0)
                    left = TileLogic.instance.GetTile(posX - 1, posY).connectedToSeeder;

                if(posX < LevelLogic.instance.config.tilesX - 1)
                    right = TileLogic.instance.GetTile(posX + 1, posY).connectedToSeeder;

                if(posY > 0)
                    down = TileLogic.instance.GetTile(posX, posY - 1).connectedToSeeder;

                if(posY < LevelLogic.instance.config.tilesY - 1)
                    up = TileLogic.instance.GetTile(posX, posY + 1).connectedToSeeder;

                center = connectedToSeeder;
            }
            else
            {
                const string enemy = "Enemy";

                Tile t = null;

                if(posX > 0)
                {
                    t = TileLogic.instance.GetTile(posX - 1, posY);
                    left = t.tag == enemy && t.type != TileType.DARK_ALTAR;
                }

                if(posX < LevelLogic.instance.config.tilesX - 1)
                {
                    t = TileLogic.instance.GetTile(posX + 1, posY);
                    right = t.tag == enemy && t.type != TileType.DARK_ALTAR;
                }

                if(posY > 0)
                {
                    t = TileLogic.instance.GetTile(posX, posY - 1);
                    down = t.tag == enemy && t.type != TileType.DARK_ALTAR;
                }

                if(posY < LevelLogic.instance.config.tilesY - 1)
                {
                    t = TileLogic.instance.GetTile(posX, posY + 1);
                    up = t.tag == enemy && t.type != TileType.DARK_ALTAR;
                }

                center = tag == enemy && type != TileType.DARK_ALTAR;
            }

            return up || down || left || right || center;
        }

        /// <summary>
        /// A tile is enemy territory if enemy structures touch it, or if it is a dark tile that no
        /// purifier reaches.
        /// </summary>
        public bool IsEnemyTile()
        {
            if(IsConnected(false) || (darkTile && !IsPurified()))
                return true;
            
            return false;
        }

        /// <summary>
        /// Scans the square within purify_distance for a purifier that also passes the TileDistance
        /// limit and is reached by a direct road path; the first match returns true.
        /// </summary>
        public bool IsPurified()
        {
            for(int i = -LevelLogic.instance.config.purify_distance; i <= LevelLogic.instance.config.purify_distance; i++)
                for(int j = -LevelLogic.instance.config.purify_distance; j <= LevelLogic.instance.config.purify_distance; j++)
                {
                    Tile t = TileLogic.instance.GetTile(posX + i, posY + j);

                    if(t != null
                        && t.type == TileType.PURIFY 
                        && Utility.TileDistance(this, t) <= LevelLogic.instance.config.purify_distance
                        && TileLogic.instance.FindDirectPathInRoad(this, t, new List<Tile>()))
                            return true;
                }

            return false;
        }

        /// <summary>
        /// Checks and pays the full cost before anything changes, and returns false without
        /// spending if the player cannot afford it. Without a path, the tile transforms at once;
        /// with one, the work goes into delayBuild.
        /// </summary>
        public bool Build(TileType newType, List<Tile> path, Tile tileToBuild)
        {
            if(ResourceLogic.instance.HaveEnoughToBuyTile(newType, path, tileToBuild))
            {
                ResourceLogic.instance.BuyTile(newType, path, tileToBuild);

                if(newType != TileType.ROOTS)
                    UILogic.instance.PlaySound("build");

                if(path != null)
                {
                    // Reverses the caller's list in place, then queues each path tile as roots and
                    // this tile last with the requested type.
                    path.Reverse();

                    foreach(Tile tile in path)
                    {
                        TileLogic.instance.delayBuild.Add(TileType.ROOTS, tile);
                    }

                    TileLogic.instance.delayBuild.Add(newType, this);
                }
                else
                    TransformTileTo(newType, false);
                
                
                return true;
            }

            return false;
        }

        /// <summary>
        /// Negative damage heals. Only live tiles with health take effect. Damage in the open range
        /// 0 to 50 counts as a hit, which restarts the regeneration wait and may raise an alert.
        /// Reaching 0 health destroys the structure through TransformTileTo.
        /// </summary>
        public override void TakeDamage(float damage)
        {
            if(alive && health > 0)
            {

                // The first hit on a dark sage at full health spawns a dark blast.
                if(type == TileType.DARK_SAGE
                    && health == maxHealth
                    && damage > 0)
                {
                    SeederBlast sb = Instantiate(UILogic.instance.prefabSeederBlast).GetComponent<SeederBlast>();
                    sb.dark = true;
				    sb.transform.position = transform.position;
                }

                health -= damage;

                if(damage > 0 && damage < 50)
                {
                    regenerationWait = 0;

                    if(tag == "Friendly")
                    {
                        if(damageAlerted <= 0)
                        {
                            // Protectors and purifiers alert only below a share of maxHealth; with
                            // percentDamageNotification 0.5 and maxHealth 40, that means below 20.
                            // Other friendly structures alert on any hit once the cooldown has run
                            // out.
                            if((type != TileType.PROTECTOR && type != TileType.PURIFY)
                                || health < maxHealth * UILogic.instance.config.percentDamageNotification)
                            {
                                CreateAlertNotification();
                                damageAlerted = UILogic.instance.config.waitDamageNotification;
                            }

                        }

                    }

                }

                if(health > maxHealth)
                    health = maxHealth;

                if(health <= 0)
                {
                    health = 0;

                    // Units aiming at this tile are retargeted before it stops being alive.
                    UnitLogic.instance.ReplaceTarget(this);
                    alive = false;
                    blockedBy = null;

                    UILogic.instance.PlaySound("destroy");

                    // The tag must be read before TransformTileTo sets it to Untagged, or the loss
                    // would not be counted.
                    if(tag == "Friendly")
                    {
                        LevelLogic.instance.endStats.structuresLosts++;
                    }

                    TransformTileTo(TileType.EMPTY, false);
                }

                // The bars are refreshed after any transform, so they show the tile's new state.
                UpdateHealthBar();
                UpdateProgressBar();
            }
        }

        /// <summary>
        /// Off-screen tiles get an edge marker that points at them; the reminder panel entry and
        /// the sound happen every time.
        /// </summary>
        void CreateAlertNotification()
        {
            
            if(!Utility.InCamera(transform.position))
            {
                AlertMarker am = Instantiate(UILogic.instance.canvas.notificationPanel.alertMarkerPrefab).GetComponent<AlertMarker>();

                UILogic.instance.canvas.notificationPanel.AddAlertMarker(am);
                am.SetTarget(this);
                
            }
            UILogic.instance.reminderPanel.PlaceDamage(this);
            UILogic.instance.PlaySound("alert");
            
        }

        /// <summary>
        /// Pushes colour updates to all sprite layers except the highlight layer.
        /// </summary>
        public void UpdateColors()
        {
            foreach(LayerRoot lRoot in rootLayer)
                lRoot.UpdateColors();

            structureLayer.UpdateColors();
            trunkLayer.UpdateColors();
            terrainLayer.UpdateColors();
            resourcesLayer.UpdateColors(); 
        }

        /// <summary>
        /// Assigning a target also ends the search for one.
        /// </summary>
        public override void SetTarget(GameElement t)
        {
            target = t;
            lookingForTarget = false;
        }

        /// <summary>
        /// Returns the timer of the protector, dark barracks or barracks component, checked in that
        /// order; returns 0 when none is attached.
        /// </summary>
        public float GetTime()
        {
            if(protector != null)
                return protector.time;
            else if(darkBarracks != null)
                return darkBarracks.time;
            else if(barracks != null)
                return barracks.time;

            return 0;
        }

        /// <summary>
        /// Barracks unlock sequence: waits 1.5 seconds, then blasts over each other seeder with 1
        /// second between them, then blasts over the sage, and unlocks 1 second later. With three
        /// other seeders, the unlock comes at about 5.5 seconds and the sound one second after.
        /// Show(false) stops this coroutine too, so hiding the tile before the end leaves barracks
        /// locked.
        /// </summary>
        IEnumerator UnlockEffect()
        {
            yield return new WaitForSeconds(1.5f);

            if(TileLogic.instance.tiles != null)
            {

                for(int i = 0; i < TileLogic.instance.tiles.Length; i++)
                {

                    if(TileLogic.instance.tiles[i] != null)
                    {

                        for(int j = 0; j < TileLogic.instance.tiles[i].Length; j++)
                        {

                            Tile t = TileLogic.instance.tiles[i][j];

                            if(t != this && t.type == TileType.SEEDER)
                            {
                                SeederBlast sb = Instantiate(UILogic.instance.prefabSeederBlast).GetComponent<SeederBlast>();
                                sb.kill = false;
                                sb.center = false;
				                // Keeps the prefab's own z so the blast stays on its render depth,
				                // and takes only x and y from the seeder.
				                sb.transform.position = new Vector3(t.transform.position.x, t.transform.position.y, sb.transform.position.z);

                                yield return new WaitForSeconds(1);
                            }

                        }

                    }

                }

                SeederBlast sb2 = Instantiate(UILogic.instance.prefabSeederBlast).GetComponent<SeederBlast>();
                sb2.kill = false;
                sb2.center = false;
		        sb2.transform.position = new Vector3(TileLogic.instance.sageTile.transform.position.x, TileLogic.instance.sageTile.transform.position.y, sb2.transform.position.z);
            }

            yield return new WaitForSeconds(1);

            LevelLogic.instance.unlockedStructures.barracks = true;

            yield return new WaitForSeconds(1);

            UILogic.instance.PlaySound("unlock");
        }

    }

}

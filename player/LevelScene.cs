using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Base;
using Game;
using Steamworks;

namespace Player
{
    /// <summary>
    /// Builds the "Level" scene in code: the managers, the main camera, the back plane, the stars,
    /// the reminder arrows, both canvases and every prefab template the scripts instantiate.
    /// Awakes run in the order the components are added, so the camera object comes first, then
    /// LevelLogic, then UILogic, then the rest.
    /// </summary>
    public static class LevelScene
    {
        public static void Build(bool developer, bool steam)
        {
            GameData data = GameData.Load(Path.Combine(AppContext.BaseDirectory, "data"));

            // The tagged camera must exist when UILogic wakes; its LevelCameraLogic is added after
            // UILogic, because it reads both configs in Awake.
            GameObject cameraObject = new GameObject("Main Camera");
            cameraObject.tag = "MainCamera";
            cameraObject.transform.position = new Vector3(0, 0, -10);
            cameraObject.AddComponent<Camera>().orthographic = true;

            LevelLogic level = new GameObject("LevelLogic").AddComponent<LevelLogic>();
            level.config = data.level;
            level.developerMode = developer;
            level.steamEnabled = steam;
            level.steamManagerPrefab = Engine.CreatePrefab("SteamManager");
            level.steamManagerPrefab.AddComponent<SteamManager>();
            // The AI plays the player's side; it starts off and developer mode toggles it (End).
            level.gameObject.AddComponent<AI>().enabled = false;
            level.gameObject.AddComponent<AudioSource>();

            UILogic ui = new GameObject("UILogic").AddComponent<UILogic>();
            ui.config = data.ui;
            Placeholders(ui);
            ui.gameObject.AddComponent<AudioSource>();
            ui.prefabHealthFillBar = FillBar("HealthFillBar");
            ui.prefabProgressFillBar = FillBar("ProgressFillBar");
            ui.prefabSeederBlast = Engine.CreatePrefab("SeederBlast");
            ui.prefabSeederBlast.AddComponent<SeederBlast>();
            ui.reminderPanel = Reminder(data.level.tilesX * data.level.tilesY);

            // Both canvases start hidden: UILogic.Init shows the one the settings pick.
            ui.mobileCanvas = CanvasBuilder.Build("MobileCanvas", true, ui, data.labels);
            ui.pcCanvas = CanvasBuilder.Build("PCCanvas", false, ui, data.labels);
            ui.mobileCanvas.gameObject.SetActive(false);
            ui.pcCanvas.gameObject.SetActive(false);

            cameraObject.AddComponent<LevelCameraLogic>();
            cameraObject.AddComponent<SideScrollLogic>();
            cameraObject.AddComponent<Screenshot>();

            ColorLogic colors = new GameObject("ColorLogic").AddComponent<ColorLogic>();
            for (int i = 0; i < 4; i++)
            {
                typeof(ColorLogic).GetField("configColor" + (i + 1), BindingFlags.NonPublic | BindingFlags.Instance).SetValue(colors, data.colors[i]);
            }
            colors.colorRange = 5;

            // Only tiles and damage arrows may live under TileLogic: Init destroys its children.
            BackPlane backPlane = new GameObject("BackPlane").AddComponent<BackPlane>();
            backPlane.gameObject.AddComponent<BoxCollider2D>();
            backPlane.transform.position = new Vector3(0, 0, 10000);

            TileLogic tiles = new GameObject("TileLogic").AddComponent<TileLogic>();
            tiles.prefabTile = TilePrefab(data.ui);
            tiles.backPlane = backPlane;
            MapGenerator map = tiles.gameObject.AddComponent<MapGenerator>();
            foreach (KeyValuePair<string, Texture2D> pair in data.maps)
            {
                typeof(MapGenerator).GetField(pair.Key).SetValue(map, pair.Value);
            }
            tiles.gameObject.AddComponent<AudioSource>();

            UnitLogic units = new GameObject("UnitLogic").AddComponent<UnitLogic>();
            units.prefabBullet = Engine.CreatePrefab("Bullet");
            units.prefabBullet.AddComponent<Bullet>();
            units.prefabSoldier = UnitPrefab<Soldier>("Soldier", "Friendly");
            units.prefabHeavy = UnitPrefab<Heavy>("Heavy", "Friendly");
            units.prefabDarkSoldier = UnitPrefab<DarkSoldier>("DarkSoldier", "Enemy");
            units.prefabDarkHeavy = UnitPrefab<DarkHeavy>("DarkHeavy", "Enemy");
            units.gameObject.AddComponent<AudioSource>();

            ParticleLogic particles = new GameObject("ParticleLogic").AddComponent<ParticleLogic>();
            particles.blast = ParticlePrefab("Blast");
            particles.darkBlast = ParticlePrefab("DarkBlast");
            particles.treeBirth = ParticlePrefab("TreeBirth");
            particles.treeDeath = ParticlePrefab("TreeDeath");
            particles.darkTreeBirth = ParticlePrefab("DarkTreeBirth");
            particles.darkTreeDeath = ParticlePrefab("DarkTreeDeath");
            particles.dust = ParticlePrefab("Dust");
            particles.smoke = Engine.CreatePrefab("Smoke");
            DarkTrail trail = particles.smoke.AddComponent<DarkTrail>();
            trail.ps = particles.smoke.AddComponent<ParticleSystem>();
            particles.smoke.AddComponent<ParticleSystemRenderer>();
            trail.speed = 2;
            // ParticleLogic.Init hides the stars, so they must not be its child.
            particles.stars = new GameObject("Stars");
            // GetWinLight sets the sorting order of the renderer on the prefab's root.
            particles.winLight = Engine.CreatePrefab("WinLight");
            particles.winLight.AddComponent<ParticleSystem>();
            particles.winLight.AddComponent<ParticleSystemRenderer>();

            ResourceLogic resources = new GameObject("ResourceLogic").AddComponent<ResourceLogic>();
            resources.availableResources = new MapResources();
            resources.resourceTime = new MapResources();

            TextLogic texts = new GameObject("TextLogic").AddComponent<TextLogic>();
            foreach (KeyValuePair<string, TextTranslation> pair in data.texts)
            {
                typeof(TextLogic).GetField(pair.Key).SetValue(texts, pair.Value);
            }

            GameObject managers = new GameObject("Managers");
            managers.AddComponent<StateManager>();
            managers.AddComponent<InputManager>();
            managers.AddComponent<SoundManager>();
            managers.AddComponent<SocialManager>();
        }

        /// <summary>
        /// The tutorial reminder: a protector arrow and enough seeder and purify arrows for every
        /// tile that may carry one (the scripts index them by count).
        /// </summary>
        static ReminderLogic Reminder(int arrows)
        {
            GameObject root = new GameObject("Reminder");
            ReminderLogic reminder = root.AddComponent<ReminderLogic>();
            reminder.protectorArrow = Arrow(Child(root, "ProtectorArrow"));
            reminder.seederArrows = new List<GameObject>();
            reminder.purifyArrows = new List<GameObject>();
            for (int i = 0; i < arrows; i++)
            {
                reminder.seederArrows.Add(Arrow(Child(root, "SeederArrow" + i)));
                reminder.purifyArrows.Add(Arrow(Child(root, "PurifyArrow" + i)));
            }
            reminder.damageArrowPrefab = Arrow(Engine.CreatePrefab("DamageArrow"));
            return reminder;
        }

        static GameObject Arrow(GameObject root)
        {
            GameObject sprite = Child(root, "Sprite");
            root.AddComponent<BaseTransition2D>();
            sprite.AddComponent<SpriteRenderer>();
            return root;
        }

        /// <summary>
        /// A tile: Tile and a collider on the root; the five layers, five roots
        /// (one per side and the centre) and the bullet target as children.
        /// </summary>
        static GameObject TilePrefab(ConfigUI config)
        {
            GameObject root = Engine.CreatePrefab("Tile");
            GameObject structure = Child(root, "Structure");
            GameObject terrain = Child(root, "Terrain");
            GameObject resources = Child(root, "Resources");
            GameObject trunk = Child(root, "Trunk");
            GameObject highlight = Child(root, "Highlight");
            List<GameObject> roots = new List<GameObject>();
            foreach (RootSide side in Enum.GetValues(typeof(RootSide)))
            {
                roots.Add(Child(root, "Root" + side));
            }
            GameObject bulletTarget = Child(root, "BulletTarget");

            Tile tile = root.AddComponent<Tile>();
            // Tiles are diamonds laid out half a tile apart: the box inscribed in the diamond (half
            // the tile each way) keeps a neighbour's collider from covering this tile's centre.
            root.AddComponent<BoxCollider2D>().size = new Vector2(config.tileSizeX / 2, config.tileSizeY / 2);
            tile.bulletTarget = bulletTarget;

            structure.AddComponent<SpriteRenderer>();
            structure.AddComponent<Animator>();
            tile.structureLayer = Placeholders(structure.AddComponent<LayerStructure>());
            terrain.AddComponent<SpriteRenderer>();
            tile.terrainLayer = terrain.AddComponent<LayerTerrain>();
            resources.AddComponent<SpriteRenderer>();
            tile.resourcesLayer = Placeholders(resources.AddComponent<LayerResource>());
            trunk.AddComponent<SpriteRenderer>();
            trunk.AddComponent<Animator>();
            tile.trunkLayer = Placeholders(trunk.AddComponent<LayerTrunk>());
            highlight.AddComponent<SpriteRenderer>();
            tile.highlightLayer = highlight.AddComponent<LayerHighlight>();
            tile.rootLayer = new List<LayerRoot>();
            foreach (GameObject r in roots)
            {
                r.AddComponent<SpriteRenderer>();
                r.AddComponent<Animator>();
                LayerRoot layer = Placeholders(r.AddComponent<LayerRoot>());
                layer.side = (RootSide)Enum.Parse(typeof(RootSide), r.name.Substring(4));
                tile.rootLayer.Add(layer);
            }
            return root;
        }

        /// <summary>A unit: tagged root with its class, sprite and animator, and a bullet target child.</summary>
        static GameObject UnitPrefab<T>(string name, string tag) where T : Unit
        {
            GameObject root = Engine.CreatePrefab(name);
            GameObject bulletTarget = Child(root, "BulletTarget");
            root.tag = tag;
            root.AddComponent<SpriteRenderer>();
            root.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController();
            root.AddComponent<T>().bulletTarget = bulletTarget;
            return root;
        }

        static GameObject FillBar(string name)
        {
            GameObject root = Engine.CreatePrefab(name);
            GameObject bar = Child(root, "Bar");
            root.AddComponent<BaseFillBar2D>().bar = bar.AddComponent<SpriteRenderer>();
            return root;
        }

        /// <summary>A pooled effect: ParticleController on the root, its particle system in a child.</summary>
        static GameObject ParticlePrefab(string name)
        {
            GameObject root = Engine.CreatePrefab(name);
            GameObject system = Child(root, "Particles");
            ParticleController controller = root.AddComponent<ParticleController>();
            controller.pool = true;
            controller.ps = system.AddComponent<ParticleSystem>();
            // One-shot effects: they end, and go back to the pool.
            controller.ps.loop = false;
            system.AddComponent<ParticleSystemRenderer>();
            return root;
        }

        static GameObject Child(GameObject parent, string name)
        {
            GameObject child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            return child;
        }

        /// <summary>Gives every public art field (sprites, sounds, animator controllers) a blank placeholder.</summary>
        static T Placeholders<T>(T component)
        {
            foreach (FieldInfo field in typeof(T).GetFields())
            {
                if (field.FieldType == typeof(Sprite))
                    field.SetValue(component, new Sprite());
                else if (field.FieldType == typeof(AudioClip))
                    field.SetValue(component, new AudioClip());
                else if (field.FieldType == typeof(RuntimeAnimatorController))
                    field.SetValue(component, new RuntimeAnimatorController());
            }
            return component;
        }
    }
}

/*
 * Builds a game canvas entirely in code: a screen-sized root with a Canvas and CanvasLogic, and
 * one child panel per CanvasLogic field. Each panel method creates a hidden node, adds that
 * panel's logic component, and fills the component's fields with children made by the helpers at
 * the end. Build stores the caption dictionary in a static field that AddText reads, so Build must
 * run before any helper. Buttons are bound to the panel component made just before them, so each
 * component exists before its methods are wired.
 */
using System.Collections.Generic;
using Base;
using Game;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// Builds one interface canvas of the Level scene: every panel CanvasLogic names, with the
    /// fields their scripts use and each button wired to the method its panel offers for it.
    /// Panels start inactive; CanvasLogic.Init and the scripts show them.
    /// </summary>
    public static class CanvasBuilder
    {
        // Key: the English caption; set by Build for the texts it adds.
        static Dictionary<string, TextTranslation> labels;

        public static CanvasLogic Build(string name, bool mobile, UILogic ui, Dictionary<string, TextTranslation> labels)
        {
            // Every AddText call during this build looks its caption up in this dictionary. A
            // later Build replaces it for the texts made after that point, while texts already
            // built keep the TextLabel they got.
            CanvasBuilder.labels = labels;
            GameObject root = new GameObject(name, typeof(RectTransform));
            RectTransform rect = (RectTransform)root.transform;
            // The root takes the screen size at build time and is centred on it. For example, a
            // 1920 by 1080 screen gives a size of (1920, 1080) and a position of (960, 540, 0).
            rect.sizeDelta = new Vector2(Screen.width, Screen.height);
            rect.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
            // The Canvas is added with its default settings. Nothing here sets a render mode or a
            // scaler.
            root.AddComponent<Canvas>();
            CanvasLogic canvas = root.AddComponent<CanvasLogic>();
            Transform t = root.transform;

            // Panels are created in this order, so this is their sibling order under the root. In
            // Unity UI later siblings draw over earlier ones, which puts the main menu panel above
            // all the others.
            canvas.loadingPanel = LoadingPanel(t);
            canvas.resourcePanel = ResourcePanel(t);
            canvas.spawnPanel = SpawnPanel(t);
            canvas.notificationPanel = NotificationPanel(t);
            canvas.warningPanel = WarningPanel(t);
            canvas.buildMenu = BuildMenu(t, mobile);
            canvas.tutorialPanel = TutorialPanel(t);
            // The pause button sits directly under the root and calls ui.PauseButton. AddButton
            // makes it active, so it has to be hidden on the next line.
            canvas.pauseButton = AddButton("Pause", t, "Pause", ui.PauseButton).gameObject;
            canvas.pauseButton.SetActive(false);
            canvas.pausePanel = PausePanel(t);
            canvas.defeatPanel = DefeatPanel(t);
            canvas.victoryPanel = VictoryPanel(t);
            canvas.mainMenuPanel = MainMenuPanel(t);
            return canvas;
        }

        // PANELS ----------------------------------------------------------------------------------

        static LoadingPanelLogic LoadingPanel(Transform parent)
        {
            // The panel node starts inactive. BaseTransitionUI is added before LoadingPanelLogic,
            // so both components live on the same object.
            GameObject go = Node("LoadingPanel", parent, false);
            go.AddComponent<BaseTransitionUI>();
            LoadingPanelLogic panel = go.AddComponent<LoadingPanelLogic>();
            // The title gets a TextLabel only if "Loading" is a key in the caption dictionary.
            AddText("Title", go.transform, "Loading");
            panel.images = new List<Image>();
            // This adds three images named Dot0, Dot1 and Dot2, in that order, to the list the
            // panel cycles through.
            for (int i = 0; i < 3; i++)
            {
                panel.images.Add(AddImage("Dot" + i, go.transform));
            }
            // timePerImage is set here to 0.3.
            panel.timePerImage = 0.3f;
            return panel;
        }

        /// <summary>
        /// The panel has three resource rows, each an icon with a caption, a count text and a fill
        /// bar. The counts start with no text.
        /// </summary>
        static ResourcePanelLogic ResourcePanel(Transform parent)
        {
            GameObject go = Node("ResourcePanel", parent, false);
            ResourcePanelLogic panel = go.AddComponent<ResourcePanelLogic>();
            Transform t = go.transform;
            // The icon's caption is a child Text, so the word "Seeds" can be translated like any
            // other caption.
            panel.seedIcon = AddIcon("seedIcon", t, "Seeds");
            panel.seedsCountLabel = AddText("seedsCountLabel", t, "");
            panel.progressSeed = AddFillBar("progressSeed", t);
            panel.waterIcon = AddIcon("waterIcon", t, "Water");
            panel.waterCountLabel = AddText("waterCountLabel", t, "");
            panel.progressWater = AddFillBar("progressWater", t);
            panel.nutrientsIcon = AddIcon("nutrientsIcon", t, "Nutrients");
            panel.nutrientsCountLabel = AddText("nutrientsCountLabel", t, "");
            panel.progressNutrients = AddFillBar("progressNutrients", t);
            return panel;
        }

        /// <summary>
        /// This panel holds only the next dark barracks icon and the spawnTime fill bar that goes
        /// with it.
        /// </summary>
        static SpawnPanelLogic SpawnPanel(Transform parent)
        {
            GameObject go = Node("SpawnPanel", parent, false);
            SpawnPanelLogic panel = go.AddComponent<SpawnPanelLogic>();
            panel.spawnDarkBarracksIcon = AddIcon("spawnDarkBarracksIcon", go.transform, "Next dark barracks");
            panel.spawnTime = AddFillBar("spawnTime", go.transform);
            return panel;
        }

        static NotificationPanelLogic NotificationPanel(Transform parent)
        {
            // Unlike most panels, this one gets an explicit size: the full screen at build time,
            // the same as the root.
            GameObject go = Node("NotificationPanel", parent, false);
            ((RectTransform)go.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
            NotificationPanelLogic panel = go.AddComponent<NotificationPanelLogic>();
            // Both marker prefabs come from Engine.CreatePrefab and are never parented to the
            // canvas. The panel keeps them only as templates.
            panel.enemyMarkerPrefab = EnemyMarkerPrefab();
            panel.alertMarkerPrefab = AlertMarkerPrefab();
            // Serialized lists, which the engine loads empty.
            panel.enemyMarkers = new List<EnemyMarker>();
            panel.alertMarkers = new List<AlertMarker>();
            return panel;
        }

        /// <summary>
        /// The enemy marker is 60 by 60. It has an image, a count text and a BaseSimpleEffectsUI on
        /// the marker object itself.
        /// </summary>
        static GameObject EnemyMarkerPrefab()
        {
            GameObject go = Engine.CreatePrefab("EnemyMarker");
            go.AddComponent<RectTransform>();
            ((RectTransform)go.transform).sizeDelta = new Vector2(60, 60);
            EnemyMarker marker = go.AddComponent<EnemyMarker>();
            marker.image = AddImage("image", go.transform);
            marker.countText = AddText("countText", go.transform, "");
            marker.effect = go.AddComponent<BaseSimpleEffectsUI>();
            return go;
        }

        /// <summary>
        /// The alert marker matches the enemy marker but has no count text.
        /// </summary>
        static GameObject AlertMarkerPrefab()
        {
            GameObject go = Engine.CreatePrefab("AlertMarker");
            go.AddComponent<RectTransform>();
            ((RectTransform)go.transform).sizeDelta = new Vector2(60, 60);
            AlertMarker marker = go.AddComponent<AlertMarker>();
            marker.image = AddImage("image", go.transform);
            marker.effect = go.AddComponent<BaseSimpleEffectsUI>();
            return go;
        }

        static WarningPanelLogic WarningPanel(Transform parent)
        {
            GameObject go = Node("WarningPanel", parent, false);
            WarningPanelLogic panel = go.AddComponent<WarningPanelLogic>();
            // The warning text is fixed at build time and translated only through the caption
            // dictionary.
            AddText("Message", go.transform, "Dark barracks are arriving!");
            return panel;
        }

        static BuildMenu BuildMenu(Transform parent, bool mobile)
        {
            // The build menu is 320 by 320. Its six buttons, background and description panel are
            // its children, so they show and hide with it.
            GameObject go = Node("BuildMenu", parent, false);
            ((RectTransform)go.transform).sizeDelta = new Vector2(320, 320);
            BuildMenu menu = go.AddComponent<BuildMenu>();
            Transform t = go.transform;
            // The background is stored as a GameObject rather than an Image.
            menu.backgroundObject = AddImage("Background", t).gameObject;
            // The menu's check, disabled-check and locked sprites are new empty Sprite objects,
            // the same as every other image built here.
            menu.checkSprite = new Sprite();
            menu.disabledCheckSprite = new Sprite();
            menu.lockedSprite = new Sprite();
            // Each build button carries the TileType it builds. The caption is also the object
            // name, for example "Roots" for TileType.ROOTS.
            menu.rootButtonObject = AddBuildButton("Roots", t, TileType.ROOTS);
            menu.waterButtonObject = AddBuildButton("Water", t, TileType.WATER_EXTRACTOR);
            menu.nutrientButtonObject = AddBuildButton("Nutrients", t, TileType.NUTRIENT_EXTRACTOR);
            menu.seedButtonObject = AddBuildButton("Seeder", t, TileType.SEEDER);
            menu.protectorButtonObject = AddBuildButton("Protector", t, TileType.PROTECTOR);
            menu.barrackButtonObject = AddBuildButton("Barracks", t, TileType.BARRACKS);
            // The description panel is built as a hidden child of the menu. The mobile flag only
            // decides whether it gets its own Build button.
            menu.descriptionPanel = DescriptionPanel(t, mobile);

            // The range circle is drawn in the world at the tile, not on the canvas.
            GameObject range = new GameObject("ProtectorRange");
            // The range object is never parented to the canvas and starts hidden.
            range.AddComponent<SpriteRenderer>().sprite = new Sprite();
            range.SetActive(false);
            menu.protectorRange = range;
            return menu;
        }

        static BuildMenuButton AddBuildButton(string name, Transform parent, TileType type)
        {
            // The click is passed as null so that no listener is added yet. BuildMenuButton.Click
            // can only be bound after the component exists.
            Button button = AddButton(name, parent, name, null);
            BuildMenuButton build = button.gameObject.AddComponent<BuildMenuButton>();
            // Both original sprites are set to new empty Sprites.
            build.tileToBuild = type;
            build.originalSprite = new Sprite();
            build.originalDisabledSprite = new Sprite();
            // A click reaches the build button's own Click. The returned component is what
            // BuildMenu stores.
            button.onClick.AddListener(build.Click);
            return build;
        }

        static DescriptionPanel DescriptionPanel(Transform parent, bool mobile)
        {
            // This panel is 300 by 240 and is hidden until the build menu shows it. Its title,
            // description and requirement texts start empty.
            GameObject go = Node("DescriptionPanel", parent, false);
            ((RectTransform)go.transform).sizeDelta = new Vector2(300, 240);
            DescriptionPanel panel = go.AddComponent<DescriptionPanel>();
            Transform t = go.transform;
            panel.titleText = AddText("titleText", t, "");
            panel.descriptionText = AddText("descriptionText", t, "");
            panel.requirementText = AddText("requirementText", t, "");
            // The requirement text and each cost text get a BaseSimpleEffectsUI on their own
            // object.
            panel.requirementText.gameObject.AddComponent<BaseSimpleEffectsUI>();
            // Each cost row is an icon with a resource caption followed by the cost text for that
            // resource.
            panel.buildSeedIcon = AddIcon("buildSeedIcon", t, "Seeds");
            panel.costSeedsText = AddText("costSeedsText", t, "");
            panel.costSeedsText.gameObject.AddComponent<BaseSimpleEffectsUI>();
            panel.buildWaterIcon = AddIcon("buildWaterIcon", t, "Water");
            panel.costWaterText = AddText("costWaterText", t, "");
            panel.costWaterText.gameObject.AddComponent<BaseSimpleEffectsUI>();
            panel.buildNutrientsIcon = AddIcon("buildNutrientsIcon", t, "Nutrients");
            panel.costNutrientsText = AddText("costNutrientsText", t, "");
            panel.costNutrientsText.gameObject.AddComponent<BaseSimpleEffectsUI>();
            // On the touch interface a tap on the description builds the selected structure.
            if (mobile)
            {
                // The mobile Build button is not stored in any field. It is reachable only through
                // its listener, panel.Click.
                AddButton("Build", t, "Build", panel.Click);
            }
            return panel;
        }

        /// <summary>
        /// The tutorial is a set of hidden step panels, hidden arrows and hidden alert icons, all
        /// direct children of the tutorial node. The scripts switch them on one at a time.
        /// </summary>
        static TutorialPanelLogic TutorialPanel(Transform parent)
        {
            GameObject go = Node("TutorialPanel", parent, false);
            TutorialPanelLogic panel = go.AddComponent<TutorialPanelLogic>();
            Transform t = go.transform;

            // Each arrow is an Image with an Animator and starts hidden. One tile arrow and three
            // resource arrows are built.
            panel.tileArrow = AddArrow("TileArrow", t);
            panel.rootArrow = AddArrow("RootArrow", t);
            panel.waterArrow = AddArrow("WaterArrow", t);
            panel.nutrientsArrow = AddArrow("NutrientsArrow", t);

            // The intro panel uses Node rather than MessagePanel because its text is filled in
            // later through intro1Text.
            panel.introPanel = Node("IntroPanel", t, false);
            panel.intro1Text = AddText("intro1Text", panel.introPanel.transform, "");
            // The intro button is stored as a GameObject and calls IntroContinueButton. It is the
            // only button wired to that method.
            panel.introButton = AddButton("IntroContinue", panel.introPanel.transform, "Continue", panel.IntroContinueButton).gameObject;

            // Each roots, water, nutrients and gather step is a hidden message panel. Each holds a
            // "Skip tutorial" button that calls HideTutorial, and those buttons are stored as
            // GameObjects.
            panel.roots1Panel = MessagePanel("Roots1Panel", t, "Tap the marked tile to grow roots there.");
            panel.roots1HideButton = AddButton("HideRoots1", panel.roots1Panel.transform, "Skip tutorial", panel.HideTutorial).gameObject;
            panel.roots2Panel = MessagePanel("Roots2Panel", t, "Choose Roots in the build menu.");
            panel.roots2HideButton = AddButton("HideRoots2", panel.roots2Panel.transform, "Skip tutorial", panel.HideTutorial).gameObject;
            panel.roots3Panel = MessagePanel("Roots3Panel", t, "Choose Roots again to build them.");
            panel.roots3HideButton = AddButton("HideRoots3", panel.roots3Panel.transform, "Skip tutorial", panel.HideTutorial).gameObject;
            panel.waterPanel = MessagePanel("WaterPanel", t, "Build a water extractor on the marked water tile.");
            panel.waterHideButton = AddButton("HideWater", panel.waterPanel.transform, "Skip tutorial", panel.HideTutorial).gameObject;
            panel.nutrientsPanel = MessagePanel("NutrientsPanel", t, "Build a nutrients extractor on the marked nutrients tile.");
            panel.nutrientsHideButton = AddButton("HideNutrients", panel.nutrientsPanel.transform, "Skip tutorial", panel.HideTutorial).gameObject;
            panel.gatherPanel = MessagePanel("GatherPanel", t, "Gather resources and spread your roots.");
            panel.gatherHideButton = AddButton("HideGather", panel.gatherPanel.transform, "Skip tutorial", panel.HideTutorial).gameObject;

            // Each dialog panel gets a Continue button bound to the shared ContinueButton. The
            // matching step panel after it has no button.
            panel.protectorDialogPanel = MessagePanel("ProtectorDialogPanel", t, "Dark barracks have arrived! Protectors defend your land.");
            AddButton("ProtectorContinue", panel.protectorDialogPanel.transform, "Continue", panel.ContinueButton);
            panel.protectorPanel = MessagePanel("ProtectorPanel", t, "Build a protector near the dark barracks.");
            // Alert icons are children of the tutorial panel, not of their message panels. They
            // are built active with a "!" caption and hidden at the end of this method.
            panel.protectorAlert = AddIcon("ProtectorAlert", t, "!").gameObject;

            // The seeder panels are built with Node and empty texts instead of MessagePanel. Their
            // messages are set later through seederDialogMessage and seederMessage.
            panel.seederDialogPanel = Node("SeederDialogPanel", t, false);
            panel.seederDialogMessage = AddText("seederDialogMessage", panel.seederDialogPanel.transform, "");
            AddButton("SeederContinue", panel.seederDialogPanel.transform, "Continue", panel.ContinueButton);
            panel.seederPanel = Node("SeederPanel", t, false);
            panel.seederMessage = AddText("seederMessage", panel.seederPanel.transform, "");
            panel.seederAlert = AddIcon("SeederAlert", t, "!").gameObject;

            panel.barracksDialogPanel = MessagePanel("BarracksDialogPanel", t, "Barracks are unlocked! They train soldiers.");
            AddButton("BarracksContinue", panel.barracksDialogPanel.transform, "Continue", panel.ContinueButton);
            panel.barracksPanel = MessagePanel("BarracksPanel", t, "Build barracks to send soldiers against the darkness.");
            panel.barracksAlert = AddIcon("BarracksAlert", t, "!").gameObject;

            panel.purifyDialogPanel = MessagePanel("PurifyDialogPanel", t, "Purifiers clear the darkness around them.");
            AddButton("PurifyContinue", panel.purifyDialogPanel.transform, "Continue", panel.ContinueButton);
            panel.purifyPanel = MessagePanel("PurifyPanel", t, "Build a protector on a purify tile to make a purifier.");
            panel.purifyAlert = AddIcon("PurifyAlert", t, "!").gameObject;

            panel.darkSageDialogPanel = MessagePanel("DarkSageDialogPanel", t, "Find and destroy the dark sage.");
            AddButton("DarkSageContinue", panel.darkSageDialogPanel.transform, "Continue", panel.ContinueButton);
            panel.darkSagePanel = MessagePanel("DarkSagePanel", t, "Reach the dark sage with your soldiers.");
            panel.darkSageAlert = AddIcon("DarkSageAlert", t, "!").gameObject;

            // All five alerts are hidden here because AddIcon creates them active.
            panel.protectorAlert.SetActive(false);
            panel.seederAlert.SetActive(false);
            panel.barracksAlert.SetActive(false);
            panel.purifyAlert.SetActive(false);
            panel.darkSageAlert.SetActive(false);
            return panel;
        }

        /// <summary>
        /// The pause panel has a title, four texts that start empty, four action buttons and a
        /// hidden confirmation panel inside it.
        /// </summary>
        static PausePanelLogic PausePanel(Transform parent)
        {
            GameObject go = Node("PausePanel", parent, false);
            PausePanelLogic panel = go.AddComponent<PausePanelLogic>();
            Transform t = go.transform;
            AddText("Title", t, "Paused");
            panel.objectiveText = AddText("objectiveText", t, "");
            panel.bonusObjectiveText1 = AddText("bonusObjectiveText1", t, "");
            panel.bonusObjectiveText2 = AddText("bonusObjectiveText2", t, "");
            panel.gameTimeText = AddText("gameTime", t, "");
            AddButton("Resume", t, "Continue", panel.ContinueButton);
            // The sound button's label object is named "soundButtonText" and starts empty. The out
            // parameter hands that Text to the panel so it can write the label itself.
            AddButton("PauseSound", t, "soundButtonText", "", panel.SoundButton, out panel.soundButtonText);
            AddButton("SaveQuit", t, "Save and quit", panel.SaveQuitButton);
            AddButton("Restart", t, "Restart", panel.RestartGameButton);
            // The restart confirmation is a hidden child of the pause panel, so it can only show
            // while the pause panel is active. Its two buttons call RestartGameConfirm and
            // RestartGameCancel.
            panel.confirmPanel = MessagePanel("RestartConfirmPanel", t, "Restart this game? It counts as lost.");
            AddButton("RestartConfirm", panel.confirmPanel.transform, "Restart", panel.RestartGameConfirm);
            AddButton("RestartCancel", panel.confirmPanel.transform, "Cancel", panel.RestartGameCancel);
            return panel;
        }

        static DefeatPanelLogic DefeatPanel(Transform parent)
        {
            GameObject go = Node("DefeatPanel", parent, false);
            DefeatPanelLogic panel = go.AddComponent<DefeatPanelLogic>();
            // The defeat panel has a fixed title and two buttons, bound to ContinueButton and
            // RetryButton.
            AddText("Title", go.transform, "Defeat: your sage has fallen.");
            AddButton("DefeatContinue", go.transform, "Continue", panel.ContinueButton);
            AddButton("Retry", go.transform, "Retry", panel.RetryButton);
            return panel;
        }

        static VictoryPanelLogic VictoryPanel(Transform parent)
        {
            GameObject go = Node("VictoryPanel", parent, false);
            VictoryPanelLogic panel = go.AddComponent<VictoryPanelLogic>();
            Transform t = go.transform;
            AddText("Title", t, "Victory!");
            // Three result texts start empty and are filled in through the fields stored here.
            panel.messageText = AddText("messageText", t, "");
            panel.altarsBonusText = AddText("altarsBonusText", t, "");
            panel.scoreText = AddText("scoreText", t, "");
            AddButton("VictoryContinue", t, "Continue", panel.ContinueButton);
            AddButton("VictoryRetry", t, "Retry", panel.RetryButton);
            return panel;
        }

        /// <summary>
        /// The main menu is a set of hidden sibling submenus: first menu, confirmation, language,
        /// settings, controls, game type and game mode. Their buttons call the panel's methods to
        /// switch between them.
        /// </summary>
        static MainMenuPanelLogic MainMenuPanel(Transform parent)
        {
            GameObject go = Node("MainMenuPanel", parent, false);
            MainMenuPanelLogic panel = go.AddComponent<MainMenuPanelLogic>();
            Transform t = go.transform;

            // The game name image starts hidden. It is stored as a GameObject, with no reference
            // to its Image.
            panel.gameNamePanel = AddImage("GameNamePanel", t).gameObject;
            panel.gameNamePanel.SetActive(false);

            // First menu
            panel.firstMenuPanel = Node("FirstMenuPanel", t, false);
            Transform first = panel.firstMenuPanel.transform;
            // The Continue, Achievements, Leaderboard and Exit buttons are stored as GameObjects
            // so that MainMenuPanelLogic can hide them. New game and Settings are not stored.
            panel.continueButton = AddButton("Continue", first, "Continue", panel.ContinueButton).gameObject;
            AddButton("NewGame", first, "New game", panel.ConfirmNewGame);
            AddButton("Settings", first, "Settings", panel.ShowSettingsMenu);
            panel.achievementsButton = AddButton("Achievements", first, "Achievements", panel.ShowAchievements).gameObject;
            panel.leaderboardsButton = AddButton("Leaderboard", first, "Leaderboard", panel.ShowLeaderBoard).gameObject;
            panel.exitButton = AddButton("Exit", first, "Exit", panel.Exit).gameObject;

            panel.confirmPanel = Node("ConfirmPanel", t, false);
            panel.confirmText = AddText("confirmText", panel.confirmPanel.transform, "Start a new game? The current game will be lost.").gameObject;
            // The lambdas pass true or false to Confirm, so one method handles both answers.
            AddButton("Yes", panel.confirmPanel.transform, "Yes", () => panel.Confirm(true));
            AddButton("No", panel.confirmPanel.transform, "No", () => panel.Confirm(false));

            // Language
            panel.languagePanel = Node("LanguagePanel", t, false);
            Transform language = panel.languagePanel.transform;
            // Each language button passes the code shown here to SelectLanguage.
            AddButton("Lang_en", language, "English", () => panel.SelectLanguage("en"));
            AddButton("Lang_es", language, "Spanish", () => panel.SelectLanguage("es"));
            AddButton("Lang_ch", language, "Chinese", () => panel.SelectLanguage("ch"));
            AddButton("Lang_ja", language, "Japanese", () => panel.SelectLanguage("ja"));
            AddButton("Lang_ru", language, "Russian", () => panel.SelectLanguage("ru"));

            // Settings
            panel.settingPanel = Node("SettingsPanel", t, false);
            Transform settings = panel.settingPanel.transform;
            // The Language button calls ShowLanguagePanel(true), and Back calls
            // ShowFirstMenu(true).
            AddButton("Language", settings, "Language", () => panel.ShowLanguagePanel(true));
            // The mute label is named "muteButtonText", starts empty, and is handed to the panel
            // through the out parameter.
            AddButton("Sound", settings, "muteButtonText", "", panel.MuteSounds, out panel.muteButtonText);
            panel.controlsButton = AddButton("Controls", settings, "Controls", panel.ShowControlPanel).gameObject;
            AddButton("SettingsBack", settings, "Back", () => panel.ShowFirstMenu(true));

            // Controls
            panel.controlsPanel = Node("ControlsPanel", t, false);
            Transform controls = panel.controlsPanel.transform;
            // For the two control buttons only their Image is stored, so the panel can swap them
            // between selectedControlImage and unselectedControlImage.
            panel.controlsMobileButtonImage = AddButton("ControlsMobile", controls, "Touch", panel.SelectControlsMobile).image;
            panel.controlsPcButtonImage = AddButton("ControlsPC", controls, "Mouse and keyboard", panel.SelectControlsPC).image;
            panel.controlsDescription = AddText("controlsDescription", controls, "");
            // The confirm button's label starts as "Confirm" and is handed to the panel. The
            // button also gets a BaseTransitionUI and a child image, and is stored as a
            // GameObject.
            Button select = AddButton("SelectControls", controls, "selectControlsButtonText", "Confirm", panel.SelectControls, out panel.selectControlsButtonText);
            select.gameObject.AddComponent<BaseTransitionUI>();
            panel.selectControlsButton = select.gameObject;
            panel.selectControlsButtonImage = AddImage("selectControlsButtonImage", select.transform).gameObject;
            AddButton("ControlsBack", controls, "Back", panel.ShowSettingsMenu);
            panel.unselectedControlImage = new Sprite();
            panel.selectedControlImage = new Sprite();

            // Game type
            panel.gameTypePanel = Node("GameTypePanel", t, false);
            Transform type = panel.gameTypePanel.transform;
            // Each game type button holds its medal icon and percentage text as children. Defend
            // and Attack also hold a lock icon, which Classic does not have.
            Button classic = AddButton("Classic", type, "Classic", panel.SelectGameTypeRegular);
            panel.medalTypeNormal = AddIcon("medalTypeNormal", classic.transform, "Medal").gameObject;
            panel.percentageNormal = AddText("percentageNormal", classic.transform, "");
            Button defend = AddButton("Defend", type, "Defend", panel.SelectGameTypeDefense);
            panel.lockTypeDefense = AddIcon("lockTypeDefense", defend.transform, "Locked").gameObject;
            panel.medalTypeDefense = AddIcon("medalTypeDefense", defend.transform, "Medal").gameObject;
            panel.percentageDefense = AddText("percentageDefense", defend.transform, "");
            Button attack = AddButton("Attack", type, "Attack", panel.SelectGameTypeAttack);
            panel.lockTypeAttack = AddIcon("lockTypeAttack", attack.transform, "Locked").gameObject;
            panel.medalTypeAttack = AddIcon("medalTypeAttack", attack.transform, "Medal").gameObject;
            panel.percentageAttack = AddText("percentageAttack", attack.transform, "");
            // Back from the game type menu returns to the first menu, not to settings.
            AddButton("TypeBack", type, "Back", () => panel.ShowFirstMenu(true));

            // Game mode
            panel.gameModePanel = Node("GameModePanel", t, false);
            Transform mode = panel.gameModePanel.transform;
            // Easy mode gets completion and bonus images but no icon and no UnlockEffect. Normal
            // and Hard get both.
            panel.gameModeEasyButton = AddButton("Easy", mode, "Easy", panel.SelectGameModeEasy);
            Transform easy = panel.gameModeEasyButton.transform;
            panel.easyCompleted = AddImage("easyCompleted", easy).gameObject;
            panel.easyBonus1 = AddImage("easyBonus1", easy).gameObject;
            panel.easyBonus2 = AddImage("easyBonus2", easy).gameObject;

            panel.gameModeNormalButton = AddButton("Normal", mode, "Normal", panel.SelectGameModeNormal);
            Transform normal = panel.gameModeNormalButton.transform;
            panel.normalIcon = AddImage("normalIcon", normal).gameObject;
            // The UnlockEffect node holds two child images named image and effect.
            panel.normalUnlocked = AddUnlockEffect("normalUnlocked", normal);
            panel.normalCompleted = AddImage("normalCompleted", normal).gameObject;
            panel.normalBonus1 = AddImage("normalBonus1", normal).gameObject;
            panel.normalBonus2 = AddImage("normalBonus2", normal).gameObject;

            panel.gameModeHardButton = AddButton("Hard", mode, "Hard", panel.SelectGameModeHard);
            Transform hard = panel.gameModeHardButton.transform;
            panel.hardIcon = AddImage("hardIcon", hard).gameObject;
            panel.hardUnlocked = AddUnlockEffect("hardUnlocked", hard);
            panel.hardCompleted = AddImage("hardCompleted", hard).gameObject;
            panel.hardBonus1 = AddImage("hardBonus1", hard).gameObject;
            panel.hardBonus2 = AddImage("hardBonus2", hard).gameObject;

            // The sprites the panel swaps for mode icons, the locked state and the selection
            // highlight are new empty Sprites.
            panel.normalIconUnlocked = new Sprite();
            panel.hardIconUnlocked = new Sprite();
            panel.gameModeLockedIcon = new Sprite();
            panel.unselectedModeImage = new Sprite();
            panel.selectedModeImage = new Sprite();

            // The description panel is a hidden child of the mode menu. The locked text is a
            // sibling of it and is hidden on its own.
            panel.gameModeDescriptionPanel = Node("GameModeDescriptionPanel", mode, false);
            Transform description = panel.gameModeDescriptionPanel.transform;
            panel.gameModeObjective1Text = AddText("gameModeObjective1Text", description, "");
            panel.gameModeObjective2Text = AddText("gameModeObjective2Text", description, "");
            panel.gameModeObjective3Text = AddText("gameModeObjective3Text", description, "");
            panel.gameModeLockedText = AddText("gameModeLockedText", mode, "");
            panel.gameModeLockedText.gameObject.SetActive(false);

            // The Play button's label is named "gameModeSelectButtonText" and starts as "Play". It
            // calls SelectGameModeAndPlay, and its child image is stored separately.
            Button play = AddButton("Play", mode, "gameModeSelectButtonText", "Play", panel.SelectGameModeAndPlay, out panel.gameModeSelectButtonText);
            panel.gameModeSelectButton = play.gameObject;
            panel.gameModeSelectButtonImage = AddImage("gameModeSelectButtonImage", play.transform).gameObject;
            // Back from the mode menu calls ShowGameTypeMenu.
            AddButton("ModeBack", mode, "Back", panel.ShowGameTypeMenu);
            return panel;
        }

        // PARTS -----------------------------------------------------------------------------------

        static GameObject Node(string name, Transform parent, bool active = true)
        {
            // Every node gets a RectTransform when it is created.
            GameObject go = new GameObject(name, typeof(RectTransform));
            // Passing false keeps the node's local position, rotation and scale instead of its
            // world values, so it sits at the parent's origin.
            go.transform.SetParent(parent, false);
            // Parts default to active, while panels pass false so that they start hidden.
            go.SetActive(active);
            return go;
        }

        static Text AddText(string name, Transform parent, string text)
        {
            // The text is assigned before AddTranslation because the lookup key is the text
            // itself.
            Text label = Node(name, parent).AddComponent<Text>();
            label.text = text;
            AddTranslation(label);
            return label;
        }

        // A fixed caption follows the language through a TextLabel, when Labels.json has it.
        static void AddTranslation(Text text)
        {
            TextTranslation translation;
            // This throws if Build has not set labels. A caption missing from the dictionary just
            // stays untranslated.
            if (labels.TryGetValue(text.text, out translation))
            {
                text.gameObject.AddComponent<TextLabel>().textTranslation = translation;
            }
        }

        static Image AddImage(string name, Transform parent)
        {
            Image image = Node(name, parent).AddComponent<Image>();
            // Every image starts with its own new empty Sprite.
            image.sprite = new Sprite();
            return image;
        }

        // An icon, with a caption that stands for it in text.
        static Image AddIcon(string name, Transform parent, string caption)
        {
            Image image = AddImage(name, parent);
            // The caption child is always named "Caption" and goes through the same translation
            // lookup as any text.
            AddText("Caption", image.transform, caption);
            return image;
        }

        static Button AddButton(string name, Transform parent, string label, UnityAction click)
        {
            Text text;
            // The label child is always named "Label", and its Text is discarded.
            return AddButton(name, parent, "Label", label, click, out text);
        }

        // A button with its Image and a child Text holding its label; click may be null.
        static Button AddButton(string name, Transform parent, string labelName, string label, UnityAction click, out Text text)
        {
            Image image = AddImage(name, parent);
            // The Button sits on the image's object, and button.image points at that Image, so the
            // button's transitions act on it.
            Button button = image.gameObject.AddComponent<Button>();
            button.image = image;
            // The label is created before the listener is added, so the out Text exists even when
            // click is null.
            text = AddText(labelName, button.transform, label);
            if (click != null)
            {
                button.onClick.AddListener(click);
            }
            return button;
        }

        static GameObject MessagePanel(string name, Transform parent, string message)
        {
            // The panel starts hidden. Its one text is named "Message".
            GameObject go = Node(name, parent, false);
            AddText("Message", go.transform, message);
            return go;
        }

        static BaseFillBar2D AddFillBar(string name, Transform parent)
        {
            // The bar node is active. Its fill is a SpriteRenderer on a child named "Fill", not a
            // UI Image.
            GameObject go = Node(name, parent);
            BaseFillBar2D bar = go.AddComponent<BaseFillBar2D>();
            bar.bar = Node("Fill", go.transform).AddComponent<SpriteRenderer>();
            bar.bar.sprite = new Sprite();
            return bar;
        }

        static GameObject AddArrow(string name, Transform parent)
        {
            Image image = AddImage(name, parent);
            // The Animator gets no controller here, and the arrow starts hidden.
            image.gameObject.AddComponent<Animator>();
            image.gameObject.SetActive(false);
            return image.gameObject;
        }

        static UnlockEffect AddUnlockEffect(string name, Transform parent)
        {
            // The effect node is active, and the UnlockEffect holds its two child images.
            UnlockEffect effect = Node(name, parent).AddComponent<UnlockEffect>();
            effect.image = AddImage("image", effect.transform);
            effect.effect = AddImage("effect", effect.transform);
            return effect;
        }
    }
}

/*
 * Builds the in-game run scene in code. BuildInGame creates the controllers, the world camera, the
 * actor and tile pools, the stage and the UI root, then calls BuildInGameScreen for the HUD,
 * buttons, pause menu, revival offer and fades. A component passed to another as a setting, such
 * as enemySlot, enemySpawner, follower or heroEffect, is always created before the component that
 * takes it. The name arrays at the top feed the actor prefab links, the tile controller's floating
 * list and the effect sound sources. The small helpers in the screen region give every label,
 * sprite and button the same shape.
 */
using System.Collections.Generic;
using System.Linq;
using Telreto.FxR;
using Telreto.FxR.GUI;
using UnityEngine;

namespace Start
{
    public static partial class Scenes
    {
        /// <summary>The actors the pool can spawn, by the names the game asks for (prefabs in Ingame/Objects).</summary>
        static readonly string[] InGameActors =
        {
            "Hero",
            "Enemy_Minion", "Enemy_Slime", "Enemy_Multileg", "Enemy_Champion", "Enemy_Air", "Enemy_Bat",
            "Barrier_1", "Box_1",
            "Ruby_1", "Ruby_2", "Ruby_3", "Item_Berserk", "Item_Resurrect", "Item_Magnet", "Item_AttackRaise",
            "Item_CooltimeDecrease", "Item_Invisible", "Item_Time", "Item_Lightning", "Item_ChangedPosition",
            "Ruby_1_Float", "Ruby_2_Float", "Ruby_3_Float", "Item_Berserk_Float", "Item_Resurrect_Float", "Item_Magnet_Float",
            "Item_AttackRaise_Float", "Item_CooltimeDecrease_Float", "Item_Invisible_Float", "Item_Time_Float",
            "Item_Lightning_Float", "Item_ChangedPosition_Float",
            "Attack_Near", "Attack_Gravity", "Attack_Trace", "Attack_Arrow", "Attack_Bullet", "Attack_Magic",
            "Global_Attack_Explosion", "Global_Attack_Lightning",
        };

        /// <summary>Spawned objects that float at a fixed height over their tile instead of standing on it.</summary>
        static readonly string[] InGameBuoyant =
        {
            "Enemy_Air", "Enemy_Bat",
            "Ruby_1_Float", "Ruby_2_Float", "Ruby_3_Float", "Item_Berserk_Float", "Item_Resurrect_Float", "Item_Magnet_Float",
            "Item_AttackRaise_Float", "Item_CooltimeDecrease_Float", "Item_Invisible_Float", "Item_Time_Float",
            "Item_Lightning_Float", "Item_ChangedPosition_Float",
        };

        /// <summary>The effect sounds of the run: each plays through its own source.</summary>
        static readonly string[] InGameSounds =
        {
            "Action/Action_11", "Action/Action_12", "Action/Action_13", "System/System_8", "System/System_13",
            "System/System_18", "System/System_19", "System/System_20",
        };

        /// <summary>The run: the in-game controllers with their settings, the world camera and the in-game screen.</summary>
        static void BuildInGame()
        {
            // Each controller gets its own root object, and the name-value pairs after the object
            // are passed to Add together with the component.
            Add<SettingController>(Obj("SettingController"));
            Add<PhaseController>(Obj("PhaseController"));
            Add<ScoreController>(Obj("ScoreController"), ("comboTime", 5f), ("hellModeMultipleValue", 1.5f), ("timeItem", 10f));
            // The sound sources are built here, so every sound named later, such as HeroEffect's
            // berserk sounds, has its source by the time those components are added.
            BuildInGameSound();
            Add<PhysicsController>(Obj("PhysicsController"), ("gravityConstant", 10f), ("abyssHeight", -30f));
            Add<SpeedController>(Obj("SpeedController"), ("initialSpeed", 12f), ("finalSpeed", 20f), ("finalSpeedPosition", 600f));
            Add<HellModeController>(Obj("HellModeController"));
            Add<QuestController>(Obj("QuestController"));
            Add<RunStatController>(Obj("RunStatController"));
            Add<BackbuttonManager>(Obj("BackbuttonManager"));

            var mainCamera = Obj("Main Camera");
            // The MainCamera tag lets Unity's Camera.main find this camera. The position is set
            // before the follower component is added.
            mainCamera.tag = "MainCamera";
            mainCamera.transform.position = new Vector3(5f, 11f, -16.5f);
            Add<Camera>(mainCamera);
            // offsetList has four entries, the same count as the four hero positions given to
            // HeroController below.
            var follower = Add<CameraFollowingFirstCharacter>(mainCamera, ("isAvail", true), ("interpolationDuration", 1f),
                ("offsetList", new List<Vector3> { new Vector3(5f, 6f, -30f), new Vector3(4f, 6f, -28f), new Vector3(3f, 6f, -26f), new Vector3(2f, 6f, -24f) }));

            // The object actors: the pool, the drop table and the name-to-prefab links.
            var objects = Obj("ObjectController");
            // ActorPool is a child of ObjectController. EnemySlot starts as a root object and is
            // later moved under StageController.
            var actorPool = Add<SpawnPool>(Obj("ActorPool", objects.transform));
            var enemySlot = Add<EnemySlot>(Obj("EnemySlot"));
            // The drop spawner receives the same EnemySlot instance that the enemy spawner and the
            // stage controller get.
            var dropItems = Add<DropItemSpawner>(Obj("DropItemSpawner", objects.transform), ("enemySlot", enemySlot));
            SetDropTables(dropItems);
            var links = Add<ObjectPrefabLinks>(objects);
            // There is one link per InGameActors name, pointing at Ingame/Objects/<name>. Prefab
            // throws for any missing prefab, so a misspelled name stops the whole scene build.
            links.prefabsList = InGameActors.Select(n => new NamePrefabPair { name = n, prefab = Prefab("Ingame/Objects/" + n) }).ToList();
            // Enemies, props, barriers and boxes all spawn at x 44, the same value as
            // TileController's rightEnd. The dead bounds, x -36 and x 48, lie beyond the tile span
            // of -28 to 44 on both sides.
            Add<ObjectController>(objects, ("actorPool", actorPool), ("dropItemSpawner", dropItems),
                ("heroSpawnPosition", new Vector3(0f, 8f, 0f)), ("enemySpawnPosition", new Vector3(44f, 4f, 0f)),
                ("propSpawnPosition", new Vector3(44f, 4f, 0f)), ("barrierSpawnPosition", new Vector3(44f, 4f, 0f)),
                ("boxSpawnPosition", new Vector3(44f, 4f, 0f)),
                ("leftDeadPositionX", -36f), ("rightDeadPositionX", 48f),
                ("BuoyantLowHeight", 2.5f), ("BuoyantMiddleHeight", 4.5f), ("BuoyantHighHeight", 6.5f));

            // The heroes and their effects.
            var heroes = Obj("HeroController");
            // The berserk and shield sounds name entries of InGameSounds (Action_12 and
            // Action_13), whose sources BuildInGameSound has already made.
            var heroEffect = Add<HeroEffect>(heroes, ("berserkDuration", 3f), ("miniInivincibleDuration", 1f),
                ("magnetDuration", 5f), ("attackRaiseDuration", 5f), ("cooltimeDecreaseDuration", 5f), ("invisibleDuration", 5f),
                ("globalOptionNamesToMange", List("Berserk", "MagnetTime", "StageSale", "SelfExplosion", "Evade", "Magnet", "BerserkScore", "Step")),
                ("berserkStartSound", "Action/Action_12"), ("berserkStopSound", "Action/Action_13"), ("shieldBreakSound", "Action/Action_13"));
            // The four heroes stand 3 units apart along x, behind the first one at the origin.
            Add<HeroController>(heroes, ("interval", 3f), ("cameraFollower", follower), ("heroEffect", heroEffect),
                ("postionsOfHeroes", new List<Vector3> { new Vector3(0f, 0f, 0f), new Vector3(-3f, 0f, 0f), new Vector3(-6f, 0f, 0f), new Vector3(-9f, 0f, 0f) }));
            // This reads HeroController back from the heroes object, so it has to come after that
            // component is added.
            Add<InputController>(Obj("InputController"), ("heroController", heroes.GetComponent<HeroController>()));

            // The tiles: they are found by the stage (atlas) in its Awake, so they come before it.
            var tiles = Obj("TileController");
            // TilePool sits under TileController and, unlike ActorPool, is not passed to anything
            // as a setting.
            Add<SpawnPool>(Obj("TilePool", tiles.transform));
            // EnemySpawner starts as a root object and is moved under StageController once that
            // object exists.
            var enemySpawner = Add<EnemySpawner>(Obj("EnemySpawner"), ("enemySlot", enemySlot), ("increasedPowerWhenUp", 1.75f));
            var selector = Add<TileGroupSelector>(tiles, ("stageForTestName", "TileStage_Test.json"),
                ("stageForTutorialName", "TileStage_Tutorial.json"), ("stageForNormalName", "TileStage_Normal.json"),
                ("stageForHellName", "TileStage_Hell.json"), ("tileGroupDefinitionName", "TileGroups.json"),
                ("settingsName", "TileSettings.json"));
            // Tiles come in three height levels (0, 2 and 4), with a bottom at -40.
            Add<TileSetterHeight>(tiles, ("bottom", -40f), ("heightList", new List<float> { 0f, 2f, 4f }));
            Add<TileSetterTexture>(tiles, ("groundIndex", 1), ("groundSpriteIndexStartsAt", 1), ("groundSpriteCount", 10));
            // leftEnd -28 and rightEnd 44 bound the tile row. bouyantList is a copy of
            // InGameBuoyant.
            Add<TileController>(tiles, ("tileName", "Tile"), ("leftEnd", -28f), ("rightEnd", 44f), ("tileSpeedMultiplier", 1f),
                ("enemySpawner", enemySpawner), ("tileGroupSelector", selector), ("bouyantList", InGameBuoyant.ToList()));

            var stage = Obj("StageController");
            // With worldPositionStays set to false, each object keeps its local transform values,
            // so it sits relative to the stage rather than the world.
            enemySlot.transform.SetParent(stage.transform, false);
            enemySpawner.transform.SetParent(stage.transform, false);
            // This prefab is loaded directly with Resources.Load, so a missing one gives null here
            // instead of the exception that Prefab throws.
            var background = Add<Instantiator>(Obj("Background", stage.transform), ("prefab", Resources.Load<GameObject>("Ingame/Background")));
            Add<StageController>(stage, ("enemySlot", enemySlot), ("enemySpawner", enemySpawner), ("Duration", 5f),
                ("instantiators", new List<Instantiator> { background }));

            var uiRoot = Obj("UI Root (2D)");
            Add<UIRoot>(uiRoot);
            // The UI camera is deactivated right after creation, so it renders nothing, while
            // UIRoot stays active.
            var uiCamera = Obj("Camera", uiRoot.transform);
            Add<Camera>(uiCamera);
            uiCamera.SetActive(false);

            // This runs last because BuildInGameScreen looks up InputController by name, and
            // GameObject.Find only returns an object that exists and is active.
            BuildInGameScreen(enemySpawner);
        }

        static Transform Prefab(string path)
        {
            // Throws InvalidOperationException naming the path when Resources has no GameObject
            // there, and returns the prefab's transform otherwise.
            var go = Resources.Load<GameObject>(path);
            if (go == null) throw new System.InvalidOperationException("Missing prefab " + path);
            return go.transform;
        }

        /// <summary>What enemies and boxes drop, and how the drops fly out.</summary>
        static void SetDropTables(DropItemSpawner spawner)
        {
            // SpawnItemSet is a non-public nested type, so the tables are built by reflection. A
            // List of it is made with MakeGenericType, and each entry is created with non-public
            // constructors allowed.
            System.Type setType = typeof(DropItemSpawner).GetNestedType("SpawnItemSet", System.Reflection.BindingFlags.NonPublic);
            System.Type nameType = setType.GetNestedType("ItemName");
            System.Collections.IList Table(params (string item, float percent)[] entries)
            {
                var list = (System.Collections.IList)System.Activator.CreateInstance(typeof(List<>).MakeGenericType(setType));
                foreach (var e in entries)
                {
                    object set = System.Activator.CreateInstance(setType, true);
                    // Item names go through Enum.Parse on ItemName, so a name that is not a member
                    // throws ArgumentException.
                    Set(set, "dropItemName", System.Enum.Parse(nameType, e.item));
                    Set(set, "percentage", e.percent);
                    list.Add(set);
                }
                return list;
            }
            ListVector2Carrier Speeds(string name, params Vector2[] speeds)
            {
                return new ListVector2Carrier { name = name, value = speeds.ToList() };
            }
            // Front drops are given x -4 and back drops x +4, both with y 18. Boxes get two
            // vectors: (0, 20) and (-3, 22).
            Set(spawner, "FrontSpeedModification", Speeds("Front", new Vector2(-4f, 18f)));
            Set(spawner, "BackSpeedModification", Speeds("Back", new Vector2(4f, 18f)));
            Set(spawner, "BoxSpeedModification", Speeds("Box", new Vector2(0f, 20f), new Vector2(-3f, 22f)));
            // The percentages in each table add up to 100: front 60+25+5+4+4+2, back 70+30, and
            // box 40+30+10+8+8+4.
            Set(spawner, "FrontItemNameList", Table(("Ruby_1", 60f), ("Ruby_2", 25f), ("Ruby_3", 5f), ("Item_Berserk", 4f), ("Item_Magnet", 4f), ("Item_Resurrect", 2f)));
            Set(spawner, "BackItemNameList", Table(("Ruby_1", 70f), ("Ruby_2", 30f)));
            Set(spawner, "BoxItemNameList", Table(("Ruby_1", 40f), ("Ruby_2", 30f), ("Ruby_3", 10f), ("Item_Berserk", 8f), ("Item_Magnet", 8f), ("Item_Resurrect", 4f)));
        }

        /// <summary>The global (in-game) sound controller: one source per effect, and layers for the independent sounds.</summary>
        static void BuildInGameSound()
        {
            var sound = Obj("SoundController");
            var list = new List<SoundResourceObject>();
            foreach (var name in InGameSounds)
            {
                // The child is named with the slash replaced (Action/Action_11 becomes
                // Action_Action_11). The clip is loaded from Contents/Sound by the part after the
                // last slash (Action_11).
                var source = Add<AudioSource>(Obj(name.Replace('/', '_'), sound.transform));
                source.clip = Resources.Load<AudioClip>("Contents/Sound/" + name.Split('/').Last());
                // The entry keeps the full name with its slash, which is the form other settings
                // such as berserkStartSound use.
                list.Add(new SoundResourceObject { name = name, source = source, duration = 0.1f });
            }
            // There are three more sources, named Layer0 to Layer2, which are separate from the
            // per-effect sources.
            var layers = Enumerable.Range(0, 3).Select(i => Add<AudioSource>(Obj("Layer" + i, sound.transform))).ToList();
            // All four sounds in soundToPlayEvenSceneLoad are entries of InGameSounds.
            Add<SoundController>(sound, ("soundList", list), ("layerListForSound", layers),
                ("soundToPlayEvenSceneLoad", List("System/System_13", "System/System_18", "System/System_20", "Action/Action_11")));
        }

        #region in-game screen
        static EasyFontTextMesh Label(string name, Transform parent, string text = "")
        {
            // Creates a new child holding an EasyFontTextMesh; the text defaults to empty.
            var label = Add<EasyFontTextMesh>(Obj(name, parent));
            label.Text = text;
            return label;
        }

        static EasyFontIntCache IntLabel(string name, Transform parent)
        {
            var go = Obj(name, parent);
            // The counter starts out reading "0", and EasyFontIntCache is added after the text
            // mesh it sits beside.
            Add<EasyFontTextMesh>(go).Text = "0";
            return Add<EasyFontIntCache>(go);
        }

        static TextIntCache PriceLabel(string name, Transform parent)
        {
            var go = Obj(name, parent);
            Add<EasyFontTextMesh>(go);
            // TextIntCache writes through whatever BaseLabelAdapter is on its own object the first
            // time it is set; without one it only keeps the value.
            Add<EasyFontLabelAdapter>(go);
            return Add<TextIntCache>(go);
        }

        static tk2dSprite Sprite(string name, Transform parent)
        {
            return Add<tk2dSprite>(Obj(name, parent));
        }

        static tk2dSlicedSprite Shade(string name, Transform parent)
        {
            var shade = Add<tk2dSlicedSprite>(Obj(name, parent));
            // Every shade is created inactive.
            shade.gameObject.SetActive(false);
            return shade;
        }

        /// <summary>A button: a press (OnClick) sends the function to the target.</summary>
        static GameObject Button(string name, Transform parent, GameObject target, string function)
        {
            var go = Obj(name, parent);
            Add<BoxCollider>(go);
            // The collider is what makes the object pressable. GameHost.Press sends OnClick
            // straight to the object this returns.
            Add<UIButtonMessage>(go, ("target", target), ("functionName", function));
            return go;
        }

        /// <summary>The in-game screen: HUD labels, buttons, pause menu, game-over offer, fades, tooltips and HUD texts.</summary>
        static void BuildInGameScreen(EnemySpawner enemySpawner)
        {
            // If InputController is missing or inactive this is null, and every button that
            // targets it gets a null target.
            var input = GameObject.Find("InputController");
            var gui = Obj("VisualizationController");
            var t = gui.transform;

            var hudController = Obj("HUDController", t);
            // The HUD text pool is a child of HUDController.
            var hudPool = Add<SpawnPool>(Obj("HUDPool", hudController.transform));
            Add<HUDController>(hudController, ("hudTextPrefab", Resources.Load<HUDText>("Ingame/UI/HUDText")), ("hudPool", hudPool));
            // The normal tutorial shows steps at 5, 15, 25 and 35 meters; the hell tutorial has a
            // single step at 0 meters lasting 3.
            Add<TutorialController>(Obj("TutorialController"), ("targetRoot", Obj("Tooltips", t).transform),
                ("tooltipPrefab", Prefab("Ingame/UI/Tooltip")), ("arrowTooltipPrefab", Prefab("Ingame/UI/ArrowTooltip")),
                ("tutorialItems", TutorialItems("Tutorial.IngameNormal", (5, IngameTutorialCondition.JUMP, 0.5f),
                    (15, IngameTutorialCondition.ATTACK, 0.5f), (25, IngameTutorialCondition.NONE, 2f), (35, IngameTutorialCondition.NONE, 2f))),
                ("tutorialIHelltems", TutorialItems("Tutorial.IngameHell", (0, IngameTutorialCondition.NONE, 3f))));

            // Labels of the run.
            var top = Obj("Top", t).transform;
            // Numeric counters use IntLabel; texts that are not plain numbers use Label.
            var gems = IntLabel("Rubies", top);
            var score = IntLabel("Score", top);
            var distance = IntLabel("Distance", top);
            var target = IntLabel("Target", top);
            var stage = IntLabel("Stage", top);
            var stageHell = Label("StageHell", top);
            var targetHell = Label("TargetHell", top);
            var combo = Label("Combo", top);
            var mission = Label("Mission", t);
            var tip = Label("Tip", t);
            var partyName = Label("PartyName", t);
            var partyEffect = Label("PartyEffect", t);
            var restartCount = Label("RestartCount", t);
            var debugText = Label("Fps", t);

            var quest = Obj("Quest", t).transform;
            var questLabel = Label("QuestLong", quest);
            var questShort = Label("QuestShort", quest);
            var swordIcon = Sprite("SwordIcon", quest);
            var arrowIcon = Sprite("ArrowIcon", quest);
            var boxIcon = Sprite("BoxIcon", quest);
            var checkIcon = Sprite("CheckIcon", quest);

            var alert = Obj("Alert", t);
            var alertTitle = Label("Title", alert.transform);
            var alertDescription = Label("Description", alert.transform);
            alert.SetActive(false);

            var time = Obj("Time", t).transform;
            var timeIcon = Sprite("TimeIcon", time);
            var timeSlider = Add<tk2dUIProgressBar>(Obj("TimeBar", time));
            // The time icon's tween is created disabled.
            var timeIconTween = Add<TelretoTween>(timeIcon.gameObject);
            timeIconTween.enabled = false;

            // Buttons: the player's controls, sent to the input controller.
            var buttons = Obj("Buttons", t).transform;
            var jumpSprite = Sprite("JumpHint", buttons);
            jumpSprite.color = Color.white;
            var attackSprite = Sprite("AttackHint", buttons);
            attackSprite.color = Color.white;
            var berserkButton = Button("BerserkButton", buttons, input, "OnBerserkButtonPressed");
            // PauseButton and the pause menu's ContinueButton send the same message to the input
            // controller, with the name spelled as it is.
            Button("PauseButton", buttons, input, "OnPuaseButtonPressed");
            var normalTeleport = Button("TeleportButton", buttons, input, "OnTeleportButtonPressed");
            var normalTeleportLabel = Label("Label", normalTeleport.transform);
            // Teleport prices use PriceLabel, so their text is rewritten only when the value
            // changes.
            var normalTeleportPrice = PriceLabel("Price", normalTeleport.transform);
            var normalInner = Obj("Inner", normalTeleport.transform);
            var normalInnerG = Obj("InnerGray", normalTeleport.transform);
            // Both teleport buttons start hidden. Their show and hide heights are among the
            // VisualizationController settings.
            normalTeleport.SetActive(false);
            var bestTeleport = Button("BestTeleportButton", buttons, input, "OnTeleportBestStageButtonPressed");
            var bestTeleportLabel = Label("Label", bestTeleport.transform);
            var bestTeleportPrice = PriceLabel("Price", bestTeleport.transform);
            var bestInner = Obj("Inner", bestTeleport.transform);
            var bestInnerG = Obj("InnerGray", bestTeleport.transform);
            bestTeleport.SetActive(false);

            // Pause menu.
            var pauseRoot = Obj("PauseMenu", t);
            var pauseLabel = Label("Title", pauseRoot.transform);
            var resume = Button("ContinueButton", pauseRoot.transform, input, "OnPuaseButtonPressed");
            var continueLabel = Label("Label", resume.transform);
            Button("MainButton", pauseRoot.transform, input, "OnMainButtonPressed");

            // Game over: the revival offer and its popups.
            var item = Obj("GameOverItem", t);
            var itemRoot = Obj("Root", item.transform);
            var r = itemRoot.transform;
            var itemView = Add<ItemView>(item, ("parentRoot", itemRoot), ("resurrectionIcon", Sprite("ResurrectionIcon", r)),
                ("berserkIcon", Sprite("BerserkIcon", r)), ("situationTitle", Label("Situation", r)), ("infoTitle", Label("InfoTitle", r)),
                ("infoDescription", Label("InfoDescription", r)), ("infoTitle2", Label("InfoTitle2", r)),
                ("infoDescription2", Label("InfoDescription2", r)), ("count", Label("Count", r)),
                ("timeLeft", Add<tk2dUIProgressBar>(Obj("TimeLeft", r))), ("buttonSprite", Add<tk2dSlicedSprite>(Obj("ButtonSprite", r))),
                ("icon2", Obj("Icon2", r)), ("icon3", Obj("Icon3", r)));
            var reviveButton = Button("ReviveButton", r, item, "OnButtonPressed");
            // These fields are set after Add because the labels live on the revive button, which
            // is made after ItemView exists.
            Set(itemView, "buttonTitle", Label("Label", reviveButton.transform));
            // The price of the next revival (crystals, or money when crystals are short) from the revival products.
            Set(itemView, "buttonTitle2", Label("Price", reviveButton.transform));
            Set(itemView, "buttonIcon2", Sprite("PriceIcon", reviveButton.transform));
            // The paid and free revive buttons send different messages to the GameOverItem object,
            // while NoButton goes to the input controller.
            Button("ReviveFreeButton", r, item, "OnButtonPressedTypical");
            Button("NoButton", r, input, "OnRevivalPopupButtonNoPressed");
            // There are five crystal product ids and five money product ids, numbered 1 to 5.
            var itemController = Add<ItemController>(item, ("view", itemView),
                ("productIdCrystal", List("revival_crystal_1", "revival_crystal_2", "revival_crystal_3", "revival_crystal_4", "revival_crystal_5")),
                ("productIdDirectPayment", List("revival_money_1", "revival_money_2", "revival_money_3", "revival_money_4", "revival_money_5")));

            var moneyPopup = Obj("RevivalMoneyPopup", t);
            var moneyTitle = Label("Title", moneyPopup.transform);
            var moneyDescription = Label("Description", moneyPopup.transform);
            Button("OkButton", moneyPopup.transform, input, "OnRevivalPopupButtonOkPressed");
            Button("NoButton", moneyPopup.transform, input, "OnRevivalPopupButtonNoPressed");
            // All three revival popups start inactive.
            moneyPopup.SetActive(false);
            var failPopup = Obj("RevivalFailPayPopup", t);
            var failTitle = Label("Title", failPopup.transform);
            var failDescription = Label("Description", failPopup.transform);
            Button("OkButton", failPopup.transform, input, "OnRevivalFailPayPopupButtonOkPressed");
            failPopup.SetActive(false);
            var processingPopup = Obj("RevivalProcessingPopup", t);
            var processingTitle = Label("Title", processingPopup.transform);
            processingPopup.SetActive(false);

            // Shades and fades.
            var fadeRoot = Obj("Fade", t);
            var black = Obj("Black", fadeRoot.transform);
            // Both fade sprites start with alpha 0, so they are invisible until a fade changes
            // them.
            Add<tk2dSprite>(black).color = new Color(0f, 0f, 0f, 0f);
            var white = Obj("White", fadeRoot.transform);
            Add<tk2dSprite>(white).color = new Color(1f, 1f, 1f, 0f);
            var fade = Add<InGameFade>(fadeRoot, ("fadeBlack", Add<tk2dSpriteAdapter>(black)), ("fadeWhite", Add<tk2dSpriteAdapter>(white)));

            // VisualizationController comes last because it refers to nearly every object made
            // above. The teleport buttons move between y -400 (hidden) and -250 (shown), and the
            // alert between y 80 (hidden) and 0 (shown).
            Add<VisualizationController>(gui,
                ("enemySpawner", enemySpawner), ("fade", fade), ("fadeRoot", fadeRoot), ("pauseRoot", pauseRoot),
                ("pauseButtonLabel", pauseLabel), ("continueButtonLabel", continueLabel),
                ("shadeSpritePause", Shade("PauseShade", t)), ("shadeSpriteHit", Shade("HitShade", t)),
                ("shadeSpriteDanger", Shade("DangerShade", t)), ("shadeSpriteEnd", Shade("EndShade", t)),
                ("missionInfoLabel", mission), ("tipInfoLabel", tip), ("itemController", itemController), ("itemView", itemView),
                ("jumpButtonSprite", jumpSprite), ("attackButtonSprite", attackSprite), ("berserkButton", berserkButton),
                ("normalTeleportButton", normalTeleport), ("bestTeleportButton", bestTeleport),
                ("gemCountLabel", gems), ("scoreLabel", score), ("targetLabel", target), ("targetHellModeLabel", targetHell),
                ("stageLabel", stage), ("stageHellLabel", stageHell), ("distanceLabel", distance), ("comboLabel", combo),
                ("normalTeleportPriceLabel", normalTeleportPrice), ("bestTeleportPriceLabel", bestTeleportPrice),
                ("normalTeleportButtonLabel", normalTeleportLabel), ("bestTeleportButtonLabel", bestTeleportLabel),
                ("restartCountLabel", restartCount), ("questLabel", questLabel), ("shortQuesetLabel", questShort),
                ("partyNameLabel", partyName), ("partyEffectLabel", partyEffect),
                ("alertTitleLabel", alertTitle), ("alertDescriptionLabel", alertDescription),
                ("normalTeleportButtonInner", normalInner), ("normalTeleportButtonInnerG", normalInnerG),
                ("bestTeleportButtonInner", bestInner), ("bestTeleportButtonInnerG", bestInnerG), ("alertObject", alert),
                ("highLabelColor", new Color(1f, 0.4f, 0.2f)), ("middleLabelColor", new Color(1f, 0.8f, 0.2f)), ("lowLabelColor", Color.white),
                ("swordIcon", swordIcon), ("arrowIcon", arrowIcon), ("boxIcon", boxIcon), ("checkIcon", checkIcon), ("timeIcon", timeIcon),
                ("timeSlider", timeSlider), ("timeIconTween", timeIconTween),
                ("revivalMoneyPopup", moneyPopup), ("revivalMoneyPopupTitle", moneyTitle), ("revivalMoneyPopupDescription", moneyDescription),
                ("revivalFailPayPopup", failPopup), ("revivalFailPayPopupTitle", failTitle), ("revivalFailPayPopupDescription", failDescription),
                ("revivalPayProcessingPopup", processingPopup), ("revivalPayProcessingPopupTitle", processingTitle),
                ("debugingPrintText", debugText),
                ("teleportShowTime", 3f), ("teleportHideY", -400f), ("teleportShowY", -250f),
                ("alertShowTime", 2f), ("alertShowY", 0f), ("alertHideY", 80f));
        }

        /// <summary>The first run's tutorial: jump, attack, then rubies and free running; the hell one: its goal.</summary>
        static List<TutorialItem> TutorialItems(string textKey, params (int meters, IngameTutorialCondition exit, float duration)[] steps)
        {
            var items = new List<TutorialItem>();
            for (int i = 0; i < steps.Length; i++)
            {
                // A step whose exit is anything but NONE gets both shouldBlockInput and
                // shouldStopTime. For example, (5, JUMP, 0.5) blocks, while (25, NONE, 2) does
                // not.
                var blocking = steps[i].exit != IngameTutorialCondition.NONE;
                // index is the step's position in the list. Every item appears on stage 1 at (0,
                // 120) with no arrow and shares the given text key.
                items.Add(new TutorialItem
                {
                    textKey = textKey, index = i, showOnMeters = steps[i].meters, showOnStage = 1, OutCondition = steps[i].exit,
                    shouldBlockInput = blocking, shouldStopTime = blocking, duration = steps[i].duration,
                    toolTipPosition = new Vector2(0f, 120f), toolTipArrow = TooltipEntityMetadata.ArrowDirection.NONE,
                });
            }
            return items;
        }
        #endregion
    }
}

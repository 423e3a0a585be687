/*
 * Plays the part of the Unity engine's scene file: builds, on the engine stand-in, the objects
 * that the scripts expect, sets their serialized fields, then wakes them all as loading a scene
 * does. Its helpers are what a player does: look at something, press an action, click a button.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Brisatix.Controls;
using Brisatix.GameLoop;
using Brisatix.Interaction;
using Brisatix.Spawning;
using Brisatix.UI;
using UnityEngine;
using UnityEngine.UIElements;
using Object = UnityEngine.Object;

namespace Brisatix.Example
{
    public class Scene
    {
        /// <summary>
        /// One material instance is shared by the cupboard and all three item prefabs.
        /// </summary>
        public readonly Material Outline = new(Shader.Find("Custom/URPOutline"));
        public readonly TakeableItem QuestItem, CursedIdol, Coin;
        public readonly ItemSpawner Spawner;
        public readonly RoundManager RoundManager;
        public readonly InteractableOpenClose Cupboard;
        public readonly Animator CupboardAnimator;
        public readonly GameObject Player;
        public readonly PlayerInteractor Interactor;
        /// <summary>
        /// Holds every object made by Load. They stay inactive until the constructor's end, so
        /// Awake and OnEnable run only after every serialized field has been set.
        /// </summary>
        private readonly List<GameObject> loading = new();

        public VisualElement Ui { get; private set; }

        public Scene()
        {
            // A new scene replaces the last one, as loading a scene does in Unity.
            foreach (Transform root in Object.FindObjectsByType<Transform>().Where(t => t.parent == null))
            {
                // This also destroys each root's children first and sends OnDisable and OnDestroy.
                // A previous RoundManager therefore stops its checkers and clears Instance.
                Object.DestroyImmediate(root.gameObject);
            }

            GameObject ui = Load("UI");
            PanelRenderer panel = ui.AddComponent<PanelRenderer>();
            panel.visualTreeAsset = EngineHost.LoadUxml(Path.Combine(AppContext.BaseDirectory, "UI", "Menus.uxml"));
            // Ui stays null until the panel calls back, and Shown and Click dereference it.
            panel.RegisterUIReloadCallback((_, root) => Ui = root);
            ui.AddComponent<MainMenuController>();
            ui.AddComponent<RoundEndMenuController>();

            // The prefabs come first because the spawner, the round manager and the conditions all
            // take them as field values.
            QuestItem = Prefab("QuestItem");
            CursedIdol = Prefab("CursedIdol");
            Coin = Prefab("Coin");

            Spawner = Load("ItemSpawner").AddComponent<ItemSpawner>();
            var points = new List<SpawnPoint>();
            // This gives six points at x = 2i − 5, which is −5, −3, −1, 1, 3 and 5, all at height
            // 0.5 and z = 4. These points are made active, so their behaviours wake at once.
            for (int i = 0; i < 6; i++)
            {
                var point = new GameObject("SpawnPoint" + i);
                point.transform.position = new Vector3(2 * i - 5, 0.5f, 4);
                points.Add(point.AddComponent<SpawnPoint>());
            }

            // The spawner is still inactive, so these fields are in place before its Awake runs.
            EngineHost.SetField(Spawner, "spawnPoints", points);
            EngineHost.SetField(Spawner, "questItemPrefab", QuestItem);
            EngineHost.SetField(Spawner, "uniqueItems", new List<TakeableBase> { CursedIdol });
            EngineHost.SetField(Spawner, "randomItemPrefabs", new List<TakeableBase> { Coin });

            RoundManager = Load("RoundManager").AddComponent<RoundManager>();
            // StartRound makes one checker per entry in this order: taking the quest item wins the
            // round, and taking the cursed idol loses it.
            EngineHost.SetField(RoundManager, "roundEndConditions", new List<RoundEndCondition> { Condition(QuestItem, RoundResult.Won), Condition(CursedIdol, RoundResult.Lost) });
            EngineHost.SetField(RoundManager, "itemSpawner", Spawner);

            GameObject cupboard = Load("Cupboard");
            cupboard.transform.position = new Vector3(0, 1, -2);
            // The cupboard starts with one material slot. Program prints this count to show what
            // focusing changes.
            cupboard.AddComponent<Renderer>().sharedMaterials = new[] { new Material(Shader.Find("Standard")) };
            cupboard.AddComponent<BoxCollider>().size = new Vector3(1, 2, 0.5f);
            CupboardAnimator = cupboard.AddComponent<Animator>();
            Cupboard = cupboard.AddComponent<InteractableOpenClose>();
            EngineHost.SetField(Cupboard, "outlineMaterial", Outline);

            Player = Load("Player");
            Player.AddComponent<PlayerInputHandler>();
            Interactor = Player.AddComponent<PlayerInteractor>();
            // Eyes is made active, but once it is parented under the inactive Player it stays
            // asleep until Player is activated.
            var eyes = new GameObject("Eyes");
            eyes.transform.SetParent(Player.transform);
            eyes.transform.localPosition = new Vector3(0, 0.5f, 0);
            EngineHost.SetField(Interactor, "interactionOrigin", eyes.transform);

            // Each SetActive wakes that object's behaviours at once, in Load order: UI,
            // ItemSpawner, RoundManager, Cupboard, Player. The UI controllers therefore register
            // their callbacks before the round manager sets Instance.
            foreach (GameObject loaded in loading)
            {
                loaded.SetActive(true);
            }

            // One frame runs Start on every behaviour that is now running.
            Frame();
        }

        /// <summary>
        /// Each call adds 0.1 s of game time, so a one-second WaitForSeconds needs about ten calls
        /// to resume.
        /// </summary>
        public static void Frame() => EngineHost.Step(0.1f);

        // The player steps up to the target and turns to it, eyes at its height, 1.5 m away.
        public void Face(Transform target)
        {
            // The player turns 180° for targets at negative z and otherwise faces +z, so it always
            // looks along z.
            Player.transform.rotation = Quaternion.Euler(0, target.position.z < 0 ? 180 : 0, 0);
            // For the cupboard at (0, 1, −2), forward is (0, 0, −1). The body goes to (0, 0.5,
            // −0.5), which puts the eyes at (0, 1, −0.5): the cupboard's height, 1.5 m in front of
            // it.
            Player.transform.position = target.position - Player.transform.forward * 1.5f - Vector3.up * 0.5f;
            Frame();
        }

        // Delivers an input action as the Input System's PlayerInput does in "Send Messages" mode.
        public void Press(string action)
        {
            // SendMessage reaches every component on Player, and PlayerInputHandler turns
            // OnInteract or OnTake into its event.
            Player.SendMessage("On" + action);
            Frame();
        }

        public void Click(string menu, string button)
        {
            // The menu is looked up by name first and then the button inside it. The ClickEvent
            // reaches callbacks such as MainMenuController.OnStartClicked.
            Ui.Q<VisualElement>(menu).Q<VisualElement>(button).SendEvent(new ClickEvent());
            Frame();
        }

        /// <summary>
        /// A menu counts as shown when it lacks the "hide" class, which MainMenuController toggles
        /// by default.
        /// </summary>
        public bool Shown(string menu) => !Ui.Q<VisualElement>(menu).ClassListContains("hide");

        /// <summary>
        /// The first active TakeableBase whose ItemId matches the prefab's is returned, or null if
        /// none is in the scene.
        /// </summary>
        public TakeableBase Spawned(TakeableBase prefab) => Object.FindObjectsByType<TakeableBase>().FirstOrDefault(t => t.ItemId == prefab.ItemId);

        private GameObject Load(string name)
        {
            var loaded = new GameObject(name);
            // While the object is inactive, AddComponent on it runs no Awake or OnEnable.
            loaded.SetActive(false);
            loading.Add(loaded);
            return loaded;
        }

        private TakeableItem Prefab(string name)
        {
            // The prefab is marked as an asset, so its components never wake. Only the copies made
            // by Instantiate run Awake.
            GameObject prefab = EngineHost.CreatePrefab(name);
            prefab.AddComponent<Renderer>().sharedMaterials = new[] { new Material(Shader.Find("Standard")) };
            prefab.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.5f);
            var item = prefab.AddComponent<TakeableItem>();
            EngineHost.SetField(item, "outlineMaterial", Outline);
            return item;
        }

        private static ItemPickupRoundEndCondition Condition(TakeableBase prefab, RoundResult result)
        {
            // Fields are set right after creation, before StartRound calls CreateChecker on the
            // condition.
            var condition = ScriptableObject.CreateInstance<ItemPickupRoundEndCondition>();
            EngineHost.SetField(condition, "itemPrefab", prefab);
            EngineHost.SetField(condition, "result", result);
            return condition;
        }
    }
}

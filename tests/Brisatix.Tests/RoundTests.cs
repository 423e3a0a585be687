/*
 * Spawning, the pickup condition, the round flow and both menus, in the example's scene.
 */
using System.Collections.Generic;
using System.Linq;
using Brisatix.Core;
using Brisatix.Example;
using Brisatix.GameLoop;
using Brisatix.Interaction;
using Brisatix.Spawning;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Brisatix.Tests
{
    public class RoundTests
    {
        private readonly Scene scene = new();
        private readonly List<RoundResult> results = new();

        public RoundTests()
        {
            // Results arrive in order, so later assertions compare whole sequences across rounds.
            scene.RoundManager.RoundEnded += results.Add;
        }

        /// <summary>
        /// The names are sorted so that the assertions don't depend on the order in which the scene
        /// returns objects.
        /// </summary>
        private static string[] Items() => Object.FindObjectsByType<TakeableItem>().Select(i => i.name).OrderBy(n => n).ToArray();

        /// <summary>
        /// Sets the spawner's private settings by reflection before spawning: the first points
        /// spawn points in scene order, the quest prefab, which may be null, and the unique items.
        /// </summary>
        private void SpawnWith(int points, TakeableBase quest, params TakeableBase[] uniques)
        {
            EngineHost.SetField(scene.Spawner, "spawnPoints", Object.FindObjectsByType<SpawnPoint>().Take(points).ToList());
            EngineHost.SetField(scene.Spawner, "questItemPrefab", quest);
            EngineHost.SetField(scene.Spawner, "uniqueItems", uniques.ToList());
            scene.Spawner.Spawn();
        }

        private void Take(TakeableBase prefab)
        {
            scene.Spawned(prefab).Take(scene.Player);
            Scene.Frame();
        }

        [Fact]
        public void SpawnPlacesQuestUniqueAndRandomItemsOnDistinctPoints()
        {
            scene.Spawner.Spawn();
            // Two spawns followed by a frame still leave three items, so the second set replaces
            // the first; the distinct parents show that each item sits on its own point.
            scene.Spawner.Spawn();
            Scene.Frame();

            Assert.Equal(new[] { "Coin(Clone)", "CursedIdol(Clone)", "QuestItem(Clone)" }, Items());
            Assert.Equal(3, Object.FindObjectsByType<TakeableItem>().Select(i => i.transform.parent).Distinct().Count());
        }

        [Fact]
        public void WithoutQuestItemEveryDueSlotGetsAnItem()
        {
            // With four points, no quest item and an empty unique list, two items are expected,
            // and the random pool gives only coins here.
            SpawnWith(4, null);

            Assert.Equal(new[] { "Coin(Clone)", "Coin(Clone)" }, Items());
        }

        [Fact]
        public void UniqueItemsThatNoLongerFitAreSkipped()
        {
            // Two points hold the quest item and the idol, which is listed first, so the coin
            // listed as unique does not fit.
            SpawnWith(2, scene.QuestItem, scene.CursedIdol, scene.Coin);

            Assert.Equal(new[] { "CursedIdol(Clone)", "QuestItem(Clone)" }, Items());
        }

        [Fact]
        public void SpawnAppliesThePrefabOffsetsAndTurnsOnlyAboutWorldUp()
        {
            EngineHost.SetField(scene.QuestItem, "spawnOffsetPosition", new Vector3(0, 0.2f, 0));
            EngineHost.SetField(scene.QuestItem, "spawnOffsetRotationEuler", new Vector3(90, 0, 0));
            scene.Spawner.Spawn();

            Transform quest = scene.Spawned(scene.QuestItem).transform;
            Assert.Equal(0.2f, quest.localPosition.y);
            // Euler(90, 0, 0) turns forward (0, 0, 1) to (0, -1, 0) in Unity's axes, so y is -1 to
            // four decimals; the 0.2 offset is expected in local space.
            Assert.Equal(-1f, quest.forward.y, 4);
        }

        [Fact]
        public void PickupCheckerFiresOnEveryMatchingTakeUntilDeinitialized()
        {
            var condition = ScriptableObject.CreateInstance<ItemPickupRoundEndCondition>();
            EngineHost.SetField(condition, "itemPrefab", scene.CursedIdol);
            EngineHost.SetField(condition, "result", RoundResult.Lost);
            // The second checker comes from a condition with no item prefab and must never fire.
            IRoundEndChecker checker = condition.CreateChecker();
            IRoundEndChecker unset = ScriptableObject.CreateInstance<ItemPickupRoundEndCondition>().CreateChecker();
            checker.RoundEndTriggered += results.Add;
            unset.RoundEndTriggered += results.Add;
            checker.Initialize();
            unset.Initialize();
            var idol = Object.Instantiate(scene.CursedIdol, null);

            // The coin is ignored, each idol take reports Lost again, and nothing is reported
            // after Deinitialize, which gives exactly two results.
            GameEvents.RaiseItemTaken(Object.Instantiate(scene.Coin, null));
            GameEvents.RaiseItemTaken(idol);
            GameEvents.RaiseItemTaken(idol);
            checker.Deinitialize();
            unset.Deinitialize();
            GameEvents.RaiseItemTaken(idol);

            Assert.Equal(new[] { RoundResult.Lost, RoundResult.Lost }, results);
        }

        [Fact]
        public void RoundSpawnsResetsAndEndsOnceWithTheFirstConditionsResult()
        {
            // The cupboard is opened first so that the test can see StartRound close it.
            scene.Cupboard.Interact(scene.Player);
            scene.RoundManager.StartRound();
            Scene.Frame();

            Assert.False(scene.CupboardAnimator.GetBool(Animator.StringToHash("IsOpen")));
            Assert.Equal(3, Items().Length);
            Take(scene.QuestItem);
            // Taking the idol after the quest item adds nothing: only the first condition's Won is
            // recorded.
            Take(scene.CursedIdol);
            Assert.Equal(new[] { RoundResult.Won }, results);

            // The second round takes the items in reverse order, so the idol's Lost comes first.
            scene.RoundManager.StartRound();
            Take(scene.CursedIdol);
            Take(scene.QuestItem);
            Assert.Equal(new[] { RoundResult.Won, RoundResult.Lost }, results);
        }

        [Fact]
        public void DestroyedRoundManagerStopsItsCheckers()
        {
            scene.RoundManager.StartRound();
            // DestroyImmediate removes the manager at once, and the later take must report no
            // result.
            Object.DestroyImmediate(scene.RoundManager.gameObject);
            Take(scene.QuestItem);

            Assert.Empty(results);
            // The comparison uses == so that UnityEngine.Object's operator decides, and in Unity
            // that operator treats a destroyed object as null.
            Assert.True(RoundManager.Instance == null);
        }

        [Fact]
        public void MenusStartRoundsShowTheResultAndLeadBack()
        {
            scene.Click("MainMenu", "StartButton");
            Assert.False(scene.Shown("MainMenu"));
            Assert.Equal(3, Items().Length);

            // Losing shows only the lost menu; its back button returns to the main menu and hides
            // the lost menu.
            Take(scene.CursedIdol);
            Assert.Equal((false, true), (scene.Shown("RoundWonMenu"), scene.Shown("RoundLostMenu")));
            scene.Click("RoundLostMenu", "BackToMenuButton");
            Assert.Equal((true, false), (scene.Shown("MainMenu"), scene.Shown("RoundLostMenu")));

            scene.Click("MainMenu", "StartButton");
            // The second round is won while the main menu stays hidden, and both results are
            // recorded in order.
            Take(scene.QuestItem);
            Assert.Equal((true, false, false), (scene.Shown("RoundWonMenu"), scene.Shown("RoundLostMenu"), scene.Shown("MainMenu")));
            scene.Click("RoundWonMenu", "BackToMenuButton");
            Assert.Equal((true, false), (scene.Shown("MainMenu"), scene.Shown("RoundWonMenu")));
            Assert.Equal(new[] { RoundResult.Lost, RoundResult.Won }, results);
        }
    }
}

/*
 * Runs a round. StartRound spawns the items, resets every InteractableBase in the scene, then
 * makes one checker per RoundEndCondition asset and initializes it. The first checker that fires
 * ends the round: every checker is deinitialized and unsubscribed before RoundEnded is raised once
 * with that checker's result, so later takes change nothing. Instance is the scene's single
 * RoundManager.
 */
using System;
using System.Collections.Generic;
using Brisatix.Interaction;
using Brisatix.Spawning;
using UnityEngine;

namespace Brisatix.GameLoop
{
    public class RoundManager : MonoBehaviour
    {
        public static RoundManager Instance { get; private set; }

        [Header("Rundenende")]
        [Tooltip("Die erste erfüllte Bedingung beendet die Runde mit ihrem Ergebnis.")]
        [SerializeField] private List<RoundEndCondition> roundEndConditions = new();

        [Header("Spawning")]
        [SerializeField] private ItemSpawner itemSpawner;

        public event Action<RoundResult> RoundEnded;

        private readonly List<IRoundEndChecker> activeCheckers = new();

        private void Awake()
        {
            Instance = this;
        }

        private void OnDestroy()
        {
            // The static GameEvents.ItemTaken would otherwise keep running checkers alive.
            StopCheckers();

            if (Instance == this)
            {
                Instance = null;
            }
        }

        public void StartRound()
        {
            // Checkers of an unfinished round are stopped, so they cannot end the new one.
            StopCheckers();
            itemSpawner.Spawn();

            foreach (InteractableBase interactable in FindObjectsByType<InteractableBase>())
            {
                interactable.ResetState();
            }

            foreach (RoundEndCondition condition in roundEndConditions)
            {
                IRoundEndChecker checker = condition.CreateChecker();
                checker.RoundEndTriggered += HandleRoundEndTriggered;
                activeCheckers.Add(checker);
                checker.Initialize();
            }
        }

        private void HandleRoundEndTriggered(RoundResult result)
        {
            StopCheckers();
            RoundEnded?.Invoke(result);
        }

        private void StopCheckers()
        {
            foreach (IRoundEndChecker checker in activeCheckers)
            {
                checker.RoundEndTriggered -= HandleRoundEndTriggered;
                checker.Deinitialize();
            }

            activeCheckers.Clear();
        }
    }
}

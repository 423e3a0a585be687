/*
 * The start: loads the example scene and plays one round as a new player would, printing what the
 * scripts did after each step.
 */
using System;
using Brisatix.Interaction;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace Brisatix.Example
{
    public static class Program
    {
        public static void Main()
        {
            // Seeds the shared generator with a fixed value, so every run draws the same random
            // numbers and prints the same lines.
            Random.InitState(1);
            var scene = new Scene();
            // Subscribed before any click, because RoundEnded is raised from inside a later Press,
            // when the first checker fires.
            scene.RoundManager.RoundEnded += result => Console.WriteLine($"Round ended: {result}");
            Console.WriteLine($"Main menu shown: {scene.Shown("MainMenu")}");

            // The start handler adds the hide class to the main menu and calls
            // RoundManager.Instance.StartRound, which spawns the items before this line counts
            // them.
            scene.Click("MainMenu", "StartButton");
            Console.WriteLine($"Start clicked: main menu shown: {scene.Shown("MainMenu")}, items spawned: {Object.FindObjectsByType<TakeableItem>().Length}");

            scene.Face(scene.Cupboard.transform);
            Console.WriteLine($"Player faces the cupboard: focus: {Focus(scene)}, material slots: {scene.Cupboard.GetComponent<Renderer>().sharedMaterials.Length}");
            scene.Press("Interact");
            Console.WriteLine($"Interact: IsOpen: {scene.CupboardAnimator.GetBool(Animator.StringToHash("IsOpen"))}");

            // The prefab itself is kept out of the scene, so this lookup by ItemId can only return
            // a spawned copy.
            TakeableBase quest = scene.Spawned(scene.QuestItem);
            scene.Face(quest.transform);
            Console.WriteLine($"Player faces {quest.name}: focus: {Focus(scene)}, cupboard material slots: {scene.Cupboard.GetComponent<Renderer>().sharedMaterials.Length}");
            scene.Press("Take");
            Console.WriteLine($"Take: RoundWonMenu shown: {scene.Shown("RoundWonMenu")}, RoundLostMenu shown: {scene.Shown("RoundLostMenu")}, {quest.name} active: {quest.gameObject.activeSelf}");

            scene.Click("RoundWonMenu", "BackToMenuButton");
            Console.WriteLine($"BackToMenuButton clicked: RoundWonMenu shown: {scene.Shown("RoundWonMenu")}, main menu shown: {scene.Shown("MainMenu")}");
        }

        /// <summary>
        /// CurrentFocusable is an IFocusable, so it is cast to Component to read its name; the
        /// result is "none" when nothing is focused or the focusable is not a Component.
        /// </summary>
        private static string Focus(Scene scene) => (scene.Interactor.CurrentFocusable as Component)?.name ?? "none";
    }
}

/*
 * Highlighting, the interactor's focus and inputs, the player input, the cupboard and taking an
 * item, in the example's scene.
 */
using System;
using Brisatix.Controls;
using Brisatix.Core;
using Brisatix.Example;
using Brisatix.Interaction;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Brisatix.Tests
{
    /// <summary>
    /// The tests share static events and search the whole scene for objects, so the assembly turns
    /// off parallel runs; xUnit builds a fresh instance, and with it a fresh Scene, for each test.
    /// </summary>
    public class InteractionTests
    {
        private readonly Scene scene = new();
        private readonly Renderer cupboardRenderer;

        public InteractionTests()
        {
            cupboardRenderer = scene.Cupboard.GetComponent<Renderer>();
        }

        private bool CupboardOpen => scene.CupboardAnimator.GetBool(Animator.StringToHash("IsOpen"));

        [Fact]
        public void FocusAppendsTheOutlineSlotOnceAndLosingItRestoresTheMaterials()
        {
            Material[] original = cupboardRenderer.sharedMaterials;
            // Facing the cupboard already gives it focus, as the next test asserts, so the
            // explicit OnFocus checks that a second focus does not append the outline slot again.
            scene.Face(scene.Cupboard.transform);
            scene.Cupboard.OnFocus();

            Material[] focused = cupboardRenderer.sharedMaterials;
            Assert.Equal(new[] { original[0], scene.Outline }, focused);
            var block = new MaterialPropertyBlock();
            cupboardRenderer.GetPropertyBlock(block, 1);
            // This colour is Unity's Color.yellow written out, read from the block of material
            // index 1, which is the appended outline slot.
            Assert.Equal(new Color(1f, 0.92f, 0.016f, 1f), block.GetColor(Shader.PropertyToID("_Outline_Color")));

            // An X angle of -90 turns the forward axis to world up, away from the cupboard, so the
            // next frame loses the focus and the original array must come back.
            scene.Player.transform.rotation = Quaternion.Euler(-90, 0, 0);
            Scene.Frame();
            Assert.Equal(original, cupboardRenderer.sharedMaterials);
        }

        [Fact]
        public void WithoutOutlineMaterialFocusChangesNothing()
        {
            // With no outline material the cupboard still takes focus, but its material array
            // keeps its single entry.
            EngineHost.SetField(scene.Cupboard, "outlineMaterial", null);
            scene.Face(scene.Cupboard.transform);

            Assert.Same(scene.Cupboard, scene.Interactor.CurrentFocusable);
            Assert.Single(cupboardRenderer.sharedMaterials);
        }

        [Fact]
        public void InteractorSendsEachInputOnlyToItsKindOfFocus()
        {
            scene.Click("MainMenu", "StartButton");
            TakeableBase coin = scene.Spawned(scene.Coin);

            scene.Face(scene.Cupboard.transform);
            Assert.Same(scene.Cupboard, scene.Interactor.CurrentFocusable);
            // Take is the wrong input for the cupboard, so the cupboard stays closed until
            // Interact.
            scene.Press("Take");
            Assert.False(CupboardOpen);
            scene.Press("Interact");
            Assert.True(CupboardOpen);

            scene.Face(coin.transform);
            Assert.Same(coin, scene.Interactor.CurrentFocusable);
            // Interact leaves the coin alone; Take then hides it with no frame run, and the
            // following frame drops the inactive coin from focus.
            scene.Press("Interact");
            Assert.True(coin.gameObject.activeSelf);
            scene.Press("Take");
            Assert.False(coin.gameObject.activeSelf);
            Scene.Frame();
            Assert.Null(scene.Interactor.CurrentFocusable);
        }

        [Fact]
        public void NearestColliderWinsAndOneWithoutEitherInterfaceClearsFocus()
        {
            scene.Face(scene.Cupboard.transform);
            var wall = new GameObject("Wall");
            // The wall gets the stub's default 1×1×1 box, centred 0.75 along z from the cupboard;
            // the assertions expect the ray to reach it first, and since it carries neither
            // interface, focus and outline go. As a trigger it is hit only if the raycast does not
            // pass QueryTriggerInteraction.Ignore.
            wall.transform.position = scene.Cupboard.transform.position + new Vector3(0, 0, 0.75f);
            wall.AddComponent<BoxCollider>().isTrigger = true;
            Scene.Frame();

            Assert.Null(scene.Interactor.CurrentFocusable);
            Assert.Single(cupboardRenderer.sharedMaterials);
        }

        [Fact]
        public void DisablingTheInteractorClearsFocusAndIgnoresInput()
        {
            scene.Face(scene.Cupboard.transform);
            // Disabling must clear the focus and the outline with no frame in between, and the
            // later Interact press must not open the cupboard.
            scene.Interactor.enabled = false;
            scene.Press("Interact");

            Assert.Null(scene.Interactor.CurrentFocusable);
            Assert.Single(cupboardRenderer.sharedMaterials);
            Assert.False(CupboardOpen);
        }

        [Fact]
        public void PlayerInputRaisesTheEventOfTheSentAction()
        {
            var input = scene.Interactor.GetComponent<PlayerInputHandler>();
            int interacts = 0, takes = 0;
            input.InteractPerformed += () => interacts++;
            input.TakePerformed += () => takes++;

            // Each message raises only its own event: first one interact and no take, then one of
            // each.
            scene.Player.SendMessage("OnInteract");
            Assert.Equal((1, 0), (interacts, takes));
            scene.Player.SendMessage("OnTake");
            Assert.Equal((1, 1), (interacts, takes));
        }

        [Fact]
        public void CupboardTogglesOnInteractAndResetClosesIt()
        {
            int interactions = 0;
            Action count = () => interactions++;
            // OnInteracted is static and outlives the test, so the counter is removed in finally
            // even when an assertion throws.
            InteractableOpenClose.OnInteracted += count;
            try
            {
                scene.Cupboard.Interact(scene.Player);
                Assert.True(CupboardOpen);
                scene.Cupboard.Interact(scene.Player);
                Assert.False(CupboardOpen);
                // The third Interact opens the cupboard again; the first reset closes it and the
                // second finds it closed, and neither reset counts, so the total stays 3.
                scene.Cupboard.Interact(scene.Player);
                scene.Cupboard.ResetState();
                Assert.False(CupboardOpen);
                scene.Cupboard.ResetState();
                Assert.False(CupboardOpen);
                Assert.Equal(3, interactions);
            }
            finally
            {
                InteractableOpenClose.OnInteracted -= count;
            }
        }

        [Fact]
        public void TakeAnnouncesOnceRunsTheEffectAndHidesAfterTheDelay()
        {
            var coin = UnityEngine.Object.Instantiate(scene.Coin, null);
            // With a 0.25 delay the assertions put the hide between the second and third frame, so
            // they depend on the time step that Scene.Frame advances.
            EngineHost.SetField(coin, "hideDelay", 0.25f);
            int effects = 0, announced = 0;
            coin.OnTakeEvent.AddListener(() => effects++);
            // Taking this coin adds 1 and taking any other item adds 100, so a wrong item shows as
            // a count far from 1.
            Action<ITakeable> listener = item => announced += item == (ITakeable)coin ? 1 : 100;
            GameEvents.ItemTaken += listener;
            try
            {
                coin.Take(scene.Player);
                coin.Take(scene.Player);
                Scene.Frame();
                Scene.Frame();
                Assert.True(coin.gameObject.activeSelf);
                Scene.Frame();
                Assert.False(coin.gameObject.activeSelf);
                Assert.Equal((1, 1), (effects, announced));
            }
            finally
            {
                GameEvents.ItemTaken -= listener;
            }
        }
    }
}

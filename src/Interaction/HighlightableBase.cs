/*
 * Highlights a focused object by appending an outline material as an extra slot on each chosen
 * renderer. When focus ends, it restores the material arrays cached in Awake. A single
 * MaterialPropertyBlock sets colour, thickness and front-face factor only on the appended slot, so
 * the shared materials are never changed. The isFocused flag makes repeated OnFocus or OnLoseFocus
 * calls do nothing. Subclasses that override Awake must call base.Awake, or the cache and the
 * property block stay unset.
 */
using UnityEngine;

namespace Brisatix.Interaction
{
    [DisallowMultipleComponent]
    public abstract class HighlightableBase : MonoBehaviour, IFocusable
    {
        [Header("Interaction")]
        [SerializeField] private string interactionPrompt = "Interagieren";

        [Header("Highlight (Outline)")]
        [Tooltip("Renderer, die beim Fokussieren einen Outline-Pass bekommen. Leer lassen, um automatisch alle Renderer in Kindern zu verwenden.")]
        [SerializeField] private Renderer[] highlightRenderers;
        [Tooltip("Material mit dem Custom/URPOutline Shader.")]
        [SerializeField] private Material outlineMaterial;
        [SerializeField] private Color outlineColor = new Color(1f, 0.92f, 0.016f, 1f);
        [Tooltip("Mittlere Extrusionsdicke in Metern (Weltraum).")]
        [SerializeField] private float outlineThickness = 0.006f;
        [Tooltip("Staffelbreite der Shells um 'Outline Width' herum (in Metern).")]
        [SerializeField] private float frontFaceFactor = 0.1f;

        /// <summary>
        /// Property IDs are resolved once and shared by all instances.
        /// </summary>
        private static readonly int OutlineColorId = Shader.PropertyToID("_Outline_Color");
        private static readonly int OutlineThicknessId = Shader.PropertyToID("_Outline_Thickness");
        private static readonly int FrontFaceFactorID = Shader.PropertyToID("_Front_Face_Factor");

        public string InteractionPrompt => interactionPrompt;
        /// <summary>
        /// Indexed in parallel with highlightRenderers, with a null entry wherever the renderer is
        /// null. Materials swapped on a renderer after Awake are replaced by this cache when focus
        /// ends.
        /// </summary>
        private Material[][] originalMaterials;
        private MaterialPropertyBlock propertyBlock;
        private bool isFocused;

        protected virtual void Awake()
        {
            if (highlightRenderers == null || highlightRenderers.Length == 0)
            {
                highlightRenderers = GetComponentsInChildren<Renderer>();
            }

            if (outlineMaterial == null)
            {
                Debug.LogWarning($"{GetType().Name} auf '{name}': Kein Outline-Material zugewiesen.", this);
            }

            propertyBlock = new MaterialPropertyBlock();

            CacheOriginalMaterials();
        }

        private void CacheOriginalMaterials()
        {
            originalMaterials = new Material[highlightRenderers.Length][];

            for (int i = 0; i < highlightRenderers.Length; i++)
            {
                if (highlightRenderers[i] == null)
                {
                    continue;
                }

                // sharedMaterials returns the current shared assets, so caching it creates no
                // material instances.
                originalMaterials[i] = highlightRenderers[i].sharedMaterials;
            }
        }

        public virtual void OnFocus()
        {
            // Without an outline material, isFocused stays false, so OnLoseFocus also does
            // nothing.
            if (isFocused || outlineMaterial == null)
            {
                return;
            }

            isFocused = true;
            for (int i = 0; i < highlightRenderers.Length; i++)
            {
                Renderer r = highlightRenderers[i];
                if (r == null)
                {
                    continue;
                }

                Material[] original = originalMaterials[i];
                // Example: 2 materials become an array of length 3 with the outline at index 2.
                // Unity draws a material beyond the submesh count over the last submesh.
                Material[] withOutline = new Material[original.Length + 1];
                original.CopyTo(withOutline, 0);
                withOutline[original.Length] = outlineMaterial;

                r.sharedMaterials = withOutline;

                propertyBlock.SetColor(OutlineColorId, outlineColor);
                propertyBlock.SetFloat(OutlineThicknessId, outlineThickness);
                propertyBlock.SetFloat(FrontFaceFactorID, frontFaceFactor);
                // The block is applied only to the outline slot, at index original.Length, and
                // leaves the original materials untouched.
                r.SetPropertyBlock(propertyBlock, original.Length);
            }
        }

        public virtual void OnLoseFocus()
        {
            if (!isFocused)
            {
                return;
            }

            isFocused = false;
            for (int i = 0; i < highlightRenderers.Length; i++)
            {
                Renderer r = highlightRenderers[i];
                if (r == null)
                {
                    continue;
                }

                // Assigning the cached array drops the appended outline slot.
                r.sharedMaterials = originalMaterials[i];
            }
        }
    }
}

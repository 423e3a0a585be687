/*
 * Opens a "won" or "lost" end panel when the round finishes, and goes back to the main menu when
 * the player clicks that panel's button. Element references are looked up again each time the
 * PanelRenderer reloads its UI, through a callback that is registered in OnEnable and removed in
 * OnDisable. The round-end subscription is set up separately in Start through the
 * RoundManager.Instance singleton and removed in OnDestroy. Menus are shown and hidden only by
 * toggling the hide USS class, so the layout must start with both menus carrying that class.
 */
using UnityEngine;
using UnityEngine.UIElements;
using Brisatix.GameLoop;

namespace Brisatix.UI
{
    // Steuert das "Runde gewonnen"- und "Runde verloren"-Menü im PanelRenderer:
    // Bei Rundenende wird das passende Menü durch Entfernen der "hide"-USS-Klasse
    // eingeblendet, der "Zurück zum Hauptmenü"-Button blendet es wieder aus und
    // zeigt das Hauptmenü an.
    [RequireComponent(typeof(PanelRenderer))]
    public class RoundEndMenuController : MonoBehaviour
    {
        [Header("UI Referenzen")]
        [SerializeField] private PanelRenderer panelRenderer;
        [SerializeField] private MainMenuController mainMenuController;

        [Header("Element-Namen")]
        [SerializeField] private string roundWonMenuName = "RoundWonMenu";
        [SerializeField] private string roundLostMenuName = "RoundLostMenu";
        [SerializeField] private string backToMenuButtonName = "BackToMenuButton";

        [Header("USS Klasse (ohne führenden Punkt)")]
        [SerializeField] private string hideClass = "hide";

        private VisualElement roundWonMenu;
        private VisualElement roundLostMenu;
        private VisualElement backToMenuButtonWon;
        private VisualElement backToMenuButtonLost;

        private void Awake()
        {
            // RequireComponent guarantees a PanelRenderer on this object, so this fallback always
            // finds one when the field is left empty.
            if (panelRenderer == null)
            {
                panelRenderer = GetComponent<PanelRenderer>();
            }

            if (mainMenuController == null)
            {
                // The whole scene is searched. If nothing is found, only a warning is logged, and
                // later clicks only hide the end menu without showing the main menu.
                mainMenuController = FindAnyObjectByType<MainMenuController>();

                if (mainMenuController == null)
                {
                    Debug.LogWarning("RoundEndMenuController: Kein MainMenuController in der Szene gefunden.", this);
                }
            }
        }

        private void OnEnable()
        {
            // The lookups wait for this callback because the named elements exist only once the
            // panel has built its tree.
            panelRenderer.RegisterUIReloadCallback(OnUIReload);
        }

        private void OnUIReload(PanelRenderer panelRenderer, VisualElement rootElement)
        {
            // Q returns the first element with that name, or null.
            roundWonMenu = rootElement.Q<VisualElement>(roundWonMenuName);
            roundLostMenu = rootElement.Q<VisualElement>(roundLostMenuName);
            // The button is searched inside each menu, so both menus can reuse the same button
            // name. If a menu is missing, its button stays null.
            backToMenuButtonWon = roundWonMenu?.Q<VisualElement>(backToMenuButtonName);
            backToMenuButtonLost = roundLostMenu?.Q<VisualElement>(backToMenuButtonName);

            WarnIfMissing(roundWonMenu, roundWonMenuName);
            WarnIfMissing(roundLostMenu, roundLostMenuName);
            WarnIfMissing(backToMenuButtonWon, backToMenuButtonName + " (in " + roundWonMenuName + ")");
            WarnIfMissing(backToMenuButtonLost, backToMenuButtonName + " (in " + roundLostMenuName + ")");

            // The click is registered on a plain VisualElement, so the named element does not have
            // to be a Button.
            backToMenuButtonWon?.RegisterCallback<ClickEvent>(OnBackToMenuFromWon);
            backToMenuButtonLost?.RegisterCallback<ClickEvent>(OnBackToMenuFromLost);
        }

        private void OnDisable()
        {
            panelRenderer.UnregisterUIReloadCallback(OnUIReload);

            backToMenuButtonWon?.UnregisterCallback<ClickEvent>(OnBackToMenuFromWon);
            backToMenuButtonLost?.UnregisterCallback<ClickEvent>(OnBackToMenuFromLost);
        }

        private void Start()
        {
            // This runs in Start, after every Awake in the scene. If there is no instance at that
            // point, the end menus never open for this object.
            if (RoundManager.Instance != null)
            {
                RoundManager.Instance.RoundEnded += HandleRoundEnded;
            }
            else
            {
                Debug.LogWarning("RoundEndMenuController: Kein RoundManager in der Szene gefunden.", this);
            }
        }

        private void OnDestroy()
        {
            if (RoundManager.Instance != null)
            {
                // The null check keeps teardown from throwing when the singleton is already gone.
                RoundManager.Instance.RoundEnded -= HandleRoundEnded;
            }
        }

        private void HandleRoundEnded(RoundResult result)
        {
            // Every result other than Won opens the lost menu.
            if (result == RoundResult.Won)
            {
                // Removing the class shows the menu. Nothing here hides the main menu or the other
                // end menu.
                roundWonMenu?.EnableInClassList(hideClass, false);
            }
            else
            {
                roundLostMenu?.EnableInClassList(hideClass, false);
            }
        }

        private void OnBackToMenuFromWon(ClickEvent evt)
        {
            CloseAndReturnToMainMenu(roundWonMenu);
        }

        private void OnBackToMenuFromLost(ClickEvent evt)
        {
            CloseAndReturnToMainMenu(roundLostMenu);
        }

        private void CloseAndReturnToMainMenu(VisualElement menu)
        {
            // Adding the class back hides the menu. A null menu is skipped, but the main menu is
            // still requested.
            menu?.EnableInClassList(hideClass, true);

            if (mainMenuController != null)
            {
                mainMenuController.ShowMenu();
            }
            else
            {
                Debug.LogWarning("RoundEndMenuController: Kein MainMenuController zugewiesen/gefunden - Hauptmenü kann nicht angezeigt werden.", this);
            }
        }

        /// <summary>
        /// This only logs a warning; callers keep working with the null reference.
        /// </summary>
        private static void WarnIfMissing(VisualElement element, string name)
        {
            if (element == null)
            {
                Debug.LogWarning("RoundEndMenuController: VisualElement '" + name + "' wurde nicht gefunden.");
            }
        }
    }
}

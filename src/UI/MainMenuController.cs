/*
 * Shows the main menu and starts a round from its start button. Like RoundEndMenuController, it
 * looks its elements up again each time the PanelRenderer reloads its UI, through a callback that
 * is registered in OnEnable and removed in OnDisable, and shows or hides the menu only by toggling
 * the hide USS class.
 */
using UnityEngine;
using UnityEngine.UIElements;
using Brisatix.GameLoop;

namespace Brisatix.UI
{
    // Steuert das Hauptmenü im PanelRenderer: Der Start-Button blendet es
    // durch Hinzufügen der "hide"-USS-Klasse aus und startet eine Runde.
    [RequireComponent(typeof(PanelRenderer))]
    public class MainMenuController : MonoBehaviour
    {
        [Header("UI Referenzen")]
        [SerializeField] private PanelRenderer panelRenderer;

        [Header("Element-Namen")]
        [SerializeField] private string mainMenuName = "MainMenu";
        [SerializeField] private string startButtonName = "StartButton";

        [Header("USS Klasse (ohne führenden Punkt)")]
        [SerializeField] private string hideClass = "hide";

        private VisualElement mainMenu;
        private VisualElement startButton;

        private void Awake()
        {
            if (panelRenderer == null)
            {
                panelRenderer = GetComponent<PanelRenderer>();
            }
        }

        private void OnEnable()
        {
            panelRenderer.RegisterUIReloadCallback(OnUIReload);
        }

        private void OnUIReload(PanelRenderer panelRenderer, VisualElement rootElement)
        {
            mainMenu = rootElement.Q<VisualElement>(mainMenuName);
            startButton = mainMenu?.Q<VisualElement>(startButtonName);

            if (mainMenu == null || startButton == null)
            {
                Debug.LogWarning("MainMenuController: VisualElement '" + mainMenuName + "' oder '" + startButtonName + "' wurde nicht gefunden.", this);
            }

            startButton?.RegisterCallback<ClickEvent>(OnStartClicked);
        }

        private void OnDisable()
        {
            panelRenderer.UnregisterUIReloadCallback(OnUIReload);

            startButton?.UnregisterCallback<ClickEvent>(OnStartClicked);
        }

        public void ShowMenu()
        {
            mainMenu?.EnableInClassList(hideClass, false);
        }

        private void OnStartClicked(ClickEvent evt)
        {
            mainMenu?.EnableInClassList(hideClass, true);

            if (RoundManager.Instance != null)
            {
                RoundManager.Instance.StartRound();
            }
            else
            {
                Debug.LogWarning("MainMenuController: Kein RoundManager in der Szene gefunden.", this);
            }
        }
    }
}

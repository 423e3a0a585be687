/*
 * Something the player can aim at: it shows a prompt and is told when the aim arrives and leaves.
 */
namespace Brisatix.Interaction
{
    public interface IFocusable
    {
        string InteractionPrompt { get; }

        void OnFocus();

        void OnLoseFocus();
    }
}

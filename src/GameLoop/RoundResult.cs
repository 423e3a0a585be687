/*
 * How a round ended.
 */
namespace Brisatix.GameLoop
{
    public enum RoundResult
    {
        Won,
        Lost
    }
}

/*
 * A running round-end rule: between Initialize and Deinitialize it raises RoundEndTriggered with
 * the round's result when its condition is met.
 */
using System;

namespace Brisatix.GameLoop
{
    public interface IRoundEndChecker
    {
        event Action<RoundResult> RoundEndTriggered;

        void Initialize();

        void Deinitialize();
    }
}

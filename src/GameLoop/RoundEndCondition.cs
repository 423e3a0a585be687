/*
 * Asset base for round-end rules; each call produces a new checker.
 */
using UnityEngine;

namespace Brisatix.GameLoop
{
    public abstract class RoundEndCondition : ScriptableObject
    {
        public abstract IRoundEndChecker CreateChecker();
    }
}

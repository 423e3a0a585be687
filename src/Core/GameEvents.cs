/*
 * Static game-wide events, so that listeners such as round-end checkers need no reference to the
 * object that raises them.
 */
using System;
using Brisatix.Interaction;

namespace Brisatix.Core
{
    public static class GameEvents
    {
        public static event Action<ITakeable> ItemTaken;

        public static void RaiseItemTaken(ITakeable item)
        {
            ItemTaken?.Invoke(item);
        }
    }
}

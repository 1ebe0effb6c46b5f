using System;

namespace LTFamily
{
    /// <summary>
    /// Runs an action after a delay on the shared coroutine runner.
    /// </summary>
    public static class FamilyBackgroundMgr
    {
        public static void WaitTime(float seconds, Action action)
        {
            CoroutineHelper.StartYieldWaitSecondsCallback(seconds, action);
        }
    }
}

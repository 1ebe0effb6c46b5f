using System;
using AlnoLor;

namespace LTFamily
{
    /// <summary>
    /// Sends a module request through FmRequest with the waiting tip open. The response handler
    /// that answers it calls the tip's finishCallback; if the tip is still open with its
    /// timeoutCallback set after TimeOut seconds, the tip closes and the timeout callback runs.
    /// </summary>
    public static class FamilyHelper
    {
        public const float TimeOut = 10f;

        public static void Send(uint msgId, Action<int> finishCallback, Action timeoutCallback, string format = "", params object[] values)
        {
            SendMsg(msgId, finishCallback, timeoutCallback, format, values);
        }

        public static void SendMsg(uint msgId, Action<int> finishCallback, Action timeoutCallback, string format, params object[] values)
        {
            FamilyNetTip.Open();
            FamilyNetTip tip = FamilyNetTip.instance;
            if (tip != null)
            {
                tip.finishCallback = finishCallback;
                tip.timeoutCallback = timeoutCallback;
            }
            FmRequest.Send(msgId, format, values);
            FamilyBackgroundMgr.WaitTime(TimeOut, delegate
            {
                if (tip != null && FamilyNetTip.instance == tip && tip.timeoutCallback != null)
                {
                    Action timeout = tip.timeoutCallback;
                    FamilyNetTip.Close();
                    timeout();
                }
            });
        }
    }
}

/*
 * Static entry point for game analytics: sendGameLog picks an implementation once and delegates
 * every event to it.
 */
namespace LAnalytics
{
    using UnityEngine;

    public class LogUploader
    {
        static IEvents mImpl;
        void test() { }

        /// <summary>
        /// Chosen on first use and cached in a static field: the Editor gets Events_EMPTY, and any
        /// player build gets Events_GP.
        /// </summary>
        static IEvents Impl
        {
            get
            {
                if (mImpl == null)
                {
                    if (Application.isEditor)
                    {
                        mImpl = new Events_EMPTY();
                    }
                    else
                    {
                        mImpl = new Events_GP();
                    }
                }
                return mImpl;
            }
        }

        public static void sendGameLog(string eventName, string action)
        {
            if (Impl == null)
                return;
            Impl.sendGameLogs(eventName, action);
        }
    }
}

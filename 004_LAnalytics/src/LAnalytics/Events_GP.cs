/*
 * Device-side analytics sink that forwards each event key and value to a static reportGameLog
 * method on an Android Java class.
 */
namespace LAnalytics
{
    using UnityEngine;

    public class Events_GP : IEvents
    {
        private AndroidJavaClass mJavaClass;

        /// <summary>
        /// Creates the Java class handle on first access and reuses it on later calls.
        /// </summary>
        AndroidJavaClass Java
        {
            get
            {
                if (mJavaClass == null)
                {
                    mJavaClass = new AndroidJavaClass("com.games.gp.sdks.applog.AppLog");
                }
                return mJavaClass;
            }
        }

        public void sendGameLogs(string key, string value)
        {
            if (Java == null)
                return;
            
            Java.CallStatic("reportGameLog", key, value);
        }
    }
}

/*
 * The contract LogUploader uses to send one event key/value pair.
 */
namespace LAnalytics
{
    public interface IEvents
    {
        void sendGameLogs(string key, string value);
    }
}

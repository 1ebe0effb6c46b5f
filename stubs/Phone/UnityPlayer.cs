// Stand-in for the phone's com.unity3d.player.UnityPlayer: how the phone's SDKs call the game back,
// by a message to the GameObject of the given name, as Unity does on a device.
namespace com.unity3d.player
{
    public class UnityPlayer
    {
        public static void UnitySendMessage(string gameObjectName, string methodName, string message)
        {
            UnityEngine.GameObject target = UnityEngine.GameObject.Find(gameObjectName);
            if (target == null)
            {
                UnityEngine.Debug.LogWarning("UnitySendMessage: no GameObject " + gameObjectName);
                return;
            }
            target.SendMessage(methodName, message);
        }
    }
}

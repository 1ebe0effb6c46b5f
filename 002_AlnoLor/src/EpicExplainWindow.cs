/*
 * Dialog whose only action is closing itself through the UI manager.
 */
using UnityEngine;

public class EpicExplainWindow : MonoBehaviour
{
    public void OnClose()
    {
        SVUIManager.Instance.CloseDialog(gameObject, false, false);
    }
}

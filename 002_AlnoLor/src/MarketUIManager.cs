/*
 * Keeps the most recently awoken instance in a static field and opens a car introduction dialog.
 * The dialog is added under the given parent, shrunk to 0.01, set up with the car config and
 * direction, then tweened to full scale over 0.1 seconds.
 */
using UnityEngine;

public class MarketUIManager : MonoBehaviour
{
    public static MarketUIManager Instance;

    public GameObject CarIntroducePrefab;

    void Awake()
    {
        Instance = this;
    }

    public void OpenCarnIntroduceDialog(CarConf conf, GameObject parent, TweenDir dir)
    {
        GameObject diaLog = NGUITools.AddChild(parent, this.CarIntroducePrefab);
        diaLog.transform.localScale = new Vector3(0.01f, 0.01f, 1f);
        diaLog.GetComponent<MarketCarIntroducePanel>().SetUp(conf, dir);
        Holoville.HOTween.HOTween.To(diaLog.transform, 0.1f, "localScale", Vector3.one);
        MarketTools.TweenScale(diaLog, Vector3.one, 0.1f, null);
    }

}

using UnityEngine;

/// <summary>
/// The HUD view's root script: the HUD objects that code outside the HUD shows or hides.
/// </summary>
public class HUD : MonoBehaviour
{
    public GameObject loginBtn360;
    public GameObject loginBtnAnzhi;
    public GameObject stealHelpPrefab;
    public GameObject stealInfoPrefab;
}

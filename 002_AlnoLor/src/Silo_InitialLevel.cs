/*
 * At start, raises the silo to level 1 when it is below that, also setting SellsLeft to -1.
 */
using UnityEngine;

public class Silo_InitialLevel : MonoBehaviour {
    void Start()
    {
        if (SiloManager.Instance.Level < 1) {
            SiloManager.Instance.Level = 1;
            SiloManager.Instance.SellsLeft = -1;
        }

    }

    void Update()
    {
    }
}

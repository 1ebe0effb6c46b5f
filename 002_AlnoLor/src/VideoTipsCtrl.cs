/*
 * Each time the object is enabled, it shows every GoogleObj entry when GoogleSymble.isGoogle is
 * true and hides them otherwise.
 */
using UnityEngine;

public class VideoTipsCtrl : MonoBehaviour {

    public GameObject[] GoogleObj;

    void OnEnable()
    {
        if (GoogleSymble.isGoogle)
        {
            setGoogleObjVisual(true);
        }
        else
        {
            setGoogleObjVisual(false);
        }
    }

    void setGoogleObjVisual(bool visual)
    {
        // A null or empty array leaves nothing to toggle.
        if (this.GoogleObj != null && this.GoogleObj.Length > 0)
        {
            for (int i = 0; i < GoogleObj.Length; i++)
            {
                GoogleObj[i].SetActive(visual);
            }
        }
    }
}

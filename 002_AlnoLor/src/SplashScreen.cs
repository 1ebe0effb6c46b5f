using UnityEngine;
using System;

public class SplashScreen : MonoBehaviour {

    //载入游戏的进度条界面
    public string LoadScenes;
    public double duration; //最终界面持续时间,按秒来计算
    private DateTime loadTime;

    // Use this for initialization
    void Start () {
        // The deadline is fixed once at start, so changing duration later in the inspector has no
        // effect on this run.
        loadTime = DateTime.Now.AddSeconds(duration);
	}
	
	// Update is called once per frame
	void Update () {
	    if (DateTime.Now >= loadTime)
        {
            // Update keeps firing after the deadline until the scene unloads, so the load call may
            // repeat for a few frames.
            Application.LoadLevel(LoadScenes);
        }
	}
}

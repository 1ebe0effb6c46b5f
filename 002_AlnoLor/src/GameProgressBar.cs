/*
 * Fills a slider from 0 to 1 over a set number of real seconds, then runs an optional callback,
 * plays a completion effect and destroys itself. CreateGameProgressBar instantiates the prefab,
 * and nothing moves until Init is called.
 */
using System;
using UnityEngine;

public class GameProgressBar : MonoBehaviour
{
	public UISlider progress;

	public Transform target;

	private float AllTime;

	private float time;

	private bool _run;

	private Action callback;

	float _timeAtLastFrame;

	private float _deltaTime;

	public static GameProgressBar CreateGameProgressBar(){
		GameObject obj = UnityEngine.Object.Instantiate( Resources.Load<GameObject> ("prefab_res/Resources/supermarket/GameProgressBar"));
		GameProgressBar game = obj.GetComponent<GameProgressBar>();
		return game;
	}

	// Use this for initialization
	public void Awake ()
	{
	}

	public void Init(float time, Action callback = null)
	{
		AllTime = time;
		this.callback = callback;

		_run = true;

		// Real time since startup keeps the bar advancing whatever Time.timeScale is.
		_timeAtLastFrame = Time.realtimeSinceStartup;
	}
	
	// Update is called once per frame
	public void Update ()
	{
		if (!_run)
		{
			return;
		}

		// This is the time elapsed since Init; e.g. AllTime 4 with 1 s elapsed gives 0.25.
		time = Time.realtimeSinceStartup - _timeAtLastFrame;
		float result = time/AllTime;
		progress.sliderValue = result;
		if (result >= 1f) {
			if(callback != null) {
				callback ();
			}

			//特效
			PlayDoneEffect();
		}
	}

	public void PlayDoneEffect()
	{
		// Destroy takes effect at the end of the frame, so transform.parent can still be read
		// below.
		Destroy(gameObject);
		
		GameObject effectObj = SVParticleEffectManager.Instance.Play( transform.parent, MarketHud.Instance.upgradeSpeedEffect, Vector3.zero );
		effectObj.layer = LayerMask.NameToLayer("UI");
		effectObj.transform.localPosition = new Vector3( 0, 0, -1000 );
	}
}

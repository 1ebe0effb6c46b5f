/*
 * Plays the car that brings the star NPC in and takes it away. The instance property creates the
 * controller from a Resources prefab on first use. PlayCarIn and PlayCarOut pick the clip, sounds
 * and start position for the current market level through getValueByLevel. They run the clip in a
 * coroutine that calls back when it ends.
 */
using System.Collections;
using System;
using UnityEngine;

public class StarNpcCarController : MonoBehaviour
{
	private static StarNpcCarController _instance;
	
	private const string starNpcCarControllerPrefabPath = "supermarket/StarCarController";
	
	public string[] carInPathAnimation;
    public string[] carOutPathAnimation;
	public string[] carInAudio;
	public string[] carOutAudio;

	public Vector3[] carPos;

    public Transform rootNode;
    public Animation carPathAni;
    public AudioSource carAudio;

	public static StarNpcCarController instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = GameObject.Instantiate(Resources.Load<GameObject>(starNpcCarControllerPrefabPath)).GetComponent<StarNpcCarController>();
				instance.transform.parent = SuperMarket.Instance.transform.GetChild(0);
				// Cancels the parent's local offset; z is then set to 20, or to 0 at Market_LV_10.
				instance.transform.localPosition = -instance.transform.parent.localPosition;
				Vector3 pos = instance.transform.localPosition;
				pos.z = 20;
				if (DalsaVan.Singleton<SuperMarketMgr>.Instance.mMarketLevel == MarketLevel.Market_LV_10)
				{
					pos.z = 0;
				}
				instance.transform.localPosition = pos;
				instance.transform.localScale = Vector3.one;
			}
			return _instance;
		}
	}

	public void PlayCarIn(Action call)
    {
		rootNode.localPosition = getValueByLevel<Vector3>(carPos);
        carPathAni.gameObject.SetActive(true);
        StartCoroutine(playCarPathAnimation(inPathAnimation, call));
		SVSoundManager.Instance.PlaySoundEvent(getValueByLevel(carInAudio));
		SVSoundManager.Instance.PlaySoundEvent("StarNpcIncomming");
	}

	public void PlayCarOut(Action call)
	{
		SVSoundManager.Instance.PlaySoundEvent(getValueByLevel(carOutAudio));
        // The car object is hidden before the caller's action runs.
        StartCoroutine(playCarPathAnimation(outPathAnimation, () => { carPathAni.gameObject.SetActive(false); call(); }));
	}

    private string inPathAnimation
    {
        get { return getValueByLevel(carInPathAnimation); }
    }

    private string outPathAnimation
    {
        get { return getValueByLevel(carOutPathAnimation); }
    }

    /// <summary>
    /// Walks from the current market level down to 0 and returns the first non-empty string or
    /// non-zero Vector3, otherwise the type's default. Example: at level 4 with entries {"a", "",
    /// ""}, indices 4 and 3 are out of range, 2 and 1 are empty, so "a" is returned.
    /// </summary>
    T getValueByLevel<T>(T[] strs)
	{
		for (int i = (int)SuperMarket.Instance.marketLevel; i >= 0; i--)
		{
			if (strs.Length - 1 < i) continue;
			object obj = strs[i];
			if (obj is string && !string.IsNullOrEmpty((string)obj))
			{
				return (T)obj;
			}
			if (obj is Vector3 && (Vector3)obj != Vector3.zero)
			{
				return (T)obj;
			}
		}
		return default(T);
	}

    IEnumerator playCarPathAnimation(string aniName, Action endCall)
    {
		bool reverse = false;
        // A leading minus means the clip plays backwards, from its end at speed -1.
        if (aniName.StartsWith("-"))
        {
			reverse = true;
			aniName = aniName.TrimStart('-');
        }
        // With no animation component, or no clip of that name, the callback runs at once.
        if (carPathAni == null || carPathAni[aniName] == null)
        {
            if (endCall != null) endCall();
            yield break;
        }
		carPathAni.wrapMode = WrapMode.Once;
		if (reverse)
		{
			carPathAni[aniName].time = carPathAni[aniName].length;
			carPathAni[aniName].speed = -1;
		}
		else
		{
			carPathAni[aniName].speed = 1;
		}
		carPathAni.Play(aniName, PlayMode.StopAll);
		// Polls once per frame until the clip stops; the callback runs only after that.
		while (carPathAni.IsPlaying(aniName))
		{
			yield return null;
		}
		if (endCall != null) endCall();
    }

	internal void FallbackWait()
	{
		// Runs the arrival with no callback to follow it.
		PlayCarIn(null);
	}

    internal void HideCar()
    {
        carPathAni.gameObject.SetActive(false);
    }
}

/*
 * Places and turns the fan NPCs that gather for the star NPC. A static counter, reset by
 * ResetIndex before a batch, numbers each fan as its model finishes loading. StartLogic puts the
 * first half of the fans along one waiting line and the rest along another, turns them, and starts
 * the StarNpcFanComming state. resetMoveOffsetValue later gives each fan its own offset around the
 * star, spread across DirectionRange by the fan's number.
 */
using UnityEngine;

public class MarketStarNpcFans : MarketNpcBuyer, INPCStroll
{
	protected static int totalCount = 0;
	[HideInInspector]
	public int curIndex;
	public int welcomePath = 0;
	[CNName("跟随区域0-360°", false)]
	public RangeFloat DirectionRange;

	[CNName("跟随延时", false)]
	public RangeFloat ReactionDelayRange;

	[CNName("跟随距离>=0", false)]
	public RangeFloat DistanceRange;
    [CNName("近Star身停止距离", false)]
    public float StopDistance;

	[CNName("进门时机 随机", false)]
	public RangeFloat ToDoorTimeRandom;
	[CNName("进门时机 延迟", false)]
	public float ToDoorTimeDelay = 2;
	[CNName("进门时机 间隔", false)]
	public float ToDoorTimeInterval = 2;

	[HideInInspector]
	public Vector3 starOffset;

    private string bornPoint = "nearpos2";
	public GameObject FansBG;

	protected override void ModelInitEnd()
	{
		curStar = MarketStarNpcBuyer.instance;
		StartLogic();
	}

	/// <summary>
	/// index and totalCount are shared by all fans, so this has to run before a batch spawns.
	/// </summary>
	public static void ResetIndex(int _totalCount)
	{
		index = 0;
		totalCount = _totalCount;
	}

	void StartLogic()
	{
		// Example with totalCount 5: halfCount is 2, so fans 0 and 1 sit near 0.25 and 0.75 of the
		// first line, and fans 2 to 4 sit near 0.17, 0.5 and 0.83 of the second. The random 0.4 to
		// 0.6 moves each spot a little inside its slot.
		int halfCount = totalCount / 2;
		if (index < halfCount)
		{
			ComputeRotationWithMoveDelta(new Vector3(1, -1, 0));
			transform.position = Vector3.Lerp(GameObject.Find("FansWaitPoint00").transform.position, GameObject.Find("FansWaitPoint01").transform.position, ((float)(index) + UnityEngine.Random.Range(0.4f, 0.6f)) / halfCount);
			welcomePath = 0;
		}
		else
		{
			ComputeRotationWithMoveDelta(new Vector3(-1, 1, 0));
			transform.position = Vector3.Lerp(GameObject.Find("FansWaitPoint10").transform.position, GameObject.Find("FansWaitPoint11").transform.position, ((float)(index - halfCount) + UnityEngine.Random.Range(0.4f, 0.6f)) / (totalCount - halfCount));
			welcomePath = 1;
		}
		cur_State = new StarNpcFanComming();
		cur_State.Enter(this);
		curIndex = index;
		index++;
	}

    public void ComputeRotationWithMoveDelta(Vector3 delta)
    {
        delta.z = 0;
        // y is doubled before the angle from up is measured. For (1, -1) this gives about 153
        // degrees, signed by x, which is applied as a yaw on the avatar.
        delta.y *= 2;
        float angle = Vector3.Angle(Vector3.up, delta) * Mathf.Sign(delta.x) ;
        AvatarParent.transform.localRotation = Quaternion.Euler(Vector3.up * angle);
    }

	public void resetMoveOffsetValue(Vector3 direction, int useIndex = -1)
	{
		// -1 means the fan's own curIndex is used.
		useIndex = useIndex == -1 ? curIndex : useIndex;
		float leftAngle = direction.y;
		float curAngle = Mathf.Lerp(leftAngle + DirectionRange.min, leftAngle + DirectionRange.max, ((float)(useIndex) + UnityEngine.Random.Range(0.4f, 0.6f)) / totalCount);
		Vector3 directionOffset = Quaternion.Euler(Vector3.back * curAngle) * Vector3.up;
		Vector3 angleOffset = directionOffset * DistanceRange.getRandom();
		// The y part is halved, and z is set to half of the halved y.
		angleOffset.y *= 0.5f;
		angleOffset.z = angleOffset.y * 0.5f;
		starOffset = angleOffset;
	}

	public void OnDrawGizmos()
	{
		if (curStar != null)
			Gizmos.DrawLine(transform.position, curStar.transform.position + transform.TransformPoint(starOffset));
	}
	[HideInInspector]
	public MarketStarNpcBuyer curStar;

	protected static int index = 0;


	public float StrollTime
	{
		get
		{
			if (curStar != null)
			{
				return curStar.strollTime;
			}
			return 0;
		}
		// Assigned values are ignored; the value always comes from the star, or 0 without one.
		set { }
	}
}

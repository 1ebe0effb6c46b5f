/// <summary>What the ad SDK shows: an ad (positions from 0 up) or a rewarded video (below 0).</summary>
public enum PushType
{
    Ad = 0,
    Video = 1,
}

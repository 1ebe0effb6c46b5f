/// <summary>How an ad or video ended, as the phone's ad SDK reports it.</summary>
public enum AdPlayResultCode
{
    成功 = 0,
    无广告 = 1,
}

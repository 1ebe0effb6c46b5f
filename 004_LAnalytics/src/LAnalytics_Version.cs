/// <summary>
/// Build constants for the analytics module: version 3, WEB platform and GP channel.
/// </summary>
public class LAnalytics_Version
{
    public const int version = 3;
    public const UCommonModule.UPlatType PLAT = UCommonModule.UPlatType.WEB;
    public const string channel = "GP";
    public const string desc = "分析SDK";
    public const int unity = 1;
}

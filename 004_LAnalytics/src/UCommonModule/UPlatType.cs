namespace UCommonModule
{
    /// <summary>The platform a module is built for.</summary>
    public enum UPlatType
    {
        WEB,
    }
}

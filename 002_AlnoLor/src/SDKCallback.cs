/// <summary>
/// The game's side of the SDK's calls back (Impy_GMGSSDK). The stand-in SDK has no server that
/// calls back, so none is registered.
/// </summary>
public interface SDKCallback
{
}

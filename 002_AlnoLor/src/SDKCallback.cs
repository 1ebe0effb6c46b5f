/// <summary>
/// The game's side of the SDK's calls back (Impy_GMGSSDK), given to GMGSDK.init: the phone's mail
/// service reports the unread mail count through it.
/// </summary>
public interface SDKCallback
{
    void OnMailCountChanged(int count);
}

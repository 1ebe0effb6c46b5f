using UnityEngine;

/// <summary>
/// Channel and share settings of the phone build: the channel id the build was published under
/// (set in the main scene) and the QR code image used for sharing.
/// </summary>
public class NearByManager : MonoBehaviour
{
    public static NearByManager Instance;

    public string ChannelId = string.Empty;

    public bool initComplete;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        initComplete = true;
    }

    public string GetQrCodeFilePath()
    {
        return Application.persistentDataPath + "/qrcode.png";
    }
}

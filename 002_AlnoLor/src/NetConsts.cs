/// <summary>
/// Result values of CustomRequest's callbacks: the state passed to the callback and the
/// "status" of the JSON answer.
/// </summary>
public class CustomRequestDefine
{
    public const int REQUEST_STATUS_SUCCESS = 1;
    public const int REQUEST_RESULT_SUCCESS = 1;
}

/// <summary>
/// Epic-pass record types of the jobs that report through the network.
/// </summary>
public class RequstType
{
    public const int receiveMarketHousePrize = 26;
    public const int andHotLineNumberItem = 28;
}

/// <summary>
/// SocketManager.socketState values.
/// </summary>
public class ConnectStateType
{
    public const int networking = 1;   // SocketManager.SOCKET_CONNECTING
    public const int fail = 3;         // SocketManager.SOCKET_ERROR
}

/// <summary>
/// Page types of the page log.
/// </summary>
public enum MenuUrlType
{
    market = 1
}

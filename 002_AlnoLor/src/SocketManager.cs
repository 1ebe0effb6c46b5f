/*
 * Owns the client's game socket as a scene singleton. It waits for the platform SDKs and a user
 * id, connects to the address implied by ServerManager's selection, and sends a LoginRequest once
 * the socket opens. SetConnectResult then moves connectResult through the login stages and reports
 * the outcome to the callback stored by Connect. A static socketState tracks offline, connecting
 * and online for other classes, and Update sends heartbeats while online. TrySend and TryConnect
 * answer callers with an empty string on success or a localized message.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Sockets;
using LTNet;
using UnityEngine;
using AlnoLor;
using LTFamily;

public class SocketManager : MonoBehaviour
{
    #region Const

    /// <summary>
    /// connectResult takes these values. Connect(cb) starts only from CON_FREE, so every other
    /// value, CON_SUCCESS included, blocks a new attempt until Disconnect or a failure resets it.
    /// </summary>
    public const int CON_FREE = -2;	// 空闲
    public const int CON_CONNECTING = -1;		// 尝试连接中
    public const int CON_SUCCESS = 0;		// 连接成功，并登陆成功
    public const int CON_FAIL_QUICK_REG = 1;	// 快速注册失败
    public const int CON_FAIL_WEB_LOGIN = 2;	// 登陆本服失败
    public const int CON_FAIL_GATE = 3;	    // 连接GATE服失败
    public const int CON_FAIL_LOGIN = 4;  	// 连接游服失败
    public const int CON_SUCCESS_LOGIN = 5; //GATE已经连接成功
    #endregion

    #region 其他设置函数

    private static SocketManager instance;

    /// <summary>
    /// Set by Connect(cb) and called by SetConnectResult and the login timeout with the final CON_
    /// value; CON_SUCCESS_LOGIN is never passed to it.
    /// </summary>
    private System.Action<int> connectCB;
    
    // 当前连接状态
    private int connectResult = CON_FREE;

    // 需要发送的聊天和邮件消息列表
    private Queue<FmMessage> fmMessages = new Queue<FmMessage>();

    public Queue<System.Action> loginSuccessCallback = new Queue<System.Action>();

    // 心跳时间
    private const float HEART_BEAT_TIME = 60f;
    private float heartBeatTime = HEART_BEAT_TIME;
    // 心跳次数,超过设定数值判定为Socket断开
    private static int heartBeatCount = 0;

    public const int SOCKET_OFFLINE = 0;
    public const int SOCKET_CONNECTING = 1;
    public const int SOCKET_ONLINE = 2;
    public const int SOCKET_ERROR = 3;
    public static int socketState = SOCKET_OFFLINE;

    public bool gameDidLoad = false;

    public static bool Game_Enter_Server_Response = false;
    public static bool Game_Verification = false;

    /// <summary>
    /// Set from Unity's pause callback. While it is true, HeartBeat returns before touching the
    /// countdown, so paused time never counts toward a beat.
    /// </summary>
    private bool applicationPause = false;

    public static SocketManager Instance
    {
        get { return instance; }
    }
    #endregion

    public void OnApplicationPause(bool pause)
    {
        applicationPause = pause;
    }

    /// <summary>
    /// 通过服务器握手包判断网络连接是否正常
    /// </summary>
    /// <returns></returns>
    public static bool IsOnline()
    {
        // A stale online flag is corrected here: if the connector reports it is no longer
        // connected, both state fields are reset so the next Connect can start, and false is
        // returned.
        bool netState = socketState == SOCKET_ONLINE;
        if (netState)
        {
            bool conneted = NetworkManager.Connector.IsConnected();
            if (!conneted)
            {
                NetworkManager.Connector.Disconnect();
                Instance.connectResult = CON_FREE;
                socketState = SOCKET_OFFLINE;
                LtLog.Info("socket", "socket connection is broken");
                return false;
            }
        }
        return netState;
    }


    void Awake()
    {
        instance = this;
    }

    public void Start()
    {
        StartTryConnect();
    }

    public void StartTryConnect()
    {
        // Disconnect resets connectResult to CON_FREE first; otherwise Connect(cb) would stop at
        // its guard if an earlier attempt had left another state.
        Disconnect();
        StartCoroutine(StartConnect());
    }

    public IEnumerator StartConnect()
    {
        // Without a GameCenter the coroutine ends at once, and GameDidLoad is then never
        // subscribed.
        if (GameCenter.Instance == null)
        {
            yield break;
        }

        // Google builds wait only for id and token initialization; other builds also wait for the
        // payment SDK and NearByManager to finish initializing.
        if (GoogleSymble.isGoogle)
        {
            while (GameCenter.Instance.IsInitAPITing)
            {
                yield return null;
            }
        }
        else
        {
            while (GameCenter.Instance.IsInitAPITing ||
                   !PaymentSDK.getInstance.IsCreated ||
                   NearByManager.Instance == null ||
                   !NearByManager.Instance.initComplete)
            {
                yield return null;
            }
        }

        // This waits a single frame and then continues whatever the id is; it does not loop.
        if (GameCenter.Instance.joyId < 300000000)
        {
            yield return null;
        }
        
        LtLog.Info("socket", "SocketManager Start: joyId=" + GameCenter.Instance.joyId);
        
        // No connection is attempted for a zero or negative joyId or when the network is off.
        // GameDidLoad is subscribed in every case that reaches here.
        if (GameCenter.Instance.joyId > 0)
        {
            while (NetworkManager.Connector == null)
            {
                yield return null;
            }
            
            bool Netopen = PaymentSDK.getInstance.IsNetworkOpen();
            if (Netopen)
            {
                Connect();
            }
        }
        SVEngineNotifications.GameDidLoad += GameDidLoad;
    }
    
    public void GameDidLoad()
    {
        gameDidLoad = true;
        SVEngineNotifications.GameDidLoad -= GameDidLoad;
    }

    public void Disconnect()
    {
        socketState = SOCKET_OFFLINE;
        connectResult = CON_FREE;

        if (NetworkManager.Connector != null)
        {
            NetworkManager.Connector.Disconnect();
        }
    }

    public void Connect()
    {
        // socketState goes to CONNECTING before the attempt. It moves to ONLINE or OFFLINE only
        // inside the result callback below, which TryConnect waits on.
        socketState = SOCKET_CONNECTING;
        LtLog.Info("socket", "SocketManager To Connect");
        Connect(delegate(int result)
        {
            LtLog.Info("socket", "SocketManager Connect: result=" + result);
            // Any value other than CON_SUCCESS, such as CON_FAIL_GATE (3) from a failed socket or
            // CON_FAIL_LOGIN (4) from the timeout, tears the connection down and frees both states
            // for a retry.
            if (result != CON_SUCCESS)
            {
                NetworkManager.Connector.Disconnect();
                connectResult = CON_FREE;
                socketState = SOCKET_OFFLINE;
                return;
            }
            PlayerPrefs.SetString("LtAddressKey", SocialNet.UserID.ToString());
            PlayerPrefs.Save();
            heartBeatCount = 0;
            socketState = SOCKET_ONLINE;
            if (MoneyTreeManager.Instance != null)
            {
                MoneyTreeManager.Instance.AfterOnlineGetTreeState();
            }
            FriendSystemManager.UpdateInviteDatas();
            EmployeeNetAssist.UpdateMsgAwardInfoDatas();
            ParkSystemManager.UpdateCarDatas();
        });
    }

    /// <summary>
    /// Both addresses must be host:port with one colon and an integer port, since Connect(cb)
    /// splits on ':' and passes part 1 to int.Parse.
    /// </summary>
    public static string ESB_SERVER_ADDR =
        "esb1.game.example:60000";

    public static string ESB_SERVER_ADDR_ABROAD =
        "esb.abroad.example:60000";

    /// <summary>
    /// 链接。。
    /// </summary>
    public void Connect(System.Action<int> cb)
    {
        // Calls made while an attempt is running or after a success are ignored, and the callback
        // passed in is dropped.
        if (connectResult != CON_FREE)
        {
            return;
        }

        connectResult = CON_CONNECTING;
        connectCB = cb;

        string[] serverSplit;
        // All four test and debug selections use ESB_SERVER_ADDR even on Google or abroad builds;
        // only the online selections consider the abroad address.
        if (ServerManager.getCurrentSelectedServer() == ServerManager.ChooseServer.SuperMarket_Debug||
            ServerManager.getCurrentSelectedServer() == ServerManager.ChooseServer.SuperMarket_Debug2||
            ServerManager.getCurrentSelectedServer() == ServerManager.ChooseServer.DreamMarket_Test ||
            ServerManager.getCurrentSelectedServer() == ServerManager.ChooseServer.SuperMarket_Test
        )
        {
            serverSplit = ESB_SERVER_ADDR.Split(':');
        }
        else if (GoogleSymble.isGoogle || GameCenter.iOSAboard)
            serverSplit = ESB_SERVER_ADDR_ABROAD.Split(':');
        else
            serverSplit = ESB_SERVER_ADDR.Split(':');

        NetworkManager.Connector.BindSocket(new NetSocket(serverSplit[0], int.Parse(serverSplit[1])));
        NetworkManager.Connector.UsingAsync = true;
        // Removing earlier connect callbacks keeps a previous attempt's handler from also firing
        // for this connection.
        NetworkManager.Connector.UnRegisterAllConnectCallback();
        NetworkManager.Connector.Connect(delegate(object res)
        {
            string s = res as string;
            
            if (NetworkManager.Connector.IsConnected())
            {
                LtLog.Info("socket", "Connection successfully");
                // Opening the socket is only the first stage; connectResult stays CON_CONNECTING
                // until SetConnectResult receives a later stage.
                new LoginRequest(GameCenter.Instance.joyId, GameCenter.Instance.token).Send(NetworkManager.Connector);
            }
            else
            {
                // Reporting through SetConnectResult makes the stored callback run, and the
                // Connect() handler then resets both states.
                Instance.SetConnectResult(CON_FAIL_GATE);
                LtLog.Info("socket", "Connection failed: " + s);
            }
        });
    }

    

    // Update is called once per frame
    private void Update()
    {
        if (socketState == SOCKET_ONLINE)
        {
            HeartBeat();
        }
    }

    /// <summary>
    /// Sends every 60 s while online; after more than 3 unanswered beats, about 4 minutes, it
    /// drops and reconnects.
    /// </summary>
    private void HeartBeat()
    {
        if (applicationPause) return;

        // On reaching zero the timer restarts at the full 60 seconds, dropping any overshoot from
        // the last frame.
        heartBeatTime -= Time.deltaTime;
        if (heartBeatTime <= 0)
        {
            heartBeatTime = HEART_BEAT_TIME;
            FmRequest.Send(268763156u);
            // Each send stays unanswered until HeartBeatResp resets the counter; the fourth
            // consecutive unanswered send triggers the reconnect below.
            heartBeatCount++;
            LtLog.Info("socket", "HeartBeat");
            if (heartBeatCount > 3)
            {
                // Disconnect drops to offline, and TrySend with an empty callback rebuilds the
                // connection through the normal registration and connect path.
                Disconnect();
                Instance.TrySend(delegate(string result) { });
            }
        }
    }

    public static void HeartBeatResp()
    {
        LtLog.Info("socket", "HeartBeatResp");
        heartBeatCount = 0;
    }

    private IEnumerator LoginGameLogicServerTimeOut()
    {
        // After 30 seconds, an attempt still at CON_SUCCESS_LOGIN is failed with CON_FAIL_LOGIN.
        // If it has moved on, this does nothing, so the coroutine need not be stopped on success.
        yield return new WaitForSeconds(30f);
        if (connectResult == CON_SUCCESS_LOGIN)
        {
            if (connectCB != null)
            {
                connectCB(CON_FAIL_LOGIN);
            }
            connectResult = CON_FREE;
            NetworkManager.Connector.Disconnect();
        }
    }

    public void SetConnectResult(int result)
    {
        // A result arriving when no attempt is active, for example after the timeout or a
        // Disconnect, only closes the connector and is otherwise ignored.
        if (connectResult == CON_FREE)
        {
            NetworkManager.Connector.Disconnect();
            return;
        }

        // Repeated reports of the current state are dropped, so the request and timeout below
        // start once per stage.
        if (connectResult == result) return;

        // CON_SUCCESS_LOGIN is an intermediate stage. It sends the follow-up request with the
        // system language and the LTServerRegister flag and arms the 30 second timeout, without
        // calling the callback.
        if (result == CON_SUCCESS_LOGIN) {
            connectResult = result;
            FmRequest.Send(1704455u, "wb", Application.systemLanguage.ToString(),
                PlayerPrefs.GetInt("LTServerRegister", 0));
            StartCoroutine(LoginGameLogicServerTimeOut());
        }
        else {
            // Every other value is final and goes to the callback. On CON_SUCCESS, connectResult
            // stays at 0, which keeps Connect(cb) closed until the next Disconnect.
            connectResult = result;
            if (connectCB != null)
            {
                connectCB(connectResult);
            }
            if (connectResult == CON_SUCCESS)
            {
                PlayerPrefs.SetInt("LTServerRegister", 0);
                PlayerPrefs.Save();
                LtLog.Info("socket", "socket connect to game logic server success");
            }
            else
            {
                NetworkManager.Connector.Disconnect();
                LtLog.Info("socket", "socket connect to game logic server failed, result="
                    + connectResult);
            }
        }
    }

    /// <summary>
    /// 接收单聊天消息
    /// </summary>
    public void Receive(ulong srcId, ulong dstId, byte type, string content)
    {
        FmMessage msg = new FmMessage(srcId, dstId, type, content);
        // Chat messages reach ChatManager only when ChatMsg.Parse succeeds and are dropped
        // otherwise; every other type goes to NotifyManager.
        if (msg.type == FmMessage.MSG_TYPE_CHAT)
        {
            ChatMsg cm = ChatMsg.Parse(msg.content);
            if (cm != null)
            {
                ChatManager.Instance.AddChat(cm);
            }
        }
        else
        {
            NotifyManager.Instance.Add(msg);
        }
    }

    public FmMessage PopFmMessage()
    {
        if (fmMessages.Count <= 0) return null;
        return fmMessages.Dequeue();
    }

    private void TryOpenWifiSetting()
    {
        SVGenericDialog.Open(string.Empty, "该功能需要联网，是否打开网络？", "确定", () => { GameCenter.Instance.ShowWifiSettingPage(); });
    }

    public IEnumerator TryConnect(System.Action<string> call)
    {
        // Each path through this coroutine calls call exactly once: with a localized error text on
        // failure or an empty string on success.
        bool netOpen = PaymentSDK.getInstance.IsNetworkOpen();
        if (!netOpen)
        {
            call(LanguageConfManager.Instance.GetLanguageStrByKey("TryOpenNet"));
            TryOpenWifiSetting();
        }
        else
        {
            // A missing id starts initialization and the loop below waits for it; a still invalid
            // id and token pair gets one more fetch through GetUid.
            if (GameCenter.Instance.joyId <= 0)
            {
                //初始化joyid和token
                GameCenter.Instance.InitAPIT();
            }
            while (GameCenter.Instance.IsInitAPITing)
            {
                yield return null;
            }

            if (!GameCenter.Instance.IsJoyIdTokenValide())
            {
                //重新获取一次joyid和token
                GameCenter.Instance.GetUid();
            }

            if (GameCenter.Instance.IsJoyIdTokenValide())
            {
                Connect();
                // Connect() moves socketState out of CONNECTING only from its result callback, so
                // this loop ends once the gate or login stage has reported.
                while (socketState == SOCKET_CONNECTING)
                {
                    yield return null;
                }

                if (socketState == SOCKET_OFFLINE || socketState == SOCKET_ERROR)
                {
                    call(LanguageConfManager.Instance.GetLanguageStrByKey("GNotice15"));
                }
                else
                {
                    call(string.Empty); //成功
                }
            }
            else
            {
                call(LanguageConfManager.Instance.GetLanguageStrByKey("GNotice15"));
            }
        }
    }

    /// <summary>
    /// Only checks the network and web registration; unlike TrySend it never opens the socket.
    /// </summary>
    public void TrySendWeb(System.Action<string> call)
    {
        bool netOpen = PaymentSDK.getInstance.IsNetworkOpen();
        if (!netOpen)
        {
            call("请打开网络后重试");
            TryOpenWifiSetting();
            return;
        }

        if (GameCenter.Instance.IsInitAPITing)
        {
            call(LanguageConfManager.Instance.GetLanguageStrByKey("Connecting_Server"));
            return;
        }

        if (GameCenter.Instance.IsWebRegisted())
        {
            call(string.Empty);
        }
        else
        {
            GameCenter.Instance.WebRegist(delegate()
            {
                if (GameCenter.Instance.IsWebRegisted())
                {
                    call(string.Empty);
                }
                else
                {
                    call(LanguageConfManager.Instance.GetLanguageStrByKey("Connecting_Server"));
                }
            });
        }
    }

    void TrySendOnRegist(System.Action<string> call)
    {
        // An error state is reported once and reset to offline, so the next call attempts a fresh
        // connection.
        if (socketState == SOCKET_ERROR)
        {
            socketState = SOCKET_OFFLINE;
            call(LanguageConfManager.Instance.GetLanguageStrByKey("GNotice15"));
            return;
        }

        if (GameCenter.Instance.IsInitAPITing || socketState == SOCKET_CONNECTING)
        {
            call(LanguageConfManager.Instance.GetLanguageStrByKey("Connecting_Server"));
            return;
        }

        // IsOnline also corrects a stale online flag, so a broken socket falls through to
        // TryConnect here.
        if (IsOnline())
        {
            call(string.Empty);
        }
        else
        {
            StartCoroutine(TryConnect(call));
        }
    }

    public void TrySend(System.Action<string> call)
    {
        // Web registration must succeed before the socket path runs; an unregistered client
        // registers first and gets the GNotice15 text if that fails.
        if (GameCenter.Instance.IsWebRegisted())
        {
            TrySendOnRegist(call);
        }
        else
        {
            GameCenter.Instance.WebRegist(delegate()
            {
                if (GameCenter.Instance.IsWebRegisted())
                {
                    TrySendOnRegist(call);
                }
                else
                {
                    call(LanguageConfManager.Instance.GetLanguageStrByKey("GNotice15"));
                }
            });
        }
    }
}

/*
 * Picks which backend environment the client talks to when the object wakes. Outside debug builds,
 * the inspector choice is overridden from the Google flag and the app identifier. The choice is
 * then stored statically and mapped to RequestStless.sModId. SocketManager later reads
 * getCurrentSelectedServer to choose its server address.
 */
using System;
using LTNet;
using UnityEngine;
using System.Net.Sockets;

public class ServerManager : MonoBehaviour
{
    public enum ChooseServer
    {
        SuperMarket_Test,
        SuperMarket_Online,
        DreamMarket_Test,
        DreamMarket_Online,
        SuperMarket_Debug,
        SuperMarket_Debug2
    }

    public ChooseServer Server = ChooseServer.SuperMarket_Online;
    /// <summary>
    /// Static copy for getCurrentSelectedServer; before Awake runs it holds the enum default,
    /// SuperMarket_Test.
    /// </summary>
    private static ChooseServer tempServer;
    public static ServerManager instance;

    private void Awake()
    {
        instance = this;
        SetServer();
    }

    private void SetServer()
    {
        if (!DebugHelp.isDebug())
        {
            // If neither flag and identifier pairing matches, the value set in the inspector is
            // kept.
            if (GoogleSymble.isGoogle && Application.identifier.Equals("com.my.sim.supermarket"))
                Server = ChooseServer.DreamMarket_Online;
            else if (!GoogleSymble.isGoogle && Application.identifier.Equals("com.lv.supermaket"))
                Server = ChooseServer.SuperMarket_Online;
        }

        tempServer = Server;
        switch (Server)
        {
            case ChooseServer.SuperMarket_Online:       //超市正服
                RequestStless.sModId = 33536;
                break;
            case ChooseServer.SuperMarket_Test:    //超市测试
                RequestStless.sModId = 29440;
                break;
            case ChooseServer.SuperMarket_Debug:     //内网线上
                RequestStless.sModId = 30976;
                break;
            case ChooseServer.SuperMarket_Debug2:     //内网线上
                RequestStless.sModId = 28928;
                break;
            case ChooseServer.DreamMarket_Online:       //梦想正服
                // Besides the mod id, this case rewrites GameCenter.iOSAboard to agree with the
                // branch taken, which SocketManager.Connect uses to pick the abroad address.
                if (GameCenter.iOSAboard || GoogleSymble.isGoogle)
                {
                    GameCenter.iOSAboard = true;
                    RequestStless.sModId = 34304; // 32768+1024+512
                }
                else
                {
                    GameCenter.iOSAboard = false;
                    RequestStless.sModId = 34048;//梦想hash34048
                }
                break;
            case ChooseServer.DreamMarket_Test:    //梦想测试
                // Shares the SuperMarket_Test value.
                RequestStless.sModId = 29440;
                break;
        };
    }

    public static ChooseServer getCurrentSelectedServer()
    {
        return tempServer;
    }

    /// <summary>
    /// Resolves SocialNet.webHost into SocialNet.webip by reference, starting from an IPv4 address
    /// family.
    /// </summary>
    public static void FitSocialNetIpv6()
    {
        AddressFamily hostAddressFamily = AddressFamily.InterNetwork;
        Ipv6Util.GetIPAddress(SocialNet.webHost, ref SocialNet.webip, ref hostAddressFamily);
    }
}

using System.Collections.Generic;
using System.IO;
using System.Net;
using Assets.Scripts.Data;
using TinyNet;
using UnityEngine;

/// <summary>
/// One NetClient per ClientType (Game and Fight over DH64, the others plain), created on first use.
/// Connect() links the Game client to ServerConfig's selected server. Each frame: ProcessPackets,
/// then UpdateLogic. When the Game link closes (a request with no reply, a missed heartbeat, the
/// server gone) or fails to connect, the pending requests are kept and the net tip offers to
/// reconnect; once connected again they are sent again and the heartbeat restarts.
/// </summary>
public static class GameNetManager
{
    private static Dictionary<ClientType, NetClient> clients = new Dictionary<ClientType, NetClient>();
    private static Dictionary<ClientType, DH64Pair> dh64Pairs = new Dictionary<ClientType, DH64Pair>();
    private static bool tipShown;
    // Set by a reconnect from the tip: its failure shows the tip again. A failed first connect waits for a request to time out.
    private static bool retrying;

    static GameNetManager()
    {
        GameEventManager.AddListener(GameEventManager.NetWorkConnected, OnConnected);
    }

    public static NetClient GetClient(ClientType type)
    {
        NetClient client;
        if (!clients.TryGetValue(type, out client))
        {
            TCPType tcp = type == ClientType.Game || type == ClientType.Fight ? TCPType.DH64 : TCPType.Normal;
            client = new NetClient(tcp, type);
            clients[type] = client;
        }
        return client;
    }

    public static DH64Pair GetDH64Pair(ClientType type)
    {
        DH64Pair pair;
        dh64Pairs.TryGetValue(type, out pair);
        return pair;
    }

    public static void SetDH64Pair(ClientType type, DH64Pair pair)
    {
        dh64Pairs[type] = pair;
    }

    /// <summary>
    /// Connects the Game client to ServerConfig's selected server; false when there is none.
    /// </summary>
    public static bool Connect()
    {
        ServerConfig config = ServerConfig.Instance;
        ServerConfig.ConfigItem server = config != null ? config.GetSelectedServer() : null;
        if (server == null)
        {
            Debug.LogError("GameNetManager: no server in ServerConfig");
            return false;
        }
        GlobalStaticData.ServerName = server.Name;
        return Connect(ClientType.Game, server.IP, server.Port);
    }

    public static bool Connect(ClientType type, string host, int port)
    {
        IPAddress address;
        if (!IPAddress.TryParse(host, out address))
        {
            try
            {
                address = Dns.GetHostAddresses(host)[0];
            }
            catch (System.Exception e)
            {
                Debug.LogError("GameNetManager: cannot resolve " + host + ": " + e.Message);
                return false;
            }
        }
        IPEndPoint ep = new IPEndPoint(address, port);
        tipShown = false;
        GetClient(type).Connect(ep, ep);
        return true;
    }

    public static void Disconnect()
    {
        foreach (NetClient client in clients.Values)
        {
            client.ResetAndClearStatus();
            client.ResetResendInfo();
        }
        tipShown = false;
    }

    public static BinaryWriter BeginSend(int id, ClientType type = ClientType.Game, PackageType packType = PackageType.Normal)
    {
        return GetClient(type).BeginSend((short)id, packType);
    }

    /// <summary>
    /// cache: keep the request until its reply comes (showing the loading mask meanwhile); with no
    /// reply in time the link is closed and the net tip shown.
    /// </summary>
    public static void EndSend(ClientType type = ClientType.Game, bool cache = true)
    {
        GetClient(type).EndSend(cache);
    }

    public static void ProcessPackets()
    {
        foreach (NetClient client in new List<NetClient>(clients.Values))
        {
            client.ProcessPackets();
        }
    }

    public static void UpdateLogic(float deltaTime)
    {
        foreach (NetClient client in new List<NetClient>(clients.Values))
        {
            client.UpdateLogic(deltaTime);
        }

        NetClient game;
        if (!tipShown && clients.TryGetValue(ClientType.Game, out game) && (game.isTcpClose || (retrying && game.isTcpConnectFailed)))
        {
            ShowReconnectTip(game);
        }
    }

    private static void ShowReconnectTip(NetClient game)
    {
        NetTips tip = NetTips.Inst;
        if (tip == null || !tip.Enable)
        {
            return;
        }
        tipShown = true;
        game.BeforeResend();
        tip.Param.Type = TipsType.PopWin;
        tip.Param.BtStyle = ButtonStyle.Confirm;
        tip.Param.Content = "nettips_1";
        tip.Param.OnClick = index => Reconnect(game);
        tip.ShowTip();
    }

    private static void Reconnect(NetClient game)
    {
        game.ResetAndClearStatus();
        tipShown = false;
        retrying = true;
        game.ReConnect();
    }

    private static void OnConnected(object param)
    {
        NetClient client;
        if (param is ClientType && clients.TryGetValue((ClientType)param, out client))
        {
            retrying = false;
            client.EnableHeartbeat();
            client.Resend();
        }
    }
}

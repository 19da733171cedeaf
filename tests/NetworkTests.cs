/*
 * Runs a NetworkController against a local GameServer, with settings kept in a fresh temp file for
 * each test. Listeners hang off one owner object, and the asserts check what reaches them and what
 * the server received. Dispose resets the engine, stops the server and deletes the settings file.
 */
using System;
using System.IO;
using System.Linq;
using DurakNetwork;
using ServerStandIn;
using UnityEngine;
using Xunit;

/// <summary>
/// The connection itself, against the server stand-in on loopback.
/// </summary>
[Collection("engine")]
public class NetworkTests : IDisposable
{
    private readonly GameServer server = new GameServer();
    private readonly string prefs = Path.Combine(Path.GetTempPath(), "net-tests-" + Guid.NewGuid() + ".json");
    private readonly GameObject owner;

    public NetworkTests()
    {
        EngineHost.Reset();
        PlayerPrefs.path = prefs;
        PlayerPrefs.Reload();
        server.Start();
        // The address is saved before any NetworkController is created, so the controller connects
        // to this server's port.
        DataScript.SaveString(DataScript.Keys.IP, "127.0.0.1:" + server.Port);
        owner = new GameObject("Listeners");
    }

    public void Dispose()
    {
        EngineHost.Reset();
        server.Stop();
        File.Delete(prefs);
    }

    [Fact]
    public void ServerMessagesAndLostLinkReachTheirListeners()
    {
        int logins = 0, closed = 0;
        UserBannedResponse banned = null;
        Messenger.AddListener(USER_COMMAND.LOGIN_SUCCESS, () => logins++, owner);
        Messenger<UserBannedResponse>.AddListener(USER_COMMAND.USER_BANNED, r => banned = r, owner);
        Messenger.AddListener(CONNECTION_EVENT.CONNECTION_CLOSED, () => closed++, owner);

        // Sent before the client connects: queued by the stand-in until it does.
        server.Send((int)USER_COMMAND.LOGIN_SUCCESS, null);
        new GameObject("Network").AddComponent<NetworkController>();
        server.Send((int)USER_COMMAND.USER_BANNED, "{\"banned\":true}");
        server.Send((int)USER_COMMAND.GET_ID, "43");

        // GET_ID is sent last, so the user id reading 43 marks the end of the batch. The ban also
        // sets IsUserBanned.
        Assert.True(EngineHost.RunUntil(() => DataScript.userId == 43));
        Assert.Equal(1, logins);
        Assert.True(banned.banned);
        Assert.True(DataScript.IsUserBanned);
        Assert.Equal(0, closed);

        server.DropClients();
        Assert.True(EngineHost.RunUntil(() => closed > 0));
        // The extra frames confirm that a single drop raises CONNECTION_CLOSED only once.
        EngineHost.Frame(3);
        Assert.Equal(1, closed);

        // The link comes back by itself, and each loss is told once.
        server.Send((int)USER_COMMAND.LOGIN_SUCCESS, null);
        Assert.True(EngineHost.RunUntil(() => logins == 2));
        server.DropClients();
        Assert.True(EngineHost.RunUntil(() => closed == 2));
        EngineHost.Frame(3);
        Assert.Equal(2, closed);
    }

    [Fact]
    public void BufferCallsReachTheServerAsTheirCommandWithTheirFields()
    {
        int replies = 0;
        Messenger.AddListener(MINI_GAMES_COMMAND.SPIN_SLOT, () => replies++, owner);
        server.ReplyTo((int)MINI_GAMES_COMMAND.SPIN_SLOT, "{}");
        new GameObject("Network").AddComponent<NetworkController>();

        ShopBuffer.BuyItem(7, SHOP_TYPE.DOLLARS);
        MiniGamesBuffer.SpinSlot();

        Assert.True(EngineHost.RunUntil(() => replies == 1));
        // Each call sends one request with its numeric command: BuyItem as 202 with itemId and
        // shopType 1 for DOLLARS, SpinSlot as 1104 with no data.
        Assert.Equal(new[] { (202, "{\"itemId\":7,\"shopType\":1}"), (1104, (string)null) }, server.Received.ToArray());
    }
}

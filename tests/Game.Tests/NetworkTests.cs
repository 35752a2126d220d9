/*
 * Exercises the client's networking against an in-process Server. ServerTest starts that server on
 * port 0, has it write each received packet as a line into a StringWriter, and connects a
 * GameConnector to it before any test body runs. Tests read that log back through Got. Frames are
 * driven explicitly: Live advances engine time in step with real time, and WaitFor runs frames
 * until a condition holds. The tests check the keep-alive ping and reconnect timing, the JSON of
 * each NetworkHelper packet and reply dispatch, and how long the connecting spinner stays up.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using GameServer;
using UnityEngine;
using Valtanor;
using Xunit;

/// <summary>A game server stand-in on a free loopback port and a connector joined to it.</summary>
public abstract class ServerTest : EngineTest
{
    /// <summary>
    /// Holds every line the server prints, so each assertion about what was sent reads this one
    /// buffer.
    /// </summary>
    protected readonly StringWriter printed = new StringWriter();
    protected readonly Server server;
    protected readonly GameConnector connector;

    protected ServerTest()
    {
        // Port 0 lets the server pick a free port, read back through server.Port, so tests never
        // collide on a fixed one.
        server = new Server(0, printed);
        connector = new GameObject("Connector").AddComponent<GameConnector>();
        Assert.True(connector.Connect(ServerSetting.Host, server.Port));
    }

    /// <summary>
    /// Matches on the start of the JSON, so cmd must be the first key written. The closing quote in
    /// the prefix makes Got("ping") match {"cmd":"ping"} and not a longer name that starts with
    /// ping.
    /// </summary>
    protected string[] Got(string cmd) =>
        printed.ToString().Split('\n').Where(l => l.StartsWith("server got: {\"cmd\":\"" + cmd + "\"")).ToArray();

    /// <summary>Runs frames for that many seconds of real time (or until the condition holds), engine time keeping pace.</summary>
    protected static void Live(double seconds, Func<bool> until = null)
    {
        var watch = Stopwatch.StartNew();
        double last = 0;
        // A null condition gives null != true, which is true, so without a condition the loop only
        // stops on time.
        while (watch.Elapsed.TotalSeconds < seconds && until?.Invoke() != true)
        {
            Thread.Sleep(20);
            double now = watch.Elapsed.TotalSeconds;
            // Passing the real time since the previous frame as the frame delta keeps engine
            // timers near the stopwatch, so a 5-second silence in the engine takes about 5 real
            // seconds.
            EngineHost.Frame((float)(now - last));
            last = now;
        }
    }

    /// <summary>
    /// Fails the test unless the condition holds within the 5-second limit given to RunUntil.
    /// </summary>
    protected static void WaitFor(Func<bool> condition) => Assert.True(EngineHost.RunUntil(condition, 5f));

    public override void Dispose()
    {
        // The client is closed before the server it is connected to is disposed.
        connector.Close();
        server.Dispose();
        base.Dispose();
    }
}

public class PingPongTests : ServerTest
{
    private int reconnects;
    private readonly PingPong pingPong;

    public PingPongTests()
    {
        pingPong = new PingPong(connector);
        pingPong.Setup(connector, () => reconnects++);
    }

    [Fact]
    public void PingsAfterFiveQuietSecondsAndThePongResetsTheSilence()
    {
        // 3.5 s stays under the five-second quiet period. The next Live stops once a ping shows.
        // The last 3 s after the pong also stays under five seconds, so the count stays at one.
        Live(3.5);
        Assert.Empty(Got("ping"));
        Live(3, () => Got("ping").Length > 0);
        Assert.Single(Got("ping"));
        Live(3);
        Assert.Single(Got("ping"));
        Assert.Equal(0, reconnects);
    }

    [Fact]
    public void SilentServerGetsAPingEverySecondThenOneReconnectAndNoMorePings()
    {
        // Once the server stops answering, the range 4 to 6 allows for frame timing around one
        // ping a second before the single reconnect. The final two seconds show that pinging has
        // stopped.
        server.Silent = true;
        Live(12, () => reconnects > 0);
        int pings = Got("ping").Length;
        Assert.InRange(pings, 4, 6);
        Assert.Equal(1, reconnects);
        Live(2);
        Assert.Equal(pings, Got("ping").Length);
        Assert.Equal(1, reconnects);
    }

    [Fact]
    public void DisabledItPingsNotAndReenabledItCountsAfresh()
    {
        // Being disabled for 6.5 s exceeds the quiet period and re-enabled time of 2.5 s does not,
        // so any ping here would mean disabled time was counted.
        pingPong.DoEnabled(false);
        Live(6.5);
        pingPong.DoEnabled(true);
        Live(2.5);
        Assert.Empty(Got("ping"));
        Assert.Equal(0, reconnects);
    }
}

public class PacketTests : ServerTest
{
    [Fact]
    public void EveryPacketReachesTheServerWithItsArguments()
    {
        NetworkHelper.SendUpdateMissionProgress("open_shop", 1);
        NetworkHelper.SendGotoSceneWithParams(0, "{ \"UIName\": \"Shop\" }");
        NetworkHelper.SendResetStoryToCheckpoint(12, "chapter2");
        NetworkHelper.SendUpdateMissionTimeProgress();
        NetworkHelper.SendReceiveMissionReward(7);
        NetworkHelper.SendRequestUpdatePromotionPurchasedStatus();
        NetworkHelper.SendUpdatePromotionPurchased("newbie", new[] { "Y", "N" });
        NetworkHelper.SendRequestCheckUserNoAds("com.game.noads");
        // The ping goes last on the same connection, so once it is logged every earlier packet is
        // too. Note how the params string is escaped inside the JSON.
        NetworkHelper.SendPing();
        string[] expected =
        {
            "{\"cmd\":\"update_mission_progress\",\"key\":\"open_shop\",\"amount\":1}",
            "{\"cmd\":\"goto_scene_with_params\",\"scene\":0,\"params\":\"{ \\\"UIName\\\": \\\"Shop\\\" }\"}",
            "{\"cmd\":\"reset_story_to_checkpoint\",\"story_id\":12,\"label\":\"chapter2\"}",
            "{\"cmd\":\"update_mission_time_progress\"}",
            "{\"cmd\":\"receive_mission_reward\",\"mission_id\":7}",
            "{\"cmd\":\"request_update_promotion_purchased_status\"}",
            "{\"cmd\":\"update_promotion_purchased\",\"promotion_name\":\"newbie\",\"statuses\":[\"Y\",\"N\"]}",
            "{\"cmd\":\"request_check_user_no_ads\",\"product_id\":\"com.game.noads\"}",
            "{\"cmd\":\"ping\"}",
        };
        WaitFor(() => Got("ping").Length == 1);
        // Dropping empty lines, such as the one after the final newline, lets the comparison also
        // prove nothing else was printed.
        Assert.Equal(expected.Select(e => "server got: " + e), printed.ToString().Split('\n').Where(l => l.Length > 0));
    }

    [Fact]
    public void RepliesReachTheirCommandsListenersDuringAFrame()
    {
        int pongs = 0, others = 0;
        connector.Listen("pong", reply => pongs++);
        connector.Listen("login_guest", reply => others++);
        NetworkHelper.SendPing();
        // The pong may already have arrived, but the count stays zero until frames run, so
        // listeners fire only during a frame.
        Thread.Sleep(300);
        Assert.Equal(0, pongs);
        WaitFor(() => pongs == 1);
        Assert.Equal(0, others);
    }

    [Fact]
    public void WithNoConnectionASendLogsAndSendsNothing()
    {
        connector.Close();
        NetworkHelper.SendPing();
        Assert.Contains("Warning: No connection to the game server, not sent: {\"cmd\":\"ping\"}", EngineHost.Logs);
        // The port is kept before disposal so the reconnect targets a port with no listener, and
        // Connect must return false.
        int closedPort = server.Port;
        server.Dispose();
        Assert.False(connector.Connect(ServerSetting.Host, closedPort));
        Assert.Empty(Got("ping"));
    }
}

public class ConnectingTests : EngineTest
{
    private readonly ResourceLoader loader = new ResourceLoader();

    public ConnectingTests()
    {
        // Registers the prefabs Connecting.Create instantiates.
        NetPrefabs.Register();
    }

    private static int Spinners() => EngineHost.FindAll("ConnectingDialog(Clone)").Count();

    [Fact]
    public void OneSpinnerAtATimeThatTheBackKeyLeavesAndCloseTakesAtOnce()
    {
        Connecting.Create("connecting", loader);
        EngineHost.Run(0.1f);
        // A second Create while one is open still leaves a single spinner, and the escape key does
        // not remove it. Close removes it within one frame.
        Connecting.Create("connecting", loader);
        EngineHost.PressKey("escape");
        EngineHost.Run(0.1f);
        Assert.Equal(1, Spinners());
        Connecting.Close();
        EngineHost.Frame();
        Assert.Equal(0, Spinners());
    }

    [Fact]
    public void CloseDelayKeepsItUpFourTenthsFromCreate()
    {
        Connecting.Create("connecting", loader);
        EngineHost.Run(0.1f);
        Connecting.CloseDelay();
        // The spinner is still up 0.35 s after CloseDelay and gone 0.1 s later.
        EngineHost.Run(0.35f);
        Assert.Equal(1, Spinners());
        EngineHost.Run(0.1f);
        Assert.Equal(0, Spinners());
    }

    [Fact]
    public void DestroyTimeClosesItByItself()
    {
        // With a destroy time of 1f the spinner is present at 0.9 s and gone by 1.1 s without any
        // close call.
        Connecting.Create("connecting", loader, 1f);
        EngineHost.Run(0.9f);
        Assert.Equal(1, Spinners());
        EngineHost.Run(0.2f);
        Assert.Equal(0, Spinners());
    }
}

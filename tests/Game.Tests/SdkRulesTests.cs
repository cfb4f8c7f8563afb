using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using Ark;
using Host;
using UnityEngine;
using ValriZo;
using VeldaNo;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// A tiny HTTP server on 127.0.0.1 for the SDK tests: it records every request body (with the
    /// real time it came in) and answers what reply(path, body) returns.
    /// </summary>
    sealed class TinyServer : IDisposable
    {
        readonly HttpListener http = new HttpListener();
        readonly Func<string, JSON, string> reply;
        readonly Stopwatch clock = Stopwatch.StartNew();
        /// <summary>
        /// Filled on the listener thread and read on the test thread, so every access locks the
        /// list itself, as Count does; "at" is seconds since this server was built.
        /// </summary>
        public readonly List<(double at, JSON body)> Requests = new List<(double, JSON)>();
        public readonly string Url;

        public TinyServer(Func<string, JSON, string> reply)
        {
            this.reply = reply;
            // HttpListener prefixes must end in a slash, so tests append paths such as "game"
            // directly to Url.
            Url = "http://127.0.0.1:" + FreePort() + "/";
            http.Prefixes.Add(Url);
            http.Start();
            // A background thread, so a listener still blocked in GetContext does not keep the
            // test process alive.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public static int FreePort()
        {
            // Port 0 lets the system choose a port; the probe stops at once, so nothing listens on
            // the returned number until a caller binds it, and the NetworkError case relies on
            // that.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public int Count { get { lock (Requests) return Requests.Count; } }

        void Serve()
        {
            while (http.IsListening)
            {
                HttpListenerContext ctx;
                // GetContext throws once Dispose closes the listener, which ends this loop and the
                // thread.
                try { ctx = http.GetContext(); } catch { return; }
                var body = new JSON();
                string text = new StreamReader(ctx.Request.InputStream).ReadToEnd();
                // An empty request body leaves the JSON as constructed, so getKey calls without a
                // body still record an entry.
                if (text != string.Empty)
                    body.serialized = text;
                // Recorded before the reply delegate runs, so a delegate that sleeps does not
                // shift the recorded time.
                lock (Requests) Requests.Add((clock.Elapsed.TotalSeconds, body));
                // The path is the URL's absolute path; the tests dispatch on how it ends, for
                // example "/ark/cmd" or "/ark/getKey".
                string answer = reply(ctx.Request.Url.AbsolutePath, body);
                if (answer == null)
                    ctx.Response.StatusCode = 500; // a null answer is a server error with an empty object
                // A null answer still sends a body, "{}" under status 500.
                byte[] bytes = Encoding.UTF8.GetBytes(answer ?? "{}");
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
        }

        public void Dispose()
        {
            http.Close();
        }
    }

    /// <summary>
    /// The command channel of Ark.LandeTo: a command posted to the server comes back through the
    /// callback on the frame loop with the parsed status and data.
    /// </summary>
    [Collection("Engine")]
    public class LandeToChannelTests
    {
        readonly BootedGame game;

        public LandeToChannelTests(BootedGame game)
        {
            this.game = game;
        }

        /// <summary>
        /// Runs the shared frame loop for up to 10 s until done returns true; false means the time
        /// ran out.
        /// </summary>
        bool Drive(Func<bool> done)
        {
            return game.App.RunUntil(done, 10);
        }

        [Theory]
        [InlineData("Ok", LandeTo.ResultStatus.Ok)]
        [InlineData("InvalidToken", LandeTo.ResultStatus.InvalidToken)]
        [InlineData(null, LandeTo.ResultStatus.NetworkError)]
        public void SendCmd_reply_comes_back_through_the_callback(string serverStatus, LandeTo.ResultStatus expected)
        {
            // Key requests get key "k1"; every other path answers with the case's status and
            // echoes the command's data.text back as data.data.echo.
            using var server = new TinyServer((path, body) => path.EndsWith("/ark/getKey")
                ? "{\"status\":\"Success\",\"data\":{\"key\":\"k1\"}}"
                : "{\"status\":\"" + serverStatus + "\",\"data\":{\"status\":true,\"data\":{\"echo\":\"" + body.ToJSON("data").ToString("text") + "\"}}}");
            // In the null case the game URL points at a port nothing listens on, so the command
            // fails at the transport and must report NetworkError.
            string gameUrl = serverStatus == null ? "http://127.0.0.1:" + TinyServer.FreePort() + "/game" : server.Url + "game";

            var client = new LandeTo();
            LandeTo.ResultStatus? keyStatus = null;
            // The callback arguments are the ark type, status, data, sn, an unused value and the
            // extra JSON; only the status matters here, and any status lets the test go on.
            client.getKey((t, s, d, sn, c, x) => keyStatus = s, gameUrl, null, 5f);
            Assert.True(Drive(() => keyStatus != null));

            var cmd = new JSON();
            cmd["text"] = "hello";
            var extra = new JSON();
            extra["cmdName"] = "appCmd_Echo";
            LandeTo.ResultStatus? status = null;
            JSON arkData = null;
            string gotSn = null, gotType = null;
            JSON gotExtra = null;
            // "appCmd_Echo7" is the sn the callback must return, and extra must come back as the
            // same instance.
            client.SendCmd("appCid_Player", "appCmd_Echo", cmd, (t, s, d, sn, c, x) => { gotType = t; status = s; arkData = d; gotSn = sn; gotExtra = x; }, "appCmd_Echo7", 5f, extra);

            // The callback is deferred to the frame loop, so status is still null right after
            // SendCmd returns.
            Assert.Null(status); // never called back inside SendCmd itself
            Assert.True(Drive(() => status != null));
            Assert.Equal(expected, status);
            Assert.Equal("appCid_Player", gotType);
            Assert.Equal("appCmd_Echo7", gotSn);
            Assert.Same(extra, gotExtra);
            if (serverStatus == null)
                return;

            Assert.Equal("hello", arkData.ToJSON("data").ToString("echo"));
            // Index 0 is the getKey request and index 1 the command itself.
            JSON sent = server.Requests[1].body;
            Assert.Equal("appCid_Player", sent.ToString("ark_type"));
            Assert.Equal("appCmd_Echo", sent.ToString("cmd"));
            Assert.Equal("appCmd_Echo7", sent.ToString("sn"));
            Assert.False(sent.ToBoolean("direct"));
        }

        [Fact]
        public void WeChat_user_info_that_fails_signs_in_no_empty_user_and_ends_in_ThirdPartyError()
        {
            // Filled on the listener thread, hence the lock both here and in the assertions.
            var paths = new List<string>();
            using var server = new TinyServer((path, body) =>
            {
                lock (paths) paths.Add(path);
                // The WeChat sign-in gets a token and the user-info request a 500, so the login
                // must stop with ThirdPartyError before it ever asks for /ark/login.
                if (path.EndsWith("/signin/wechat"))
                    return "{\"access_token\":\"t1\",\"openid\":\"o1\"}";
                if (path.EndsWith("/userinfo"))
                    return null;
                return "{\"status\":\"InvalidToken\",\"data\":{}}";
            });

            var client = new LandeTo_SD5();
            LandeTo.ResultStatus? status = null;
            client.Login((t, s, d, sn, c, x) => status = s, server.Url + "game", LandeTo.LoginType.WeChat, 5f, null, null, null, null, null, null);

            Assert.True(Drive(() => status != null));
            Assert.Equal(LandeTo.ResultStatus.ThirdPartyError, status);
            lock (paths)
            {
                Assert.Contains(paths, p => p.EndsWith("/userinfo"));
                Assert.DoesNotContain(paths, p => p.EndsWith("/ark/login"));
            }
        }
    }

    /// <summary>The tests that run inside this process share one engine world, so they run one by one.</summary>
    [CollectionDefinition("Engine")]
    public class EngineCollection : ICollectionFixture<BootedGame>
    {
    }

    /// <summary>The game booted once against the server stand-in, up to the sign-in page.</summary>
    public sealed class BootedGame : IDisposable
    {
        public readonly GameApp App;

        public BootedGame()
        {
            // A fresh temporary folder per test run, so the booted game starts with no saved
            // player data.
            App = new GameApp(Directory.CreateTempSubdirectory("sdk-game").FullName);
            App.Boot();
            App.RunUntil(() =>
            {
                // Ready once the local message text "1" is non-empty; any exception while reading
                // counts as not ready, so polling goes on up to the 60 s limit.
                try { return ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText("1") != string.Empty; }
                catch { return false; }
            }, 60);
        }

        public void Dispose()
        {
            App.Dispose();
        }
    }

    /// <summary>
    /// Rules the jobs rest on that run through the SDK: GameManager.GameCmdError on the reply
    /// codes it knows, and IBaseHttpSystem resending a lost packet (code ending in 92) after 2 s.
    /// </summary>
    [Collection("Engine")]
    public class ReplyCodeRulesTests
    {
        readonly BootedGame game;

        public ReplyCodeRulesTests(BootedGame game)
        {
            this.game = game;
        }

        [Theory]
        [InlineData("1010082", true, true, "27")]       // someone is playing on the cabinet
        [InlineData("1010090", true, true, "41")]       // maintenance, code appended
        [InlineData("1010091", true, true, "11")]       // update needed
        [InlineData("1010096", true, true, "106")]
        [InlineData("1010011", true, true, "1")]        // unknown code: unknown-error popup, restart
        [InlineData("1010011", false, false, "1")]      // unknown code left to the caller: no popup
        public void GameCmdError_handles_each_code(string code, bool unknownRestart, bool handled, string textId)
        {
            GameManager gm = ISingletonMonoDynamic<GameManager>.Inst;
            PopMsgUIHandler pop = ISingletonMono<PopMsgUIHandler>.Inst;
            // Earlier cases and tests share this popup handler, so every case starts and ends with
            // all popups hidden.
            pop.ForceHideAll();
            Assert.True(game.App.RunUntil(() => pop.IsHiding(), 5)); // hidden
            // Sets GameManager's private isShowPlayingInfo to false by reflection, so each case
            // starts from the same value whatever an earlier test left.
            typeof(GameManager).GetField("isShowPlayingInfo", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(gm, false);
            // Literal "\n" pairs in the localized text become real line breaks, and only the first
            // line is expected on screen.
            string text = ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(textId).Replace("\\n", "\n").Split('\n')[0];
            Assert.NotEmpty(text);
            var reply = new JSON();
            reply.serialized = "{\"status\":false,\"error\":{\"code\":\"" + code + "\"}}";

            // True for the known codes and for an unknown code with unknownRestart; 1010011
            // without it returns false and shows nothing.
            Assert.Equal(handled, gm.GameCmdError(reply, unknownRestart));
            // 0.3 s of frames lets the popup appear before the screen is read.
            game.App.Run(0.3);

            Assert.Equal(handled, game.App.Screen().Contains(text));
            // For the code ending in 90 the screen must also show the code in brackets, here
            // "[1010090]".
            if (code.EndsWith("90"))
                Assert.Contains("[" + code + "]", game.App.Screen());
            pop.ForceHideAll();
        }

        /// <summary>One command group of the game, sending appCmd_Echo through a given client.</summary>
        class EchoSystem : IBaseHttpSystem
        {
            public readonly List<JSON> Replies = new List<JSON>();

            public EchoSystem(LandeTo client) : base(client, "appCid_Test", 3, 5f) { }

            protected override void init()
            {
                // Each reply the client hands to appCmd_Echo is collected, so the count shows how
                // many replies reached the game.
                registerOnMsg("appCmd_Echo", json => Replies.Add(json));
            }

            public void Send()
            {
                sendCmd("appCmd_Echo");
            }
        }

        [Theory]
        [InlineData("1010092", true)]     // packet lost: the same packet again after 2 s
        [InlineData("1010093", false)]    // any other failure goes to the handler as it is
        public void Lost_packet_is_resent_after_two_seconds(string firstCode, bool resent)
        {
            int echoes = 0;
            // The first /ark/cmd request fails with firstCode inside an "Ok" transport reply, and
            // later ones succeed; the counter is incremented atomically because requests arrive on
            // the listener thread.
            using var server = new TinyServer((path, body) =>
                !path.EndsWith("/ark/cmd") ? "{\"status\":\"Success\",\"data\":{\"key\":\"k1\"}}"
                : Interlocked.Increment(ref echoes) == 1
                    ? "{\"status\":\"Ok\",\"data\":{\"status\":false,\"error\":{\"code\":\"" + firstCode + "\"}}}"
                    : "{\"status\":\"Ok\",\"data\":{\"status\":true,\"data\":{}}}");
            var client = new LandeTo();
            bool keyed = false;
            client.getKey((t, s, d, sn, c, x) => keyed = true, server.Url + "game", null, 5f);
            Assert.True(game.App.RunUntil(() => keyed, 10));

            var system = new EchoSystem(client);
            system.Send();
            Assert.True(game.App.RunUntil(() => system.Replies.Count == 1, 6));
            // With a resend the reply already came from the second try, so 0.5 s is enough;
            // otherwise 2.5 s leaves room for a resend that must not happen.
            game.App.Run(resent ? 0.5 : 2.5);

            List<(double at, JSON body)> cmds;
            lock (server.Requests)
                cmds = server.Requests.FindAll(r => r.body.ToString("cmd") == "appCmd_Echo");
            Assert.Equal(resent ? 2 : 1, cmds.Count);
            Assert.Single(system.Replies);
            if (resent)
            {
                // 1.9 rather than 2 leaves a margin for timer granularity; the resend must reuse
                // the same request_id.
                Assert.True(cmds[1].at - cmds[0].at >= 1.9);
                Assert.Equal(cmds[0].body.ToJSON("data").ToString("request_id"), cmds[1].body.ToJSON("data").ToString("request_id"));
                Assert.True(system.Replies[0].ToBoolean("status"));
            }
            else
            {
                Assert.Equal(firstCode, system.Replies[0].ToJSON("error").ToString("code"));
            }
        }

        [Fact]
        public void A_batch_with_a_failed_command_ends_failed_and_a_batch_its_end_starts_ends_too()
        {
            int cmds = 0;
            using var server = new TinyServer((path, body) =>
            {
                if (!path.EndsWith("/ark/cmd"))
                    return "{\"status\":\"Success\",\"data\":{\"key\":\"k1\"}}";
                // The first command in a batch fails at once, while the others return 300 ms
                // later.
                if (Interlocked.Increment(ref cmds) == 1)
                    return "{\"status\":\"InvalidToken\",\"data\":{}}"; // the first command fails at once
                Thread.Sleep(300); // the others succeed after it
                return "{\"status\":\"Ok\",\"data\":{\"status\":true,\"data\":{}}}";
            });
            var client = new LandeTo();
            bool keyed = false;
            client.getKey((t, s, d, sn, c, x) => keyed = true, server.Url + "game", null, 5f);
            Assert.True(game.App.RunUntil(() => keyed, 10));

            var system = new EchoSystem(client);
            CmdHandler batches = ISingleton<CmdHandler>.Inst;
            var ends = new List<bool>();
            batches.MultiCmdAddStart();
            system.Send();
            system.Send();
            // The batch's end callback starts a second batch of one command inside itself, and
            // that inner batch must also report its end.
            batches.MultiCmdAddEnd(ok =>
            {
                ends.Add(ok);
                batches.MultiCmdAddStart();
                system.Send();
                batches.MultiCmdAddEnd(ends.Add, null, false);
            }, null, false);

            Assert.True(game.App.RunUntil(() => ends.Count == 2, 10));
            // The first batch ends false because one of its commands failed, and the nested batch
            // ends true.
            Assert.Equal(new[] { false, true }, ends);
        }

        [Fact]
        public void A_retry_that_finds_the_network_gone_stops_waiting_for_the_reply()
        {
            using var server = new TinyServer((path, body) =>
            {
                if (!path.EndsWith("/ark/cmd"))
                    return "{\"status\":\"Success\",\"data\":{\"key\":\"k1\"}}";
                // Set on the listener thread when the first command arrives, and that command then
                // gets a 500.
                Application.internetReachability = NetworkReachability.NotReachable; // the network drops with the first try
                return null;
            });
            var client = new LandeTo();
            bool keyed = false;
            client.getKey((t, s, d, sn, c, x) => keyed = true, server.Url + "game", null, 5f);
            Assert.True(game.App.RunUntil(() => keyed, 10));

            var system = new EchoSystem(client);
            try
            {
                system.Send();
                Assert.True(game.App.RunUntil(() => Application.internetReachability == NetworkReachability.NotReachable, 6));
                // Once the engine sees the network gone, the system must stop waiting for the
                // reply within 6 s.
                Assert.True(game.App.RunUntil(() => !system.IsWaitForResponse(), 6));
            }
            finally
            {
                // Restores reachability, since the engine is shared with the tests that run after
                // this one.
                Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            }
        }
    }
}

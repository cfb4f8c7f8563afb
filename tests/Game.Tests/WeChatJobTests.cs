using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Signing in with WeChat or Facebook and binding a guest to WeChat, each run as users run the
    /// program: data folders against one server stand-in, whose sign-in stand-in answers for its
    /// one WeChat and one Facebook user.
    /// </summary>
    public class WeChatJobTests : IDisposable
    {
        const string Chooser = "UIRoot/ArkUI_BindWechat(Clone)/panel/";
        const string Profile = "UIRoot/ArkUI_Profile(Clone)/panel/";
        const string Pop = "UIRoot/PopMsg/commonMsgPopUI/panel/";
        readonly string root = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        readonly GameServer.Server server = new GameServer.Server();

        public WeChatJobTests()
        {
            Directory.CreateDirectory(root);
            server.Start(0, Path.Combine(root, "server-state.json"));
        }

        public void Dispose()
        {
            server.Stop();
            Directory.Delete(root, true);
        }

        string[] Options
        {
            get { return new[] { "--no-server", "--port", server.Port.ToString() }; }
        }

        /// <summary>The account an outside sign-in user is bound to on the running server stand-in.</summary>
        GameServer.Account BoundTo(string fromType, string fromId)
        {
            lock (server.State)
                return server.State.ByFrom(fromType, fromId);
        }

        string UserId(string service, string key)
        {
            return (string)server.Settings["sign_in"][service][key];
        }

        [Fact]
        public void WeChatAndFacebookSignInMakeTheirOwnAccountAndTheNextStartEntersTheSamePlayer()
        {
            foreach (var way in new[] { new { button = "wechatLoginBtn", type = "wechat", id = UserId("wechat", "unionid") },
                new { button = "fbLoginBtn", type = "facebook", id = UserId("facebook", "id") } })
            {
                string folder = Path.Combine(root, way.type);
                HostRun.AtLobbyBy(way.button, folder, Options).Dispose();
                GameServer.Account account = BoundTo(way.type, way.id);
                Assert.NotNull(account);
                Assert.Null(account.DeviceId);

                using (HostRun run = new HostRun(folder, Options))
                {
                    run.WaitFor("enterLobbyBtn");
                    run.Send("click UIRoot/ArkUI_LoginMenu(Clone)/panel/enterLobbyBtn");
                    Assert.Contains("arkid[" + account.ArkId + "]", run.WaitFor("== page Lobby =="));
                }
            }
            lock (server.State)
                Assert.Equal(2, server.State.Accounts.Count);
        }

        /// <summary>The profile's menu, then the home menu's bind button, which a guest sees.</summary>
        static void Bind(HostRun run)
        {
            run.Send("click UIRoot/ArkUI_Profile(Clone)/panel/_menuButton");
            run.WaitFor("_bindButton");
            run.Send("click UIRoot/ArkUI_HomeMenu(Clone)/panel/_bindButton");
        }

        /// <summary>
        /// A renamed guest binds, the game restarts, and the player enters the lobby again as the
        /// WeChat player; opening the home menu then unloads what the restart dropped, the bind
        /// checker too, whose finalizer must not end the program.
        /// </summary>
        static void RenameBindAndEnterAgain(string folder, params string[] options)
        {
            using (HostRun run = HostRun.AtLobby(folder, options))
            {
                run.Send("click " + Profile + "_nameEditButton");
                run.WaitFor(Pop + "_contentText: Rename cards held：1");
                run.Send("type " + Pop + "_input_SingleLine Speedy");
                run.Send("click " + Pop + "_btnR_UI/_btnR");
                run.WaitFor(Profile + "_nameText: Speedy(Guest)");
                run.Send("click " + Pop + "_btnR_UI/_btnR");
                Bind(run);
                string bound = run.WaitFor("enterLobbyBtn");
                Assert.Contains("/game/ark/bind", bound);
                Assert.Contains("[Flow] WaitReset -> Reset", bound);

                run.Send("click UIRoot/ArkUI_LoginMenu(Clone)/panel/enterLobbyBtn");
                run.WaitFor(Profile + "_nameText: Speedy");
                run.Send("click " + Profile + "_menuButton");
                Assert.DoesNotContain("_bindButton", run.WaitFor("== page HomeMenu =="));
                run.Send("screen");
                run.WaitFor("== page HomeMenu ==");
            }
        }

        [Fact]
        public void AGuestBindsToWeChatAndAnotherGuestChoosesWhichProfileTheWeChatUserKeeps()
        {
            string unionId = UserId("wechat", "unionid");
            // The order in which the collector finalizes the checker and its player system varies,
            // so the path runs twice more, each time with a server of its own.
            RenameBindAndEnterAgain(Path.Combine(root, "a"), Options);
            RenameBindAndEnterAgain(Path.Combine(root, "a2"));
            RenameBindAndEnterAgain(Path.Combine(root, "a3"));
            GameServer.Account first = BoundTo("wechat", unionId);
            lock (server.State)
                Assert.Same(server.State.Accounts.Single(), first);

            // A WeChat sign-in on a new data folder (the player took today's daily reward already).
            using (HostRun run = new HostRun(Path.Combine(root, "c"), Options))
            {
                run.WaitFor("The first start needs to download the game resources");
                run.Send("click UIRoot/PopMsg/commonMsgPopUI/panel/_btnR_UI/_btnR");
                run.WaitFor("wechatLoginBtn");
                run.Send("click UIRoot/ArkUI_LoginMenu(Clone)/panel/wechatLoginBtn");
                Assert.Contains("arkid[" + first.ArkId + "]", run.WaitFor("== page Lobby =="));
            }

            using (HostRun run = HostRun.AtLobby(Path.Combine(root, "b"), Options))
            {
                GameServer.Account second;
                lock (server.State)
                    second = server.State.Accounts.Last();
                Bind(run);
                string chooser = run.WaitFor(Chooser + "selectBtn");
                Assert.Contains(Chooser + "LocalPlayerProfileInfo_BindInfoUI/nameText: " + second.Profile["Name"] + "(Guest)", chooser);
                Assert.Contains(Chooser + "WechatPlayerProfileInfo_BindInfoUI/nameText: " + first.Profile["Name"], chooser);
                Assert.Contains("carListText: <color=#FFFFFFFF>Car 01</color>  <color=#FFCC00FF>LV1</color>", chooser);

                run.Send("toggle " + Chooser + "LocalPlayerProfileInfo_Toggle");
                run.Send("click " + Chooser + "selectBtn");
                run.WaitFor(Chooser + "confirmBtn");
                run.Send("click " + Chooser + "confirmBtn");
                Assert.Contains("appCmd_Rebind", run.WaitFor("Your account is now bound to WeChat."));
                Assert.Same(second, BoundTo("wechat", unionId));
                run.Send("click " + Pop + "_btnR_UI/_btnR");
                Assert.DoesNotContain("_bindButton", run.WaitFor("== page HomeMenu =="));
            }
            Assert.Null(first.FromId);
        }
    }
}

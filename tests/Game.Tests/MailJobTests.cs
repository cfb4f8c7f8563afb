/*
 * Drives the program through the profile's home menu to test the mailbox, the news and the
 * leaderboard. Each test checks the printed screen lines, and most also check the account saved in
 * the data folder's state file once the run is over. Each run starts a new guest at the lobby.
 * OpenFromHomeMenu reaches a page, and WebViewPage fetches whatever URL the web view logged. The
 * last test hosts GameServer.Server in-process and points the program at it with --no-server, so
 * it can seed mails straight into the account before the mailbox is opened.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Game.Tests
{
    /// <summary>The mail, news and leaderboard jobs, each run as a user runs the program from the profile's menu.</summary>
    public class MailJobTests : DataFolderTest
    {
        const string Mail = "UIRoot/ArkUI_Mail(Clone)/";
        const string MailPop = "UIRoot/ArkUI_MailPop(Clone)/panel/";
        const string PopOk = "click UIRoot/PopMsg/commonMsgPopUI/panel/_btnR_UI/_btnR";
        /// <summary>Profile's menu button, then one of the home menu's buttons.</summary>
        static string OpenFromHomeMenu(HostRun run, string button, string page)
        {
            run.Send("click UIRoot/ArkUI_Profile(Clone)/panel/_menuButton");
            run.WaitFor("== page HomeMenu ==");
            run.Send("click UIRoot/ArkUI_HomeMenu(Clone)/panel/" + button);
            // WaitFor returns only the output since the last Send, so the returned text covers
            // just the page opened by this click.
            return run.WaitFor("== page " + page + " ==");
        }

        /// <summary>The page the web view loaded (the "[Open Webview] URL" log line), fetched as a browser would.</summary>
        static string WebViewPage(string output)
        {
            // Last takes the newest matching line, so if several web views were opened, the latest
            // URL is fetched; it throws if no such line exists, and .Result blocks until the whole
            // page arrives.
            string url = output.Split('\n').Last(l => l.StartsWith("[Open Webview] ")).Substring("[Open Webview] ".Length).Trim();
            using (var http = new HttpClient())
                return http.GetStringAsync(url).Result;
        }


        [Fact]
        public void ANewPlayerReadsTheWelcomeMailClaimsItsGiftAndDeletesIt()
        {
            using (HostRun run = HostRun.AtLobby(data))
            {
                OpenFromHomeMenu(run, "_mailButton", "Mail");
                run.WaitFor("titleText: Welcome, driver!");
                run.Send("click " + Mail + "panel/infoBtn");
                Assert.Contains("_contentText: Mails are kept for a limited time.", run.WaitFor("_title: About the mailbox"));
                run.Send("click UIRoot/PopMsg/commonMsgPopUI/panel/_button_Close");
                run.Send("click " + Mail + "panel/root/Prefab(Clone)/openBtn");
                string pop = run.WaitFor("goodsText:");
                Assert.Contains("contentText: Thank you for joining.", pop);
                Assert.Contains("goodsText: 50 diamonds / 1000 SD coins", pop);

                run.Send("click " + MailPop + "receiveAnnexBtn");
                // A new guest holds 800 diamonds, and the welcome mail adds 50, so the wait for
                // 850 proves the gift was credited; the popup shows the same goods text.
                Assert.Contains("50 diamonds / 1000 SD coins", run.WaitFor("diamondText: 850"));
                run.Send(PopOk);
                run.Send("click " + MailPop + "deleteBtn");
                run.WaitFor("totalMailText: 0");
            }
            // Read only after the using block has disposed the run, so the state file reflects the
            // session's end.
            JObject account = Account();
            Assert.Empty(account["Mails"]);
            Assert.Equal(850, (int)account["Profile"]["diamond"]);
        }

        [Fact]
        public void APlayerReadsTheNewsAndOpensAnAnnouncement()
        {
            using (HostRun run = HostRun.AtLobby(data))
            {
                OpenFromHomeMenu(run, "_newsButton", "News");
                run.WaitFor("titleText: Weekend time attack");
                // Opened again once its data is stale (a minute, the data timers' refresh time), the news still opens an announcement.
                run.Send("click UIRoot/ArkUI_News(Clone)/panel/closeBtn");
                run.WaitFor("== page Lobby ==");
                run.Send("click UIRoot/ArkUI_Lobby(Clone)/panel/GoBackThisPageFirstPageBtns_0");
                run.WaitFor("== page Profile ==");
                // Sixty-two seconds is just past the one-minute refresh, so the second opening has
                // to request the list again, which the appCmd_GetBulletinList wait confirms.
                run.Send("wait 62");
                run.WaitFor("== page Profile ==");
                OpenFromHomeMenu(run, "_newsButton", "News");
                run.WaitFor("appCmd_GetBulletinList");
                run.Send("click UIRoot/ArkUI_News(Clone)/panel/newsRoots_0/Prefab(Clone)/linkbtn");
                // The default wait is 120 seconds; this wait allows only 30.
                string shown = run.WaitFor("WebViewFinishCallback", 30);
                Assert.Contains("Welcome to the companion app", WebViewPage(shown));
                Assert.Contains(": Announcement", run.WaitFor("closeWebviewBtn"));
            }
        }

        [Fact]
        public void APlayerOpensTheTimeAttackLeaderboardAndFindsThemself()
        {
            using (HostRun run = HostRun.AtLobby(data))
            {
                OpenFromHomeMenu(run, "_rankButton", "Rank");
                run.WaitFor("linkActivityRankBtn_Button");
                run.Send("click UIRoot/ArkUI_Rank(Clone)/panel/linkGlobalTimeAttackRankBtn_Button");
                string page = WebViewPage(run.WaitFor("載入成功"));
                Assert.Contains("Global time attack", page);
                // Guest0001 is the name the first guest account gets, so finding it shows the
                // player's own row on the board.
                Assert.Contains("Guest0001", page);
            }
        }

        /// <summary>
        /// "Receive all" gives what it can (currencies, a car part, a boost) and reports the rest (a
        /// car the player owns); "delete read" then removes only the mails with nothing left to claim.
        /// </summary>
        [Fact]
        public void ReceiveAllReportsWhatItCouldNotGiveAndDeleteReadKeepsThoseMails()
        {
            var server = new GameServer.Server();
            // Port 0 lets the server pick a free port, which is then passed to the program; the
            // player's files go in a "player" subfolder, so both sit in the one data folder that
            // Dispose deletes.
            server.Start(0, StateFile);
            try
            {
                using (HostRun run = HostRun.AtLobby(Path.Combine(data, "player"), "--no-server", "--port", server.Port.ToString()))
                {
                    lock (server.State)
                    {
                        // Single holds because the guest sign-in in AtLobby created the only
                        // account.
                        GameServer.Account account = server.State.Accounts.Single();
                        foreach (var goods in new[] { new { id = "DdCoin", type = 72, owner = "" }, new { id = "car01_paint02", type = 10, owner = "car01" },
                            new { id = "Buff_N2O_01", type = 46, owner = "" }, new { id = "car01", type = 1, owner = "" } })
                        {
                            // The welcome mail serves as a template; its goods and title are
                            // overwritten, giving each of the four mails a single goods of count
                            // 30.
                            JObject mail = GameServer.MailService.WelcomeMail(server.Settings);
                            mail["goods"] = new JArray(new JObject { ["id"] = goods.id, ["owner"] = goods.owner, ["count"] = 30, ["type"] = goods.type });
                            // A brace pair that names nothing stays as written, and the car named after it still gets its name.
                            mail["title"] = "{Cup:Spring} prize: {car01}";
                            account.Mails.Add(mail);
                        }
                    }
                    OpenFromHomeMenu(run, "_mailButton", "Mail");
                    // Five mails: the guest's own welcome mail plus the four added above.
                    Assert.Contains("titleText: {Cup:Spring} prize: Car 01", run.WaitFor("totalMailText: 5"));
                    run.Send("click " + Mail + "panel/receiveAllAnnexBtn");
                    // The already-owned car01 mail is the one reported; the DD coins, paint and
                    // boost are given, along with the welcome mail's 50 diamonds (850 below).
                    string result = run.WaitFor("Some items were not received because you already own them.");
                    Assert.Contains("30 DD coins", result);
                    run.Send(PopOk);
                    run.WaitFor("totalMailText: 5");
                    run.Send("click " + Mail + "panel/deleteReadMailBtn");
                    run.WaitFor("The mail has been deleted.");
                    run.Send(PopOk);
                    // Only the car mail still has something to claim, so it is the one mail left
                    // (5 − 4 = 1).
                    run.WaitFor("totalMailText: 1");
                    run.Send("click " + Mail + "panel/root/Prefab(Clone)/openBtn");
                    run.WaitFor("goodsText: Car Car 01 x30");
                }
                // Stopped before reading the state file, so the read sees the server's final
                // state; the finally block stops it again when an assertion fails first.
                server.Stop();
                JObject saved = Account();
                Assert.Equal("car01", (string)saved["Mails"].Single()["goods"][0]["id"]);
                Assert.Equal(30, (int)saved["Profile"]["dd_coin"]);
                Assert.Contains(saved["Inventory"], i => (string)i["id"] == "car01_paint02" && (string)i["owner"] == "car01");
                Assert.Equal(30, (int)saved["ConsumeItems"]["Buff_N2O_01"]["count"]);
                Assert.Equal(850, (int)saved["Profile"]["diamond"]);
            }
            finally
            {
                server.Stop();
            }
        }
    }
}

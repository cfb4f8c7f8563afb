/*
 * Starts the whole program through HostRun on the test's data folder and drives it as a user
 * would. Commands such as click, toggle and back go in through Send. WaitFor waits for a text to
 * appear in the program's output and returns output text that the tests then search. Assertions
 * read the flow transitions, page markers and widget texts the program prints, and one test also
 * reads files left in the data folder. Several tests start the program twice on the same folder,
 * so the second run finds the bundles or the signed-in player that the first run saved.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Game.Tests
{
    /// <summary>The jobs of the start, each run as a user runs the program.</summary>
    public class StartTests : DataFolderTest
    {
        /// <summary>
        /// The right-hand button of the shared message popup; besides the first-download prompt it
        /// confirms the retry after a failed config download and the sign-out question.
        /// </summary>
        const string DownloadOk = "click UIRoot/PopMsg/commonMsgPopUI/panel/_btnR_UI/_btnR";
        [Fact]
        public void BootWalksTheFlowFromInitThroughSetLanguage()
        {
            using (var run = new HostRun(data))
            {
                // Waiting for the later transition first makes sure both lines are in Output
                // before their positions are compared.
                run.WaitFor("[Flow] SetLanguage -> DownloadConfig");
                string output = run.Output;
                Assert.True(output.IndexOf("[Flow] Init -> SetLanguage") < output.IndexOf("[Flow] SetLanguage -> DownloadConfig"));
            }
        }

        [Fact]
        public void WithoutTheLobbyConfigTheBootAsksAndTriesAgain()
        {
            using (var run = new HostRun(data, "--no-server", "--port", TinyServer.FreePort().ToString()))
            {
                // The flag and a free port leave nothing to fetch the lobby config from, so the
                // download fails and the prompt appears.
                run.WaitFor("Could not download the game settings");
                run.Send(DownloadOk);
                // A DownloadConfig to DownloadConfig transition shows that the confirmed prompt
                // sent the flow back into the same state to try again.
                run.WaitFor("[Flow] DownloadConfig -> DownloadConfig");
            }
        }

        /// <summary>Boots a new data folder to the login page: the first-download message, confirmed, then the download.</summary>
        static void FirstStartToLoginMenu(HostRun run)
        {
            run.WaitFor("The first start needs to download the game resources");
            run.Send(DownloadOk);
            run.WaitFor("== page LoginMenu ==");
        }

        [Fact]
        public void FirstStartDownloadsTheBundlesAndASecondStartReusesThem()
        {
            using (var run = new HostRun(data))
            {
                // On a fresh folder, the text up to the Loading page must show the version check
                // leading to a bundle update.
                string boot = run.WaitFor("== page Loading ==");
                Assert.Contains("[Flow] CheckVersion -> UpdateBundle", boot);
                FirstStartToLoginMenu(run);
                Assert.Contains("/progressText = ", run.Output);
                Assert.Contains("Downloading game resources", run.Output);
                Assert.Contains("[Flow] LoadAsset -> LoginMenu", run.Output);
            }
            // Records each cached bundle file with its UTC write time, so the second start can be
            // checked for rewriting none of them.
            var cached = Directory.GetFiles(Path.Combine(data, "AssetBundles"), "*", SearchOption.AllDirectories)
                .ToDictionary(f => f, File.GetLastWriteTimeUtc);
            // An empty cache would let the timestamp loop below pass with nothing checked.
            Assert.NotEmpty(cached);

            using (var run = new HostRun(data))
            {
                string second = run.WaitFor("== page LoginMenu ==");
                Assert.DoesNotContain("The first start needs to download", second);
            }
            // Unchanged write times show that the second start reused the files instead of
            // downloading them again.
            foreach (var file in cached)
                Assert.Equal(file.Value, File.GetLastWriteTimeUtc(file.Key));
        }

        /// <summary>
        /// Path prefix of the lobby panel that holds the bottom-bar toggles and the first-page
        /// buttons.
        /// </summary>
        const string Lobby = "UIRoot/ArkUI_Lobby(Clone)/panel/";

        /// <summary>The bottom bar's tabs switch each other off, so each opens its page again; a tab's first-page button leaves the pages opened from it.</summary>
        [Fact]
        public void EachLobbyTabOpensItsPageAgainAndTheFirstPageButtonGoesBackToIt()
        {
            using (HostRun run = HostRun.AtLobby(data))
            {
                // Store, then team, then store again: the third toggle checks that the store tab
                // reopens after another tab has switched it off.
                run.Send("toggle " + Lobby + "goToStorePageToggle_Toggle");
                run.WaitFor("== page StoreEntry ==");
                run.Send("toggle " + Lobby + "goToTeamPageToggle");
                run.WaitFor("== page TeamList ==");
                run.Send("toggle " + Lobby + "goToStorePageToggle_Toggle");
                run.WaitFor("== page StoreEntry ==");

                run.Send("click UIRoot/ArkUI_StoreEntry(Clone)/panel/CarBtn_ButtonRemind_Button");
                run.WaitFor("== page StoreNew ==");
                run.Send("click UIRoot/ArkUI_StoreNew(Clone)/panel/buyCarBtn_ButtonRemind_Button");
                run.WaitFor("== page CarStoreNew ==");
                // The first-page button jumps from CarStoreNew straight back to StoreEntry, and
                // the text returned by the wait must not show StoreNew, so the page in between is
                // skipped.
                run.Send("click " + Lobby + "GoBackThisPageFirstPageBtns_3");
                string store = run.WaitFor("== page StoreEntry ==");
                Assert.DoesNotContain("== page StoreNew ==", store);

                run.Send("toggle " + Lobby + "goToHomePageToggle_Toggle");
                run.WaitFor("== page Profile ==");
            }
        }

        [Fact]
        public void TheBackKeyGoesBackAPageAndOnTheFirstPageAsksToQuit()
        {
            using (HostRun run = HostRun.AtLobby(data))
            {
                // The lobby opens on Profile, the first page as far as the back key is concerned.
                run.WaitFor("== page Profile ==");
                run.Send("click UIRoot/ArkUI_Profile(Clone)/panel/_itemButton");
                run.WaitFor("== page Item ==");
                run.Send("back");
                string profile = run.WaitFor("== page Profile ==");
                Assert.DoesNotContain("== page Item ==", profile);

                // On the first page back has nowhere to return to, so it raises the quit question;
                // the left button cancels it and Profile stays.
                run.Send("back");
                run.WaitFor("Do you want to quit the game?");
                run.Send("click UIRoot/PopMsg/commonMsgPopUI/panel/_btnL_UI/_btnL");
                string after = run.WaitFor("== page Profile ==");
                Assert.DoesNotContain("quit the game", after);

                // OK ends the program.
                run.Send("back");
                run.WaitFor("Do you want to quit the game?");
                run.Send("click UIRoot/PopMsg/commonMsgPopUI/panel/_btnR_UI/_btnR");
                Assert.True(run.Exits(30));
            }
        }

        [Fact]
        public void GuestSignsInToTheLobbyAndTheNextStartSignsTheSamePlayerIn()
        {
            using (var run = new HostRun(data))
            {
                FirstStartToLoginMenu(run);
                // Guest sign-in leads to the lobby, whose coin and diamond texts must match the
                // profile the server saved for the new guest.
                run.WaitFor("guestLoginBtn");
                run.Send("click UIRoot/ArkUI_LoginMenu(Clone)/panel/guestLoginBtn");
                string lobby = run.WaitFor("diamondText");
                JObject profile = (JObject)Account()["Profile"];
                Assert.Contains("coinText: " + (int)profile["sdCoin"], lobby);
                Assert.Contains("diamondText: " + (int)profile["diamond"], lobby);
            }
            using (var run = new HostRun(data))
            {
                // The second start on the same folder shows enterLobbyBtn instead of guest
                // sign-in, and entering must go through the oldPlayerLogin request.
                run.WaitFor("enterLobbyBtn");
                run.Send("click UIRoot/ArkUI_LoginMenu(Clone)/panel/enterLobbyBtn");
                string lobby = run.WaitFor("== page Lobby ==");
                Assert.Contains("/game/ark/oldPlayerLogin", lobby);
            }
        }

        /// <summary>Sign-out asks first; confirmed, the game starts again on a login page that offers the guest sign-in.</summary>
        [Fact]
        public void ASignedInPlayerSignsOutAfterTheQuestion()
        {
            // This run only signs a player in and is then closed, so the next run starts signed in
            // and offers logoutBtn.
            using (HostRun.AtLobby(data)) { }
            using (var run = new HostRun(data))
            {
                run.WaitFor("logoutBtn");
                run.Send("click UIRoot/ArkUI_LoginMenu(Clone)/panel/logoutBtn");
                run.WaitFor("_contentText: Are you sure you want to sign out?");
                run.Send(DownloadOk);
                // After confirmation the flow passes from WaitReset to Reset and ends on a login
                // page with guest sign-in.
                Assert.Contains("[Flow] WaitReset -> Reset", run.WaitFor("guestLoginBtn"));
            }
        }
    }
}

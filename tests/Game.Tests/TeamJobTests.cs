using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Game.Tests
{
    /// <summary>The team jobs, each run as users run the program: two players against one server stand-in.</summary>
    public class TeamJobTests : IDisposable
    {
        const string TeamList = "UIRoot/ArkUI_TeamList(Clone)/";
        const string PopOk = "click UIRoot/PopMsg/commonMsgPopUI/panel/_btnR_UI/_btnR";
        /// <summary>
        /// A new GUID per instance gives every test its own folder, since xUnit builds a fresh
        /// instance of the class for each test; player data folders and the server state file all
        /// live under it.
        /// </summary>
        readonly string root = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        readonly GameServer.Server server;

        public TeamJobTests()
        {
            Directory.CreateDirectory(root);
            // The settings are changed before the Server is built from them, so the lowered member
            // need is in force from the first request.
            var settings = GameServer.ServerSettings.Load();
            // A team of one may buy team buffs.
            settings.Root["team_config"]["sale_buff_member_need"] = 1;
            server = new GameServer.Server(settings);
            // Port 0 is passed, and players are later pointed at server.Port, the port the server
            // reports, rather than a fixed number.
            server.Start(0, Path.Combine(root, "server-state.json"));
        }

        public void Dispose()
        {
            // Stop comes before the folder is deleted so the server is no longer using the state
            // file when the folder goes.
            server.Stop();
            Directory.Delete(root, true);
        }

        HostRun Player(string name)
        {
            // Each player name maps to its own data folder under root, so calling Player again
            // with the same name reuses that player's data.
            return HostRun.AtLobby(Path.Combine(root, name), "--no-server", "--port", server.Port.ToString());
        }

        static void OpenTeamPage(HostRun run, string page)
        {
            run.Send("toggle UIRoot/ArkUI_Lobby(Clone)/panel/goToTeamPageToggle");
            // Waiting for the page header keeps the next command from being sent before the team
            // page is on screen.
            run.WaitFor("== page " + page + " ==");
        }

        /// <summary>A player founds a team from the team list and lands on the team's page.</summary>
        static void CreateTeam(HostRun run, string name)
        {
            OpenTeamPage(run, "TeamList");
            run.Send("toggle " + TeamList + "panel/_createTeamToggle");
            run.Send("type " + TeamList + "panel/_inputField_Create_TeamName " + name);
            run.Send("click " + TeamList + "OnClick_CreateTeam");
            // Creating takes two popups: a confirm naming the team and a notice of success, and
            // each is answered with the same OK button.
            run.WaitFor("Create the team \"" + name + "\"?");
            run.Send(PopOk);
            run.WaitFor("Your team has been created.");
            run.Send(PopOk);
            // The team page shows the team's region.
            run.WaitFor("_location/Target: North");
        }

        /// <summary>What the server stand-in keeps in its state file, once it has stopped.</summary>
        JObject State()
        {
            // The server is stopped before its file is read, so the file holds the final state;
            // after this no test can talk to the server again.
            server.Stop();
            return JObject.Parse(File.ReadAllText(Path.Combine(root, "server-state.json")));
        }

        /// <summary>The one team the running server stand-in holds, as it is now.</summary>
        JObject Team()
        {
            // The lock keeps the team from changing while it is read, and DeepClone returns a copy
            // that can be inspected after the lock is released. Single throws unless exactly one
            // team exists.
            lock (server.State)
                return (JObject)server.State.Teams.Single().Info.DeepClone();
        }

        [Fact]
        public void APlayerCreatesATeamAndAnotherFindsItAndAsksToJoin()
        {
            using (HostRun leader = Player("a"))
            {
                CreateTeam(leader, "Racers");
                // 500 diamonds is the balance right after founding, and the later tests measure
                // each purchase against it.
                Assert.Contains("diamondText: 500", leader.WaitFor("diamondText"));
                // From the team's page a member goes on to the list of teams, and finds the team there.
                leader.Send("click UIRoot/ArkUI_TeamMain(Clone)/OnClick_GoToTeamList");
                leader.WaitFor("_gamePool_ListObj/Prefab(Clone)/_teamName: Racers");
            }
            // The leader's run is already closed here, so the second player finds the team only
            // through the server.
            using (HostRun other = Player("b"))
            {
                OpenTeamPage(other, "TeamList");
                // Only the prefix "Rac" is typed, so the search must match part of a name.
                other.Send("type " + TeamList + "panel/_inputField_Search Rac");
                other.Send("click " + TeamList + "OnClick_Search");
                string list = other.WaitFor("_teamName: Racers");
                string row = Button(list, "_teamName");
                // The same row path is clicked twice: first to open the team and ask to join,
                // then, back on the list, to see that it now offers to cancel the pending request.
                other.Send("click " + row);
                other.Send("click " + Button(other.WaitFor("Ask to join"), "_join_JoinBtn"));
                other.WaitFor("== page TeamList ==");
                other.Send("click " + row);
                other.WaitFor("Cancel request");
            }
            JToken team = State()["Teams"].Single();
            Assert.Equal("Racers", (string)team["Info"]["name"]);
            // Exactly one request is stored, the one made by the second player.
            Assert.Single(team["Requests"]);
        }

        [Fact]
        public void TheLeaderRenamesTheTeamOpensItToAllAndLeavesIt()
        {
            const string Pop = "UIRoot/PopMsg/commonMsgPopUI/panel/";
            const string Setting = "UIRoot/ArkUI_TeamSetting(Clone)/";
            using (HostRun leader = Player("a"))
            {
                CreateTeam(leader, "Racers");
                leader.Send("click UIRoot/ArkUI_TeamMain(Clone)/OnClick_ModifyTeamName");
                leader.WaitFor("Rename the team");
                leader.Send("type " + Pop + "_input_SingleLine Drifts");
                leader.Send("click " + Pop + "_btnR_UI/_btnR");
                string main = leader.WaitFor("_teamName: Drifts");
                // Renaming takes the balance from 500 to 400, so the rename costs 100 diamonds.
                Assert.Contains("diamondText: 400", main);
                leader.Send("click UIRoot/ArkUI_TeamMain(Clone)/OnClick_GoToTeamSetting");
                leader.WaitFor("== page TeamSetting ==");
                // A notice refused for a banned word is not shown once the join setting changes.
                leader.Send("click " + Setting + "OnClick_ModifyIntroduction");
                leader.WaitFor(Pop + "_input_MultiLineRoot/_input_MultiLine");
                leader.Send("type " + Pop + "_input_MultiLineRoot/_input_MultiLine admin");
                leader.Send("click " + Pop + "_btnR_UI/_btnR");
                // Closing the edit popup after the refused submit brings up the banned-word
                // message in the same popup, which _btnL then dismisses.
                leader.Send("click " + Pop + "_button_Close");
                leader.WaitFor(Pop + "_contentText: The name contains a word that is not allowed.");
                leader.Send("click " + Pop + "_btnL_UI/_btnL");
                leader.Send("toggle " + Setting + "panel/_joinSetting_DirectlyJoin_Toggle");
                // The server's reply to the update is awaited before Team() is read, so the stored
                // join_type already reflects the toggle.
                leader.WaitFor("appCmd_UpdateTeamInfo]: {\"status\":true");
                Assert.Equal(1, (int)Team()["setting"]["join_type"]);
                // screen asks for a fresh dump of the page, so the check below sees the page as it
                // is after the join setting changed, not an older output.
                leader.Send("screen");
                Assert.DoesNotContain("_teamIntroduction: admin", leader.WaitFor(Setting + "OnClick_QuitTeam"));
                // The join types share a group: one tap goes back to approval.
                leader.Send("toggle " + Setting + "panel/_joinSetting_NeedCheck_Toggle");
                leader.WaitFor("appCmd_UpdateTeamInfo]: {\"status\":true");
                Assert.Equal(0, (int)Team()["setting"]["join_type"]);
                leader.Send("click " + Setting + "OnClick_QuitTeam");
                leader.WaitFor("Leave the team?");
                leader.Send("click " + Pop + "_btnR_UI/_btnR");
                leader.WaitFor("== page TeamList ==");
            }
            // The leader was the only member, so leaving removes the team entirely and the saved
            // state holds no teams.
            Assert.Empty(State()["Teams"]);
        }

        /// <summary>The path of the first button whose path holds the text, in the output.</summary>
        static string Button(string output, string text)
        {
            // Each output line is trimmed and the first that starts with "button" and contains the
            // text is taken; its last space-separated word is the path. First throws if no such
            // line exists, which fails the test.
            return output.Split('\n').First(l => l.Trim().StartsWith("button") && l.Contains(text)).Trim().Split(' ').Last();
        }

        /// <summary>A later start of a player's data folder, signed in again, at the lobby.</summary>
        HostRun Again(string name)
        {
            // Unlike AtLobby, this run starts on a data folder that has signed in before, so it
            // stops at the login menu and enters the lobby by its button.
            var run = new HostRun(Path.Combine(root, name), "--no-server", "--port", server.Port.ToString());
            run.WaitFor("enterLobbyBtn");
            run.Send("click UIRoot/ArkUI_LoginMenu(Clone)/panel/enterLobbyBtn");
            run.WaitFor("== page Lobby ==");
            return run;
        }

        [Fact]
        public void TheLeaderAcceptsAJoinRequestAndMakesTheNewMemberACadre()
        {
            const string Members = "UIRoot/ArkUI_TeamMemberList(Clone)/";
            // The leader founds the team and closes, and the join request below is then made while
            // the leader is offline.
            using (HostRun leader = Player("a"))
                CreateTeam(leader, "Racers");
            using (HostRun other = Player("b"))
            {
                OpenTeamPage(other, "TeamList");
                other.Send("click " + Button(other.WaitFor("_teamName: Racers"), "_teamName"));
                other.Send("click " + Button(other.WaitFor("Ask to join"), "_join_JoinBtn"));
                other.WaitFor("appCmd_JoinTeam]: {\"status\":true");
            }
            // The leader comes back through Again so the same data folder and account are used.
            using (HostRun leader = Again("a"))
            {
                OpenTeamPage(leader, "TeamMain");
                leader.Send("click UIRoot/ArkUI_TeamMain(Clone)/OnClick_GoToMemberList");
                leader.WaitFor("== page TeamMemberList ==");
                leader.Send("toggle " + Members + "panel/_pendingToggle");
                string pending = leader.WaitFor("_gamePool_PendingListObj/Prefab(Clone)/_name: Guest0002");
                // The agree button is not on the pending page until a request row has been
                // clicked.
                Assert.DoesNotContain("panel/OnClick_Agree", pending);
                leader.Send("click " + Button(pending, "_gamePool_PendingListObj"));
                leader.Send("click " + Button(leader.WaitFor("panel/OnClick_Agree"), "panel/OnClick_Agree"));
                leader.WaitFor("appCmd_CheckRequest]: {\"status\":true");
                leader.Send("toggle " + Members + "panel/_memberToggle");
                string list = leader.WaitFor("_name: Guest0002");
                // The count reads 2/20 once the request is accepted: the leader plus the new
                // member, under the default limit of 20 that the member-slot test raises from.
                Assert.Contains("_memberCount: 2/20", list);
                // The last matching member button is taken as the new member's row; the info page
                // that opens then offers to make Guest0002 a cadre.
                leader.Send("click " + list.Split('\n').Where(l => l.Contains("button") && l.Contains("_gamePool_MemberListObj")).Last().Trim().Split(' ').Last());
                leader.WaitFor("== page TeamMemberInfo ==");
                leader.Send("click UIRoot/ArkUI_TeamMemberInfo(Clone)/OnClick_AssignCadre");
                leader.WaitFor("Make Guest0002 a cadre?");
                leader.Send(PopOk);
                leader.WaitFor("appCmd_SetPosition]: {\"status\":true");
                leader.WaitFor("Cadre");
            }
            JToken members = State()["Teams"].Single()["Members"];
            // Members is read as a map whose values are positions; sorted, they must be 1 and 3
            // once the new member is a cadre.
            Assert.Equal(new[] { 1, 3 }, members.Values().Select(m => (int)m).OrderBy(p => p));
        }

        [Fact]
        public void TheLeaderBuysATeamBuffForThreeDays()
        {
            const string Buff = "UIRoot/ArkUI_TeamBuff(Clone)/panel/_buyWindow/panel/";
            using (HostRun leader = Player("a"))
            {
                CreateTeam(leader, "Racers");
                leader.Send("click UIRoot/ArkUI_TeamMain(Clone)/OnClick_GoToTeamBuff");
                string page = leader.WaitFor("SD coins +");
                // The buy window's own buttons show only once it is open.
                Assert.DoesNotContain("OnClick_SelectDays", page);
                Assert.DoesNotContain("OnClick_Buy", page);
                // The buy window's root button is looked up in the page dump, since its exact path
                // is read from the output rather than written here.
                leader.Send("click " + Button(page, "_buyBtnRoot"));
                leader.WaitFor(Buff + "OnClick_Buy");
                leader.WaitFor("_buyWindow_Days: 1 days");
                leader.Send("click " + Buff + "OnClick_SelectDays");
                leader.WaitFor("== page SelectList ==");
                // The third entry of the select list, #3, is the three-day option, as the days
                // text then confirms.
                leader.Send("toggle UIRoot/ArkUI_SelectList(Clone)/panel/_pool_ListObj/Prefab(Clone)#3/_toggle");
                leader.WaitFor("_buyWindow_Days: 3 days");
                leader.Send("click " + Buff + "OnClick_Buy");
                leader.WaitFor("appCmd_BuyTeamBuff]: {\"status\":true");
                // Buying takes the balance from 500 to 440, a cost of 60 diamonds, and turns on
                // the 10% SD coin bonus.
                Assert.Contains("diamondText: 440", leader.WaitFor("_total_SDCoinUp: 10%"));
            }
            long expire = (long)State()["Teams"].Single()["Info"]["buy_buff"]["team_sd_coin"]["expire_time"];
            // Three days is 3 × 86400 = 259200 seconds; the range allows up to 300 seconds between
            // the purchase and this check.
            Assert.InRange(expire - DateTimeOffset.UtcNow.ToUnixTimeSeconds(), 3 * 86400 - 300, 3 * 86400);
        }

        [Fact]
        public void TheLeaderStartsATeamChallengeAndEndsIt()
        {
            const string Challenge = "UIRoot/ArkUI_TeamChallenge(Clone)/";
            using (HostRun leader = Player("a"))
            {
                CreateTeam(leader, "Racers");
                leader.Send("click UIRoot/ArkUI_TeamMain(Clone)/OnClick_GoToTeamChallenge");
                leader.WaitFor("== page TeamChallenge ==");
                foreach (string pick in new[] { "SelectCar", "SelectStage", "SelectDurationDays" })
                {
                    leader.Send("click " + Challenge + "OnClick_" + pick);
                    leader.WaitFor("== page SelectList ==");
                    // Each of the three select lists takes its second entry, #2; hiding the list
                    // is awaited so the next click reaches the challenge page.
                    leader.Send("toggle UIRoot/ArkUI_SelectList(Clone)/panel/_pool_ListObj/Prefab(Clone)#2/_toggle");
                    leader.WaitFor("[ArkUI][Hide]:SelectList");
                }
                // With evaluation on, a goal time popup closed without OK leaves no goal time.
                leader.Send("click " + Challenge + "panel/_setting_EvaluateSwitch");
                leader.Send("click " + Challenge + "OnClick_SetGoalTime");
                leader.WaitFor("UIRoot/PopMsg/commonMsgPopUI/panel/_input_SingleLine");
                leader.Send("click UIRoot/PopMsg/commonMsgPopUI/panel/_button_Close");
                leader.Send("click " + Challenge + "OnClick_StartChallenge");
                leader.WaitFor("Start the team challenge?");
                leader.Send(PopOk);
                Assert.Contains("_setting_Stage: Mountain pass", leader.WaitFor("Time left in the challenge"));
                // The second car entry is stored as "car02", and no rank_time is kept because the
                // goal-time popup was closed without OK.
                Assert.Equal("car02", (string)Team()["challenge"]["car"]);
                Assert.Null(Team()["challenge"]["rank_time"]);
                // While a challenge runs, the start button asks to end it instead.
                leader.Send("click " + Challenge + "OnClick_StartChallenge");
                leader.WaitFor("End the team challenge now?");
                leader.Send(PopOk);
                // After the start and the end the balance is 470, so the challenge cost 30
                // diamonds from 500.
                Assert.Contains("diamondText: 470", leader.WaitFor("No challenge is running."));
            }
            Assert.Null(State()["Teams"].Single()["Info"]["challenge"]);
        }

        /// <summary>
        /// The leader edits the logo: the first change is free and its image is saved; the second,
        /// charged change_logo_diamond, saves its own; going back to the first logo finds its image.
        /// </summary>
        [Fact]
        public void TheLeaderEditsTheTeamLogoAndItsImageIsSavedOnce()
        {
            const string Logo = "UIRoot/ArkUI_TeamLogo(Clone)/";
            using (HostRun leader = Player("a"))
            {
                CreateTeam(leader, "Racers");
                leader.Send("click UIRoot/ArkUI_TeamMain(Clone)/OnClick_GoToEditTeamLogo");
                leader.WaitFor("appCmd_GetLogoList]: {\"status\":true");
                // Three confirmed picks in turn: frame #2, then #3, then #2 again, the last
                // picking a logo whose image was already saved.
                foreach (string frame in new[] { "#2", "#3", "#2" })
                {
                    leader.Send("click " + Logo + "panel/GamePoolElementListObj/Prefab(Clone)" + frame + "/image");
                    leader.Send("click " + Logo + "OnCheckConfirm");
                    leader.WaitFor("commonMsgPopUI/panel/_btnR");
                    leader.Send(PopOk);
                    // Each confirm looks up the logo's image on the server; _button_Black then
                    // closes the popup and the logo page returns.
                    leader.WaitFor("appCmd_FindLogoImage]: {\"status\":true");
                    leader.Send("click UIRoot/PopMsg/commonMsgPopUI/panel/_button_Black");
                    leader.WaitFor("== page TeamLogo ==");
                }
                // After the three changes the balance stands at 400, down from 500 after founding.
                Assert.Contains("diamondText: 400", leader.WaitFor("diamondText"));
                // Only two saves succeed, one per distinct logo, because the third pick returns to
                // a logo that already has an image.
                Assert.Equal(2, leader.Output.Split('\n').Count(l => l.Contains("appCmd_SaveLogoImage]: {\"status\":true")));
                Assert.Contains("appCmd_FindLogoImage]: {\"status\":true,\"data\":\"iVBOR", leader.Output);
            }
            JObject state = State();
            JToken team = state["Teams"].Single()["Info"];
            // The final pick, #2, is stored as frame 1, with special at -1.
            Assert.Equal(1, (int)team["logo"]["frame"]);
            Assert.Equal(-1, (int)team["logo"]["special"]);
            Assert.Equal(1, (int)team["first_changed_logo"]);
            // The server keeps two images in total, one for each distinct logo.
            Assert.Equal(2, ((JObject)state["LogoImages"]).Count);
        }

        /// <summary>
        /// The leader buys member slots at buy_member_max's prices until the diamonds run short:
        /// then the not-enough-diamonds message shows over the open confirm and nothing is sent.
        /// </summary>
        [Fact]
        public void TheLeaderBuysMemberSlotsUntilTheDiamondsRunShort()
        {
            const string Members = "UIRoot/ArkUI_TeamMemberList(Clone)/";
            using (HostRun leader = Player("a"))
            {
                CreateTeam(leader, "Racers");
                leader.Send("click UIRoot/ArkUI_TeamMain(Clone)/OnClick_GoToMemberList");
                leader.WaitFor("== page TeamMemberList ==");
                // Each confirmed buy raises the limit by five: 20 to 25, then 25 to 30.
                foreach (string max in new[] { "25", "30" })
                {
                    leader.Send("click " + Members + "panel/_buyMemberMaxBtnRoot");
                    leader.WaitFor("Raise the member limit from");
                    leader.Send(PopOk);
                    leader.WaitFor("_memberCount: 1/" + max);
                }
                // Two buys take the balance from 500 to 200, 300 diamonds in all.
                Assert.Contains("diamondText: 200", leader.WaitFor("diamondText"));
                leader.Send("click " + Members + "panel/_buyMemberMaxBtnRoot");
                leader.WaitFor("from 30 to 35?");
                leader.Send(PopOk);
                // The third buy, 30 to 35, costs more than the 200 left, so the message appears
                // over the confirm instead of a request being sent.
                leader.WaitFor("SubMsg/panel/_contentText: You do not have enough diamonds.");
                // Counting request lines, which carry team_id, rather than replies shows that
                // exactly two buy requests left the program.
                Assert.Equal(2, leader.Output.Split('\n').Count(l => l.Contains("[appCmd_BuyMemberMax]: {\"team_id\"")));
            }
            JToken team = State()["Teams"].Single()["Info"];
            Assert.Equal(30, (int)team["member_max"]);
            // buy_times counts only the two buys that went through.
            Assert.Equal(2, (int)team["buy_member_max"]["buy_times"]);
        }

        /// <summary>
        /// With the evaluation switch on, a challenge is set with a goal time and a reward for the
        /// first place, paid from the team's SD coins; the next start reads them back.
        /// </summary>
        [Fact]
        public void TheLeaderSetsAChallengesGoalTimeAndReward()
        {
            const string Challenge = "UIRoot/ArkUI_TeamChallenge(Clone)/";
            const string Pop = "UIRoot/PopMsg/commonMsgPopUI/panel/";
            using (HostRun leader = Player("a"))
            {
                CreateTeam(leader, "Racers");
                leader.Send("click UIRoot/ArkUI_TeamMain(Clone)/OnClick_GoToTeamChallenge");
                leader.WaitFor("== page TeamChallenge ==");
                foreach (string pick in new[] { "SelectCar", "SelectStage", "SelectDurationDays", "SelectRewardRank" })
                {
                    if (pick == "SelectRewardRank")
                        leader.Send("click " + Challenge + "panel/_setting_EvaluateSwitch");
                    leader.Send("click " + Challenge + "OnClick_" + pick);
                    leader.WaitFor("== page SelectList ==");
                    leader.Send("toggle UIRoot/ArkUI_SelectList(Clone)/panel/_pool_ListObj/Prefab(Clone)#2/_toggle");
                    leader.WaitFor("[ArkUI][Hide]:SelectList");
                }
                // Each entry is a button name, the text to type and the text expected back; 150
                // seconds is shown as 2:30.
                foreach (string[] input in new[] { new[] { "SetGoalTime", "150", "_setting_GoalTime: 2:30" }, new[] { "SetReward", "1500", "_setting_Reward: 1500" } })
                {
                    leader.Send("click " + Challenge + "OnClick_" + input[0]);
                    leader.WaitFor(Pop + "_input_SingleLine");
                    leader.Send("type " + Pop + "_input_SingleLine " + input[1]);
                    leader.Send("click " + Pop + "_btnR_UI/_btnR");
                    leader.WaitFor(input[2]);
                }
                leader.Send("click " + Challenge + "OnClick_StartChallenge");
                leader.WaitFor("Start the team challenge?");
                leader.Send(PopOk);
                leader.WaitFor("appCmd_SetChallenge]: {\"status\":true");
            }
            // A second start of the same data folder reads the challenge back from the server.
            using (HostRun leader = Again("a"))
            {
                OpenTeamPage(leader, "TeamMain");
                leader.Send("click UIRoot/ArkUI_TeamMain(Clone)/OnClick_GoToTeamChallenge");
                string page = leader.WaitFor("_setting_Reward: 1500");
                Assert.Contains("_setting_GoalTime: 2:30", page);
                Assert.Contains("_setting_RewardRank: Top 1", page);
                // The team's 500 SD coins are shown next to the 1500 reward set above.
                Assert.Contains("_setting_TeamSDCoin: 500", page);
            }
            JToken challenge = State()["Teams"].Single()["Info"]["challenge"];
            // The saved challenge holds the typed values: rank_time 150 seconds, bonus 1500, and
            // bonus_rank 1 from the second reward-rank entry, shown as Top 1.
            Assert.Equal(150, (int)challenge["rank_time"]);
            Assert.Equal(1, (int)challenge["bonus_rank"]);
            Assert.Equal(1500, (int)challenge["bonus"]);
        }
    }
}

/*
 * Tests the driver profile page and the pages it opens: rename, region, title, time-attack
 * records, items and partners. Each test starts a new guest at the lobby through AtProfile and
 * sends clicks, toggles and typed text as commands. It judges the outcome by the screen lines and
 * server reply lines printed after each command. Where something is saved, the test reads the
 * account from the state file after the run is disposed. Rows repeated from one prefab are
 * addressed as Prefab(Clone), then Prefab(Clone)#2, #3 and so on.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Game.Tests
{
    /// <summary>The driver profile jobs, each run as a user runs the program.</summary>
    public class ProfileJobTests : DataFolderTest
    {
        const string Profile = "UIRoot/ArkUI_Profile(Clone)/panel/";
        const string Pop = "UIRoot/PopMsg/commonMsgPopUI/panel/";
        const string Items = "UIRoot/ArkUI_Item(Clone)/panel/";
        /// <summary>
        /// The lobby's driver info button leads back to the profile once a sub-page is closed; the
        /// title and item tests use it to see the profile redrawn.
        /// </summary>
        const string BackToProfile = "click UIRoot/ArkUI_Lobby(Clone)/panel/goToDriverInfoPageBtn_Button";
        /// <summary>A signed-in player at the lobby, whose profile page shows the driver.</summary>
        HostRun AtProfile()
        {
            HostRun run = HostRun.AtLobby(data);
            // The screen command moves WaitFor's mark, so waiting for the team line afterwards
            // confirms that the profile is drawn before any test begins.
            run.Send("screen");
            run.WaitFor(Profile + "_teamText: No team");
            return run;
        }

        /// <summary>The player's account as the server stand-in keeps it, read after the program has ended.</summary>
        [Fact]
        public void TheProfileShowsTheDriverAndItsMenuButtonOpensTheHomeMenu()
        {
            using (HostRun run = AtProfile())
            {
                // Output is everything printed since start, not just since the last command, so it
                // still holds the profile lines printed inside AtProfile.
                string profile = run.Output;
                Assert.Contains(Profile + "_nameText: Guest0001(Guest)", profile);
                Assert.Contains(Profile + "_titleText: Rookie", profile);
                Assert.Contains(Profile + "_carText: Car 01", profile);
                Assert.Contains(Profile + "_ghostScoreText: 0", profile);

                run.Send("click " + Profile + "_menuButton");
                string menu = run.WaitFor("== page HomeMenu ==");
                Assert.Contains("UIRoot/ArkUI_HomeMenu(Clone)/panel/_mailButton", menu);
            }
        }

        [Fact]
        public void TheRenameCardChangesTheDriverNameOnce()
        {
            using (HostRun run = AtProfile())
            {
                run.Send("click " + Profile + "_nameEditButton");
                // A new guest holds one rename card, so the second attempt below finds none.
                run.WaitFor(Pop + "_contentText: Rename cards held：1");
                run.Send("type " + Pop + "_input_SingleLine Speedy");
                run.Send("click " + Pop + "_btnR_UI/_btnR");
                run.WaitFor(Pop + "_contentText: The driver name was changed!");
                run.WaitFor(Profile + "_nameText: Speedy(Guest)");

                // Dismisses the success popup before reopening the rename dialog.
                run.Send("click " + Pop + "_btnR_UI/_btnR");
                run.Send("click " + Profile + "_nameEditButton");
                run.WaitFor(Pop + "_contentText: You have no rename card.");
            }
            JObject account = Account();
            Assert.Equal("Speedy", (string)account["Profile"]["raw_name"]);
            Assert.Equal(0, (int)account["ConsumeItems"]["Special_PlayerRename"]["count"]);
        }

        /// <summary>The client refuses a banned word and spends no card; its message follows the closed rename dialog.</summary>
        [Fact]
        public void ABannedNameSpendsNoCard()
        {
            using (HostRun run = AtProfile())
            {
                run.Send("click " + Profile + "_nameEditButton");
                run.WaitFor(Pop + "_contentText: Rename cards held：1");
                run.Send("type " + Pop + "_input_SingleLine admin");
                run.Send("click " + Pop + "_btnR_UI/_btnR");
                run.Send("click " + Pop + "_button_Close");
                run.WaitFor(Pop + "_contentText: The name contains a word that is not allowed.");
                // The whole output is searched, so no item-use request was sent during the run at
                // all.
                Assert.DoesNotContain("appCmd_UseConsumeItem", run.Output);
            }
            JObject account = Account();
            Assert.Equal("Guest0001", (string)account["Profile"]["raw_name"]);
            Assert.Equal(1, (int)account["ConsumeItems"]["Special_PlayerRename"]["count"]);
        }

        [Fact]
        public void APickedRegionIsTheDriversHomeRegion()
        {
            using (HostRun run = AtProfile())
            {
                const string List = "UIRoot/ArkUI_SelectList(Clone)/panel/_pool_ListObj/";
                run.Send("click " + Profile + "_locationButton");
                // Row #3 reads South; the wait makes sure the list is drawn before it is toggled,
                // and the location is saved as "3".
                run.WaitFor(List + "Prefab(Clone)#3/_text: South");
                run.Send("toggle " + List + "Prefab(Clone)#3/_toggle");
                run.WaitFor(Profile + "_locationText: South");
            }
            Assert.Equal("3", (string)Account()["Profile"]["location"]);
        }

        [Fact]
        public void AnOwnedTitleBecomesTheDisplayedTitle()
        {
            using (HostRun run = AtProfile())
            {
                const string Titles = "UIRoot/ArkUI_Title(Clone)/panel/";
                run.Send("click " + Profile + "_titleButton");
                // Waits for the last row the test checks, so row #2's line is already in the
                // returned text.
                string list = run.WaitFor(Titles + "_root/Prefab(Clone)#3/_titleTextDark: World racer");
                Assert.Contains(Titles + "_root/Prefab(Clone)#2/_titleText: Local hero", list);

                run.Send("click " + Titles + "_root/Prefab(Clone)#2/_button");
                // The server's reply to the title change is logged before the page is closed.
                run.WaitFor("[appCmd_SetTitle]: {\"status\":true");
                run.Send("click " + Titles + "_closeBtn");
                run.Send(BackToProfile);
                run.WaitFor(Profile + "_titleText: Local hero");
            }
            Assert.Equal("2", (string)Account()["Profile"]["titleCurrent"]);
        }

        [Fact]
        public void TheTimeAttackRecordsListEachStageWithTheBestTime()
        {
            using (HostRun run = AtProfile())
            {
                const string Grades = "UIRoot/ArkUI_TimingGrade(Clone)/panel/_contentRoot/";
                const string Filter = "UIRoot/ArkUI_TimingGrade(Clone)/panel/_filterUI/";
                run.Send("click " + Profile + "_timeButton");
                // Waits for row #5 so the earlier rows asserted below have all been printed.
                string grades = run.WaitFor(Grades + "Prefab(Clone)#5/_trackText: Mountain pass");
                Assert.Contains(Grades + "Prefab(Clone)/_levelText: Course 1", grades);
                Assert.Contains(Grades + "Prefab(Clone)#2/_gradeText: 1'23\"456", grades);
                Assert.Contains(Grades + "Prefab(Clone)#2/_carNameText: Car 01", grades);
                // Row #3 shows "---" as its car name, where row #2 names Car 01 beside its time.
                Assert.Contains(Grades + "Prefab(Clone)#3/_carNameText: ---", grades);
                Assert.Contains(Filter + "curFilterText: All cars", grades);

                // The filter shows one car's records, and all cars' again in one tap.
                run.Send("click " + Filter + "chooseFilterBtn");
                // Row #3 of the filter list picks a single car, after which row #2's car becomes
                // Car 02.
                run.Send("toggle " + Filter + "RootPanel/ContentListPanel/Prefab(Clone)#3");
                run.WaitFor(Grades + "Prefab(Clone)#2/_carNameText: Car 02");
                run.Send("click " + Filter + "chooseFilterBtn");
                run.WaitFor(Filter + "RootPanel/ContentListPanel/Prefab(Clone)/_text: All cars");
                // The list's first row, All cars, restores the full records, with row #2's time
                // 1'23"456 unchanged.
                run.Send("toggle " + Filter + "RootPanel/ContentListPanel/Prefab(Clone)");
                string all = run.WaitFor(Grades + "Prefab(Clone)#2/_carNameText: Car 01");
                Assert.Contains(Grades + "Prefab(Clone)#2/_gradeText: 1'23\"456", all);
                Assert.Contains(Filter + "curFilterText: All cars", all);
            }
        }

        [Fact]
        public void ABoostOnAutomaticUseShowsAmongTheActiveBoosts()
        {
            using (HostRun run = AtProfile())
            {
                run.Send("click " + Profile + "_itemButton");
                run.WaitFor(Items + "_root/Prefab(Clone)/_nameText: SD coin boost");
                run.Send("click " + Items + "_root/Prefab(Clone)/_button");
                run.WaitFor(Pop + "_contentText: Earn 50% more SD coins in races.");
                run.Send("click " + Pop + "_btnR_UI/_btnR");
                run.WaitFor("[appCmd_SetConsumeItem]: {\"status\":true");
                run.Send("click " + Items + "_closeBtn");
                run.Send(BackToProfile);
                run.WaitFor(Profile + "_buffButton");
                run.Send("click " + Profile + "_buffButton");
                // 150% is the base 100% plus the boost's 50%.
                string boosts = run.WaitFor("_percentEffectText: SD coins <color=#FFEE86>150</color>%");
                Assert.Contains("_percentDetailText: Item 150%", boosts);
            }
            // Setting a boost to automatic use marks it with auto_use 1 instead of spending it.
            Assert.Equal(1, (int)Account()["ConsumeItems"]["Buff_SdCoin_01"]["auto_use"]);
        }

        [Fact]
        public void TheCarLevelCardRaisesAPickedCarToLevel30()
        {
            using (HostRun run = AtProfile())
            {
                const string Cars = "UIRoot/ArkUI_CarSelect(Clone)/panel/_root/";
                run.Send("click " + Profile + "_itemButton");
                run.WaitFor(Items + "_root/Prefab(Clone)#3/_nameText: Car level 30 card");
                run.Send("click " + Items + "_root/Prefab(Clone)#3/_button");
                run.WaitFor(Pop + "_contentText: Raises one car to level 30.");
                run.Send("click " + Pop + "_btnR_UI/_btnR");
                run.WaitFor("_nameText: Car 01");
                // The first row of the car list is Car 01, the car the dialog then names.
                run.Send("click " + Cars + "Prefab(Clone)");
                run.WaitFor(Pop + "_contentText: Raise Car 01 to level 30?");
                run.Send("click " + Pop + "_btnR_UI/_btnR");
                run.WaitFor(Pop + "_contentText: The item was used!");
                run.Send("click " + Pop + "_btnR_UI/_btnR");
                // Once the card is used, row #3 of the redrawn item list holds the next item.
                string items = run.WaitFor(Items + "_root/Prefab(Clone)#3/_nameText: Partner top level card");
                // Only the text after the last Item page header is searched, so the card's earlier
                // listing in the same output does not count.
                Assert.DoesNotContain("Car level 30 card", items.Substring(items.LastIndexOf("== page Item ==")));
            }
            JObject account = Account();
            // Only car01 is looked up; the card and its count of 0 show it was spent on that car.
            Assert.Equal(30, (int)account["Cars"].First(c => (string)c["ModelName"] == "car01")["Level"]);
            Assert.Equal(0, (int)account["ConsumeItems"]["Special_CarLevel_30"]["count"]);
        }

        [Fact]
        public void ThePartnersShowTheOwnedOneAndHowToGetTheOthers()
        {
            using (HostRun run = AtProfile())
            {
                const string Partners = "UIRoot/ArkUI_Partner(Clone)/panel/_partnerUIRoot/";
                run.Send("click " + Profile + "_partnerButton");
                // Row #3 is the last row the test checks, so rows one and two are already printed;
                // the first shows its name in the light text field and the second in the dark one.
                string partners = run.WaitFor(Partners + "Prefab(Clone)#3/_getConditionTip: Win 10 global races.");
                Assert.Contains(Partners + "Prefab(Clone)/_nameTextLight: Mika", partners);
                Assert.Contains(Partners + "Prefab(Clone)/_effectText: Boost+1%", partners);
                Assert.Contains(Partners + "Prefab(Clone)#2/_nameTextDark: Ren", partners);
            }
        }
    }
}

/*
 * Tests the garage in two ways: by driving the client through a HostRun with text commands
 * (toggle, click, type) and waiting for lines in its output, then reading the saved account as
 * JSON, and by calling the server's garage and car services directly on a new Server with one new
 * account. The client tests run in order: reach a page, act, wait for a confirmation, then check
 * the account once the run is disposed. AtGarage adds a step between two runs: it edits the
 * account in the server's state file, so the second run starts from data the client never made.
 * The direct tests check the reply's error code and the account's fields for each input.
 */
using System;
using System.IO;
using System.Linq;
using GameServer;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The garage jobs (quick-start shortcut, race-car line-up, custom outfit slots), each run as a
    /// user runs the program, and the server rules they rest on.
    /// </summary>
    public class GarageJobTests : DataFolderTest
    {
        /// <summary>
        /// UI object paths that the commands address; each one ends in a slash so that a child's
        /// name can be appended.
        /// </summary>
        const string Setting = "UIRoot/ArkUI_GameSetting(Clone)/panel/";
        const string Shortcut = Setting + "_shortcutSetting/";
        const string RaceCars = Setting + "_raceCarSetting/_carRoot/";
        const string CarSelect = "UIRoot/ArkUI_CarSelect(Clone)/panel/_root/";
        const string OutfitList = "UIRoot/ArkUI_CarOutfitList(Clone)/panel/";
        /// <summary>
        /// Disposes the run before reading the account, so the read sees what that run left saved;
        /// the run can't be used after this call.
        /// </summary>
        JObject Account(HostRun run)
        {
            run.Dispose();
            return Account();
        }

        /// <summary>A signed-in player opens the lobby's game setting tab, which shows the race cars.</summary>
        HostRun AtGameSetting()
        {
            HostRun run = HostRun.AtLobby(data);
            // Opens the game setting tab; the wait on the first race slot's change button shows
            // that the race cars are listed before any later click.
            run.Send("toggle UIRoot/ArkUI_Lobby(Clone)/panel/goToSDHelperPageToggle_Toggle");
            run.WaitFor(RaceCars + "Prefab(Clone)/_frame/_changeButton");
            return run;
        }

        [Fact]
        public void APlayerSetsTheQuickStartCarAndGearAndSavesThem()
        {
            HostRun run = AtGameSetting();
            run.Send("toggle " + Setting + "_shortcutToggle");
            run.WaitFor(Shortcut + "_carSelectButton");
            run.Send("click " + Shortcut + "_carSelectButton");
            run.WaitFor(Shortcut + "_currentCar/_selectCarButton");
            run.Send("click " + Shortcut + "_currentCar/_selectCarButton");
            // Prefab(Clone)#3 is the third car in the list; waiting for its name makes sure the
            // list is filled and that the click picks Car 03.
            run.WaitFor(CarSelect + "Prefab(Clone)#3/_nameText: Car 03");
            run.Send("click " + CarSelect + "Prefab(Clone)#3");
            run.WaitFor(Shortcut + "_currentCar/_carNameText: Car 03");
            run.Send("click " + Shortcut + "_gearSelectButton");
            run.WaitFor(Shortcut + "_atmt/_mtButton");
            // Picks the manual gear; the assertions below show this gives GearType 34 and
            // UseGearType false.
            run.Send("click " + Shortcut + "_atmt/_mtButton");
            run.Send("click " + Setting + "_saveButton");
            run.WaitFor("The settings were saved.");

            // Choosing Car 03 saves DefaultCar car03 and CarSelect false; the gear choice sets the
            // two gear fields.
            JObject shortcut = (JObject)Account(run)["Profile"]["ShortCut"];
            Assert.False((bool)shortcut["CarSelect"]);
            Assert.Equal("car03", (string)shortcut["DefaultCar"]);
            Assert.False((bool)shortcut["UseGearType"]);
            Assert.Equal(34, (int)shortcut["GearType"]);
        }

        /// <summary>The first race slot's change button, then the third car of the car list.</summary>
        static void PutTheThirdListedCarFirst(HostRun run, string carName)
        {
            run.Send("click " + RaceCars + "Prefab(Clone)/_frame/_changeButton");
            // The expected name is passed in because the third listed car differs from call to
            // call: Car 03 before the first save and Car 01 after it.
            run.WaitFor(CarSelect + "Prefab(Clone)#3/_nameText: " + carName);
            run.Send("click " + CarSelect + "Prefab(Clone)#3");
            run.WaitFor(RaceCars + "Prefab(Clone)/_nameText: " + carName);
        }

        [Fact]
        public void APlayerPutsAnotherCarFirstInTheRaceLineUp()
        {
            HostRun run = AtGameSetting();
            PutTheThirdListedCarFirst(run, "Car 03");
            run.Send("click " + Setting + "_saveButton");
            run.WaitFor("The changes were saved.");

            // A later edit that the player discards leaves the saved line-up as the race cars: the
            // quick-start page, with no default car, names the first of them.
            run.Send("click UIRoot/PopMsg/commonMsgPopUI/panel/_button_Black");
            // An edit that is not saved; leaving the tab below raises the save prompt.
            PutTheThirdListedCarFirst(run, "Car 01");
            run.Send("toggle " + Setting + "_shortcutToggle");
            run.WaitFor("Your race-car line-up is not saved. Save it?");
            // The left button declines to save, and the line-up goes back to the saved one, with
            // Car 03 first.
            run.Send("click UIRoot/PopMsg/commonMsgPopUI/panel/_btnL_UI/_btnL");
            run.WaitFor(RaceCars + "Prefab(Clone)/_nameText: Car 03");
            run.Send("toggle " + Setting + "_shortcutToggle");
            run.WaitFor(Shortcut + "_carSelectButton");
            run.Send("click " + Shortcut + "_carSelectButton");
            // WaitFor returns the matching output, which must name Car 03, the first saved race
            // car, since no default car was set.
            Assert.Contains(Shortcut + "_currentCar/_carNameText: Car 03", run.WaitFor(Shortcut + "_currentCar/_carNameText"));

            // The saved line-up is the new account's car01, car02 with its first slot replaced:
            // car03, car02.
            Assert.Equal(new[] { "car03", "car02" }, Account(run)["Profile"]["RaceListCar"].Select(c => (string)c));
        }

        /// <summary>
        /// A player whose account an earlier visit changed (in the server's state file) signs in
        /// again and opens the garage from the driver menu, which lists the cars.
        /// </summary>
        HostRun AtGarage(Action<JObject> earlierVisit)
        {
            // A first run signs in and ends, so the state file holds the account before it is
            // edited.
            HostRun.AtLobby(data).Dispose();
            JObject state = JObject.Parse(File.ReadAllText(StateFile));
            // The earlier visit changes the first account in the file while no run is going; the
            // next HostRun starts from the edited file.
            earlierVisit((JObject)state["Accounts"][0]);
            File.WriteAllText(StateFile, state.ToString());

            var run = new HostRun(data);
            run.WaitFor("enterLobbyBtn");
            run.Send("click UIRoot/ArkUI_LoginMenu(Clone)/panel/enterLobbyBtn");
            run.WaitFor("UIRoot/ArkUI_Profile(Clone)/panel/_menuButton");
            run.Send("click UIRoot/ArkUI_Profile(Clone)/panel/_menuButton");
            // Waits for the driver menu's garage button before clicking it; the caller then waits
            // for the car list.
            run.WaitFor("_garageButton");
            run.Send("click UIRoot/ArkUI_HomeMenu(Clone)/panel/_garageButton");
            return run;
        }

        [Fact]
        public void APlayerPutsACustomOutfitSlotOnTheCarAndOpensItInTheEditor()
        {
            // An earlier visit left parts in the second custom slot of car03.
            HostRun run = AtGarage(account => account["Cars"].Single(c => (string)c["ModelName"] == "car03")["OutfitList"][1]["Paint"] = "car03_paint02");
            run.WaitFor(CarSelect + "Prefab(Clone)#3/_nameText: Car 03");
            run.Send("click " + CarSelect + "Prefab(Clone)#3");
            // outfitBtns_1 is the second custom slot, index 1 of OutfitList, which the earlier
            // visit filled.
            run.WaitFor(OutfitList + "outfitBtns_1_Toggle");
            run.Send("toggle " + OutfitList + "outfitBtns_1_Toggle");
            run.WaitFor(OutfitList + "setToCurrentBtn");
            run.Send("click " + OutfitList + "setToCurrentBtn");
            // The server's reply to the use-slot command is logged; status true means the slot was
            // put on the car.
            run.WaitFor("[appCmd_UseCustomOutfit]: {\"status\":true");
            run.Send("click " + OutfitList + "selectBtn");
            // The editor opens on the paint page, because the slot holds a paint.
            run.WaitFor("UIRoot/ArkUI_CarModify(Clone)/panel/outwardScrollRect/paintToggle_Toggle [on]");
            run.Send("click UIRoot/ArkUI_CarModify(Clone)/panel/closeBtn");
            run.WaitFor("== page CarOutfitList ==");

            JObject car = (JObject)Account(run)["Cars"].Single(c => (string)c["ModelName"] == "car03");
            // Putting the slot on copied its paint into the car's current outfit.
            Assert.Equal("car03_paint02", (string)car["OutfitCurrent"]["Paint"]);
        }

        [Fact]
        public void APlayerFitsAnOwnedPartInACustomSlotAndPutsTheSlotOnTheCar()
        {
            const string Paints = "UIRoot/ArkUI_CarPaintStore(Clone)/panel/";
            // An earlier visit to the store bought a paint for car01.
            HostRun run = AtGarage(account => ((JArray)account["Inventory"]).Add(new JObject { ["id"] = "car01_paint02", ["type"] = 10, ["owner"] = "car01" }));
            run.WaitFor(CarSelect + "Prefab(Clone)/_nameText: Car 01");
            run.Send("click " + CarSelect + "Prefab(Clone)");
            run.WaitFor(OutfitList + "outfitBtns_1_Toggle");
            run.Send("toggle " + OutfitList + "outfitBtns_1_Toggle");
            run.WaitFor(OutfitList + "selectBtn");
            run.Send("click " + OutfitList + "selectBtn");
            run.WaitFor(Paints + "itemUIList/itemRoot/Prefab(Clone)/nameText: Racing red");
            // Back from another part page, the paints listed already are shown again at once.
            run.Send("toggle UIRoot/ArkUI_CarModify(Clone)/panel/outwardScrollRect/patternToggle_Toggle");
            run.WaitFor("== page CarPatternStore ==");
            run.Send("toggle UIRoot/ArkUI_CarModify(Clone)/panel/outwardScrollRect/paintToggle_Toggle");
            // Coming back from the pattern page shows the paints at once, without listing them
            // again.
            run.WaitFor(Paints + "itemUIList/itemRoot/Prefab(Clone)/nameText: Racing red");
            run.Send("toggle " + Paints + "itemUIList/itemRoot/Prefab(Clone)/toggle");
            run.WaitFor(Paints + "ViewName: Racing red");
            run.Send("click " + Paints + "confirmInfoUI/isOwnItem/equipConfirmBtn");
            // Closing the editor is what sends the slot to the server as appCmd_SetCustomOutfit.
            run.Send("click UIRoot/ArkUI_CarModify(Clone)/panel/closeBtn");
            run.WaitFor("[appCmd_SetCustomOutfit]: {\"status\":true");
            run.Send("toggle " + OutfitList + "outfitBtns_1_Toggle");
            run.WaitFor(OutfitList + "setToCurrentBtn");
            run.Send("click " + OutfitList + "setToCurrentBtn");
            run.WaitFor("[appCmd_UseCustomOutfit]: {\"status\":true");
            // Checks that no coroutine failed to start on the way through these pages.
            Assert.DoesNotContain("Coroutine couldn't be started", run.Output);

            JObject car = (JObject)Account(run)["Cars"].Single(c => (string)c["ModelName"] == "car01");
            // The paint is saved both in the second custom slot and in the current outfit that the
            // slot was put on.
            Assert.Equal("car01_paint02", (string)car["OutfitList"][1]["Paint"]);
            Assert.Equal("car01_paint02", (string)car["OutfitCurrent"]["Paint"]);
        }

        /// <summary>A server stand-in with one new account (cars car01..car03, line-up car01, car02).</summary>
        static (Server, Account) NewAccount()
        {
            var server = new Server();
            Account account = server.State.Create("device", 0, null, null, server.Settings);
            return (server, account);
        }

        [Theory]
        [InlineData(new[] { "car02", "car03", "car01" }, null)]
        [InlineData(new[] { "car01", "car01" }, "1020422")]
        [InlineData(new string[0], "1020422")]
        [InlineData(new[] { "car01", "car09" }, "1020411")]
        public void TheRaceLineUpHoldsOwnedCarsEachOnce(string[] cars, string error)
        {
            var (server, account) = NewAccount();
            // Calls the command handler directly, with the account as the caller.
            JObject reply = new PlayerGarageService(server).Handle(account, "appCmd_SetRaceList", new JObject { ["car_list"] = new JArray(cars) });

            Assert.Equal(error, (string)reply["error"]?["code"]);
            // A refused line-up leaves the new account's car01, car02; for example, car01 twice or
            // an empty list gives 1020422, and the unowned car09 gives 1020411.
            Assert.Equal(error == null ? cars : new[] { "car01", "car02" }, account.Profile["RaceListCar"].Select(c => (string)c));
        }

        [Theory]
        [InlineData("car02", null)]
        [InlineData("", null)]
        [InlineData("car09", "1020511")]
        public void TheQuickStartCarIsOneThePlayerOwns(string defaultCar, string error)
        {
            var (server, account) = NewAccount();
            var request = new JObject
            {
                ["enable"] = true, ["tuning"] = false, ["mode"] = 0, ["car_select"] = false, ["default_car"] = defaultCar,
                ["gear_type"] = 0, ["camera"] = 0, ["graphics"] = false, ["drive_assist"] = true, ["use_gear_type"] = true,
                ["first_person_hud_style_idx"] = 1, ["take_photo"] = false, ["show_player_photo_front"] = true, ["show_player_photo_back"] = false,
            };
            // An empty default car is accepted like an owned one; car09, which the account doesn't
            // own, gives 1020511.
            JObject reply = new PlayerGarageService(server).Handle(account, "appCmd_SetShortcut", request);

            Assert.Equal(error, (string)reply["error"]?["code"]);
            // Enable is saved only when the request is accepted, so it stays false on an error.
            Assert.Equal(error == null, (bool)account.Profile["ShortCut"]["Enable"]);
        }

        [Theory]
        [InlineData("car03", 1, null)]
        [InlineData("car01", 1, "1090413")]
        [InlineData("car03", 3, "1090412")]
        public void ACustomSlotTakesOnlyPartsThePlayerHasForThatCar(string partOwner, int slot, string error)
        {
            var (server, account) = NewAccount();
            // A part of type 22, which lands in the Wheel field, owned by car03 or by car01.
            account.Inventory.Add(new JObject { ["id"] = "wheel07", ["type"] = 22, ["owner"] = partOwner });
            JObject reply = new CarService(server).Handle(account, "appCmd_SetCustomOutfit",
                new JObject { ["outfit_id"] = slot, ["model_name"] = "car03", ["outfit_list"] = new JArray("wheel07") });

            Assert.Equal(error, (string)reply["error"]?["code"]);
            JObject car = account.Cars.Single(c => (string)c["ModelName"] == "car03");
            // Slot 1 is index 1 of OutfitList; a part owned by another car (1090413) or slot 3
            // (1090412) leaves that slot's Wheel empty.
            Assert.Equal(error == null ? "wheel07" : "", (string)car["OutfitList"][1]["Wheel"]);
            // Filling a slot never changes the current outfit, even on success.
            Assert.Equal("", (string)car["OutfitCurrent"]["Wheel"]);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void RemovingPartsEmptiesOnlyTheNamedSlotOrTheCurrentOutfit(bool customSlot)
        {
            var (server, account) = NewAccount();
            JObject car = account.Cars.Single(c => (string)c["ModelName"] == "car01");
            car["OutfitCurrent"]["Wing"] = "wing01";
            car["OutfitList"][2]["Wing"] = "wing01";
            // Type 24 is the Wing part; the request names car01 and may add a custom slot.
            var request = new JObject { ["model_name"] = "car01", ["type_list"] = new JArray(24) };
            if (customSlot)
                request["custom_id"] = 2;

            Assert.True((bool)new CarService(server).Handle(account, "appCmd_RemoveOutfit", request)["status"]);
            // With custom_id 2 only OutfitList[2] loses its wing; without it only the current
            // outfit does.
            Assert.Equal(customSlot ? "wing01" : "", (string)car["OutfitCurrent"]["Wing"]);
            Assert.Equal(customSlot ? "" : "wing01", (string)car["OutfitList"][2]["Wing"]);
        }
    }
}

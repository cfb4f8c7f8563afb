/*
 * Runs each store purchase end to end. The program starts signed in at the lobby, the store tab is
 * opened, and clicks and toggles go through the same popups a player sees. Results are then
 * checked in the account the server saved, mostly read through Account() after the run is
 * disposed. Tests that need other starting balances or direct server access start their own
 * GameServer.Server from loaded or edited settings and point the program at it with --no-server
 * and its port. Shared helpers hold the navigation, so each test begins at the store hub, the car
 * store, Car 05 or the exchange entry.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Game.Tests
{
    /// <summary>The store jobs, each run as a user runs the program.</summary>
    public class StoreJobTests : DataFolderTest
    {
        /// <summary>
        /// Path prefixes of the store hub and the car store panels; child names are appended to
        /// form click targets and awaited texts.
        /// </summary>
        const string Entry = "UIRoot/ArkUI_StoreEntry(Clone)/panel/";
        const string CarStore = "UIRoot/ArkUI_CarStoreNew(Clone)/panel/";
        /// <summary>A signed-in player opens the store tab and waits for its banner.</summary>
        HostRun AtStore(params string[] options)
        {
            // The options pass straight to AtLobby, which is how AtStoreOfOwnServer points the
            // program at its own server.
            HostRun run = HostRun.AtLobby(data, options);
            run.Send("toggle UIRoot/ArkUI_Lobby(Clone)/panel/goToStorePageToggle_Toggle");
            // Waiting for the banner's link button means the hub has loaded before the caller's
            // first click; the caller owns the returned run and disposes it.
            run.WaitFor(Entry + "activityRoot/Prefab(Clone)/linkBtn");
            return run;
        }

        /// <summary>From the store hub through the car shop button to the car store.</summary>
        static void OpenCarStore(HostRun run)
        {
            run.Send("click " + Entry + "CarBtn_ButtonRemind_Button");
            run.WaitFor("== page StoreNew ==");
            run.Send("click UIRoot/ArkUI_StoreNew(Clone)/panel/buyCarBtn_ButtonRemind_Button");
            // The car store opens on Car 04, so its name in the info panel marks the store as
            // ready.
            run.WaitFor(CarStore + "curCarInfoUI/NameText: Car 04");
        }

        /// <summary>The player's account as the server stand-in saved it (read after the program has quit).</summary>
        [Fact]
        public void TheStoreHubLeadsToTheCarShopsAndItsBannerToTheCarOnSale()
        {
            using (HostRun run = AtStore())
            {
                // The car-shop button leads to StoreNew, which must list the paint-shop button;
                // its back button returns to the hub.
                run.Send("click " + Entry + "CarBtn_ButtonRemind_Button");
                string shops = run.WaitFor("== page StoreNew ==");
                Assert.Contains("buyCarOutwardBtn_ButtonRemind_Button", shops);

                run.Send("click UIRoot/ArkUI_StoreNew(Clone)/panel/PageTitleUI/BackBtn");
                run.WaitFor("== page StoreEntry ==");
                // The banner opens the car store straight at Car 04, the car on sale.
                run.Send("click " + Entry + "activityRoot/Prefab(Clone)/linkBtn");
                run.WaitFor(CarStore + "curCarInfoUI/NameText: Car 04");
            }
        }

        [Fact]
        public void APlayerBuysACarInItsSecondPaintWithSDCoins()
        {
            using (HostRun run = AtStore())
            {
                OpenCarStore(run);
                // The #2 suffix picks Car 04's second paint; in the payment choice the left button
                // pays in SD coins.
                run.Send("click " + CarStore + "curCarPaintListUI/paintRoot/Prefab(Clone)#2/button");
                run.Send("click " + CarStore + "confirmInfoUI/buyConfirmBtn");
                run.WaitFor("Choose how to pay");
                run.Send("click " + CarStore + "confirmInfoUI/MsgPopUIHandler/panel/_btnL");
                // Paying 8000 leaves 2500 in the lobby, which fits a start of 10500, the same
                // start that leaves 6500 after five boosts for 4000.
                run.WaitFor("Pay 8000 SD coins?");
                run.Send("click UIRoot/PopMsg/commonMsgPopUI/panel/_btnR_UI/_btnR");
                run.WaitFor("Purchase completed!");
                run.WaitFor("coinText: 2500");
            }

            JObject account = Account();
            // The saved car must wear the second paint, and the saved balance must match what the
            // lobby showed.
            JObject car = (JObject)account["Cars"].Single(c => (string)c["ModelName"] == "car04");
            Assert.Equal("car04_paint02", (string)car["OutfitCurrent"]["Paint"]);
            Assert.Equal(2500, (int)account["Profile"]["sdCoin"]);
        }

        /// <summary>
        /// Car 05 (one paint) looked at after Car 04 (two) lists only its own paint and is bought in
        /// it; the server takes no paint that a car is not sold in.
        /// </summary>
        [Fact]
        public void ACarIsBoughtOnlyInAPaintItIsSoldIn()
        {
            // Uses a server the test starts itself with unchanged settings, because the check
            // below calls that server's store service directly with its account.
            AtStoreOfOwnServer(GameServer.ServerSettings.Load(), (run, server) =>
            {
                ShowCarFive(run);
                // Car 05 has one paint, so this second-slot click, left over from Car 04's list,
                // must not change what is bought; the right payment button pays 200 diamonds.
                run.Send("click " + CarStore + "curCarPaintListUI/paintRoot/Prefab(Clone)#2/button");
                run.Send("click " + CarStore + "confirmInfoUI/buyConfirmBtn");
                run.WaitFor("Choose how to pay");
                run.Send("click " + CarStore + "confirmInfoUI/MsgPopUIHandler/panel/_btnR");
                run.WaitFor("Pay 200 diamonds?");
                run.Send("click UIRoot/PopMsg/commonMsgPopUI/panel/_btnR_UI/_btnR");
                run.WaitFor("Purchase completed!");
                // Locking State keeps this direct call from interleaving with any other code that
                // locks the same object while the server is still up.
                lock (server.State)
                {
                    GameServer.Account account = server.State.Accounts.Single();
                    // Asks for Car 04 in Car 05's paint: the reply must carry error code 1060501,
                    // Car 05 must still wear car05_paint01, and no Car 04 may have been added.
                    JObject reply = new GameServer.ItemStoreService(server).Handle(account, "appCmd_BuyItem",
                        JObject.Parse("{item_list:[{id:'P_car04',paint:'car05_paint01'}]}"));
                    Assert.Equal("1060501", (string)reply["error"]["code"]);
                    Assert.Equal("car05_paint01", (string)account.Cars.Single(c => (string)c["ModelName"] == "car05")["OutfitCurrent"]["Paint"]);
                    Assert.DoesNotContain(account.Cars, c => (string)c["ModelName"] == "car04");
                }
            });
        }

        /// <summary>Buys the part in a row of a part panel with SD coins and fits it on the car at once, or not.</summary>
        static void BuyPart(HostRun run, string panel, string row, string name, bool fit)
        {
            // The row's toggle selects the part, and its name in ViewName confirms the selection
            // before the buy button is clicked.
            run.Send("toggle " + panel + "itemUIList/itemRoot/" + row + "/toggle");
            run.WaitFor(panel + "ViewName: " + name);
            run.Send("click " + panel + "confirmInfoUI/buyConfirmBtn");
            run.WaitFor("Buy " + name + "?");
            run.Send("click UIRoot/PopMsg/commonMsgPopUI/panel/_btnR_UI/_btnR");
            run.WaitFor("Fit " + name + " on the car now?");
            // The right button fits the part now; the left one keeps it unfitted in the inventory.
            run.Send("click UIRoot/PopMsg/commonMsgPopUI/panel/" + (fit ? "_btnR_UI/_btnR" : "_btnL_UI/_btnL"));
            // Only a fit sends SetCurrentOutfit, and waiting for its successful reply keeps the
            // next step from starting before the server has it.
            if (fit)
                run.WaitFor("[appCmd_SetCurrentOutfit]: {\"status\":true");
        }

        [Fact]
        public void APlayerBuysPartsForTwoCarsAndFitsThem()
        {
            // Paths of the paint panel in the outward store and the wheel panel in the outfit
            // store.
            const string Outward = "UIRoot/ArkUI_CarOutwardStoreNew(Clone)/";
            const string Paints = Outward + "panel/CarPaintStoreUIHandler/";
            const string Outfit = "UIRoot/ArkUI_CarOutfitStoreNew(Clone)/";
            const string Wheels = Outfit + "panel/CarWheelStoreUIHandler/";
            using (HostRun run = AtStore())
            {
                run.Send("click " + Entry + "CarBtn_ButtonRemind_Button");
                run.WaitFor("== page StoreNew ==");
                run.Send("click UIRoot/ArkUI_StoreNew(Clone)/panel/buyCarOutwardBtn_ButtonRemind_Button");
                run.WaitFor(Paints + "itemUIList/itemRoot/Prefab(Clone)/nameText: Racing red");
                // Gold leaf costs more SD coins than the player has: the store says so and sends nothing.
                run.Send("toggle " + Paints + "itemUIList/itemRoot/Prefab(Clone)#2/toggle");
                run.WaitFor(Paints + "ViewName: Gold leaf");
                run.Send("click " + Paints + "confirmInfoUI/buyConfirmBtn");
                run.WaitFor("Not enough SD coins.");
                // The block button closes the refusal popup so that the next purchase can start.
                run.Send("click UIRoot/PopMsg/commonMsgPopUI/panel/_blockBtn");
                BuyPart(run, Paints, "Prefab(Clone)", "Racing red", true);

                // The filter list switches the paint panel to Car 02, whose first paint is Lime
                // green; it is bought but not fitted.
                run.Send("click " + Outward + "FilterselectCarUI/chooseFilterBtn");
                run.WaitFor("ContentListPanel/Prefab(Clone)#2/_text: Lv1 Car 02");
                run.Send("toggle " + Outward + "FilterselectCarUI/ContentListPanel/Prefab(Clone)#2");
                run.WaitFor(Paints + "itemUIList/itemRoot/Prefab(Clone)/nameText: Lime green");
                BuyPart(run, Paints, "Prefab(Clone)", "Lime green", false);
                run.Send("click " + Outward + "panel/closeBtn");
                run.WaitFor("== page StoreNew ==");

                // The parts store opens on the car picked last; the wheels are for car01.
                run.Send("click UIRoot/ArkUI_StoreNew(Clone)/panel/buyCarOutfitBtn_ButtonRemind_Button");
                run.WaitFor(Outfit + "FilterselectCarUI/curFilterText: Style : Car 02");
                run.Send("click " + Outfit + "FilterselectCarUI/chooseFilterBtn");
                run.WaitFor("ContentListPanel/Prefab(Clone)/_text: Lv1 Car 01");
                run.Send("toggle " + Outfit + "FilterselectCarUI/ContentListPanel/Prefab(Clone)");
                run.WaitFor(Wheels + "itemUIList/itemRoot/Prefab(Clone)/nameText: Five-spoke wheels");
                BuyPart(run, Wheels, "Prefab(Clone)", "Five-spoke wheels", true);
                run.Send("click " + Outfit + "panel/closeBtn");
                run.WaitFor("== page StoreNew ==");

                // No purchase request for car01_paint03 may appear in the output, which pins down
                // that the refused paint was never sent.
                Assert.DoesNotContain("[appCmd_BuyItem]: {\"item_list\":[{\"id\":\"car01_paint03\"", run.Output);
            }

            // Car 01 must wear car01_paint02 and wheel01, Lime green must sit in the inventory
            // owned by car02, and the three parts must together cost 4000, leaving 6500.
            JObject account = Account();
            JObject car = (JObject)account["Cars"].Single(c => (string)c["ModelName"] == "car01");
            Assert.Equal("car01_paint02", (string)car["OutfitCurrent"]["Paint"]);
            Assert.Equal("wheel01", (string)car["OutfitCurrent"]["Wheel"]);
            Assert.Contains(account["Inventory"], i => (string)i["id"] == "car02_paint02" && (string)i["owner"] == "car02");
            Assert.Equal(6500, (int)account["Profile"]["sdCoin"]);
        }

        [Fact]
        public void APlayerBuysPhotoFramesAndPutsOneOnAgainLater()
        {
            const string Frames = "UIRoot/ArkUI_SpecialStore(Clone)/panel/HeadBoxStoreUIHandler/";
            using (HostRun run = AtStore())
            {
                run.Send("click " + Entry + "SpecialBtn_ButtonRemind_Button");
                run.WaitFor("itemRoot/Prefab(Clone)/nameText: Gold frame");
                run.Send("toggle " + Frames + "productUIList/itemRoot/Prefab(Clone)/toggle");
                run.WaitFor(Frames + "buyConfirmUI/buyConfirmBtn");
                run.Send("click " + Frames + "buyConfirmUI/buyConfirmBtn");
                run.WaitFor("Buy Gold frame?");
                run.Send("click UIRoot/PopMsg/commonMsgPopUI/panel/_btnR_UI/_btnR");
                // Putting the Gold frame on at once sends ChangeItem, and its successful reply is
                // awaited.
                run.WaitFor("Put on Gold frame now?");
                run.Send("click UIRoot/PopMsg/commonMsgPopUI/panel/_btnR_UI/_btnR");
                run.WaitFor("[appCmd_ChangeItem]: {\"status\":true");

                // A frame bought and not put on is worn later through the owned item's equip button.
                run.Send("toggle " + Frames + "productUIList/itemRoot/Prefab(Clone)#2/toggle");
                run.Send("click " + Frames + "buyConfirmUI/buyConfirmBtn");
                run.WaitFor("Buy Bronze frame?");
                run.Send("click UIRoot/PopMsg/commonMsgPopUI/panel/_btnR_UI/_btnR");
                run.WaitFor("Put on Bronze frame now?");
                // Declining to wear the Bronze frame now brings up the equip button for the frame
                // already owned.
                run.Send("click UIRoot/PopMsg/commonMsgPopUI/panel/_btnL_UI/_btnL");
                run.WaitFor(Frames + "buyConfirmUI/isChangeItem/equipConfirmBtn");
                run.Send("click " + Frames + "buyConfirmUI/isChangeItem/equipConfirmBtn");
                // The ChangeItem request names PhotoFrame_03, so that is the id of the Bronze
                // frame, and its reply must succeed.
                run.WaitFor("[appCmd_ChangeItem]: {\"id\":\"PhotoFrame_03\"");
                run.WaitFor("[appCmd_ChangeItem]: {\"status\":true");
            }

            JObject account = Account();
            // The frame put on last is the one saved; 8000 left means both frames together cost
            // 2500 from a start of 10500.
            Assert.Equal("PhotoFrame_03", (string)account["Profile"]["Avatar"]["photoframe"]);
            Assert.Equal(8000, (int)account["Profile"]["sdCoin"]);
        }

        [Fact]
        public void APlayerBuysVIPWithDiamondsAndSeesTheDiamondsSpent()
        {
            const string Props = "UIRoot/ArkUI_PropsStore(Clone)/panel/";
            using (HostRun run = AtStore())
            {
                run.Send("click " + Entry + "PropsBtn_ButtonRemind_Button");
                run.WaitFor(Props + "VIPStoreUIHandler/buyConfirmUI/buyConfirmBtn");
                run.Send("click " + Props + "VIPStoreUIHandler/buyConfirmUI/buyConfirmBtn");
                run.WaitFor("Buy 30-day VIP card?");
                run.Send("click UIRoot/PopMsg/commonMsgPopUI/panel/_btnR_UI/_btnR");
                run.WaitFor("Purchase completed!");
                // Right after buying, the 30-day card shows 29 days left.
                run.WaitFor("VIPStoreUIHandler/VIPTime: 29 days left");
                run.Send("click " + Props + "VIPStoreUIHandler/VIPBtn");
                // VIP progress counts diamonds bought (none here), the gift-car progress diamonds spent.
                run.WaitFor("ArkUI_VIPConsumeProgress(Clone)/panel/ConsumText: 0");
                run.Send("click UIRoot/ArkUI_VIPConsumeProgress(Clone)/panel/closeBtn");
                run.WaitFor("== page PropsStore ==");

                run.Send("click " + Props + "closeBtn");
                run.WaitFor("== page StoreEntry ==");
                run.Send("click " + Entry + "GiftCarBtn");
                // The gift-car progress shows 60, the diamonds just spent on the card.
                run.WaitFor("ArkUI_ConsumeDiamondGiveCar(Clone)/panel/ConsumText: 60");
            }

            JObject account = Account();
            // 60 diamonds spent leaves 740, so the player started with 800; the saved expiry must
            // lie more than 29 days ahead.
            Assert.Equal(740, (int)account["Profile"]["diamond"]);
            Assert.True((long)account["VipExpire"] > DateTimeOffset.UtcNow.AddDays(29).ToUnixTimeSeconds());
        }

        /// <summary>The boosts and special items show the counts held; five N2O boosts bought at once cost five prices.</summary>
        [Fact]
        public void PropsStoreShowsTheCountsHeldAndSellsFiveBoostsAtOnce()
        {
            const string Props = "UIRoot/ArkUI_PropsStore(Clone)/panel/";
            const string Boosts = Props + "BufferStoreUIHandler/";
            using (HostRun run = AtStore())
            {
                run.Send("click " + Entry + "PropsBtn_ButtonRemind_Button");
                run.WaitFor(Props + "allItemToggles_2_ToggleRemind_Toggle");
                // Toggle 2 shows the special items, with one owned, and toggle 1 returns to the
                // boosts.
                run.Send("toggle " + Props + "allItemToggles_2_ToggleRemind_Toggle");
                run.WaitFor("SpecialItemStoreUIHandler/productInfo: Owned : 1");
                run.Send("toggle " + Props + "allItemToggles_1_ToggleRemind_Toggle");
                run.WaitFor(Boosts + "productText: N2O boost");
                run.Send("click " + Boosts + "_btnOnShowBuyPanel");
                run.Send("click " + Boosts + "_btnShowSelectList");
                // The quantity list's second entry is 5; selecting it raises the shown price to
                // 4000, five times 800.
                run.WaitFor("_pool_ListObj/Prefab(Clone)#2/_text: 5");
                run.Send("toggle UIRoot/ArkUI_SelectList(Clone)/panel/_pool_ListObj/Prefab(Clone)#2/_toggle");
                run.WaitFor(Boosts + "_buyWindow/panel/buyConfirmUI/sdCoinText: 4000");
                run.Send("click " + Boosts + "_buyWindow/panel/buyConfirmUI/buyConfirmBtn");
                run.WaitFor("Purchase completed!");
            }

            JObject account = Account();
            // The account must hold exactly five N2O boosts and 4000 fewer SD coins.
            Assert.Equal(5, (int)account["ConsumeItems"]["Buff_N2O_01"]["count"]);
            Assert.Equal(6500, (int)account["Profile"]["sdCoin"]);
        }

        /// <summary>
        /// A player who starts with 100 DD coins to redeem (new players get them from the test's
        /// own server stand-in) goes from the store tab to the exchange entry and runs the job.
        /// </summary>
        void AtExchangeEntry(Action<HostRun> job)
        {
            var settings = GameServer.ServerSettings.Load();
            // Editing new_account before the server starts gives the account it creates for the
            // signed-in player 100 DD coins.
            settings.Root["new_account"]["profile"]["dd_coin"] = 100;
            AtStoreOfOwnServer(settings, (run, server) =>
            {
                // The exchange button on the hub opens ExchangeEntry, where the job begins.
                run.Send("click " + Entry + "ExchangeBtn_ButtonRemind_Button");
                run.WaitFor("== page ExchangeEntry ==");
                job(run);
            });
        }

        /// <summary>
        /// A player of a server stand-in the test starts with the settings (what new players hold)
        /// opens the store tab and runs the job, with that server still up.
        /// </summary>
        void AtStoreOfOwnServer(GameServer.ServerSettings settings, Action<HostRun, GameServer.Server> job)
        {
            // The server is started on port 0, and the port it reports through Port is passed to
            // the program.
            var server = new GameServer.Server(settings);
            server.Start(0, StateFile);
            try
            {
                // The run is disposed inside the try, so the program has ended before Stop runs,
                // and Stop runs even if the job throws.
                using (HostRun run = AtStore("--no-server", "--port", server.Port.ToString()))
                    job(run, server);
            }
            finally
            {
                server.Stop();
            }
        }

        /// <summary>The car store with Car 05 (one paint, 20000 SD coins or 200 diamonds) selected.</summary>
        static void ShowCarFive(HostRun run)
        {
            OpenCarStore(run);
            // The second car in the product list is Car 05.
            run.Send("toggle " + CarStore + "carProductRoot/Prefab(Clone)#2/toggle");
            run.WaitFor("NameText: Car 05");
        }

        [Fact]
        public void APlayerRedeemsAPhotoFrameWithDDCoins()
        {
            const string Frames = "UIRoot/ArkUI_ExchangeStoreProduct(Clone)/panel/HeadBoxExchangeStoreUIHandler/";
            AtExchangeEntry(run =>
            {
                run.Send("click UIRoot/ArkUI_ExchangeEntry(Clone)/panel/ProductBtn_ButtonRemind_Button");
                // The Silver frame costs 50 DD coins: 100 less 50 leaves 50, shown in the lobby
                // and saved.
                run.WaitFor(Frames + "buyConfirmUI/ddCoinText: 50");
                run.Send("click " + Frames + "buyConfirmUI/buyConfirmBtn");
                run.WaitFor("Buy Silver frame?");
                run.Send("click UIRoot/PopMsg/commonMsgPopUI/panel/_btnR_UI/_btnR");
                run.WaitFor("Purchase completed!");
                run.WaitFor("ArkUI_Lobby(Clone)/panel/ddCoinText: 50");
            });
            JObject account = Account();
            Assert.Equal(50, (int)account["Profile"]["dd_coin"]);
            Assert.Contains(account["Inventory"], i => (string)i["id"] == "PhotoFrame_02" && (int)i["type"] == 48);
        }

        [Fact]
        public void APlayerRedeemsTwoCarPaintsWithDDCoins()
        {
            const string Paints = "UIRoot/ArkUI_ExchangeStore(Clone)/panel/PaintExchangeStoreUIHandler/";
            AtExchangeEntry(run =>
            {
                run.Send("click UIRoot/ArkUI_ExchangeEntry(Clone)/panel/CarBtn_ButtonRemind_Button");
                // Midnight blue costs 30 and Pearl white 40, so the 100 DD coins end at 30.
                run.WaitFor(Paints + "buyConfirmUI/ddCoinText: 30");
                run.Send("click " + Paints + "buyConfirmUI/buyConfirmBtn");
                run.WaitFor("Buy Midnight blue?");
                run.Send("click UIRoot/PopMsg/commonMsgPopUI/panel/_btnR_UI/_btnR");
                run.WaitFor("Purchase completed!");
                // The completed popup is closed before the second paint is picked; the second
                // purchase is confirmed by the lobby balance instead of the completed message.
                run.Send("click UIRoot/PopMsg/commonMsgPopUI/panel/_blockBtn");
                run.Send("toggle " + Paints + "productUIList/itemRoot/Prefab(Clone)#2/toggle");
                run.WaitFor(Paints + "buyConfirmUI/ddCoinText: 40");
                run.Send("click " + Paints + "buyConfirmUI/buyConfirmBtn");
                run.WaitFor("Buy Pearl white?");
                run.Send("click UIRoot/PopMsg/commonMsgPopUI/panel/_btnR_UI/_btnR");
                run.WaitFor("ArkUI_Lobby(Clone)/panel/ddCoinText: 30");
            });
            JObject account = Account();
            Assert.Equal(30, (int)account["Profile"]["dd_coin"]);
            // Assert.Equal on sequences compares in order, so the two car01 paints must be saved
            // as car01_paint04 then car01_paint05.
            Assert.Equal(new[] { "car01_paint04", "car01_paint05" },
                account["Inventory"].Where(i => (int)i["type"] == 10 && (string)i["owner"] == "car01").Select(i => (string)i["id"]));
        }

        /// <summary>The balance is checked before anything is sent: too few coins or diamonds for Car 05 stop the purchase.</summary>
        [Theory]
        [InlineData("_btnL", "Not enough SD coins.")]
        [InlineData("_btnR", "Not enough diamonds")]
        public void ACarThePlayerCannotAffordIsNotBought(string payButton, string message)
        {
            // New players start with fewer diamonds than Car 05's 200.
            var settings = GameServer.ServerSettings.Load();
            // 100 diamonds is below Car 05's 200; the SD-coin case depends on a new player holding
            // fewer than 20000 coins.
            settings.Root["new_account"]["profile"]["diamond"] = 100;
            AtStoreOfOwnServer(settings, (run, server) =>
            {
                ShowCarFive(run);
                run.Send("click " + CarStore + "confirmInfoUI/buyConfirmBtn");
                run.WaitFor("Choose how to pay");
                // The left button tries SD coins and the right one diamonds, and each must stop at
                // its not-enough message.
                run.Send("click " + CarStore + "confirmInfoUI/MsgPopUIHandler/panel/" + payButton);
                run.WaitFor(message);

                // No BuyItem request in the output shows that the balance was checked before
                // anything went to the server.
                Assert.DoesNotContain("appCmd_BuyItem", run.Output);
            });
            // After the run the saved account still holds no Car 05.
            Assert.DoesNotContain(Account()["Cars"], c => (string)c["ModelName"] == "car05");
        }
    }
}

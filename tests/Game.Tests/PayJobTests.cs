using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Buying diamonds with real money and drawing from a gacha machine, each run as a
    /// user runs the program; then the rules of the draw the server stand-in applies.
    /// </summary>
    public class PayJobTests : DataFolderTest
    {
        const string PopOk = "click UIRoot/PopMsg/commonMsgPopUI/panel/_btnR_UI/_btnR";
        const string Gacha = "UIRoot/ArkUI_Gacha(Clone)/panel/";

        /// <summary>
        /// From the lobby's diamond button: the first pack is bought, the pay page opens in the
        /// browser, and back in the game the receipt check finds the order paid or not.
        /// </summary>
        static string BuyFirstDiamondPack(HostRun run)
        {
            run.Send("click UIRoot/ArkUI_Lobby(Clone)/panel/goToBuyDiamondPageBtn");
            run.WaitFor("diamondCountText: You get 60 diamonds");
            run.Send("click UIRoot/ArkUI_DiamondStoreNew(Clone)/panel/Panel_0/buyConfirmUI/buyConfirmBtn");
            run.WaitFor("This purchase is paid with real money.");
            run.Send(PopOk);
            string opened = run.WaitFor("ArkWebview.LoadWithActivity: http://127.0.0.1:");
            return Regex.Match(opened, @"orderID: (\S+)").Groups[1].Value;
        }

        [Fact]
        public void ADiamondPackPaidOnThePayPageGivesTheDiamonds()
        {
            var server = new GameServer.Server();
            server.Start(0, StateFile);
            try
            {
                using (var run = HostRun.AtLobby(Path.Combine(data, "player"), "--no-server", "--port", server.Port.ToString()))
                {
                    string order = BuyFirstDiamondPack(run);
                    Assert.True(server.MarkOrderPaid(order));
                    run.Send("screen");
                    run.WaitFor("Purchase completed!");
                    run.WaitFor("diamondText: 860");
                    Assert.Equal(860, (int)Account()["Profile"]["diamond"]);
                }
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void AnOrderLeftUnpaidGivesNoDiamonds()
        {
            using (var run = HostRun.AtLobby(data))
            {
                BuyFirstDiamondPack(run);
                run.Send("screen");
                run.WaitFor("\"ErrorCode\":100202");
                Assert.Contains("diamondText: 800", run.WaitFor("diamondText: "));
                Assert.DoesNotContain("Purchase completed!", run.Output);
                Assert.Equal(800, (int)Account()["Profile"]["diamond"]);
            }
        }

        [Fact]
        public void TenDrawsFromTheCoinMachineChargeTheCoinsAndGiveTheCardsShownAndTheDrawAgainButtonDrawsOne()
        {
            using (var run = HostRun.AtLobby(data))
            {
                run.Send("toggle UIRoot/ArkUI_Lobby(Clone)/panel/goToStorePageToggle_Toggle");
                run.WaitFor("EggBtn_ButtonRemind_Button");
                run.Send("click UIRoot/ArkUI_StoreEntry(Clone)/panel/EggBtn_ButtonRemind_Button");
                run.WaitFor("_gamePool/00/OnClick_EnterGacha");
                run.Send("click UIRoot/ArkUI_GachaEntry(Clone)/_gamePool/00/OnClick_EnterGacha");
                run.WaitFor(Gacha + "_btnArea/_btnRoot_10/_price_10: 9000");
                run.Send("click " + Gacha + "_btnArea/_btnRoot_10");
                run.WaitFor("Pay 9000 SD coins?");
                run.Send(PopOk);
                run.WaitFor(Gacha + "_skipBtnRoot");
                run.Send("click " + Gacha + "_skipBtnRoot");
                string shown = run.WaitFor("_gachaCardObj_10_9/_awardName: Car / Car 0");
                Assert.Contains("coinText: 1500", shown);

                // Each card is a new car in the garage or, for a car owned already, DD coins.
                JObject account = Account();
                int newCars = ((JArray)account["Cars"]).Count - 3;
                Assert.Equal(1500, (int)account["Profile"]["sdCoin"]);
                Assert.InRange(newCars, 0, 2);
                Assert.True((int)account["Profile"]["dd_coin"] >= 10 * (10 - newCars));
                Assert.Contains("ddCoinText: " + account["Profile"]["dd_coin"], shown);

                // The page shows the draw again buttons once the cards are shown.
                run.Send("click " + Gacha + "_btnRoot_PlayGacha/OnClick_StartGacha1");
                run.WaitFor("Pay 1000 SD coins?");
                run.Send(PopOk);
                run.WaitFor(Gacha + "_skipBtnRoot");
                run.Send("click " + Gacha + "_skipBtnRoot");
                Assert.Contains("coinText: 500", run.WaitFor("_gachaCardObj_1/_awardName: Car / Car 0"));
            }
            Assert.Equal(500, (int)Account()["Profile"]["sdCoin"]);
        }

        /// <summary>A draw the player cannot have is refused with the code the client handles, and charges nothing.</summary>
        [Theory]
        [InlineData("gacha_gone", 0, 0, "1170203")]      // a machine the server does not run
        [InlineData("gacha_car01", 2, 10000, "1170204")] // a price the machine does not have
        [InlineData("gacha_car02", 1, 449, "1170205")]   // 450 diamonds for ten draws, 449 held
        public void ARefusedDrawChargesNothing(string machine, int priceId, int diamonds, string code)
        {
            var server = new GameServer.Server();
            var account = server.State.Create("device", 0, null, null, server.Settings);
            account.Profile["diamond"] = diamonds;
            var service = new GameServer.GashaponService(server);
            JObject reply = service.Handle(account, "appCmd_BuyGashapon", new JObject
            {
                ["machine_id"] = machine,
                ["price_id"] = priceId,
            });
            Assert.False((bool)reply["status"]);
            Assert.Equal(code, (string)reply["error"]["code"]);
            Assert.Equal(diamonds, (int)account.Profile["diamond"]);
            Assert.Equal(10000, (int)account.Profile["sdCoin"]);
            Assert.Equal(3, account.Cars.Count);
        }

        /// <summary>Draws follow the weights: over many draws every prize comes, each near its share.</summary>
        [Fact]
        public void DrawsComeByTheMachinesWeights()
        {
            var server = new GameServer.Server();
            var account = server.State.Create("device", 0, null, null, server.Settings);
            account.Profile["diamond"] = 450 * 200;
            var service = new GameServer.GashaponService(server);
            var counts = new System.Collections.Generic.Dictionary<string, int>();
            for (int i = 0; i < 200; i++)
            {
                JObject reply = service.Handle(account, "appCmd_BuyGashapon", new JObject { ["machine_id"] = "gacha_car02", ["price_id"] = 1 });
                foreach (JToken reward in reply["data"]["reward_list"])
                    counts[(string)reward["id"]] = (counts.TryGetValue((string)reward["id"], out int n) ? n : 0) + 1;
            }
            // car04 weighs 70, car05 30 of 2000 draws; both cars are given once, then replaced by DD coins.
            Assert.InRange(counts["car04"], 1200, 1600);
            Assert.Equal(2000, counts["car04"] + counts["car05"]);
            Assert.Equal(5, account.Cars.Count);
            Assert.Equal(0, (int)account.Profile["diamond"]);
        }
    }
}

using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Game.Tests
{
    /// <summary>The arcade sign-in by QR code from the lobby's QR tab (and a team id from the login page's), run as a user runs the program.</summary>
    public class ArcadeLoginJobTests : DataFolderTest
    {
        const string Arcade = "UIRoot/ArkUI_ArcadeLogin(Clone)/";
        const string Camera = Arcade + "panel/qRDecode/camera";
        const string PopOk = "click UIRoot/PopMsg/commonMsgPopUI/panel/_btnR_UI/_btnR";

        static void OpenQRTab(HostRun run)
        {
            run.Send("toggle UIRoot/ArkUI_Lobby(Clone)/panel/goToQRCodePageBtn");
            run.WaitFor(Camera);
        }

        /// <summary>The camera sees a cabinet's code: the sign-in succeeds and the game restarts.</summary>
        static void SignInAtCabinet(HostRun run, string code)
        {
            run.Send("type " + Camera + " " + code);
            run.WaitFor("Arcade sign-in succeeded!");
            run.Send(PopOk);
            Assert.Contains("[Flow] Lobby -> WaitReset", run.WaitFor("== page LoginMenu =="));
        }

        [Fact]
        public void APlayerShowsTheirCodeAndSignsIntoTwoCabinetsByScanning()
        {
            string shown;
            using (HostRun run = HostRun.AtLobby(data))
            {
                OpenQRTab(run);
                run.Send("click " + Arcade + "showQRCodeBtn");
                shown = Regex.Match(run.WaitFor("qREncode/encoded"), "qREncode/encoded: (\\S+)").Groups[1].Value;
                run.Send("click " + Arcade + "showScannerBtn");
                run.WaitFor(Camera);

                run.Send("type " + Camera + " NOT-A-CABINET");
                run.WaitFor("This QR code is not an arcade cabinet's sign-in code.");
                run.Send(PopOk);
                SignInAtCabinet(run, "ARCADE-CABINET-0001");
            }
            JObject account = Account();
            Assert.Equal(shown, (string)account["QRCode"]);
            Assert.Equal("900000001", (string)account["ArcadeDeviceArkId"]);

            using (var run = new HostRun(data))
            {
                // A team id scanned from the login page enters the lobby with the player's data
                // and opens the team search.
                run.WaitFor("enterArcadeLoginBtn");
                run.Send("click UIRoot/ArkUI_LoginMenu(Clone)/panel/enterArcadeLoginBtn");
                run.WaitFor(Camera);
                run.Send("type " + Camera + " C1122334455");
                run.WaitFor("UIRoot/ArkUI_TeamList(Clone)/panel/_inputField_Search = \"C1122334455\"");
                Assert.Contains("UIRoot/ArkUI_Lobby(Clone)/panel/coinText: " + account["Profile"]["sdCoin"], run.Output);
                // A team id from the lobby's QR tab goes to the team search too.
                OpenQRTab(run);
                run.Send("type " + Camera + " A1234567890");
                run.WaitFor("UIRoot/ArkUI_TeamList(Clone)/panel/_inputField_Search = \"A1234567890\"");
                OpenQRTab(run);
                SignInAtCabinet(run, "ARCADE-CABINET-0002");
            }
            Assert.Equal("900000002", (string)Account()["ArcadeDeviceArkId"]);
        }
    }
}

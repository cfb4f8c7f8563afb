/*
 * Checks three rules against the running game rather than through its screens. The first is the
 * force-update verdict of the GameManager singleton for a version and a channel. The second is the
 * sign-in outcome of a LobbyClient talking to a TinyServer that always returns one fixed reply.
 * The third is the session length a SessionLengthLog keeps on a first start. The tests that touch
 * shared state put it back or clear it afterwards.
 */
using System;
using System.IO;
using Ark;
using UnityEngine;
using ValriZo;
using VeldaNo;
using Xunit;

namespace Game.Tests
{
    /// <summary>Rules of the boot and sign-in jobs: the version gate and what counts as signed in.</summary>
    [Collection("Engine")]
    public class BootAndSignInRuleTests
    {
        /// <summary>
        /// The booted game that xUnit passes in for the Engine collection; only the sign-in test
        /// uses it, to run the app until the login callback has fired.
        /// </summary>
        readonly BootedGame game;

        public BootAndSignInRuleTests(BootedGame game)
        {
            this.game = game;
        }

        [Theory]
        [InlineData("0.0.1", Channel.GooglePlay, false)]             // a development build always passes
        [InlineData("1.2.3", Channel.AndroidWechat, false)]          // equal to its channel's threshold
        [InlineData("1.2.3", Channel.AndroidOfficailWebsite, false)] // both Android channels share one threshold
        [InlineData("1.2.3", Channel.GooglePlay, true)]              // below its channel's threshold (hotfix)
        [InlineData("1.2.9", Channel.IOS, true)]                     // below in the app-type part
        public void Force_update_follows_the_threshold_of_the_channel(string version, Channel channel, bool forced)
        {
            // GameManager is a process-wide singleton, so the version, the channel and the three
            // thresholds are saved first and written back in the finally block; otherwise later
            // tests would run with these values.
            GameManager gm = ISingletonMonoDynamic<GameManager>.Inst;
            Config config = gm.LocalConfig;
            LobbyConfig lobby = gm.LobbyConfig;
            string oldVersion = config.Version;
            Channel oldChannel = config.Channel;
            string[] oldThresholds = { lobby.AndroidLastForceUpdateVersion, lobby.GooglePlayLastForceUpdateVersion, lobby.IOSLastForceUpdateVersion };
            try
            {
                // Fixed thresholds keep the cases independent of the real lobby settings: with
                // Android at 1.2.3 and Channel.GooglePlay at 1.2.4, version 1.2.3 is forced on
                // Channel.GooglePlay but on neither Android channel.
                lobby.AndroidLastForceUpdateVersion = "1.2.3";
                lobby.GooglePlayLastForceUpdateVersion = "1.2.4";
                // Against 1.3.0, version 1.2.9 must be forced even though its last part is larger.
                lobby.IOSLastForceUpdateVersion = "1.3.0";
                config.Version = version;
                config.Channel = channel;
                Assert.Equal(forced, gm.IsNeedForceUpdate());
            }
            finally
            {
                config.Version = oldVersion;
                config.Channel = oldChannel;
                lobby.AndroidLastForceUpdateVersion = oldThresholds[0];
                lobby.GooglePlayLastForceUpdateVersion = oldThresholds[1];
                lobby.IOSLastForceUpdateVersion = oldThresholds[2];
            }
        }

        [Theory]
        [InlineData("Success", "ark1", "t1", true)]
        [InlineData("Success", "ark1", "", false)]     // success without a token is no sign-in
        [InlineData("InvalidToken", "ark1", "t1", false)]
        public void Sign_in_needs_success_an_id_and_a_token(string status, string arkId, string token, bool signedIn)
        {
            // Every request gets the same reply whatever its path or body; only status, ark_id and
            // ark_token come from the case, and auto_id stays fixed.
            using var server = new TinyServer((path, body) =>
                "{\"status\":\"" + status + "\",\"data\":{\"ark_id\":\"" + arkId + "\",\"ark_token\":\"" + token + "\",\"auto_id\":\"1\"}}");
            var lobby = new LobbyClient();
            lobby.Init(server.Url + "game");
            // Stays null until OnLogin fires, so RunUntil can tell a false outcome apart from no
            // callback yet.
            bool? result = null;
            lobby.OnLogin += (ok, s) => result = ok;

            lobby.Login(LandeTo.LoginType.Guest, 5f);

            // A false return means the callback never came within the limit of 10, and the test
            // fails before the outcome is compared.
            Assert.True(game.App.RunUntil(() => result != null, 10));
            Assert.Equal(signedIn, result);
            // The callback's flag and IsLogin must agree: a Success reply with an empty token must
            // leave the client signed out.
            Assert.Equal(signedIn, lobby.IsLogin);
        }

        [Fact]
        public void A_first_session_keeps_no_session_length_from_the_epoch()
        {
            var sessionLog = new SessionLengthLog();
            sessionLog.ClearAllPlayerPrefs(); // a first start: no earlier session saved

            sessionLog.CheckSessionDataAndSendData();

            Assert.Equal(0, sessionLog.GettimeIntervals());
            // Cleared again so the saved prefs cannot reach later tests or later runs.
            sessionLog.ClearAllPlayerPrefs();
        }
    }
}

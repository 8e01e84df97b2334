/*
 * Drives the built game end to end with GameRun.Play. Each test sends a script of commands (wait
 * seconds, click a named object, tap, type into a field, look, pause, resume) and checks the
 * screen dumps and the log of the child process. Looks are split out with GameRun.Look and
 * searched for exact lines such as "text from: 1". Collider and Arc turn "collider" lines into
 * coordinates and distances on the track. Tests that need state to survive a restart pass one
 * NewPrefs file to two Play calls. The platform argument chooses which buttons and code paths the
 * game offers.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    /// <summary>
    /// One test a job of DESIGN.md's list, each through the start as a player would use it: the
    /// built example in a child process, a fresh save file and a fixed seed.
    /// </summary>
    public class JobTests
    {
        /// <summary>Waits out the boot, then starts level 1 with the first car.</summary>
        private const string Start = "wait 1; click startBtn";

        /// <summary>
        /// Wins both sub-levels of level 1: the police turns back quickly once a sub-level runs
        /// (the tap hint shows then), and a tap right after sends the car away from it for the lap.
        /// </summary>
        private const string WinLevel1 = Start + "; wait 4; tap; wait 11.8; tap; wait 6";

        /// <summary>Level 1 with no tap: the police turns back and runs into the car.</summary>
        private const string Crash = Start + "; wait 6";

        /// <summary>
        /// Single throws unless exactly one line starts with "collider name ". The space after the
        /// name keeps a longer name from matching. The third and fourth words are the x and y.
        /// </summary>
        private static (int x, int y) Collider(string[] look, string name)
        {
            string line = look.Single(l => l.StartsWith("collider " + name + " "));
            string[] parts = line.Split(' ');
            return (int.Parse(parts[2]), int.Parse(parts[3]));
        }

        /// <summary>The arc a car ran between two looks on the round track of radius 250.</summary>
        private static double Arc(string[] before, string[] after, string name)
        {
            // Each point's angle about the origin is taken, and the difference is measured the
            // short way round. For example, angles −3.0 and 3.0 differ by 6.0, which becomes 2π −
            // 6 ≈ 0.283 and an arc of about 70.8. Less than half a lap between looks is assumed.
            var (x0, y0) = Collider(before, name);
            var (x1, y1) = Collider(after, name);
            double turn = Math.Abs(Math.Atan2(y1, x1) - Math.Atan2(y0, x0));
            return 250 * Math.Min(turn, 2 * Math.PI - turn);
        }

        private static int Count(string text, string part)
        {
            // The part is escaped so text such as "(ADS) ShowInterstitial" is matched literally
            // rather than as a regex group.
            return Regex.Matches(text, Regex.Escape(part)).Count;
        }

        [Fact]
        public void StartShowsTheCarScreenOfANewPlayer()
        {
            // A fresh save shows level 1 to 2, the Taxi and a START button.
            string[] look = GameRun.Play("wait 1; look").Look();

            Assert.Contains("text from: 1", look);
            Assert.Contains("text to: 2", look);
            Assert.Contains("text carName: Taxi", look);
            Assert.Contains("text starText: START", look);
            Assert.Contains("button startBtn", look);
        }

        [Fact]
        public void ArrowsWrapThroughCarsShowTheirLockAndTheLastViewedIsKept()
        {
            string prefs = GameRun.NewPrefs();
            // The second look's car is looked for again after a restart on the same save, which
            // shows that the last viewed car is stored.
            GameRun run = GameRun.Play("wait 1; click rightArrow; look; click leftArrow; click leftArrow; look", prefs: prefs);

            string[] racer = run.Look(0);
            Assert.Contains("text carName: Racer", racer);
            // A locked car shows how many levels it still needs and a level button in place of
            // startBtn.
            Assert.Contains("text levelCountText: 0/1", racer);
            Assert.Contains("button levelBtn", racer);
            Assert.DoesNotContain("button startBtn", racer);
            string[] bus = run.Look(1);
            Assert.Contains("text carName: Bus", bus);
            Assert.Contains("text videoCountText: 0/3", bus);

            Assert.Contains("text carName: Bus", GameRun.Play("wait 1; look", prefs: prefs).Look());
        }

        [Fact]
        public void ASubLevelIsWonByCoveringTheLapAndTheNextRunsFaster()
        {
            // Looks 0–2 come at 3, 3.5 and 4 s into the level, and look 3 half a second after the
            // tap. Look 4 shows the won sub-level, and looks 5 and 6 are half a second apart in
            // the next sub-level.
            GameRun run = GameRun.Play(Start + "; wait 3; look; wait 0.5; look; wait 0.5; look; tap; wait 0.5; look; wait 6; look; wait 5; look; wait 0.5; look");

            int before = GameRun.Percent(run.Look(2));
            Assert.InRange(before, 20, 40);
            string[] back = run.Look(3);
            Assert.Equal(before, GameRun.Percent(back));
            // Half a second after the tap, the progress is the same as before it while the car's x
            // has fallen.
            Assert.True(Collider(back, "carTransfrom").x < Collider(run.Look(2), "carTransfrom").x, "the tap turned the car back");

            string[] won = run.Look(4);
            Assert.Equal(100, GameRun.Percent(won));
            Assert.Contains("effect win", won);

            double first = Arc(run.Look(0), run.Look(1), "carTransfrom");
            double second = Arc(run.Look(5), run.Look(6), "carTransfrom");
            // 150–165 units in half a second. The next sub-level's arc over the same time must be
            // more than 5% longer.
            Assert.InRange(first, 150, 165);
            Assert.True(second > first * 1.05, first + " then " + second);
        }

        [Fact]
        public void ThePoliceTurnsBackSoonOnLevel1AndTouchingItFailsTheSubLevel()
        {
            // Looks at 3, 3.5, 4 and 6 s: the police moves left first, the tap hint is up by 4 s,
            // and by 6 s the police is back right of its 3.5 s place and the car is gone.
            GameRun run = GameRun.Play(Start + "; wait 3; look; wait 0.5; look; wait 0.5; look; wait 2; look");

            int x0 = Collider(run.Look(0), "policeCar").x;
            int x1 = Collider(run.Look(1), "policeCar").x;
            Assert.True(x1 < x0, "the police runs");
            Assert.Contains("text tapHint: Tap to turn", run.Look(2));
            string[] crashed = run.Look(3);
            Assert.True(Collider(crashed, "policeCar").x > x1, "the police turned back");
            Assert.Contains("effect fail", crashed);
            Assert.DoesNotContain(crashed, l => l.StartsWith("collider carTransfrom"));
            Assert.Contains("OnTriggerEnter2D", run.Log);
        }

        [Fact]
        public void ContinueRevivesOnceALevelAfterAVideoAndNoLosesTheLevel()
        {
            // The crash script ends 6 s in. Look 0 offers the relive at 48% left, so progress
            // stands at 52, and look 1 above 52 shows play resumed from there and not from zero.
            // After the second crash no RelivePanel appears, so the continue is given once per
            // level.
            GameRun run = GameRun.Play(Crash + "; look; click okBtn; wait 3; look; wait 9; look; wait 3; look");

            string[] offer = run.Look(0);
            Assert.Contains("text remainTitle: 48% left to go", offer);
            Assert.Contains("button okBtn", offer);
            Assert.Contains("button noBtn", offer);
            Assert.True(GameRun.Percent(run.Look(1)) > 52, "progress is kept and rises");
            Assert.Contains("GameAnalytics: resource Source relive 1 reward videoAd", run.Log);
            string[] second = run.Look(2);
            Assert.Contains("effect fail", second);
            Assert.DoesNotContain("panel RelivePanel", second);
            Assert.Contains("button startBtn", run.Look(3));

            // Refusing returns to the car screen with the level unchanged.
            string[] refused = GameRun.Play(Crash + "; click noBtn; wait 3; look").Look();
            Assert.Contains("button startBtn", refused);
            Assert.Contains("text from: 1", refused);
            // Left alone, the offer is still up 4 s after the crash script and gone by 5.5 s.
            string[] timedOut = GameRun.Play(Crash + "; wait 4; look; wait 1.5; look").Look(0);
            Assert.Contains("panel RelivePanel", timedOut);
            Assert.DoesNotContain("panel RelivePanel", GameRun.Play(Crash + "; wait 5.5; look").Look());
        }

        [Fact]
        public void WinningTheLastSubLevelShowsTheWinPanelAndSavesTheNextLevel()
        {
            string prefs = GameRun.NewPrefs();
            // WinLevel1 ends on the win panel. The win effect follows a second later, and 6 s
            // after that the car screen shows level 2, both in this run and after a restart on the
            // same save.
            GameRun run = GameRun.Play(WinLevel1 + "; look; wait 1; look; wait 6; look", prefs: prefs);

            Assert.Contains("panel WinPanel", run.Look(0));
            Assert.Contains("text winTitle: LEVEL COMPLETE", run.Look(0));
            Assert.Contains("effect win", run.Look(1));
            Assert.Contains("text from: 2", run.Look(2));
            Assert.Contains("text from: 2", GameRun.Play("wait 1; look", prefs: prefs).Look());

            // A lost level refused with noBtn leaves the level at 1, here on LinuxPlayer.
            string[] lost = GameRun.Play(Crash + "; click noBtn; wait 3; look", platform: "LinuxPlayer").Look();
            Assert.Contains("text from: 1", lost);
        }

        [Fact]
        public void LevelCarAndSettingsAreKeptAcrossRestarts()
        {
            string prefs = GameRun.NewPrefs();
            // The first run wins level 1 and switches off sound and music. The second run on the
            // same save must show level 2, the Racer, both switched buttons as "(on off)" and the
            // untouched haptic button as "(on)".
            GameRun.Play(WinLevel1 + "; wait 6; click SettingButton; wait 1; click SoundButton; click MusicButton", prefs: prefs);

            string[] look = GameRun.Play("wait 1; click SettingButton; wait 1; look", prefs: prefs).Look();
            Assert.Contains("text from: 2", look);
            Assert.Contains("text carName: Racer", look);
            Assert.Contains("button SoundButton (on off)", look);
            Assert.Contains("button MusicButton (on off)", look);
            Assert.Contains("button HapticButton (on)", look);
        }

        [Fact]
        public void CarsUnlockByWinningTheirLevelOrByRewardedVideos()
        {
            // Winning level 1 unlocks the Racer, which is shown as NEW and startable on the car
            // screen.
            string[] won = GameRun.Play(WinLevel1 + "; wait 4.5; look").Look();
            Assert.Contains("text carName: Racer", won);
            Assert.Contains("text NEW: NEW", won);
            Assert.Contains("effect new", won);
            Assert.Contains("button startBtn", won);

            // Look 1 shows the Bus at one video of three and still locked. The two further videos
            // before look 2 unlock it.
            GameRun video = GameRun.Play("wait 1; click leftArrow; click videoBtn; wait 1; look; click rightArrow; click rightArrow; look; click videoBtn; wait 1; click videoBtn; wait 1; look");
            string[] jeep = video.Look(0);
            Assert.Contains("text carName: Jeep", jeep);
            Assert.Contains("text NEW: NEW", jeep);
            Assert.Contains("button startBtn", jeep);
            string[] bus = video.Look(1);
            Assert.Contains("text carName: Bus", bus);
            Assert.Contains("text videoCountText: 1/3", bus);
            Assert.DoesNotContain("button startBtn", bus);
            string[] busUnlocked = video.Look(2);
            Assert.Contains("text carName: Bus", busUnlocked);
            Assert.Contains("text NEW: NEW", busUnlocked);
            Assert.Contains("button startBtn", busUnlocked);
        }

        [Fact]
        public void SettingsOpenCloseAndSwitch()
        {
            // Sound and haptic are switched while music is left as it was, and a click on the
            // background closes the bar.
            GameRun run = GameRun.Play("wait 1; click SettingButton; wait 1; look; click SoundButton; click HapticButton; look; click background; wait 1; look");

            string[] open = run.Look(0);
            Assert.Contains("panel SettingsBar", open);
            Assert.Contains("button SoundButton (on)", open);
            string[] switched = run.Look(1);
            Assert.Contains("button SoundButton (on off)", switched);
            Assert.Contains("button HapticButton (on off)", switched);
            Assert.Contains("button MusicButton (on)", switched);
            Assert.DoesNotContain("panel SettingsBar", run.Look(2));
        }

        [Fact]
        public void TheDealPopupShowsOnItsLevelAndTheStoreDeclinesTheBuy()
        {
            // On LinuxPlayer the level box exists, so level 5 is typed to reach the deal. The buy
            // is declined because nothing marked the deal paid, the popup stays after the failed
            // buy, and it closes on noThanksButton.
            GameRun run = GameRun.Play("wait 1; type InputField 5; click startBtn; wait 4; tap; wait 6; look; click buyButton; wait 1; look; click noThanksButton; wait 1; look", platform: "LinuxPlayer");

            string[] deal = run.Look(0);
            Assert.Contains("panel DealPopup", deal);
            Assert.Contains("text oldPrice: $2.99", deal);
            Assert.Contains("text newPrice: Only $0.99", deal);
            Assert.Contains("Store: purchase of remove_ads_low failed: PaymentDeclined", run.Log);
            Assert.Contains("panel DealPopup", run.Look(1));
            Assert.DoesNotContain("panel DealPopup", run.Look(2));
        }

        [Fact]
        public void RestorePurchasesRunsOnIPhoneOnly()
        {
            // The restore button exists only on IPhonePlayer. On the default Android the click
            // reports it not found.
            GameRun iphone = GameRun.Play("wait 1; click RestorePurchasesButton; wait 1", platform: "IPhonePlayer");
            Assert.Contains("Store: restore purchases finished", iphone.Log);

            GameRun android = GameRun.Play("wait 1; click RestorePurchasesButton");
            Assert.Contains("cannot click RestorePurchasesButton: not found", android.Screen);
        }

        [Fact]
        public void TheLeaderboardShowsTheScoreOfAWonLevel()
        {
            GameRun run = GameRun.Play("wait 1; click GameCenterButton; " + WinLevel1 + "; wait 6; click GameCenterButton");

            // Only the LEADERBOARD lines are kept, so the run must print exactly these two in
            // order: empty before any win, then a score of 1 on the default Android board after
            // level 1 is won.
            string[] boards = run.Screen.Split('\n').Where(l => l.StartsWith("LEADERBOARD")).ToArray();
            Assert.Equal(new[] { "LEADERBOARD empty", "LEADERBOARD YOUR_ANDROID_LEADERBOARD_ID: 1" }, boards);
        }

        [Fact]
        public void ThePrivacyButtonOpensTheConsentForm()
        {
            GameRun run = GameRun.Play("wait 1; click GDPRButton");

            Assert.Contains("CONSENT FORM: age yes, analytics yes, personalized ads yes", run.Screen);
            Assert.Contains("GameAnalytics: design Player:ClickedOnGDPRPopup", run.Log);
        }

        [Fact]
        public void TheRatingPromptShowsAfterWinningTheFirstRateLevel()
        {
            // No tap is sent, and the 24 s cover level 2 until its win, after which the car screen
            // shows level 3. Exactly one prompt is allowed on the screen.
            GameRun run = GameRun.Play("wait 1; type InputField 2; click startBtn; wait 24; look", platform: "LinuxPlayer");

            Assert.Contains("RATING PROMPT: Like the game? - Please take a moment to rate us. [Rate] [Later] [No, thanks]", run.Screen);
            Assert.Contains("text from: 3", run.Look());
            Assert.Equal(1, Count(run.Screen, "RATING PROMPT"));
        }

        [Fact]
        public void AnInterstitialIsOfferedOnlyOnEveryOtherLossInARow()
        {
            // Two losses of level 1 with a restart between them. The log after the first
            // "progression Fail" must hold exactly one interstitial, and it must come after the
            // second Fail, so the first loss shows none.
            GameRun run = GameRun.Play(Crash + "; wait 4; look; click startBtn; wait 10", platform: "LinuxPlayer");

            Assert.Contains("button startBtn", run.Look());
            Assert.Equal(2, Count(run.Log, "GameAnalytics: progression Fail Level 00001"));
            string afterFirst = run.Log.Substring(run.Log.IndexOf("progression Fail"));
            Assert.Equal(1, Count(afterFirst, "(ADS) ShowInterstitial"));
            Assert.True(afterFirst.IndexOf("(ADS) ShowInterstitial") > afterFirst.LastIndexOf("progression Fail"));
        }

        [Fact]
        public void LevelsAndClicksAreSentToAnalytics()
        {
            // Both the level start and the fail are logged as progression events, and the privacy
            // click as a design event.
            GameRun run = GameRun.Play(Crash + "; wait 4; click GDPRButton", platform: "LinuxPlayer");

            Assert.Contains("GameAnalytics: progression Start Level 00001", run.Log);
            Assert.Contains("GameAnalytics: progression Fail Level 00001", run.Log);
            Assert.Contains("GameAnalytics: design Player:ClickedOnGDPRPopup", run.Log);
        }

        [Fact]
        public void TheLevelBoxOffMobileSetsTheLevelAndABadEntryLeavesTheSave()
        {
            string prefs = GameRun.NewPrefs();
            // The level box exists only off mobile. A typed 4 becomes the saved level. "abc" logs
            // a FormatException and keeps the 4 from the save, and on the default Android the box
            // is not found.
            GameRun run = GameRun.Play("wait 1; type InputField 4; click startBtn; wait 1; look", platform: "LinuxPlayer", prefs: prefs);
            Assert.Contains("text from: 4", run.Look());

            GameRun bad = GameRun.Play("wait 1; type InputField abc; click startBtn; wait 1; look", platform: "LinuxPlayer", prefs: prefs);
            Assert.Contains("FormatException", bad.Log);
            Assert.Contains("text from: 4", bad.Look());

            Assert.Contains("cannot type InputField: not found", GameRun.Play("wait 1; type InputField 4").Screen);
        }

        [Fact]
        public void TextsFollowTheSystemLanguage()
        {
            // LANG set to French gives French names. StartsWith is used because only the "0/1"
            // beginning of the count line is checked.
            string[] look = GameRun.Play("wait 1; click rightArrow; look", language: "fr_FR.UTF-8").Look();

            Assert.Contains("text carName: Bolide", look);
            Assert.Contains(look, l => l.StartsWith("text levelCountText: 0/1"));
            string[] start = GameRun.Play("wait 1; look", language: "fr_FR.UTF-8").Look();
            Assert.Contains("text starText: JOUER", start);
        }

        [Fact]
        public void HapticsOnChangeOfCarLoseAndWinUnlessSwitchedOff()
        {
            // The arrows log a light impact, the win of level 1 logs Success, and the loss on the
            // next level logs Failure.
            GameRun run = GameRun.Play("wait 1; click rightArrow; click leftArrow; " + WinLevel1 + "; wait 6; click startBtn; wait 4; tap; wait 3");
            Assert.Contains("Haptic: LightImpact", run.Log);
            Assert.Contains("Haptic: Success", run.Log);
            Assert.Contains("Haptic: Failure", run.Log);

            // Haptics are switched off before the car change and the crash. Crash has its "wait 1;
            // " removed because the boot wait is already in the script. No Haptic line may appear.
            GameRun off = GameRun.Play("wait 1; click SettingButton; wait 1; click HapticButton; click background; click rightArrow; " + Crash.Replace("wait 1; ", ""));
            Assert.DoesNotContain("Haptic:", off.Log);
        }

        [Fact]
        public void PauseAndResumeLetPlayGoOn()
        {
            // Pause and resume come between the two looks, and progress must still rise with no
            // exception in the log.
            GameRun run = GameRun.Play(Start + "; wait 3; look; pause; resume; wait 0.5; look");

            Assert.True(GameRun.Percent(run.Look(1)) > GameRun.Percent(run.Look(0)));
            Assert.DoesNotContain("Exception", run.Log);
        }

        [Fact]
        public void AttributionStartsWithConsent()
        {
            // The boot alone must log the AppsFlyer init with its key and callback object.
            GameRun run = GameRun.Play("wait 1");

            Assert.Contains("AppsFlyer: init YOUR_APPSFLYER_DEV_KEY AppsFlyerTrackerCallbacks", run.Log);
        }
    }
}

/*
 * Plays runs end to end through a Launch. The host presses named objects or touches the screen,
 * then steps frames until a condition holds or a frame limit passes. The asserts read the run's
 * singletons (ScoreController, PhaseController, HeroController) and what is on screen. InARun
 * brings three tests to a started run, and the other two log in their own way. Disposing each
 * Launch also fails the test if the game logged an error or exception.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Start;
using Telreto.FxR;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The rules a run rests on, played through the run's own controllers.</summary>
    public class InGameTests
    {
        /// <summary>
        /// The order matters: LoginAsGuest ends on the main page, where OpenReadyPopup finds its
        /// button, and StartRun presses a button of that popup; ruby and bestStage enter the save
        /// before LoginAsGuest's relaunch.
        /// </summary>
        static Launch InARun(int ruby = 0, int bestStage = 0)
        {
            var launch = new Launch();
            launch.LoginAsGuest(returning: true, ruby: ruby, bestStage: bestStage);
            launch.OpenReadyPopup();
            launch.StartRun();
            return launch;
        }

        [Fact]
        public void TeleportingToTheNextStageCostsThatStagesPriceAndStopsAtTheBestStage()
        {
            using (var launch = InARun(ruby: 5000, bestStage: 2))
            {
                var score = ScoreController.Instance;
                // Traced with bestStage 2: the first teleport costs 50 and reaches stage 1,
                // leaving MoneyUse 50 and the price 100; the second costs 100, so MoneyUse is 150,
                // and at the best stage the price reads int.MaxValue.
                Assert.Equal(50, score.MoneyForTeleport);

                launch.Host.Press("TeleportButton");
                Assert.True(launch.Host.FramesUntil(() => score.ScoreModel.Stage == 1 && PhaseController.Instance.CurrentGamePhase == GamePhase.PLAY, 300));
                Assert.Equal(50, score.ScoreModel.MoneyUse);
                Assert.Equal(100, score.MoneyForTeleport);

                // Active is false while Find cannot see the button, so the second press waits for
                // it to come back.
                Assert.True(launch.Host.FramesUntil(() => launch.Active("TeleportButton"), 300), launch.Host.Show());
                launch.Host.Press("TeleportButton");
                Assert.True(launch.Host.FramesUntil(() => score.ScoreModel.Stage == 2, 300));
                Assert.Equal(150, score.ScoreModel.MoneyUse);
                Assert.Equal(int.MaxValue, score.MoneyForTeleport);
            }
        }

        [Fact]
        public void AtGameOverARevivalItemBringsThePartyBackAndDecliningEndsTheRun()
        {
            using (var launch = InARun())
            {
                // Nobody plays, so the party dies on its own; the free revive must bring back PLAY
                // and a first hero, and declining the next game over must reach the result page.
                Assert.True(launch.Host.FramesUntil(() => launch.Active("GameOverItem/Root/ReviveFreeButton"), 6000), launch.Host.Show());
                Assert.Equal(GamePhase.GAMEOVER, PhaseController.Instance.CurrentGamePhase);

                launch.Host.Press("GameOverItem/Root/ReviveFreeButton");
                Assert.True(launch.Host.FramesUntil(() => PhaseController.Instance.CurrentGamePhase == GamePhase.PLAY, 300), launch.Host.Show());
                Assert.NotNull(HeroController.Instance.FirstHero);

                Assert.True(launch.Host.FramesUntil(() => launch.Active("GameOverItem/Root/NoButton"), 6000), launch.Host.Show());
                launch.Host.Press("GameOverItem/Root/NoButton");
                Assert.True(launch.Host.FramesUntil(() => launch.PagePath == "Page/Result/ResultStatPanel", 600), launch.Host.Show());
            }
        }

        [Fact]
        public void PauseStopsTheRunContinueResumesItAndQuittingFromThePauseMenuEndsIt()
        {
            using (var launch = InARun())
            {
                launch.Host.Press("PauseButton");
                // Five frames let the press reach the pause menu; STOP must also freeze
                // Time.timeScale at 0, and Continue must restore 1.
                launch.Host.Frames(5);
                Assert.Equal(GamePhase.STOP, PhaseController.Instance.CurrentGamePhase);
                Assert.Equal(0f, Time.timeScale);
                Assert.True(launch.Active("PauseMenu/ContinueButton"));

                launch.Host.Press("PauseMenu/ContinueButton");
                Assert.True(launch.Host.FramesUntil(() => PhaseController.Instance.CurrentGamePhase == GamePhase.PLAY && Time.timeScale == 1f, 300));

                launch.Host.Press("PauseButton");
                launch.Host.Frames(5);
                launch.Host.Press("PauseMenu/MainButton");
                Assert.True(launch.Host.FramesUntil(() => launch.PagePath == "Page/Result/ResultStatPanel", 600), launch.Host.Show());
            }
        }

        [Fact]
        public void TheFirstHerosBurstFiresEveryShotWithItsMultishot()
        {
            using (var launch = new Launch())
            {
                // The first slot's weapon made a bow, and its hero given the Burst and Multishot options, in the save.
                launch.LoginAsGuest(returning: true);
                // Each inventory holds a list of entries with a Value table, the first being the
                // first slot; the edits change the tables OfflineManager holds, so the saves below
                // write them.
                var weapon = (Hashtable)((Hashtable)((ArrayList)OfflineManager.Instance.WeaponInventory["WeaponInventory"])[0])["Value"];
                weapon["Name"] = "Weapon_2";
                var hero = (Hashtable)((Hashtable)((ArrayList)OfflineManager.Instance.CharacterInventory["CharacterInventory"])[0])["Value"];
                hero["Options"] = new ArrayList { "Burst", "Multishot" };
                // Saved before LoginAgain, which relaunches on the same data folder, so the new
                // game reads the changes.
                OfflineManager.Instance.SaveOfflieData("WeaponInventory.json", OfflineManager.Instance.WeaponInventory);
                OfflineManager.Instance.SaveOfflieData("CharacterInventory.json", OfflineManager.Instance.CharacterInventory);
                launch.LoginAgain();
                launch.OpenReadyPopup();
                launch.StartRun();

                // Three shots of three arrows each, the later two shots 0.2 s apart.
                var pools = Object.FindObjectsOfType<SpawnPool>();
                // Arrows are counted by identity: each frame, Attack_Arrow transforms missing from
                // the previous frame's set add to fired, so one arrow flying for several frames
                // counts once.
                var flying = new HashSet<Transform>();
                int fired = 0;
                launch.Host.Touch(1000, 100, TouchPhase.Began);
                for (int frame = 0; frame < 30; frame++)
                {
                    launch.Host.Frames(1);
                    var arrows = pools.SelectMany(p => p).Where(t => t.name == "Attack_Arrow").ToList();
                    fired += arrows.Count(t => !flying.Contains(t));
                    flying = new HashSet<Transform>(arrows);
                }
                Assert.Equal(9, fired);
            }
        }

        [Fact]
        public void TheFirstRunAfterTheOpeningIsTheTutorialWhichWaitsForTheJump()
        {
            using (var launch = new Launch())
            {
                // A new guest reaches the opening; skipping it must load InGame with the jump
                // prompt shown, and a touch at x 100 must clear the prompt within 120 frames.
                launch.LoginAsGuest(returning: false);
                launch.Host.Press("ImagePopupPanel/SkipButton");
                Assert.True(launch.Host.FramesUntil(() => Application.loadedLevelName == Scenes.InGame, 300));
                Assert.True(launch.Host.FramesUntil(() => launch.Host.Show().Contains("Tap the left side to jump."), 300), launch.Host.Show());

                launch.Host.Touch(100, 100, TouchPhase.Began);
                Assert.True(launch.Host.FramesUntil(() => !launch.Host.Show().Contains("Tap the left side to jump."), 120), launch.Host.Show());
            }
        }
    }
}

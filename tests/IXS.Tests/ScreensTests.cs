/*
 * Drives the client scene frame by frame through Step, which advances the engine by 0.1 seconds
 * and then waits while an AI is thinking, and reads the results back from UI singletons such as
 * EndTurnButton, TutorialScreenManager, HelpLayer and KrakenController. StartUntilPricing hooks a
 * start action onto the scene's start button, clicks it and steps until the end-turn button turns
 * active, returning the game GameHolder holds. Each test ends by asserting Engine.Exceptions is
 * empty, so an error thrown inside any frame fails it. The server test points
 * garvoVoSignalRHubRunner.Server at an IXSGameServer and resets it, with AlwaysAI, in a finally
 * block, so later tests in the "Client" collection run without them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Assets._GarvoVoLibs.Net.SignalRHubs;
using Assets.Scripts.UIScripts;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.MatchMaking;
using garvoVo.BaseLogic.Mechanics.Achievements;
using garvoVo.Logic.IXS.Messages.Messages;
using garvoVo.Logic.IXS.Model;
using garvoVo.Server;
using I2.Loc;
using IXS.Host;
using UI;
using UI.Resource;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace IXS.Tests
{
    /// <summary>The client's other screens: prompt, help, tutorial, menu scenes, a game on the server and its achievements.</summary>
    [Collection("Client")]
    public class ScreensTests
    {
        /// <summary>
        /// Two seats, passed both to the Scene and to every menu start call in these tests.
        /// </summary>
        private static readonly List<string> Names = new List<string> { "Ailsa", "Brodie" };

        /// <summary>Starts a local game (or the tutorial), the first seat played here, and steps until its pricing opens.</summary>
        private static Game StartUntilPricing(Scene scene, bool tutorial = false)
        {
            // One entry per seat: the null entry goes with the first seat, played here, and "easy"
            // with the second.
            var ais = Scene.AddAIs(new[] { null, "easy" });
            var menu = (MenuManager)MenuManager.Instance;
            // The flag is read when the click fires, choosing the tutorial or a local game; both
            // get the same names, AIs and 5.
            scene.StartButton.onClick.AddListener(() => { if (tutorial) menu.StartTutorial(Names, ais, 5); else menu.StartLocalGame(Names, ais, 5, null); });
            scene.StartButton.onClick.Invoke();
            // At most 300 frames, 30 seconds of engine time at 0.1 s each; the assertion after the
            // loop turns a timeout into a failure rather than a silent return.
            for (int frame = 0; frame < 300 && !EndTurnButton.Instance.Active; frame++) Step();
            Assert.True(EndTurnButton.Instance.Active);
            // The client's own game object, so later checks of GamePhase or players see it change
            // as frames run.
            return GameHolder.Instance.GetCurrentGameData().Data;
        }

        [Fact]
        public void ThePhasePromptSlidesInLocalizedAndOutQueuedAndTheHelpShowsThePhasesPanel()
        {
            var game = StartUntilPricing(new Scene(Names));
            var prompt = ActionPromptController.Instance.GetComponent<RectTransform>();
            Assert.Equal(LocalizationManager.GetTranslation("actionPromptSetPrice"), ActionPromptController.Instance.GetComponentInChildren<Text>().text);
            // Rules out the prompt showing the key text itself instead of a translation.
            Assert.NotEqual("actionPromptSetPrice", ActionPromptController.Instance.GetComponentInChildren<Text>().text);

            HelpLayer.Instance.ShowHelp();
            var panels = new[] { GamePhase.SetPricePhase, GamePhase.PurchasingPhase, GamePhase.ConstructionPhase };
            // The query is lazy and only runs inside Assert.Equal, after ShowHelp has run.
            var shown = panels.Select(p => Child(HelpLayer.Instance, p == GamePhase.SetPricePhase ? "pricingHelp" : p == GamePhase.PurchasingPhase ? "purchaseHelp" : "constructionHelp").gameObject.activeSelf);
            // Exactly the panel of the current phase is active and the other two are not.
            Assert.Equal(panels.Select(p => p == game.GamePhase), shown);
            // Ended while the prompt still slides in: it slides out once it is in.
            EndTurnButton.Instance.GetComponent<Button>().onClick.Invoke();
            // Twelve frames, 1.2 seconds, with the prompt's height recorded after each one.
            var heights = new List<float>();
            for (int frame = 0; frame < 12; frame++)
            {
                Step();
                heights.Add(prompt.anchoredPosition.y);
            }
            // 22 counts as the slid-in height and 62 as the slid-out one; exact float matches mean
            // the slide must end on those values, and a failure prints every recorded height.
            int inAt = heights.IndexOf(22f);
            Assert.True(inAt >= 0 && heights.IndexOf(62f) > inAt, string.Join(" ", heights));
            var help = HelpLayer.Instance.GetComponent<CanvasGroup>();
            Assert.True(help.alpha == 1f && help.interactable && help.blocksRaycasts);
            HelpLayer.Instance.Hide();
            // Five frames give the help layer time to fade before its canvas group is checked.
            for (int frame = 0; frame < 5; frame++) Step();
            Assert.True(help.alpha == 0f && !help.interactable && !help.blocksRaycasts);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TheMenusTutorialShowsEachStepAdvancesOnClicksAndItsGatesAsksBeforeLeavingAndEndsInTheMenu()
        {
            var scene = new Scene(Names);
            var manager = MainGameScreenManager.Instance;
            // The scene is built first, since StartUntilPricing needs its start button and the
            // managers it creates.
            var game = StartUntilPricing(scene, true);
            Guid here = game.PlayerGuidsSorted[0], other = game.PlayerGuidsSorted[1];
            var tutorial = TutorialScreenManager.Instance;
            // Step 0 must be shown at once, with its text and its "1/N" counter.
            AssertStep(0);
            tutorial.ShowTooltip(1);                      // no hints during the tutorial
            // The hint neither shows nor gets recorded on the device while the tutorial runs.
            Assert.False(PlayerPrefs.HasKey("Tooltip_ExtraCat"));

            EndTurnButton.Instance.EndTurn();              // pricing ends only at step 13
            TurnOrderController.Instance.GetPlayerInfo(other).ShowPlayerMap();   // maps switch only at steps 6 and 7
            Step();
            // After the refused end turn the button stays active: pricing is still open.
            Assert.True(EndTurnButton.Instance.Active);
            tutorial.Clicked();
            tutorial.Clicked();                            // a second click within a second counts once
            AssertStep(1);
            // Ordinary steps keep the blocker up so the game underneath takes no clicks.
            Assert.True(tutorial.Blocker.activeSelf);
            while (manager.TutorialStep < 6) Click(tutorial);
            // At step 6 showing the other seat's map is the in-game action the step waits for.
            TurnOrderController.Instance.GetPlayerInfo(other).ShowPlayerMap();
            // Steps 6, 7 and 13 wait for a click in the game: no blocker, and a click on the box skips nothing.
            Click(tutorial);
            AssertStep(7);
            Assert.False(tutorial.Blocker.activeSelf);
            // Showing this seat's map again answers step 7.
            TurnOrderController.Instance.GetPlayerInfo(here).ShowPlayerMap();
            while (manager.TutorialStep < 13) Click(tutorial);
            AssertStep(13);
            // Leaving asks first: a yes/no panel with the EndTutorialText translation, and No
            // keeps the tutorial going.
            tutorial.ExitClicked();
            var question = YesNoActionPanelManager.Instance;
            Assert.True(question.gameObject.activeSelf);
            Assert.Equal(LocalizationManager.GetTranslation("EndTutorialText"), question.GetComponentInChildren<Text>().text);
            question.NoClicked();
            // At step 13 ending the turn is what the step waits for, and it finishes the tutorial.
            EndTurnButton.Instance.EndTurn();
            for (int frame = 0; frame < 10; frame++) Step();
            // After its last step the tutorial ends in the menu, as its exit would, having moved no money.
            Assert.Equal(1f, MenuManager.Instance.GetComponent<CanvasGroup>().alpha);
            Assert.False(tutorial.Shown || manager.InTutorial);
            // The game stays in pricing and still waits on this seat: the tutorial's end turn
            // submitted nothing.
            Assert.Equal(GamePhase.SetPricePhase, game.GamePhase);
            Assert.Contains(here, game.AwaitingInputFromPlayers);
            // A free game started from the menu then runs: the tutorial's game holds nothing up.
            Assert.False(EndTurnButton.Instance.Active);
            ((MenuManager)MenuManager.Instance).StartLocalGame(Names, Scene.AddAIs(new[] { null, "easy" }), 5, null);
            for (int frame = 0; frame < 300 && !EndTurnButton.Instance.Active; frame++) Step();
            Assert.True(EndTurnButton.Instance.Active);

            // In a free game each hint shows once on this device.
            tutorial.ShowTooltip(0);
            // Eleven frames let the hint appear before it is checked.
            for (int frame = 0; frame < 11; frame++) Step();
            Assert.True(tutorial.Shown);
            // Hint 0 shows the "tut400" text and is recorded under "Tooltip_GainCat".
            Assert.Equal(LocalizationManager.GetTranslation("tut400"), tutorial.Content.text);
            tutorial.Clicked();
            Assert.False(tutorial.Shown);
            tutorial.ShowTooltip(0);
            for (int frame = 0; frame < 5; frame++) Step();
            // Asked again, hint 0 stays hidden because its key is now stored as 1.
            Assert.False(tutorial.Shown);
            Assert.Equal(1, PlayerPrefs.GetInt("Tooltip_GainCat"));
            Assert.Empty(Engine.Exceptions);
        }

        private static void AssertStep(int step)
        {
            // Five frames let the step's text and counter update first; the "000" format pads the
            // key, so step 7 reads "tut007" with the counter "8/" followed by TutorialSteps.
            for (int frame = 0; frame < 5; frame++) Step();
            Assert.Equal(step, MainGameScreenManager.Instance.TutorialStep);
            Assert.Equal(LocalizationManager.GetTranslation("tut" + step.ToString("000")), TutorialScreenManager.Instance.Content.text);
            Assert.Equal(step + 1 + "/" + MainGameScreenManager.Instance.TutorialSteps, TopPanelManager.Instance.GetComponentInChildren<Text>().text);
        }

        private static void Click(TutorialScreenManager tutorial)
        {
            // Eleven frames are 1.1 seconds, past the window within which a second click counts
            // only once.
            for (int frame = 0; frame < 11; frame++) Step();
            tutorial.Clicked();
        }

        [Fact]
        public void TheMenusIntroLoopsTheKrakenStrikesOnSpaceOrInRangeAndTheInputBlockSwitches()
        {
            new Scene(Names);
            var intro = UnityEngine.Object.FindObjectOfType<IntroAnimation>();
            var nessie = Child(intro, "nessie");
            // After 10.5 seconds the loops have brought nessie up to 0 or above and widened the
            // banner past 19.
            for (int frame = 0; frame < 105; frame++) Step();
            Assert.True(nessie.anchoredPosition.y >= 0f && Child(intro, "banner").sizeDelta.x > 19f);
            // Enabled again, the loops start over from the bottom, the old ones gone.
            intro.gameObject.SetActive(false);
            Step();
            intro.gameObject.SetActive(true);
            for (int frame = 0; frame < 20; frame++) Step();
            // Twenty frames after being enabled again, nessie is back at -102, the bottom of its
            // loop.
            Assert.Equal(-102f, nessie.anchoredPosition.y);

            var kraken = KrakenController.Instance;
            var group = kraken.GetComponent<CanvasGroup>();
            // Setup shows the kraken, and 30 frames bring it to full alpha.
            kraken.Setup();
            for (int frame = 0; frame < 30; frame++) Step();
            Assert.Equal(1f, group.alpha);
            Input.PressKey(KeyCode.Space);
            // After Space, 70 frames carry out the strike: the group fades out and "pull" ends at
            // -480.
            for (int frame = 0; frame < 70; frame++) Step();
            Assert.True(group.alpha <= 0f);
            Assert.Equal(-480f, Child(kraken, "pull").anchoredPosition.y);
            kraken.Setup();
            // A point at (600, 0) leaves the kraken shown, while (100, 100) below makes it strike
            // and fade.
            kraken.CheckRange(new Vector2(600f, 0f));
            for (int frame = 0; frame < 70; frame++) Step();
            Assert.Equal(1f, group.alpha);
            kraken.CheckRange(new Vector2(100f, 100f));
            for (int frame = 0; frame < 70; frame++) Step();
            Assert.True(group.alpha <= 0f);

            // Block toggles only the image's raycastTarget, which decides whether clicks are
            // caught.
            InputBlock.Instance.Block(false);
            Assert.False(InputBlock.Instance.GetComponent<Image>().raycastTarget);
            InputBlock.Instance.Block(true);
            Assert.True(InputBlock.Instance.GetComponent<Image>().raycastTarget);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void AGameOnTheServerOpensFromTheMenuPlaysARoundThroughTheHub()
        {
            var scene = new Scene(Names);
            var server = new IXSGameServer();
            // Hub calls from the client are answered by this server until the finally block clears
            // it.
            garvoVoSignalRHubRunner.Server = server.Answer;
            try
            {
                var seats = Names.Select(name => new PlayerIdNamePic { Id = Guid.NewGuid(), Name = name }).ToList();
                var gd = new CustomGameDescription
                {
                    GameId = Guid.NewGuid(), GameType = GameType.MultiplayerAsynchrounous, TurnTimeInMinutes = 5, SortedPlayerNamePairs = seats,
                    AdditionalGameData = new IXSAdditionalData { RandomSeed = 11, ScoringTiles = new List<int>() }
                };
                Guid here = seats[0].Id, ai = seats[1].Id;
                // The second seat is listed as an AI seat, so the server plays it.
                var id = server.CreateGame(gd, null, new List<Guid> { ai });
                var live = server.GetGame(id);
                // The client opens the server's game and plays only the first seat.
                scene.StartButton.onClick.AddListener(() => ((MenuManager)MenuManager.Instance).OpenServerGame(id, new List<Guid> { here }));
                scene.StartButton.onClick.Invoke();
                for (int frame = 0; frame < 300 && !EndTurnButton.Instance.Active; frame++) Step();
                var game = GameHolder.Instance.GetCurrentGameData().Data;
                // The seat played here prices by clicks, and its end turn goes through the hub; its AI plays it on.
                foreach (var button in new[] { "up 1", "EndTurn" }) UnityEngine.Object.FindObjectsOfType<Button>().Single(b => b.name == button).onClick.Invoke();
                // With AlwaysAI set, a fresh easy AI at index 0 plays this seat's later turns, so
                // the round can finish without clicks.
                AIHolder.Instance.AlwaysAI = true;
                AIHolder.Instance.AIs[0] = Scene.AddAIs(new[] { "easy" })[0];
                AIHolder.Instance.InitAIs(game, true);
                // Up to 2000 frames until round 1 begins; then AlwaysAI is turned off and 300 more
                // frames let the last messages arrive.
                for (int frame = 0; frame < 2000 && game.CurrentRoundIndex < 1; frame++) Step();
                AIHolder.Instance.AlwaysAI = false;
                for (int frame = 0; frame < 300; frame++) Step();

                Assert.Equal(1, live.CurrentRoundIndex);
                var stream = server.GetStream(id);
                // This seat's first pricing, from the "up 1" click, reached the server as 2, 1,
                // -1.
                Assert.Equal(new[] { 2, 1, -1 }, stream.OfType<RequestSetPriceMessage>().First(p => p.PlayerId == here).Prices);
                Assert.Contains(stream, m => m is RequestPlaceTileMessage p && p.PlayerId == here);
                Assert.Contains(stream, m => m is RequestPlaceTileMessage p && p.PlayerId == ai);
                // The screen's game went as the server's did, and shows it.
                Assert.Equal(live.GamePhase, game.GamePhase);
                // With AlwaysAI off, the server waits only on this seat.
                Assert.Equal(new[] { here }, live.AwaitingInputFromPlayers);
                foreach (var seat in seats.Select(s => s.Id))
                {
                    Assert.Equal(live.Players[seat].Tiles, game.Players[seat].Tiles);
                    Assert.Equal(live.Players[seat].Gold, game.Players[seat].Gold);
                    // Each seat's score label shows the server's score as plain text.
                    Assert.Equal(live.Players[seat].Score + "", TurnOrderController.Instance.GetPlayerInfo(seat).GetScoreTarget().GetComponent<Text>().text);
                }

                Assert.Empty(Engine.Exceptions);
            }
            finally
            {
                // Reset even on failure, since the hub runner and the AI holder are shared by the
                // collection's other tests.
                garvoVoSignalRHubRunner.Server = null;
                AIHolder.Instance.AlwaysAI = false;
            }
        }

        private static RectTransform Child(Component parent, string name)
        {
            // Inactive children are included; Single throws if the name is missing or repeated.
            return parent.GetComponentsInChildren<RectTransform>(true).Single(t => t.name == name);
        }

        private static void Step()
        {
            // Each frame is 0.1 seconds; sleeping while AIThinking lets an AI's answer land before
            // the next frame.
            Engine.Step(0.1f);
            while (MessageManager.Instance.AIThinking) Thread.Sleep(1);
        }
    }
}

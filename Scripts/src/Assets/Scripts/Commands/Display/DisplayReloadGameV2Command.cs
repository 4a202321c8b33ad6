/*
 * Rebuilds the game screen after a reload for this game's Game, Player and Statistics types, by
 * filling in the hooks of the generic base command. The base class decides when each hook runs.
 * These hooks rebuild a game from the stored additional data and start it with a dummy message
 * manager. They pass reload messages through a manager created on first use and set up AI.
 * Finally, they put the screen back into the saved phase by prompting again the players the rules
 * are waiting on.
 */
using System;
using garvoVo.BaseLogic.MatchMaking;
using garvoVo.Logic.Base.garvoVoMessaging;
using garvoVo.Logic.Base.Controllers;
using garvoVo.Logic.IXS.Controller;
using garvoVo.Logic.IXS.Model;
using garvoVo.Logic.IXS.Messages;
using _GarvoVoLibs;
using Assets.Scripts.AIBehaveRuntime;
using Promises;
using garvoVo.BaseLogic.BaseModel;
using Assets.Scripts.UI;

namespace Assets.Scripts.Commands.Display
{
    public class DisplayReloadGameV2Command : DisplayReloadGameV2CommandBase<Game, Player, Statistics>
    {
        public DisplayReloadGameV2Command(object game, bool isLocal) : base((Game) game, isLocal)
        {
        }

        protected override void HandleReloadMessageManagerMessage(garvoVoMessageBase action)
        {
            // The manager is created on the first message and bound to the current game, then
            // reused for every later message.
            if (this.ReloadMessageManager == null)
            {
                this.ReloadMessageManager = new ReloadMessageManager() {Game = this.game};
            }

            this.ReloadMessageManager.HandleMessage(action);
        }

        protected override Game CreateGameFromAddtionalData(Game game)
        {
            // The stored additional data must be IXSAdditionalData, or the cast throws; its saved
            // parameters are passed to CreateNewGame in order.
            var additionalGameData = (IXSAdditionalData)game.NetworkGameInfos.AdditionalGameData;
            var currentGame = GameLogicController.CreateNewGame(additionalGameData.GameType,
                                                                additionalGameData.GameId,
                                                                additionalGameData.TurnTimeInMinutes,
                                                                additionalGameData.SortedPlayerNamePairs,
                                                                additionalGameData.Wanderer,
                                                                additionalGameData.ScoringTiles,
                                                                additionalGameData.RandomSeed,
                                                                additionalGameData.AsyncAIPriceing,
                                                                additionalGameData.AsyncAIConstruction,
                                                                false);
            // The new game takes over the loaded game's network info.
            currentGame.NetworkGameInfos = game.NetworkGameInfos;
            return currentGame;
        }

        protected override void StartGame(Game game)
        {
            // The game is started with a dummy message manager rather than
            // MessageManager.Instance.
            new GameLogicController().StartGame(game, new IXSDummyMessageManager());
        }


        

        protected override void AdditonalSetup()
        {
            ((MenuManager)MenuManager.Instance).AdditionalBackgrounds.SetActive(false);
        }

        protected override Promise AdditionalStartGameAnimations()
        {
            // Resolves only after the HUD update completes.
            var def = new Deferred();
            MainGameScreenManager.Instance.UpdateHUDInfos().Done(() => def.Resolve());
            return def.Promise();

        }

        protected override void InitAI(int index)
        {
            AIHolder._.InitAI(index, this.game, true);
        }
        
        protected override void DisplayReloadedGame()
        {
            // Queued server messages are dropped before the screen is rebuilt from the game state.
            MessageManager._.QueuedServerMessages.Clear();
            // When AlwaysAI is set, every AI is initialised again for this game.
            if(AIHolder._.AlwaysAI)
            {
                AIHolder._.InitAIs(this.game, true);
            }
            // Keeps a separate Game built from the current one as LastStadium, with Copy set to
            // false and the same Id.
            MainGameScreenManager.Instance.LastStadium = new Game(this.game) {Copy = false, Id = this.game.Id};
            // Outside pricing no turn's start picks the seat the screen shows, so the reload does:
            // the first seat played here, or the first seat.
            var localPlayers = GameHolder.Instance.GetCurrentGameData().LocalPlayers;
            if (this.game.GamePhase != GamePhase.SetPricePhase)
            {
                MainGameScreenManager.Instance.SetActiveLocalPlayer(localPlayers.Count > 0 ? localPlayers[0] : this.game.PlayerOrder[0], true, "reload", false);
            }
            // An ended game goes straight to the end screen and exit transition; no phase prompts
            // are issued.
            if(this.game.MetaGameInfos.GameEnded)
            {
                // When ScoresManager is absent, only the end screen and the exit transition run.
                if(ScoresManager._ != null)
                {
                    ScoresManager._.Init(this.game, true);
                }

                MainGameScreenManager._.DisplayEndGame();
                MainGameScreenManager._.MenuTweener.StartTransition("Exit");
            }
            else if(this.game.GamePhase == GamePhase.ConstructionPhase)
            {
                //buildingPhase
                if(this.game.AwaitingInputFromPlayers.Contains(garvoVoIdentityManager._.garvoVoId))
                {
                    // When this device's identity is among those awaited, only that player is
                    // prompted, and the pricing controls are disabled.
                    MessageManager._.InteractionPlayerTurn(garvoVoIdentityManager._.garvoVoId);
                    MessageManager._.InteractionConstructionPhase(garvoVoIdentityManager._.garvoVoId, this.game.Players[garvoVoIdentityManager._.garvoVoId].TilesToPlace, true);
                    CommerceController.Instance.DisablePricings();
                }
                else
                {
                    // Every awaited player is prompted again, in the order the rules prompt them (a
                    // local game awaits each of its seats here).
                    for (int i = this.game.AwaitingInputFromPlayers.Count - 1; i >= 0; i--)
                    {
                        MessageManager._.InteractionPlayerTurn(this.game.AwaitingInputFromPlayers[i]);
                        MessageManager._.InteractionConstructionPhase(this.game.AwaitingInputFromPlayers[i],
                                                                      this.game.Players[this.game.AwaitingInputFromPlayers[i]].TilesToPlace, true);
                    }
                }
            }
            else if(this.game.GamePhase == GamePhase.SetPricePhase)
            {
                // Same pattern as construction: the own identity alone if awaited, otherwise every
                // awaited player from last to first, without DisablePricings.
                if(this.game.AwaitingInputFromPlayers.Contains(garvoVoIdentityManager._.garvoVoId))
                {
                    MessageManager._.InteractionPlayerTurn(garvoVoIdentityManager._.garvoVoId);
                    MessageManager._.InteractionSetPricePhase(garvoVoIdentityManager._.garvoVoId);
                }
                else
                {
                    for (int i = this.game.AwaitingInputFromPlayers.Count - 1; i >= 0; i--)
                    {
                        MessageManager._.InteractionPlayerTurn(this.game.AwaitingInputFromPlayers[i]);
                        MessageManager._.InteractionSetPricePhase(this.game.AwaitingInputFromPlayers[i]);
                    }
                }
            }
            else if(this.game.GamePhase == GamePhase.PurchasingPhase)
            {
                // Purchasing prompts a single player: the own identity if awaited, otherwise the
                // first awaited one. For example, awaited [C, A] prompts C. An empty awaited list
                // makes index 0 throw.
                if(this.game.AwaitingInputFromPlayers.Contains(garvoVoIdentityManager._.garvoVoId))
                {
                    MessageManager._.InteractionPlayerTurn(garvoVoIdentityManager._.garvoVoId);
                    MessageManager._.InteractionPurchasingPhase(garvoVoIdentityManager._.garvoVoId, true);
                }
                else
                {
                    MessageManager._.InteractionPlayerTurn(this.game.AwaitingInputFromPlayers[0]);
                    MessageManager._.InteractionPurchasingPhase(this.game.AwaitingInputFromPlayers[0], true);
                }
            }
            else
            {
                // Any phase other than the three handled above stops the reload with an exception.
                throw new Exception("Don't know where to start from");
            }
        }

        /// <summary>
        /// Runs the same end sequence as the ended-game branch of DisplayReloadedGame.
        /// </summary>
        protected override void DisplayEndGame()
        {
            ScoresManager._.Init(this.game, true);
            MainGameScreenManager._.DisplayEndGame();
            MainGameScreenManager._.MenuTweener.StartTransition("Exit");
        }
    }
}

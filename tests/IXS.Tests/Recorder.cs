/*
 * Logs the engine's prompt callbacks as "kind playerId" strings in Calls and keeps the standings
 * passed to DisplayVictory. NewGame creates and starts a game through GameLogicController with
 * this Recorder as its message manager, so tests can send requests and then inspect both the game
 * and the log.
 */
using System;
using System.Collections.Generic;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.MatchMaking;
using garvoVo.Logic.IXS.Controller;
using garvoVo.Logic.IXS.Model;

namespace IXS.Tests
{
    /// <summary>Records the engine's prompts and the final standings.</summary>
    public class Recorder : IXSDummyMessageManager
    {
        public readonly List<string> Calls = new List<string>();
        /// <summary>
        /// Stays null until DisplayVictory is called.
        /// </summary>
        public List<Guid> Victory;

        public override void InteractionSetPricePhase(Guid playerId) { Calls.Add("price " + playerId); }
        public override void InteractionPurchasingPhase(Guid playerId, bool reload) { Calls.Add("purchase " + playerId); }
        /// <summary>
        /// Only the phase and the player are logged; tilesToPlace and reload are dropped.
        /// </summary>
        public override void InteractionConstructionPhase(Guid playerId, List<int> tilesToPlace, bool reload) { Calls.Add("construct " + playerId); }
        public override void InteractionEndTurn(Guid playerId) { Calls.Add("endturn " + playerId); }
        public override void DisplayVictory(List<Guid> scoreorder) { Victory = scoreorder; }

        /// <summary>A started game of the given seats, created as a server or the client creates it.</summary>
        public static Game NewGame(int seats, int seed, Recorder mm, List<int> scoringTiles = null)
        {
            var pairs = new List<PlayerIdNamePic>();
            // Every call makes new Guids, so two games never share seat ids, even when they use
            // the same seed.
            for (int i = 0; i < seats; i++) pairs.Add(new PlayerIdNamePic { Id = Guid.NewGuid(), Name = "P" + i, ImageUrl = "pic" + i });
            var controller = new GameLogicController();
            var game = controller.CreateNewGame(new CustomGameDescription
            {
                GameId = Guid.NewGuid(),
                GameType = GameType.SinglePlayerHotseat,
                TurnTimeInMinutes = 5,
                SortedPlayerNamePairs = pairs,
                AdditionalGameData = new IXSAdditionalData { RandomSeed = seed, ScoringTiles = scoringTiles ?? new List<int>() }
            });
            // StartGame receives mm, so the first prompts are already in Calls when NewGame
            // returns.
            controller.StartGame(game, mm);
            return game;
        }
    }
}

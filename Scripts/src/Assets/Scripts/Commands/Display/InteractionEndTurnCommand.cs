/*
 * Handles the end of a player's turn. When that player is AI-controlled, the selected AI's
 * DoEndTurn runs through MessageManager.RunAI, and the promise resolves right after handing it
 * over. Otherwise the command logs a warning and resolves. Nothing on screen changes in either
 * path.
 */
using System;
using Promises;
using garvoVo.Logic.IXS;
using garvoVo.Logic.IXS.Model;
using System.Threading;
using Assets.Scripts.AIBehaveRuntime;
using garvoVo.Logic.IXS.AI;
using _GarvoVoLibs;
using UnityEngine;

namespace Assets.Scripts.Commands.Display
{
    using garvoVo.BaseLogic;

    public class InteractionEndTurnCommand : ICommand
    {
        private Guid playerId;
        
        public InteractionEndTurnCommand(Guid pId)
        {
            this.playerId = pId;
        }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();


            try
            {
                var game = GameHolder.Instance.GetCurrentGameData();
                // Same AI test as the construction phase: a local game with the player listed as
                // AI, or AlwaysAI with a local player.
                if (game.IsLocal && game.AiPlayers.Contains(this.playerId) || AIHolder.Instance.AlwaysAI && game.LocalPlayers.Contains(this.playerId))
                {
                    // The player's index in PlayerGuidsSorted picks the AI; it is -1 if the id is
                    // not listed.
                    int playernumber = game.Data.PlayerGuidsSorted.IndexOf(this.playerId);
                    MessageManager.Instance.RunAI(o =>
                    {
                        // AI failures are logged and do not reject the returned promise.
                        try
                        {
                            AIHolder.Instance
                                .SelectedAI(playernumber, GameHolder.Instance.GetCurrentGameData().Data)
                                .AI.DoEndTurn(
                                    GameHolder.Instance.GetCurrentGameData().Data,
                                    MessageManager.Instance, playerId);
                        }
                        catch (Exception e)
                        {
                            Db.LogException(e.Message, e);
                        }
                    });
                    def.Resolve();
                }
                else
                {
                    Db.LogWarning("END TURN!");
                    def.Resolve();
                }


            }
            catch (Exception e)
            {
                def.Reject(e);
            }

            return def.Promise();
        }

        public string MessageAsString()
        {
            return String.Empty;
        }
    }
}

/*
 * Marks the start of a player's turn. It sets the active marker for the player. For local players
 * it also sets the commerce marker and saves a copy of the game once per phase. Outside the
 * set-price phase it stops there. In that phase, if SetActiveLocalPlayer accepts the switch, the
 * end-turn button is disabled and a hot-seat blend covers the screen. Behind the blend, commerce
 * hides, the player's tiles spawn and commerce updates, and the promise resolves when the blend is
 * removed.
 */
using System;
using System.Linq;
using Promises;
using garvoVo.Logic.IXS.Model;
using UnityEngine.UI;
using UnityEngine;
using Assets.Scripts.Helpers;
using _GarvoVoLibs;

namespace Assets.Scripts.Commands.Display
{
    using garvoVo.BaseLogic;

    public class InteractionPlayerTurnCommand : ICommand
    {
        private Guid PlayerId;
        private bool Reload;

        public InteractionPlayerTurnCommand(Guid pId)
        {
            this.PlayerId = pId;
        }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();

            try
            {
                var game = GameHolder.Instance.GetCurrentGameData();

                TurnOrderController.Instance.GetPlayerInfo(this.PlayerId).SetActiveMarker();

                if (game.LocalPlayers.Contains(this.PlayerId))
                {
                    CommerceController.Instance.SetActiveMarker(true);
                }
                // lastSave holds the last phase saved, so only the first local player's turn in
                // each phase takes a snapshot; the next phase change saves again.
                if (game.LocalPlayers.Contains(PlayerId) && game.Data.GamePhase != MainGameScreenManager.Instance.lastSave)
                {
                    MainGameScreenManager.Instance.lastSave = game.Data.GamePhase;
                    Db.LogWarning("SAVE " + game.Data.GamePhase + " " + PlayerId);
                    MainGameScreenManager.Instance.LastStadium = new Game(game.Data);
                }

                if(game.Data.GamePhase != GamePhase.SetPricePhase)
                {
                    def.Resolve();
                    return def.Promise();
                }

                var newPlayer = game.Data.Players[PlayerId];
                // instantUpdate is the negation of CheckGamePhase and is passed both to the player
                // switch and to SpawnTiles.
                bool instantUpdate = !MainGameScreenManager.Instance.CheckGamePhase(game.Data.GamePhase);
                if (MainGameScreenManager.Instance.SetActiveLocalPlayer(this.PlayerId, instantUpdate, "start turn", false))
                {
                    EndTurnButton.Instance.Deactivate();
                    HotSeatBlend._.Show(true).Done(() =>
                    {
                        CommerceController.Instance.Hide().Done(() =>
                        {
                            TileSlotController.Instance.SpawnTiles(newPlayer, instantUpdate, false).Done(() =>
                            {
                                CommerceController.Instance.UpdateData(newPlayer, false);
                                HotSeatBlend._.Show(false).Done(() => { def.Resolve(); });
                            });

                        });
                    });
                } else
                {
                    // If the switch is refused, nothing more is shown and the promise resolves at
                    // once.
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

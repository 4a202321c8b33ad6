/*
 * Starts the construction phase for one player and decides who handles it. It first refreshes turn
 * info and closes the shop and commerce displays. On reload it also refreshes the shops and,
 * shortly after, reopens the other players' shops. An AI-controlled player gets its construction
 * moves from the selected AI through MessageManager.RunAI, and the promise resolves straight away.
 * The active local player gets the construction animation, then either a fresh tile spawn with
 * full interaction or the next placement step. Anyone else resolves at once.
 */
using System;
using Promises;
using garvoVo.Logic.IXS.Model;
using System.Collections.Generic;
using System.Threading;

using System.Linq;
using Assets.Scripts.AIBehaveRuntime;
using garvoVo.Logic.IXS;
using garvoVo.Logic.IXS.AI;
using _GarvoVoLibs;

using UnityEngine;


namespace Assets.Scripts.Commands.Display
{
    using garvoVo.BaseLogic;

    public class InteractionConstructionPhaseCommand : ICommand
    {
        private Guid PlayerId;
        private List<int> TilesToPlace;
        /// <summary>
        /// True when the phase is being restored rather than entered normally; it triggers the shop
        /// refresh here and again in the local-player path.
        /// </summary>
        private bool reload;

        public InteractionConstructionPhaseCommand(Guid playerId, List<int> tilesToPlace, bool reload)
        {
            this.PlayerId = playerId;
            this.TilesToPlace = tilesToPlace;
            this.reload = reload;
        }

        public Promise<Exception> Execute()
        {
            Deferred<Exception> def = new Deferred<Exception>();

            try
            {
                TurnOrderController.Instance.UpdateInfos();

                PlayerShopController.Instance.HidePricing();
                PlayerShopController.Instance.DeactivateShop();
                CommerceController.Instance.Hide();
                var game = GameHolder.Instance.GetCurrentGameData();

                if (reload)
                {
                    Db.LogWarning("RELOAD!");

                    PlayerShopController.Instance.UpdateShops(true);

                    // Shops are reopened 0.01 seconds after UpdateShops; the shop of whoever is
                    // the active local player at that moment stays closed.
                    Run.After(0.01f, () =>
                    {
                        var playerOrder = game.Data.GetNextPlayerOrder(PlayerId);

                        for (int i = 0; i < playerOrder.Count; i++)
                        {
                            if (playerOrder[i] != MainGameScreenManager.Instance.ActiveLocalPlayer)
                            {
                                TileShopController tileShop = PlayerShopController.Instance.GetPlayerShop(playerOrder[i]);

                                tileShop.ShowShop();
                            }
                        }
                    });
                }

                // && binds tighter than ||. A player counts as AI when the game is local and lists
                // them as AI, or when AlwaysAI is set and they are a local player.
                if (game.IsLocal && game.AiPlayers.Contains(PlayerId) || AIHolder.Instance.AlwaysAI && game.LocalPlayers.Contains(PlayerId))
                {
                    // The AI is chosen by the player's index in PlayerGuidsSorted; an id missing
                    // from the list gives -1.
                    int playernumber = game.Data.PlayerGuidsSorted.IndexOf(this.PlayerId);
                    MessageManager.Instance.RunAI(o =>
                    {
                        // Exceptions from the AI are only logged here and never reach def.
                        try
                        {
                            AIHolder.Instance.SelectedAI(playernumber, GameHolder.Instance.GetCurrentGameData().Data)
                                .AI.DoConstructionPhase(GameHolder.Instance.GetCurrentGameData().Data, MessageManager.Instance, this.PlayerId,
                               this.TilesToPlace);
                        }
                        catch (Exception e)
                        {
                            Db.LogException(e.Message, e);
                        }
                    });
                    // Resolves right after handing the work to RunAI, not from inside the AI
                    // callback.
                    def.Resolve();
                } else if (this.PlayerId == MainGameScreenManager.Instance.ActiveLocalPlayer)
                {
                    ScoringController.Instance.UpdateAvailableScoring();
                    MapController.Instance.SwitchAnimation(game.Data.Players[PlayerId], "construction").Done(() =>
                    {
                        // No placement orders means the turn is just starting: show the prompt,
                        // spawn the tiles, then open construction.
                        if (game.Data.Players[PlayerId].TilePlacementOrders.Count == 0)
                        {
                            ActionPromptController.Instance.ShowActionPrompt(GamePhase.ConstructionPhase);
                            TileSlotController.Instance.SpawnTiles(game.Data.Players[PlayerId], true, false).Done(() =>
                            {
                                if (reload)
                                {
                                    PlayerShopController.Instance.UpdateShops(true);

                                    Run.After(0.01f, () =>
                                    {
                                        var playerOrder = game.Data.GetNextPlayerOrder(PlayerId);

                                        for (int i = 0; i < playerOrder.Count; i++)
                                        {
                                            // This branch excludes PlayerId, which equalled the
                                            // active local player when the branch was chosen.
                                            if (playerOrder[i] != this.PlayerId)
                                            {
                                                TileShopController tileShop = PlayerShopController.Instance.GetPlayerShop(playerOrder[i]);

                                                tileShop.ShowShop();
                                            }
                                        }
                                    });
                                }

                                // Zoom, interaction and the turn-start sound come only after the
                                // tiles have spawned, and def resolves last.
                                MapZoom.Instance.ZoomToManual();
                                TileSlotController.Instance.StartConstruction(true);
                                TurnOrderController.Instance.SetInteraction(true);
                                ScoringController.Instance.SetInteraction(true);
                                TurnOrderController.Instance.WaitForPlayers();
                                SoundManager.Instance.Play("TurnStart");
                                def.Resolve();
                            });
                        }
                        else
                        {
                            // The next tile of the hand: if none fits any more, the end-turn
                            // button discards them.
                            TileSlotController.Instance.StartConstruction(true);

                            def.Resolve();
                        }

                    });
                }
                else
                {
                    // Players who are neither AI-controlled nor the active local player get no
                    // display here.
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

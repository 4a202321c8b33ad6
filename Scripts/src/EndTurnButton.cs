using _GarvoVoLibs;
using garvoVo.Logic.IXS.Model;
using Promises;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// <para>Provides the functionality of the highly essential <c>EndTurnButton</c>.</para>
/// </summary>
public class EndTurnButton : zfMonoBehaviourSingleton<EndTurnButton> {

    /// <summary>
    /// <para>Used by the pulsing animation.</para>
    /// </summary>
    public AnimationCurve curve;

    /// <summary>
    /// <para>Stores the <c>Guid</c> of the current player.</para>
    /// </summary>
    private Guid currentPlayer;

    /// <summary>
    /// <para>Reference to this button's own component.</para>
    /// </summary>
    [SerializeField]
    private Button button;

    /// <summary>
    /// Set by ActivatePricing and cleared only after ConfirmPricing runs in a non-tutorial pricing
    /// end turn.
    /// </summary>
    private bool pricing;

    /// <summary>
    /// Set by ActivatePurchase; cleared when a purchase end turn or RemoteBuy consumes it, and set
    /// again when the tutorial blocks the no-tile case.
    /// </summary>
    private bool purchase;
    private Guid otherPlayer;
    /// <summary>
    /// A value of -1 means no tile was chosen, which EndTurn handles as a decline-or-skip path.
    /// </summary>
    private int purchaseTileID;

    /// <summary>
    /// <para>Property for the <c>Active</c> flag.</para>
    /// </summary>
    public bool Active { get; set; }

    /// <summary>
    /// <para>Activates the pricing version of this button</para>
    /// </summary>
    public void ActivatePricing(Guid playerId) {
        pricing = true;
        Activate(playerId);
    }

    /// <summary>
    /// <para>Activates the purchase version of this button</para>
    /// </summary>
    public void ActivatePurchase(Guid playerId, Guid fromPlayer, int tileID) {
        purchase = true;
        otherPlayer = fromPlayer;
        purchaseTileID = tileID;
        Activate(playerId);
    }

    /// <summary>
    /// <para>Activates this <c>EndTurnButton</c></para>
    /// </summary>
    public void Activate(Guid playerId) {
        // The toggle sound plays and the pulse starts only on a real off-to-on change, so repeated
        // activation stays silent and runs one pulse.
        bool wasActive = Active;
        if (!Active) SoundManager.Instance.Play("Toggle");

        Active = true;

        // Activate UI Button and store reference to current player
        button.interactable = true;
        currentPlayer = playerId;

        // Start end turn prompt pulsing animation 
        if (!wasActive) StartCoroutine(Pulse());
    }

    /// <summary>
    /// <para>Deactivates this <c>EndTurnButton</c></para>
    /// </summary>
    public void Deactivate() {
        // Plays only on an on-to-off change, so repeated deactivation stays silent.
        if (Active) SoundManager.Instance.Play("Toggle");

        Active = false;

        button.interactable = false;
    }


    /// <summary>
    /// <para>This method is triggered by the button's onClick when the player clicks the EndTurn button.</para>
    /// <para>It depends on the game phase.</para>
    /// </summary>
    public void EndTurn() {
        // Ignores clicks while inactive, so one activation yields at most one end-turn request.
        if (!Active) return;
        // Refuses to end the turn while a tile is still being dragged, since the purchase path
        // below reads the dragged object.
        if (TileDragController.draggedObject != null && TileDragController.draggedObject.DragState != DragState.Idle) return;

        // Reset action prompt marker
        CommerceController.Instance.SetActiveMarker(false);

        SoundManager.Instance.Play("EndTurnButton");

        var gd = GameHolder.Instance.GetCurrentGameData();

        // Hide action prompt in any case
        ActionPromptController.Instance.HideActionPrompt();

        // Only actually do something if the player is actually in the correct phase and his action is finished
        if (gd.Data.GamePhase == GamePhase.SetPricePhase) {
            // In tutorial mode players don't actually want to gain/lose money, so cancel this action and go to next tutorial step
            if (MainGameScreenManager.Instance.Tutorial == (int)TutorialType.Tutorial) {
                // Only tutorial step 13 may end a pricing turn; every other tutorial step ignores
                // the click and, by returning here, also leaves the button active.
                if (MainGameScreenManager.Instance.TutorialStep == 13) {
                    Run.After(0.5f, () => {
                        CommerceController.Instance.Hide();
                        TutorialHelper.Instance.AdvanceTutorial(false);
                    });
                } else {
                    return;
                }
            } else {
                if (pricing) {
                    CommerceController.Instance.ConfirmPricing();

                    pricing = false;
                }

                SoundManager.Instance.Play("TurnEnd");
                MessageManager.Instance.RequestEndTurn(currentPlayer);
            }

        } else if (gd.Data.GamePhase == GamePhase.PurchasingPhase) {
            if (purchase) {
                purchase = false;
                Db.Log("Purchase: " + currentPlayer + " " + otherPlayer + " " + purchaseTileID);
                if (purchaseTileID != -1) {
                    // Buys the tile waiting in the shop drop, whichever tile was dragged last;
                    // the requests run only after it completes.
                    TileDragController.draggedObject.Purchase().Done(() => {

                        /*  In tutorial mode players don't actually want to gain/lose money, so cancel this action and go to next tutorial step   */
                        if (MainGameScreenManager.Instance.Tutorial == (int)TutorialType.Tutorial)
                        {
                            TutorialHelper.Instance.AdvanceTutorial(false);
                            return;
                        }

                        //Request the purchase!!!!!
                        //The host will send to the involved player who got buyed a confirmation-> response to the server
                        //The server sends to the buyer that the trade is accepted -> response to the server that then sends the final message to the host that will confirm the endturn confirming the sale
                        MessageManager.Instance.RequestPurchase(currentPlayer, otherPlayer, purchaseTileID);    // GM.TO GS. request a transaction

                        SoundManager.Instance.Play("TurnEnd");
                        MessageManager.Instance.RequestEndTurn(currentPlayer);       // GM.TO GS. end turn, as now we're done with our purchase
                    });
                }
                else
                {
                    
                    //In tutorial mode players don't actually want to gain/lose money, so cancel this action and go to next tutorial step    
                    if (MainGameScreenManager.Instance.Tutorial == (int)TutorialType.Tutorial)
                    {
                        //reactivate purchase
                        purchase = true;
                        return;
                    }

                    //Searching for a tile with  a lower price than the player gold
                    var gold = gd.Data.Players[currentPlayer].Gold + 1;
                    for (int i = 0; i < gd.Data.PlayerGuidsSorted.Count; i++)
                    {
                        if (gd.Data.PlayerGuidsSorted[i] != currentPlayer)
                        {
                            Player player = gd.Data.Players[gd.Data.PlayerGuidsSorted[i]];
                            for (int j = 0; j < player.TilePrices.Count; j++)
                            {
                                // Prices of zero or less are skipped, so they never count as
                                // affordable. Example: gold 10, prices 0, 12, 7 leave gold at 7.
                                if (player.TilePrices[j] > 0 && player.TilePrices[j] < gold)
                                {
                                    gold = player.TilePrices[j];
                                }
                            }
                        }
                    }

                    // At least one affordable tile exists, so the player is sent to DontBuy
                    // instead of ending the turn with no purchase.
                    if (gold <= gd.Data.Players[currentPlayer].Gold)
                    {
                        CommerceController.Instance.DontBuy();
                    }
                    else
                    {
                        // Reached only when nothing is affordable; the request is sent with tile
                        // -1.
                        MessageManager.Instance.RequestPurchase(currentPlayer, otherPlayer, purchaseTileID);    // GM.TO GS. request a transaction
                        MessageManager.Instance.RequestEndTurn(currentPlayer);       // GM.TO GS. end turn, as now we're done with our purchase
                    }
                }
            } else {
                PlayerShopController.Instance.DeactivateShop();
                SoundManager.Instance.Play("TurnEnd");
                MessageManager.Instance.RequestEndTurn(currentPlayer);       // GM.TO GS. end turn, as now we're done with our purchase
            }
        } else if (gd.Data.GamePhase == GamePhase.ConstructionPhase) {
            // Copied before the asynchronous Confirm so the later callback ends the turn for this
            // player even if currentPlayer changes meanwhile.
            var playerId = currentPlayer;
            if (TileSlotController.Instance.CheckConfirm()) {
                // Manually check for the confirm. Normal mechanism works this one out.
                TileSlotController.Instance.Confirm()
                    .Done(() => {
                        if (MainGameScreenManager.Instance.Tutorial == (int)TutorialType.Story || MainGameScreenManager.Instance.Tutorial == (int)TutorialType.Tutorial) {
                            TutorialHelper.Instance.AdvanceTutorial(false);
                        } else {
                            Db.LogWarning("END CONSTRUCTION");
                            SoundManager.Instance.Play("TurnEnd");
                            MessageManager.Instance.RequestEndTurn(playerId);
                        }
                    });
            }
        }

        // Runs at once, before any pending promise callbacks, so the button is off while a
        // purchase or confirm is still in progress.
        Deactivate();
    }

    /// <summary>
    /// <para>Enables all of the behaviour of the button required to play over the network</para>
    /// </summary>
    public void RemoteBuy() {
        // Same request sequence as the purchase path in EndTurn, without the tutorial and tile
        // checks.
        purchase = false;
        MessageManager.Instance.RequestPurchase(currentPlayer, otherPlayer, purchaseTileID);    // GM.TO GS. request a transaction
        SoundManager.Instance.Play("TurnEnd");
        MessageManager.Instance.RequestEndTurn(currentPlayer);
        Deactivate();
    }

    /// <summary>
    /// <para>Simple pulsing animation</para>
    /// </summary>
    private IEnumerator Pulse() {
        // Timer runs from 0 to 1 and back as the curve input, giving the scale between 1 and
        // targetScale.
        float timer = 0;
        int direction = 1;
        float speed = 1.5f;
        float targetScale = 1.2f;
        while (Active) {
            timer += Time.deltaTime * direction * speed;
            transform.localScale = Vector3.Lerp(Vector3.one, Vector3.one * targetScale, curve.Evaluate(timer));
            // Reverses at either end, so the scale ping-pongs while Active is true.
            if ((timer <= 0 && direction == -1) || (timer >= 1 && direction == 1))
                direction = direction * -1;
            yield return 0;
        }
        // After deactivation, shrinks back toward scale 1 at normal speed instead of snapping.
        while (timer > 0) {
            timer -= Time.deltaTime;
            transform.localScale = Vector3.Lerp(Vector3.one, Vector3.one * targetScale, curve.Evaluate(timer));
            yield return 0;
        }
    }
}

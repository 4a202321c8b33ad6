/*
 * Slides an on-screen prompt in and out, showing localized text for the current game phase. The
 * public show and hide calls share one animating flag and one queue. A request that arrives while
 * a tween runs is queued as a closure instead of starting at once. Each tween's completion clears
 * the flag and starts the next queued closure, so overlapping requests play one after another in
 * the order they were queued.
 */
using garvoVo.Logic.IXS.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ActionPromptController : zfMonoBehaviourSingleton<ActionPromptController>
{
    [SerializeField]
    private Text promptText;
    /// <summary>
    /// True from the start of a show or hide tween until its onComplete runs; while true, new
    /// requests are queued instead of started.
    /// </summary>
    private bool animating = false;
    /// <summary>
    /// Stays null until the first request arrives during an animation, which is why both public
    /// methods create it on demand.
    /// </summary>
    private Queue<Action> actionQueue;


    // Does animation to show the action prompt on the screen
    public void ShowActionPrompt(GamePhase phase)
    {
        if (animating)
        {
            if (actionQueue == null)
                actionQueue = new Queue<Action>();

            // The closure captures phase, so a queued prompt still shows the text for the phase it
            // was requested with.
            actionQueue.Enqueue(() => { ShowAction(phase); });
        }
        else
            ShowAction(phase);
    }

    // Shows action prompt animation
    private Promises.Promise ShowAction(GamePhase phase)
    {
        var def = new Promises.Deferred();

        // set text
        var locString = "actionPrompt";
        // The phase picks a suffix for the localization key; SetPricePhase gives
        // "actionPromptSetPrice", and any phase not listed keeps the bare "actionPrompt".
        switch (phase)
        {
            case GamePhase.SetPricePhase:
                locString = locString + "SetPrice";
                break;
            case GamePhase.PurchasingPhase:
                locString = locString + "PurchaseTile";
                break;
            case GamePhase.ConstructionPhase:
                locString = locString + "PlaceTiles";
                break;
            case GamePhase.WaitingForPlayers:
                locString = locString + "NoPurchase";
                break;
        }
        promptText.text = I2.Loc.ScriptLocalization.Get(locString);

        // do animation
        Vector2 destpos = new Vector2(18,22);

        // Set before the tween starts, so any call made during the tween is queued rather than
        // started as a competing tween.
        animating = true;

        Go.to(
            transform.GetComponent<RectTransform>(),
            ParameterHolder.Instance.GUIMovementDuration,
            new GoTweenConfig()
                .vector2Prop("anchoredPosition", destpos)
                .setEaseType(GoEaseType.CircOut)
                .onComplete(a =>
                {
                    // The flag is cleared before dequeuing so the dequeued closure can start its
                    // own tween; only one item starts per completion, and the rest wait for later
                    // completions.
                    animating = false;
                    def.Resolve();

                    // do next action in queue if there 
                    if (actionQueue != null && actionQueue.Count > 0)
                        Run.After(0, actionQueue.Dequeue());
                })
        );
        // Resolves when the tween completes; the public wrappers ignore it.
        return def.Promise();
    }

    // hides action prompt on the screen
    public void HideActionPrompt()
    {
        if (animating)
        {
            if (actionQueue == null)
                actionQueue = new Queue<Action>();

            // Hide requests share the show queue, so a hide requested during a show runs after
            // that show finishes.
            actionQueue.Enqueue(() => { HideAction(); });
        }
        else
            HideAction();
    }

    // Hides action prompt animation
    private Promises.Promise HideAction()
    {
        var def = new Promises.Deferred();

        // do animation
        Vector2 destpos = new Vector2(18, 62);

        // Hiding moves to y 62 with CircIn, against y 22 with CircOut for showing; both use x 18.
        animating = true;

        Go.to(
            transform.GetComponent<RectTransform>(),
            ParameterHolder.Instance.GUIMovementDuration,
            new GoTweenConfig()
                .vector2Prop("anchoredPosition", destpos)
                .setEaseType(GoEaseType.CircIn)
                .onComplete(a =>
                {
                    animating = false;
                    def.Resolve();

                    // do next action in queue if there 
                    if (actionQueue != null && actionQueue.Count > 0)
                        Run.After(0, actionQueue.Dequeue());
                })
        );
        return def.Promise();
    }
}

using System;
using garvoVo.Logic.IXS.Model;
using garvoVo.Logic.IXS.Model.TransportData;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The strip of scoring cards (A to D): their colours, the round shown, the card being evaluated
/// and whether the player may use the strip.
/// </summary>
public class ScoringController : zfMonoBehaviourSingleton<ScoringController>
{
    public Color[] scoringColors = { new Color(0.8f, 0.2f, 0.2f), new Color(0.2f, 0.6f, 0.2f), new Color(0.2f, 0.4f, 0.8f), new Color(0.9f, 0.7f, 0.1f) };

    /// <summary>
    /// True while the scrolls are scored rather than a card.
    /// </summary>
    public bool scrollScoring;

    [SerializeField]
    private CanvasGroup cards;
    [SerializeField]
    private GameObject highlight;
    [SerializeField]
    private Text[] cardTexts;
    [SerializeField]
    private Text roundText;
    private int highlightedCard;
    private int round;

    /// <summary>
    /// The round shown, which the scores that follow count for.
    /// </summary>
    public int GetRound()
    {
        return round;
    }

    public int GetHighlightedScoringCard()
    {
        return highlightedCard;
    }

    /// <summary>
    /// Shows the current game's four scoring cards, each in its colour, and the round it is in.
    /// </summary>
    public void Setup()
    {
        var game = GameHolder.Instance.GetCurrentGameData().Data;
        for (int i = 0; i < cardTexts.Length; i++)
        {
            cardTexts[i].text = (char)('A' + i) + " " + (ScoringType)game.RoundScorings[i].Id;
            cardTexts[i].color = scoringColors[i];
        }
        ShowRound(game.CurrentRoundIndex, game.GamePhase);
    }

    /// <summary>
    /// Shows the round the rules are in; in the end scoring the scrolls are scored.
    /// </summary>
    public void ShowRound(int round, GamePhase phase)
    {
        this.round = round;
        scrollScoring = phase == GamePhase.EndScoringPhase;
        roundText.text = scrollScoring ? "Final scoring" : RoundLabel();
    }

    private string RoundLabel()
    {
        return "Round " + (round + 1) + "/" + GameHolder.Instance.GetCurrentGameData().Data.Rounds.Count;
    }

    /// <summary>
    /// Marks the card that is scored next.
    /// </summary>
    public void EvaluateCard(int index)
    {
        highlightedCard = index;
        roundText.text = RoundLabel() + ": scoring " + (char)('A' + index);
    }

    public void ShowHighlight(bool show)
    {
        highlight.SetActive(show);
    }

    public void GainScoreFromCard(Guid playerId, int score)
    {
        TurnOrderController.Instance.GetPlayerInfo(playerId).Score(score, true);
    }

    public void SetInteraction(bool allowed)
    {
        cards.interactable = allowed;
    }

    /// <summary>
    /// Shows the strip with the cards that score.
    /// </summary>
    public void UpdateAvailableScoring()
    {
        cards.alpha = 1f;
    }
}

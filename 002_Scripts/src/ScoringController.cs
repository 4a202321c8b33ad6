using System;
using UnityEngine;

/// <summary>
/// The strip of scoring cards (A to D): their colours, the card being evaluated and whether the
/// player may use the strip.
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
    private int highlightedCard;

    public int GetRound()
    {
        return GameHolder.Instance.GetCurrentGameData().Data.CurrentRoundIndex;
    }

    public int GetHighlightedScoringCard()
    {
        return highlightedCard;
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

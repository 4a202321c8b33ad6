using System;
using garvoVo.Logic.IXS.Model;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// <para>PlayerRoundHistory shows a small history of a player in a given round.</para>
/// <para>It shows the player's score and the amount of gold he owns.</para>
/// <para>If he opened a scroll in that round, the score for that scroll is also displayed.</para>
/// </summary>
public class PlayerRoundHistory : MonoBehaviour
{
    /// <summary>
    /// <para>Reference to possible scoring trackers, maximum is three.</para>
    /// </summary>
    [SerializeField]
    private Image[] scoreCards;
    [SerializeField]
    private Text[] scoreCardTitles;
    [SerializeField]
    private Text[] scoreCardValues;

    /// <summary>
    /// <para>Reference to the players gold value text.</para>
    /// </summary>
    [SerializeField]
    private Text goldValue;

    /// <summary>
    /// <para>Reference to the players score value tex.</para>
    /// </summary>
    [SerializeField]
    private Text scoreValue;

    // Use this for initialization
    void Start() {}
	
	// Update is called once per frame
	void Update () {}

    public void Setup(Guid playerId, RoundStat roundStat) {
		int i = 0;
		foreach (var score in roundStat.ScoreStats) {
			// Assumes at most three score stats, because only three cards exist; a fourth throws.
			scoreCards[i].gameObject.SetActive(true);
			scoreCardTitles[i].text = GetTitleFromId(score.Key);
			scoreCards[i].color = ScoringController.Instance.scoringColors[score.Key];
			// Throws if the player has no entry in that score stat.
			scoreCardValues[i].text = score.Value.PlayerScores[playerId] + string.Empty;

			i++;
		}
		for (int j = i; j < 3; j++) {
			scoreCards[j].gameObject.SetActive(false);
		}

        goldValue.text = roundStat.PlayerGolds[playerId] + string.Empty;
        scoreValue.text = roundStat.PlayerScores[playerId] + string.Empty;
    }

    private string GetTitleFromId(int id) {
        switch (id) {
            case 0: return "A";
            case 1: return "B";
            case 2: return "C";
            case 3: return "D";
            // Unknown ids fall back to the first title.
            default: return "A";
        }
    }
}

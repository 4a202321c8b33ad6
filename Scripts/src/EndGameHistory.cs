using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// <para>EndGameHistory shows a small history of the scoring and round taken in the game Inc.</para>
/// <para>This is displayed on the GameOverScreen.</para>
/// </summary>
public class EndGameHistory : MonoBehaviour {
 
    [SerializeField]
    private GameObject playerEndGameHistoryPrefab;  // this is the prefab that is beeing instantiated on runtime

    /// <summary>
    /// <para>This <c>Dictionary</c> holds all <c>PlayerHistories</c> for each player.</para>
    /// </summary>
    private Dictionary<Guid, PlayerRoundHistory> playerHistories;

    /// <summary>
    /// <para>Sets up the background sprite and the player specific score cards. If the given round is beyond
    /// the recorded rounds, the last recorded round is used.</para>
    /// </summary>
    public float Setup(int round) {
        var gd = GameHolder.Instance.GetCurrentGameData();

        // Falls back to the last recorded round when the index is past the end; an empty
        // RoundStats list still throws.
        var roundStat = gd.Data.RoundStats.Count > round
            ? gd.Data.RoundStats[round]
            : gd.Data.RoundStats[gd.Data.RoundStats.Count - 1];
        var playerOrder = gd.Data.PlayerGuidsSorted;
        List<Vector2> playerPositions = CalculatePositions(playerOrder.Count);

        // A column that the pool hands out again still holds the rows of its last Setup; they go
        // back to the pool first.
        foreach (PlayerEndGameHistory old in GetComponentsInChildren<PlayerEndGameHistory>()) {
            TrashMan.despawn(old.gameObject);
        }

        for (int i = 0; i < playerOrder.Count; ++i) {
            GameObject playerHistory = TrashMan.spawn(playerEndGameHistoryPrefab);
            playerHistory.transform.SetParent(transform);
            playerHistory.transform.localScale = Vector3.one;

            RectTransform historyRect = playerHistory.GetComponent<RectTransform>();
            historyRect.offsetMax = Vector2.zero;
            historyRect.offsetMin = Vector2.zero;

            Vector2 anchored = historyRect.anchoredPosition;
            anchored.y = playerPositions[i].y;
            historyRect.anchoredPosition = anchored;

            PlayerEndGameHistory history = playerHistory.GetComponent<PlayerEndGameHistory>();
            history.Setup(playerOrder[i], roundStat);
        }

        // Fixed width; the return value is 5 less.
        float width = 120;

        var sizeDelta = GetComponent<RectTransform>().sizeDelta;
        sizeDelta.x = width;
        GetComponent<RectTransform>().sizeDelta = sizeDelta;

        return width - 5;
    }

    private List<Vector2> CalculatePositions(int playerCount) {
        List<Vector2> positions = new List<Vector2>();

        // Rows are 90 apart and centered by player count. Example: 5 players give 165, 75, -15,
        // -105, -195; 3 players start at 75.
        float playerheight = 180 - 45 * (5 - playerCount) - 15;
	
        for (int i = 0; i < playerCount; ++i) {
            positions.Add(Vector2.up * (playerheight - (90 * i)));
        }

        return positions;
    }
}

using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// <para>RoundHistory shows a small history of the scoring of all players in one round.</para>
/// <para>This is displayed on the GameOverScreen.</para>
/// </summary>
public class RoundHistory : MonoBehaviour {

    [SerializeField]
    private GameObject playerRoundHistoryPrefab;    // this is the prefab that is beeing instantiated on runtime
	
    /// <summary>
    /// <para>Reference for the UI.Text element that shows which round this represents.</para>
    /// </summary>
    [SerializeField]
    private Text roundIndex;

    /// <summary>
    /// <para>This <c>Dictionary</c> holds all <c>PlayerHistories</c> for each player.</para>
    /// </summary>
    private Dictionary<Guid, PlayerRoundHistory> playerHistories;

    /// <summary>
    /// <para>Sets up the background panel and player specific panels</para>
    /// </summary>
    public float Setup(int round) {

        // Rounds are stored zero-based and shown one-based.
        roundIndex.text = (round + 1) + string.Empty;

        var gd = GameHolder.Instance.GetCurrentGameData(); 

        // Unlike EndGameHistory, this has no fallback, so the round must exist.
        var roundStat = gd.Data.RoundStats[round];

        var playerOrder = gd.Data.PlayerGuidsSorted;

        List<Vector2> playerPositions = CalculatePositions(playerOrder.Count);

        // A column that the pool hands out again still holds the rows of its last Setup; they go
        // back to the pool first.
        foreach (PlayerRoundHistory old in GetComponentsInChildren<PlayerRoundHistory>()) {
            TrashMan.despawn(old.gameObject);
        }

        for (int i = 0; i < playerOrder.Count; ++i) {
            GameObject playerRoundHistory =
                TrashMan.spawn(playerRoundHistoryPrefab);
            playerRoundHistory.transform.SetParent(transform);
            playerRoundHistory.transform.localScale = Vector3.one;

            RectTransform playerRoundT = playerRoundHistory.GetComponent<RectTransform>();
            playerRoundT.offsetMax = Vector2.zero;
            playerRoundT.offsetMin = Vector2.zero;

            Vector2 positionT = playerRoundT.anchoredPosition;
            positionT.y = playerPositions[i].y;
            playerRoundT.anchoredPosition = positionT;

            PlayerRoundHistory playerRound = playerRoundHistory.GetComponent<PlayerRoundHistory>();
            playerRound.Setup(playerOrder[i], roundStat);
        }

		float width = 0;
		// Wider columns for later rounds, with one more step for five or more players. Example: 4
		// players, round 3 gives 115.
		if (playerOrder.Count < 5) {
			if (round < 2) {
				width = 85;
			} else if (round < 4) {
				width = 115;
			} else {
				width = 145;
			}
		} else {
			if (round < 3) {
				width = 115;
			} else {
				width = 145;
			}
		}

		var sizeDelta = GetComponent<RectTransform> ().sizeDelta;
		sizeDelta.x = width;
		GetComponent<RectTransform> ().sizeDelta = sizeDelta;

		// Returns the width less 5, matching EndGameHistory.
		return width - 5;
    }

    private List<Vector2> CalculatePositions(int playerCount) {
        List<Vector2> positions = new List<Vector2>();

        // Same row layout as EndGameHistory: rows are 90 apart, the first at 165 for 5 players.
        float playerheight = 180 - 45 * (5 - playerCount) - 15;
	
        for (int i = 0; i < playerCount; ++i) {
            positions.Add(Vector2.up * (playerheight - (90 * i)));
        }

        return positions;
    }
}

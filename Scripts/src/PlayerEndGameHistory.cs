using System;
using garvoVo.Logic.IXS.Model;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// <para>PlayerEndGameHistory shows the final scroll score and gold score of one player.</para>
/// <para>This is displayed on the GameOverScreen.</para>
/// </summary>
public class PlayerEndGameHistory : MonoBehaviour {

    [SerializeField]
    private Text scrollValue;
    [SerializeField]
    private Text goldScoreValue;

    public void Setup(Guid playerId, RoundStat roundStat) {
        scrollValue.text = roundStat.TotalScrollScores.ContainsKey(playerId) 
            ? roundStat.TotalScrollScores[playerId] + string.Empty 
            : "0";
        goldScoreValue.text = roundStat.PlayerGolds.ContainsKey(playerId) 
            ? (roundStat.PlayerGolds[playerId] / 5) + string.Empty 
            : "0";
    }
}

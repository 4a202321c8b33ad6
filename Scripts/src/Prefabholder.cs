/*
 * Holds serialized prefab references and returns them by getter or index. The getters do no
 * spawning, so callers such as PlayerStatsController spawn the returned prefab themselves. Index
 * lookups are not bounds-checked.
 */
using UnityEngine;

public class Prefabholder : zfMonoBehaviourSingleton<Prefabholder>
{
    [SerializeField]
    private GameObject[] Tiles;
    [SerializeField]
    private GameObject[] ScoringTiles;

    [SerializeField]
    private GameObject GoldToken;
    [SerializeField]
    private GameObject ScoreToken;

    [SerializeField]
    private GameObject RotateMarker;

    [SerializeField]
    private GameObject NewTileMarker;

    /// <summary>
    /// The index must be within the serialized Tiles array.
    /// </summary>
    public GameObject GetTilePrefab(int index)
    {
        return Tiles[index];
    }

    public GameObject GetScoringTilePrefab(int rsId)
    {
        return ScoringTiles[rsId];
    }

    public GameObject GetGoldToken()
    {
        return GoldToken;
    }

    public GameObject GetScoreToken()
    {
        return ScoreToken;
    }

    public GameObject GetNewTileMarker()
    {
        return NewTileMarker;
    }

    public GameObject GetRotateMarker()
    {
        return RotateMarker;
    }
}

#region

using System;

#endregion

namespace garvoVo.Logic.IXS.Model
{
    /// <summary>
    ///   Indicates which is the current game phase
    /// </summary>
    [Serializable]
    public enum GamePhase
    {
        /// <summary>
        ///   Income for all players
        /// </summary>
        IncomePhase,

        /// <summary>
        ///   Set purchasing price by all players at the same time
        /// </summary>
        SetPricePhase,

        /// <summary>
        ///   Removing tiles no longer needed in the current round
        /// </summary>
        RemovalPhase,

        /// <summary>
        ///   Purchasing from other players at individual prices 
        /// </summary>
        PurchasingPhase,

        /// <summary>
        ///   Construction of ones own landscape
        /// </summary>
        ConstructionPhase,

        /// <summary>
        ///   Everyone evaluates their scoring cards 
        /// </summary>
        ScoringPhase,

        /// <summary>
        ///   This turn is over
        /// </summary>
        EndPhase,

        /// <summary>
        /// No phase is active.
        /// </summary>
        None,

        /// <summary>
        /// Final scoring once the game is over, separate from the scoring of each round.
        /// </summary>
        EndScoringPhase,

        /// <summary>
        /// Not a phase of the rules: the client's prompt when nothing is affordable in a purchasing turn.
        /// </summary>
        WaitingForPlayers
    }
}

/*
 * Kinds of game actions, covering scoring-card abilities, tile placement and pricing,
 * advancements, phase steps, undo and stats. Only Optional has an explicit value, 0, and every
 * later member is one more than the one before it. Inserting or reordering members therefore
 * shifts the numbers of all members that follow, and any value stored or sent as a number would
 * then name a different action.
 */
#region

using System;

#endregion

namespace garvoVo.Logic.IXS.Model.Actions
{
    /// <summary>
    ///   Represents the possible Game Action Types
    /// </summary>
    [Serializable]
    public enum ActionType
    {
        // Scorecard Abilities
        Optional = 0,
        /// <summary>
        /// Value 1; the members below count up from here in the order written.
        /// </summary>
        EarnScorePerRessources,
        EarnScorePerSquaresOnMap,
        EarnScorePerBrochsOnMountains,
        EarnScoreForMostRessources,
        EarnScoreForAnimalsNextToFarms,
        EarnScoreForCattleOnCastleRoad,
        EarnScoreForCastleRoadTile,
        EarnScoreForLargestWaterAreaTile,
        EarnScoreForCompletedRegion,
        EarnScoreForBrochFarmLighthouseSet,
        EarnScoreForShipLighthouseWaterArea,
        EarnScoreForVerticalLines,
        
        // Abilities Part2
        PlaceTile,
        SetTileValues,

        // Advancements
        AdvanceTech,
        IncreaseScoreIncome,
        IncreaseGoldIncome,

        //Special Actions
        StartGame,
        Continue,
        EarnScoreForMostIncome,

        EarnScorePerBridgeOnAdvancement,
        EarnScorePerWandererDistanceToCastle,
        EarnScorePerRowAndColumnWithBroch,
        EarnScorePerRowWithDoubleSymbols,
        IncomePhase,
        SetPricePhase,
        PricePhaseResolve,
        PurchasingPhase,
        PurchasingPhaseResolve,
        ConstructionPhase,
        ScoringPhase,
        EndScoringPhase,
        ConstructionPhaseResolve,
        EvaluateScoringCard,
        ChangePlayerFocus,
        GoldToScoreEndgame,

        // Undo
        UndoMarker,

        //Scoring Extension
        AddScoreToStats
    }
}

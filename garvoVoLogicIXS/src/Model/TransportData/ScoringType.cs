/*
 * Declaration order fixes the values 0 to 15, which GameComponentCreator draws as card ids and
 * maps to actions and scores, so reordering members changes which card an id stands for.
 */
#region

using System;

#endregion

namespace garvoVo.Logic.IXS.Model.TransportData
{
    /// <summary>
    ///   The sixteen scoring cards; the value is RoundScoring.Id (see GameComponentCreator).
    /// </summary>
    [Serializable]
    public enum ScoringType
    {
        ChildsCompetition,
        CrosswordCompetition,
        ShepherdsCompetition,
        MemoryCompetition,
        ThinkingSportCompetition,
        EconomicSportCompetition,
        ModernOlympicWhiKoCouncil,
        ModernOlympicSailorsCouncil,
        ModernOlympicFarmerCouncil,
        ModernOlympicPrimeElephants,
        ModernOlympicGermanCouncil,
        ModernOlympicAlbertaCouncil,
        ModernOlympicIndianaCouncil,
        ModernOlympicKievCouncil,
        RogueTraders,
        GreenPioneers
    }
}

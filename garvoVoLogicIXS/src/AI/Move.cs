using System;
using System.Collections.Generic;
using garvoVo.Logic.IXS.Model;

namespace garvoVo.Logic.IXS.AI
{
    /// <summary>
    /// One decision of any phase; only the field for that phase is filled in.
    /// </summary>
    public struct Move
    {
        /// <summary>
        /// Pricing choices for tiles
        /// </summary>
        public List<int> pricingChoices;

        /// <summary>
        /// Player choice for buying
        /// </summary>
        public KeyValuePair<Guid, int> buyingChoice;

        /// <summary>
        /// Construction choice of placement order
        /// </summary>
        public ConstructionOrder placingChoice;

        /// <summary>
        /// Ordering key for ranking moves; the field itself says nothing about whether higher or
        /// lower is better.
        /// </summary>
        public int sortScore;
    }
}

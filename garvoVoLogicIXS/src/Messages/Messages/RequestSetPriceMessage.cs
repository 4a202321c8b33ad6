namespace garvoVo.Logic.IXS.Messages.Messages
{
    using System;
    using System.Collections.Generic;
    using garvoVo.Logic.Base.garvoVoMessaging;

    /// <seealso cref="garvoVo.Logic.Base.garvoVoMessaging.garvoVoMessageBase" />
    [Serializable]
    public class RequestSetPriceMessage : garvoVoMessageBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RequestSetPriceMessage"/> class.
        /// </summary>
        public RequestSetPriceMessage()
        {
            // MessageType is set to this class's full name (namespace-qualified, via
            // Type.ToString), so a receiver can match the message by that string; renaming or
            // moving the class changes the value.
            this.MessageType = typeof(RequestSetPriceMessage).ToString();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RequestSetPriceMessage"/> class.
        /// </summary>
        /// <param name="playerId">The player identifier.</param>
        /// <param name="prices">The prices.</param>
        public RequestSetPriceMessage(Guid playerId, List<int> prices)
        {
            // Both constructors set the same MessageType, so the parameterless one used for
            // deserialization yields the same type name as this one.
            this.MessageType = typeof(RequestSetPriceMessage).ToString();
            this.PlayerId = playerId;
            // The list is stored as given, not copied, so later changes by the caller show up in
            // this message.
            this.Prices = prices;
        }

        /// <summary>
        /// Gets or sets the prices.
        /// </summary>
        /// <value>
        /// The prices.
        /// </value>
        public List<int> Prices { get; set; }

        /// <summary>
        /// Gets or sets the player's unique identifier.
        /// </summary>
        /// <value>
        /// The player's unique identifier.
        /// </value>
        public Guid PlayerId { get; set; }

        /// <summary>
        /// Gets and sets the type of the message.
        /// </summary>
        /// <value>
        /// The type of the message.
        /// </value>
        public override string MessageType { get; set; }

        /// <summary>
        /// Gets and sets the GameId.
        /// </summary>
        /// <value>
        /// The game identifier.
        /// </value>
        public override Guid GameId { get; set; }

        /// <summary>
        /// Gets and sets the MessageId.
        /// </summary>
        /// <value>
        /// The message identifier.
        /// </value>
        public override Guid MessageID { get; set; }
    }
}

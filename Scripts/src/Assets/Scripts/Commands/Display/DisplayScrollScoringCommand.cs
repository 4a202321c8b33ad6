/*
 * Prepares a scoring scroll on the map for one field of a player's map by calling PrepareScroll
 * with the player id and field id. The promise does not wait for any animation: it resolves once
 * PrepareScroll returns, or rejects with its exception.
 */
using System;
using Promises;
using garvoVo.Logic.IXS.Model;

namespace Assets.Scripts.Commands.Display
{
    public class DisplayScrollScoringCommand : ICommand
    {
        private Guid PlayerId;
        private int regionId;
        private int fieldId;
        private bool doubled;

        public DisplayScrollScoringCommand(Guid playerId, int regionId, int fieldId, bool doubled)
        {
            this.PlayerId = playerId;
            this.regionId = regionId;
            this.fieldId = fieldId;
            this.doubled = doubled;
        }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();
            try
            {
                MapController.Instance.PrepareScroll(this.PlayerId, this.fieldId);
                def.Resolve();
            }
            catch (Exception e)
            {
                def.Reject(e);
            }
            return def.Promise();
        }

        public string MessageAsString()
        {
            return string.Empty;
        }
    }
}

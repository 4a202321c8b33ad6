/*
 * Logs the player id and the ids of newly added landscape objects, then resolves without any
 * on-screen effect.
 */
using _GarvoVoLibs;
using Promises;
using System;
using System.Collections.Generic;

namespace Assets.Scripts.Commands.Display
{
    public class DisplayAddedLandscapeObjectsCommand : ICommand
    {
        private Guid PlayerId;
        private List<int> NewObjects;

        public DisplayAddedLandscapeObjectsCommand(Guid playerId, List<int> newObjects)
        {
            PlayerId = playerId;
            NewObjects = newObjects;
        }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();

            try
            {
                Db.Log("Player: " + PlayerId);

                string objects = string.Empty;
                // Ids are joined with a trailing separator, so [3, 7] logs "3, 7, " and an empty
                // list logs nothing after the label.
                for (int i = 0; i < NewObjects.Count; i++)
                    objects += NewObjects[i] + ", ";
                Db.Log("New Objects: " + objects);

                def.Resolve();
            }
            catch (Exception e)
            {
                // A null list throws inside the try, and the error is returned through the
                // rejected promise instead of being thrown.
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

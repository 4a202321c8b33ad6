// Replacement of the GalleLix utility extensions (GalleLix.Util): small working replacement with the
// one member that the client scripts call, spawning through the TrashMan pool.
using UnityEngine;

namespace GalleLix.Util
{
    public static class GameObjectSpawnExtensions
    {
        public static GameObject spawn(this GameObject prefab)
        {
            return TrashMan.spawn(prefab);
        }
    }
}

/* Stand-in for R2API (R2API.PrefabAPI): InstantiateClone, a named copy of a game object kept as a prefab,
   so it is never live (no Awake or Update, not found by FindObjectsOfType). */
using UnityEngine;

namespace R2API
{
    public static class PrefabAPI
    {
        // registerNetwork: a real game tells clients of the new prefab; here the host is the only peer,
        // and the copy keeps whatever NetworkIdentity the original had, so NetworkServer.Spawn works on its instances.
        public static GameObject InstantiateClone(GameObject g, string nameToSet, bool registerNetwork = true)
            => GameObject.ClonePrefab(g, nameToSet);
    }
}

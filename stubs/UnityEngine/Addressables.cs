/* Stand-in for the Unity engine (UnityEngine.AddressableAssets, UnityEngine.ResourceManagement.AsyncOperations):
   Addressables.LoadAssetAsync over a key -> asset registry that the game stand-ins fill through the internal
   Addressables.Register; loads complete at once, an unknown key (or another asset type) gives a null result. */
using System.Collections.Generic;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        // Stand-in only: makes an asset loadable under key (a prefab should already be under GameObject.MarkAsPrefab).
        internal static void Register(string key, Object asset) => assets[key] = asset;
        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key)
        {
            Object found = key != null && assets.TryGetValue(key.ToString(), out Object a) && a ? a : null;
            return new AsyncOperationHandle<TObject>(found is TObject t ? t : default);
        }
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public struct AsyncOperationHandle<TObject>
    {
        readonly TObject result;
        internal AsyncOperationHandle(TObject result) { this.result = result; }
        public TObject WaitForCompletion() => result;
    }
}

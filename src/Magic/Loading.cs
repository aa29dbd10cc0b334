/*
 * Loading and pooling. A MagicAsset names a prefab that the ResourceLoader loads before it can be
 * spawned. The PoolManager spawns instances of an asset, reusing released ones: an instance is
 * prepared once (OnPrePool), told when it is taken (OnInstantiate) and when it is given back
 * (OnRelease), through every IPooled under it. The load scheduler tells listeners when a scene
 * unload is over.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Magic.Packages.MagicLoading.Runtime.Loading
{
    public interface IPooled
    {
        IEnumerator OnPrePool();
        void OnInstantiate();
        void OnRelease();
    }

    public class MagicAsset : ScriptableObject
    {
        public GameObject prefab;
    }

    public class PooledObject
    {
        public MagicAsset asset;
        public GameObject instance;
    }

    public static class PoolManager
    {
        static readonly Dictionary<MagicAsset, Stack<PooledObject>> released = new Dictionary<MagicAsset, Stack<PooledObject>>();
        static readonly Dictionary<GameObject, PooledObject> spawned = new Dictionary<GameObject, PooledObject>();

        /// <summary>
        /// Returns (null, null) when the asset has no prefab.
        /// </summary>
        public static (GameObject, PooledObject) Instantiate(MagicAsset asset, Vector3 position)
        {
            if (asset == null || asset.prefab == null)
                return (null, null);

            PooledObject pooled = null;
            while (pooled == null && released.TryGetValue(asset, out Stack<PooledObject> free) && free.Count > 0)
            {
                pooled = free.Pop();
                if (!pooled.instance)
                    pooled = null;
            }
            if (pooled == null)
            {
                pooled = new PooledObject { asset = asset, instance = UnityEngine.Object.Instantiate(asset.prefab, position, Quaternion.identity) };
                foreach (IPooled item in pooled.instance.GetComponentsInChildren<IPooled>(true))
                {
                    IEnumerator preparation = item.OnPrePool();
                    while (preparation.MoveNext()) { }
                }
            }
            pooled.instance.transform.position = position;
            pooled.instance.SetActive(true);
            spawned[pooled.instance] = pooled;
            foreach (IPooled item in pooled.instance.GetComponentsInChildren<IPooled>(true))
                item.OnInstantiate();
            return (pooled.instance, pooled);
        }

        public static void Release(PooledObject pooled)
        {
            if (pooled == null || !spawned.Remove(pooled.instance))
                return;

            foreach (IPooled item in pooled.instance.GetComponentsInChildren<IPooled>(true))
                item.OnRelease();
            pooled.instance.SetActive(false);
            if (!released.ContainsKey(pooled.asset))
                released[pooled.asset] = new Stack<PooledObject>();
            released[pooled.asset].Push(pooled);
        }

        public static void Release(GameObject instance)
        {
            if (instance != null && spawned.TryGetValue(instance, out PooledObject pooled))
                Release(pooled);
        }
    }

    public class ResourceLoader : SingletonNoEdit<ResourceLoader>
    {
        internal readonly HashSet<MagicAsset> loaded = new HashSet<MagicAsset>();

        /// <summary>
        /// Loads the asset on the next frame and then calls onLoaded. A persistent asset stays
        /// loaded through scene unloads.
        /// </summary>
        public void LoadSingle(MagicAsset asset, bool instant = false, Action onLoaded = null, bool persistent = false)
        {
            if (asset == null)
                return;

            void Load()
            {
                loaded.Add(asset);
                if (persistent)
                    Magic.Core.Loading.LoadScheduler.persistentAssets.Add(asset);
                onLoaded?.Invoke();
            }
            if (instant)
                Load();
            else
                Magic.Helpers.MagicUtility.RunNextFrame(Load);
        }
    }

    public static class ResourceManager
    {
        public static bool IsAssetReadyToSpawn(MagicAsset asset)
        {
            return asset != null && asset.prefab != null && SingletonNoEdit<ResourceLoader>.singleton.loaded.Contains(asset);
        }
    }

    public static class LoadSchedulerNotifier
    {
        public static event Action OnUnloadEnd;

        internal static void NotifyUnloadEnd()
        {
            OnUnloadEnd?.Invoke();
        }
    }
}

namespace Magic.Core.Loading
{
    using Magic.Packages.MagicLoading.Runtime.Loading;

    public static class LoadScheduler
    {
        internal static readonly HashSet<MagicAsset> persistentAssets = new HashSet<MagicAsset>();

        /// <summary>
        /// Ends a scene unload: every asset that is not persistent is unloaded, then listeners
        /// are told.
        /// </summary>
        public static void UnloadScene()
        {
            SingletonNoEdit<ResourceLoader>.singleton.loaded.IntersectWith(persistentAssets);
            LoadSchedulerNotifier.NotifyUnloadEnd();
        }
    }
}

/*
 * Keeps a small least-recently-used cache of textures loaded from Unity Resources, reachable
 * through a static Instance that Awake sets and OnDestroy clears. Lookups go through the indexer
 * or LoadFromResources, which first scans the list for a matching path and refreshes that entry's
 * use marker. On a miss the texture is loaded, and _findEmpty chooses the slot to fill: an entry
 * with no path, a new entry while under capacity, or else the entry with the smallest marker.
 * Markers come from one counter that grows on every hit and every insert.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
namespace DorroRa
{
	public class TextureCache : MonoBehaviour
	{
		#region Singleton class TextureCache

        public static TextureCache Instance { get; private set; }

		#endregion Singleton class TextureCache

		#region ...
        
        [Serializable]
        private struct CacheItem
        {
            public string Path;
            public Texture2D Texture;
            public long Marker; // the more recently it was used, the bigger number it got
        }

        private long _nextMarker = 0;
        [SerializeField]
        private int _cacheCapacity = 5;
        /// <summary>
        /// A capacity of zero or less set in the inspector falls back to 5, so the list can never
        /// be capped at nothing.
        /// </summary>
        public int CacheCapacity { get { return _cacheCapacity <= 0 ? 5 : _cacheCapacity; } }
        [SerializeField]
        private List<CacheItem> _cache = new List<CacheItem>();

		#endregion

        #region method
        public Texture2D this[string path]
        {
            get
            {
                return LoadFromResources(path);
            }
        }
        /// <summary>
        /// Chooses a slot in priority order: the first entry with an empty path, then a newly
        /// appended entry, then eviction; e.g. with capacity 5 and markers 3,7,4,9,8 it returns
        /// index 0.
        /// </summary>
        private int _findEmpty()
        {
            int id = -1;
            for (int ii = 0; ii < _cache.Count; ii++)
            {
                var item = _cache[ii];
                if (string.IsNullOrEmpty(item.Path))
                {
                    id = ii; // an empty slot just for us.
                    break;
                }
            }

            if (id < 0)
            {
                // no empty slot.
                if (_cache.Count < this.CacheCapacity)
                {
                    // create a new slot
                    _cache.Add(new CacheItem());
                    id = _cache.Count - 1;
                }
                else
                {
                    // replacing....
                    var min = long.MaxValue;
                    for (int ii = 0; ii < _cache.Count; ii++)
                    {
                        // Strict comparison means that among equal markers the earliest index is
                        // evicted.
                        if (min > _cache[ii].Marker)
                        {
                            min = _cache[ii].Marker;
                            id = ii;
                        }
                    }
                }
            }

            return id;
        }
        public Texture2D LoadFromResources(string path)
        {
            for (int ii = 0; ii < _cache.Count; ii++)
            {
                if (string.Equals(path, _cache[ii].Path))
                {
                    var item = _cache[ii];
                    var tex = item.Texture;
                    // CacheItem is a struct, so the list holds copies; the whole entry is
                    // rewritten to store the new marker.
                    _cache[ii] = new CacheItem() { Marker = (_nextMarker++), Path = path, Texture = tex };

                    return tex;
                }
            }

            var result = Resources.Load<Texture2D>(path);
            // Failed loads are not cached, so each later request for the same path calls
            // Resources.Load and logs again.
            if (result == null)
            {
                Logger.LogWarning("[TextureCache] Failed to load texture: " + path);
                return null;
            }

            var emptyId = _findEmpty();
            // The replaced entry is only overwritten in the list; nothing here unloads its old
            // texture.
            _cache[emptyId] = new CacheItem() { Marker = (_nextMarker++), Path = path, Texture = result };

            return result;
        }

		private void Awake()
		{
            TextureCache.Instance = this;
            // Restarting at zero is fine because marker order only matters relative to the entries
            // in this instance's list.
            _nextMarker = 0;
		}
        private void OnDestroy()
        {
            TextureCache.Instance = null;
            // Clearing the list drops every cached texture reference along with the instance.
            _cache.Clear();
        }
		#endregion method

	}

}

/*
 * Keeps a persistent singleton list of K records, filled at start-up from a JSON text asset in
 * Resources. Init creates the list and loads it before the base initialisation runs. Lookups scan
 * the list linearly, and NotifyUpdatedCollection passes the list to OnUpdatedCollection
 * subscribers.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace IxroNix
{
    public class EntityDataManager<T, K> : SingletonBehaviour<T> where T : EntityDataManager<T, K> where K : EntityData, new()
    {
        protected List<K> collection;
        public List<K> Collection
        {
            get
            {
                return this.collection;
            }
        }

        /// <summary>
        /// Static, so each closed generic manager type has one delegate shared by all its
        /// subscribers.
        /// </summary>
        public static Action<List<K>> OnUpdatedCollection;

        protected virtual string assetPath
        {
            get
            {
                // Empty by default, so LoadData loads nothing unless a subclass supplies a path.
                return string.Empty;
            }
        }

        protected void NotifyUpdatedCollection ()
        {
            if (OnUpdatedCollection != null)
            {
                OnUpdatedCollection(this.collection);
            }
        }

        protected override void Init()
        {
            DontDestroyOnLoad(this);
            collection = new List<K>();
            LoadData();
            base.Init();
        }

        protected virtual void LoadData()
        {
            if (!string.IsNullOrEmpty(this.assetPath))
            {
                string r = ((TextAsset)Resources.Load(this.assetPath)).text;
                JSONObject jsonObject = new JSONObject(r, -2, false, false);
                // Expects a top-level "Data" array. Each element becomes a new K filled by its
                // Populate method.
                List<JSONObject> list = jsonObject["Data"].list;
                for (int i = 0; i < list.Count; i++)
                {
                    collection.Add(new K());
                    collection[collection.Count - 1].Populate(list[i]);
                }
            }
        }

        public K GetEntityByID(int entityID)
        {
            if (collection == null)
                return null;

            for (int index = 0; index < collection.Count; index++)
            {
                // Returns the first match, so any later entries with the same ID are never
                // reached.
                if (collection[index].uniqueID == entityID)
                    return collection[index];
            }
            return null;
        }

        public K GetEntityByName (string name) {
            if (collection == null)
            {
                return null;
            }

            for (int i = 0; i < collection.Count; i++) {
                if (collection[i].name == name) {
                    return collection[i];
                }
            }

            return null;
        }

        public K GetRandom()
        {
            // The int overload of Random.Range excludes its maximum, so the index runs from 0 to
            // Count - 1.
            return collection[UnityEngine.Random.Range(0, collection.Count)];
        }

        public K GetRandomFromSelection(int[] selection)
        {
            // Picks an ID from the array and then looks it up, so an ID that is not in the
            // collection gives null.
            return GetEntityByID(selection[UnityEngine.Random.Range(0, selection.Length)]);
        }

        public K GetRandomFromSelection(List<K> selection)
        {
            return selection[UnityEngine.Random.Range(0, selection.Count)];
        }

    }
}

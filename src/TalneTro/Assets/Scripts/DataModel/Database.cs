using System.Collections.Generic;
using UnityEngine;

namespace DB
{
    /// <summary>
    /// A scene component holding a designer-filled list of data items (block sprites, characters).
    /// </summary>
    public class Database<T> : Singleton<Database<T>> where T : Data
    {
        [SerializeField]
        protected List<T> items = new List<T>();

        public T Get(int index)
        {
            return items[index];
        }

        public T GetRandom()
        {
            return items[Random.Range(0, items.Count)];
        }
    }
}

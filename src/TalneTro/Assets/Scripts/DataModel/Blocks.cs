/*
 * Database of Block entries, each exposing a read-only sprite set in the inspector.
 */
using System;
using UnityEngine;

namespace DB
{
    public class Blocks : Database<Block>
    {
    }

    [Serializable]
    public class Block : Data
    {
        [SerializeField]
        private Sprite sprite;

        public Sprite Sprite { get { return sprite; } }
    }

}

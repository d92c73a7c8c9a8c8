/*
 * Holds the characters in a scene database, each exposing its serialized Animator prefab through a
 * read-only property.
 */
using System;
using UnityEngine;

namespace DB
{
    public class Characters : Database<Character>
    {}

    [Serializable]
    public class Character : Data
    {
        [SerializeField]
        private Animator prefab;

        public Animator Prefab { get { return prefab; } }
    }
}

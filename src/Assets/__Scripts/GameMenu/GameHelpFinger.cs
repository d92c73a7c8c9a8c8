using System;
using UnityEngine;

/// <summary>
/// One finger of a tutorial step: what it shows, where (viewport points) and how big.
/// </summary>
[Serializable]
public class GameHelpFinger
{
    public TUTORIAL_TYPE Type;
    public Vector3[] Positions;
    public Vector3 Scale;
    public bool loop;
    public bool lerp;
}

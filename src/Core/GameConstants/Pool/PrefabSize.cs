/*
 * Serializable entry pairing an asset GUID with its pool pre-fill size.
 */
using System;

[Serializable]
public struct PrefabSize
{
    public string GUID;
    public string Name;
    public int Size;
}

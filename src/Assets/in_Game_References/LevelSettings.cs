/*
 * Asset holding the level list, a FirstStoryLevel number and a separate ShowDown level.
 */
using ActionCode.ReorderableList;
using UnityEngine;

public class LevelSettings : ScriptableObject
{
    public int FirstStoryLevel;
    public LevelInfo[] Levels;
    public LevelInfo ShowDown;
}

/*
 * Serializable level entry; Level loads the scene by LevelName and links the map by GUID.
 * NextStoryLevel defaults to -1.
 */
using System;
using UnityEngine;

[Serializable]
public class LevelInfo
{
    public string GUID;
    public string LevelName;
    public string DisplayName;
    public Texture2D PreviewImage;
    public Color Color;
    public bool StoryModeMap;
    public int NextStoryLevel = -1;
    public string AchievementKey;
    public bool StationaryCam;
    public bool RestartOnKill;
}

/*
 * An asset for one character skin: names, default color index, prefab, selection room, subskins,
 * and an initially empty animation list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CharacterSkin : ScriptableObject
{
	[Serializable]
	public class CharacterAnimations
	{
		public List<AnimationData> Animations = new List<AnimationData>();
	}

	public string Name;
	public string SkinPrefix;
	public int DefaultColorSkinID;
	public CharacterReferences CharacterPrefab;
	public GameObject Room;
	public Subskin[] Subskins;
	public CharacterAnimations AnimationSettings = new CharacterAnimations();
}

/*
 * Skin variant asset with a name postfix, body and head sprites.
 */
using System;
using Quantum.Retimed.Assets;
using UnityEngine;

[Serializable]
public class Subskin : ScriptableObject
{
	public string SkinPostfix;

	public bool Selectable;

	public Sprite EntireBody;

	public Sprite HeadAlive;
	public Sprite HeadDead;

	public Sprite HeadAliveWithoutBorder;

	/// <summary>
	/// Defaults to Named_Undefined unless set in the asset.
	/// </summary>
	public Season ActiveDuringSeason = Season.Named_Undefined;
}

/*
 * ScriptableObject asset holding an editable list of colours.
 */
using System.Collections.Generic;
using UnityEngine;

public class WallTypeColors : ScriptableObject
{
    public List<Color> Colors;
}

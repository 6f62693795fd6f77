/*
 * Empty PropertyAttribute marker for fields, with no data of its own.
 */
using UnityEngine;

public class SceneNameAttribute : PropertyAttribute { }

// Stand-in for the Unity editor API (UnityEditor): property drawers over a serialized property; no inspector is drawn.
using System;
using System.Reflection;
using UnityEngine;

namespace UnityEditor
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class CustomPropertyDrawer : Attribute
	{
		public Type Type;
		public CustomPropertyDrawer(Type type) { Type = type; }
	}

	public abstract class PropertyDrawer
	{
		public FieldInfo fieldInfo { get; set; }
		public virtual void OnGUI(Rect position, SerializedProperty property, GUIContent label) { }
	}

	public class SerializedProperty
	{
		public UnityEngine.Object objectReferenceValue;
	}

	public static class EditorGUI
	{
		public static UnityEngine.Object ObjectField(Rect position, GUIContent label, UnityEngine.Object obj, Type objType, bool allowSceneObjects)
		{
			return obj != null && objType.IsInstanceOfType(obj) ? obj : null;
		}
	}
}

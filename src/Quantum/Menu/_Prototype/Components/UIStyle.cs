/*
 * A ScriptableObject listing style entries. Each entry gives Default, Hover, Press and Inactive
 * values for one property kind (colour, scale, position, sprite or GameObject toggle), plus the
 * substate flags it requires. The static ApplyStyle ORs the caller's substate with GlobalSubstate
 * and hands the state and merged flags to every component.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

public class UIStyle : ScriptableObject
{
	/// <summary>
	/// Static, so it is shared by all styles and merged into every ApplyStyle call.
	/// </summary>
	public static UIElementSubstate GlobalSubstate = UIElementSubstate.ColorSchemePink;
	
	[Serializable]
	public class ElementStyleSettings
	{
		/// <summary>
		/// FormerlySerializedAs keeps assets saved under the old field name loading into this
		/// field.
		/// </summary>
		[FormerlySerializedAs("Substates")] public UIElementSubstate RequiredSubstates;
		/// <summary>
		/// Selects which of the value fields below this entry uses.
		/// </summary>
		public ValueType Type;
		public ElementColor Color;
		public ElementVector3 Scale;
		public ElementVector2 Position;
		public ElementSprite Sprite;
		public ElementBool GameObject;
		public float TransitionDuration = 0.1f;
	}

	public enum ValueType
	{
		Color,
		Scale,
		Position,
		Sprite,
		GameObject
	}

	public class ElementStyleValue<T>
	{
		public T Default;
		public T Hover;
		public T Press;
		public T Inactive;

		/// <summary>
		/// Any state other than these four throws NotImplementedException.
		/// </summary>
		public T GetValue(UIElementState state)
		{
			switch (state)
			{
				default:
					throw new NotImplementedException();
				case UIElementState.Default:
					return Default;
				case UIElementState.Hover:
					return Hover;
				case UIElementState.Press:
					return Press;
				case UIElementState.Inactive:
					return Inactive;
			}
		}
	}

	[Serializable]
	public class ElementColor : ElementStyleValue<Color> { }

	[Serializable]
	public class ElementVector2 : ElementStyleValue<Vector2> { }

	[Serializable]
	public class ElementVector3 : ElementStyleValue<Vector3> { }

	[Serializable]
	public class ElementSprite : ElementStyleValue<Sprite> { }

	[Serializable]
	public class ElementBool : ElementStyleValue<bool> { }

	public ElementStyleSettings[] Elements;

	public static void ApplyStyle(UIComponent[] uiComponents, UIElementState state, UIElementSubstate substate)
	{
		// The OR merge means a component sees both the caller's flags and the global scheme flags.
		UIElementSubstate mergedState = substate | GlobalSubstate;
		for (int i = 0; i < uiComponents.Length; i++)
			uiComponents[i].ApplyStyle(state, mergedState);
	}
}

namespace Quantum {
  using System;
  using UnityEngine;

  /// <summary>
  /// Use this attribute to make a method show up as a button in the Unity inspector.
  /// </summary>
  [AttributeUsage(AttributeTargets.Method)]
  public class InspectorButtonAttribute : PropertyAttribute {
    /// <summary>
    /// The name of the method that should be run when the button is pressed.
    /// </summary>
    public string Method;

    /// <summary>
    /// The text that is written on the button, defaults to the name of the method.
    /// </summary>
    public string Label;

    /// <summary>
    /// Are pressing this button and running the method toggling a variable in your script.
    /// </summary>
    public bool IsToggleable;

    /// <param name="method">The method that should be run when the button is pressed</param>
    public InspectorButtonAttribute(string method) {
      this.Method = method;
      // With only a method name, the button label defaults to that name.
      this.Label = method;
    }

    /// <param name="method">The method that should be run when the button is pressed</param>
    /// <param name="label">The text that should render on the button in the inspector</param>
    public InspectorButtonAttribute(string method, string label) {
      this.Method = method;
      this.Label = label;
    }

    /// <param name="method">The method that should be run when the button is pressed</param>
    /// <param name="isToggleable">Is pressing this button and running the method toggling a variable in your script</param>
    public InspectorButtonAttribute(string method, bool isToggleable) {
      // Label is left null here, unlike the one-argument constructor, which copies the method name
      // into it.
      this.Method = method;
      this.IsToggleable = isToggleable;
    }

    /// <param name="method">The method that should be run when the button is pressed</param>
    /// <param name="label">The text that should render on the button in the inspector</param>
    /// <param name="isToggleable">Is pressing this button and running the method toggling a variable in your script</param>
    public InspectorButtonAttribute(string method, string label, bool isToggleable) {
      // Sets all three fields directly, so the label can differ from the method name on a toggle
      // button.
      this.Method = method;
      this.Label = label;
      this.IsToggleable = isToggleable;
    }
  }
}

/*
 * Holds a UI element's inactive flag and its styled components, and pushes a style state plus
 * substate to all of them through UIStyle.ApplyStyle. Init collects the ElementStyle components
 * below this element, stopping at nested UIElementBase objects. It wraps each one in a
 * UIComponent, destroys the original, and then applies Inactive or Neutral with the default
 * substate. Changing Inactive reapplies the style at once.
 */
using System.Diagnostics;
using UnityEngine;

public class UIElementBase : MonoBehaviour
{
    public bool Inactive
    {
        get => _inactive;
        set
        {
            // The style is reapplied only on an actual change. When it is, the applied state
            // becomes Inactive or Neutral, replacing any Hover or Press look.
            if (_inactive != value)
            {
                _inactive = value;
                ApplyStyle(_inactive ? UIElementState.Inactive : UIElementState.Neutral);
            }
        }
    }
    
    /// <summary>
    /// An element is selectable only while it is not inactive and is active in the hierarchy.
    /// </summary>
    public bool Selectable => !Inactive && gameObject.activeInHierarchy;
    
    [SerializeField] private bool _inactive;
    
    public UIComponent[] UIComponents;

    public UIElementState AppliedStyle;
    public UIElementSubstate AppliedSubstyle;

    public virtual void Init()
    {
        SetUIComponents(false);
        ApplyStyleAndSubstyle(_inactive ? UIElementState.Inactive : UIElementState.Neutral, UIElementSubstate.Default);
    }

    public void ApplyStyle(UIElementState style)
    {
        AppliedStyle = style;
        // Each apply method keeps the other stored half, so state and substate can change
        // independently.
        UIStyle.ApplyStyle(UIComponents, AppliedStyle, AppliedSubstyle);
    }
    
    public void ApplySubstyle(UIElementSubstate substyle)
    {
        AppliedSubstyle = substyle;
        UIStyle.ApplyStyle(UIComponents, AppliedStyle, AppliedSubstyle);
    }
    
    public void ApplyStyleAndSubstyle(UIElementState style, UIElementSubstate substyle)
    {
        AppliedStyle = style;
        AppliedSubstyle = substyle;
        UIStyle.ApplyStyle(UIComponents, AppliedStyle, AppliedSubstyle);
    }

    [Conditional("UNITY_EDITOR")]
    public void LogStyleApply(object value)
    {
    }

    private void SetUIComponents(bool editor)
    {
        var styles = SearchUtils.GetComponentsInChildrenWithBarrier<ElementStyle, UIElementBase>(transform);
        // When no ElementStyle remains and components already exist, the array is kept. This
        // covers a second Init after the styles were destroyed.
        if (styles.Count == 0 && UIComponents != null)
            return;

        UIComponents = new UIComponent[styles.Count];
        for (var i = 0; i < styles.Count; i++)
        {
            var style = styles[i];
            UIComponents[i] = new UIComponent(style);
            if (editor)
            {
                // DestroyImmediate removes the style at once, which is needed outside play mode;
                // Destroy defers removal to the end of the frame.
                DestroyImmediate(style);
            }
            else
            {
                Destroy(style);
            }
        }
    }
}

/*
 * Extends the styled element base with navigation neighbours, a hover area, a label and a State.
 * Each virtual input hook sets the State before applying the matching style. Subclasses override
 * the hooks and call the base to keep that styling. OnNavigation returns false by default, and
 * InvokeOnValueUpdate raises OnValueUpdate for subscribers.
 */
using I2.Loc;
using PC.Helpers;
using Rewired;
using UnityEngine.Events;
using UnityEngine.UI;
using System;
using UnityEngine;

public class UIElement : UIElementBase
{
    public InteractionType Interaction;
    public NavigationMode Navigation;

    public UIElement RightNeighbour;
    public UIElement LeftNeighbour;
    public UIElement UpNeighbour;
    public UIElement DownNeighbour;

    public RectTransform HoverArea;

    public MultiText Label;
    
    public UIElementState State;
    public event Action OnValueUpdate;

    public virtual void OnHoverEnter()
    {
        State = UIElementState.Hover;
        ApplyStyle(State);
    }

    public virtual void Unselect()
    {
        // Deselecting returns to Inactive or Neutral according to the Inactive flag, so a disabled
        // element keeps its inactive look.
        State = Inactive ? UIElementState.Inactive : UIElementState.Neutral;
        ApplyStyle(State);
    }

    public virtual void OnPress(UIInput input)
    {
        State = UIElementState.Press;
        ApplyStyle(State);
    }

    public virtual void OnClick(UIInput input)
    {
        // After a click the element shows Hover rather than Neutral until Unselect or another hook
        // changes it.
        State = UIElementState.Hover;
        ApplyStyle(UIElementState.Hover);
    }

    public virtual void OnDrag(UIInput input) {}

    public virtual bool OnNavigation(UIInput input)
    {
        return false;
    }

    public virtual void OnUpdate(UIInput input) {}
    
    protected void InvokeOnValueUpdate()
    {
        if (OnValueUpdate != null)
            OnValueUpdate();
    }
}

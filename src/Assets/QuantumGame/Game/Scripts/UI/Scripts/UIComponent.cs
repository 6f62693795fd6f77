/*
 * Wraps one styled child's RectTransform, Text, TextMeshPro text, Image and GameObject, read once
 * from its ElementStyle, and applies UIStyle entries to them. Each setter touches only the parts
 * that are present, so a missing part is simply skipped. ApplyStyle walks the style's elements in
 * order and applies each one whose required substates are all present. Each applied element uses
 * its value for the given element state, so a later element of the same type overrides an earlier
 * one.
 */
using System;
using TMPro;
using UnityEngine.UI;
using UnityEngine;

[Serializable]
public class UIComponent
{
    public UIStyle Style;

    public RectTransform Transform;
    public Text Text;
    public TextMeshProUGUI TextMeshPro;
    public Image Image;
    public GameObject GameObject;

    public UIComponent(ElementStyle style)
    {
        // The Style is copied here because UIElementBase destroys the ElementStyle right after
        // wrapping it.
        Style = style.Style;
        Transform = style.GetComponent<RectTransform>();
        Text = style.GetComponent<Text>();
        TextMeshPro = style.GetComponent<TextMeshProUGUI>();
        Image = style.GetComponent<Image>();
        GameObject = style.gameObject;
    }

    public void SetColor(Color color)
    {
        // Colour goes to every present text and image part, not just one.
        if (Text != null)
        {
            Text.color = color;
        }
        if (TextMeshPro != null)
        {
            TextMeshPro.color = color;
        }
        if (Image != null)
        {
            Image.color = color;
        }
    }

    public void SetPosition(Vector2 position)
    {
        if (Transform != null)
        {
            Transform.anchoredPosition = position;
        }
    }

    public void SetScale(Vector3 scale)
    {
        if (Transform != null)
        {
            Transform.localScale = scale;
        }
    }
    
    public void SetSprite(Sprite sprite)
    {
        if (Image != null)
        {
            Image.sprite = sprite;
        }
    }

    public void ApplyStyle(UIElementState state, UIElementSubstate targetState)
    {
        foreach (var el in Style.Elements)
        {
            // All required bits must be set in the target. Example: required 0101 and target 0111
            // give 0101, so the element applies; target 0100 gives 0100, so it is skipped. An
            // element with no required substates always applies.
            if ((targetState & el.RequiredSubstates) == el.RequiredSubstates)
            {
                switch (el.Type)
                {
                    case UIStyle.ValueType.Color:
                        SetColor(el.Color.GetValue(state));
                        break;
                    case UIStyle.ValueType.Position:
                        SetPosition(el.Position.GetValue(state));
                        break;
                    case UIStyle.ValueType.Scale:
                        SetScale(el.Scale.GetValue(state));
                        break;
                    case UIStyle.ValueType.Sprite:
                        SetSprite(el.Sprite.GetValue(state));
                        break;
                    case UIStyle.ValueType.GameObject:
                        // GameObject comes from style.gameObject in the constructor, so this case
                        // has no null check.
                        GameObject.SetActive(el.GameObject.GetValue(state));
                        break;
                }
            }
        }
    }
}

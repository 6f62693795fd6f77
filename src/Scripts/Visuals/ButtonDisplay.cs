/*
 * Shows the sprite for a logical button that matches the current input device, on a
 * SpriteRenderer, a UI Image or both. The sprite comes from ControllerButtons at the index from
 * GetImageIndex. It is refreshed on enable and whenever the input type changes.
 */
using System.Collections.Generic;
using UnityEngine;

public class ButtonDisplay : MonoBehaviour
{
    /// <summary>
    /// Swaps Confirm with Abort and Top1 with Top2; the other buttons map to themselves.
    /// </summary>
    public static readonly Dictionary<ButtonType, ButtonType> SwitchTypeMapping
       = new Dictionary<ButtonType, ButtonType>
       {
			{ ButtonType.Confirm, ButtonType.Abort },
            { ButtonType.Abort, ButtonType.Confirm },
			{ ButtonType.Top1, ButtonType.Top2 },
			{ ButtonType.Top2, ButtonType.Top1 },
			{ ButtonType.Center1, ButtonType.Center1 },
			{ ButtonType.Center2, ButtonType.Center2 },
			{ ButtonType.MouseLeft, ButtonType.MouseLeft },
			{ ButtonType.MouseRight, ButtonType.MouseRight },
       };

    public ButtonType Type;
    public bool HideForMouse;
    public bool UseKeyboardKeysInsteadOfMouse;

    bool _initiated = false;
    InputType _lastInputType;

    [System.NonSerialized]
    SpriteRenderer _spriteRenderer;

    [System.NonSerialized]
    UnityEngine.UI.Image _image;

    /// <summary>
    /// ControllerButtons holds controller sprites at the type value, keyboard sprites at +16 and
    /// mouse sprites at +24; a type of 2 gives 2, 18 or 26. Controller wins over the keyboard flag,
    /// the flag turns mouse into keyboard, and any other input type throws.
    /// </summary>
    public static int GetImageIndex(ButtonType type, InputType inputType, bool useKeyboardKeysInsteadOfMouse)
    {
        if (inputType == InputType.Controller)
        {
            return (int)type;
        }
        else if(inputType == InputType.Keyboard || useKeyboardKeysInsteadOfMouse)
        {
            return (int)type + 16;
        }
        else if (inputType == InputType.Mouse)
        {
            return (int)type + 24;
        }
        else
            throw new System.NotImplementedException();
    }

    void UpdateImage(InputType inputType)
    {
        if(!_initiated)
        {
            // Fetched once, lazily; either component may be absent and is then skipped.
            _spriteRenderer = GetComponent<SpriteRenderer>();
            _image = GetComponent<UnityEngine.UI.Image>();
            _initiated = true;
        }

        // Only the Image is hidden; a SpriteRenderer keeps its last sprite.
        if(inputType == InputType.Mouse && HideForMouse)
        {
            if (_image != null)
            {
                _image.enabled = false;
            }
        }
        else
        {
            Sprite sprite = null;
            sprite = Game.Assets.UISettings.ControllerButtons[GetImageIndex(Type, inputType, UseKeyboardKeysInsteadOfMouse)];

            if (_spriteRenderer != null)
            {
                _spriteRenderer.sprite = sprite;
            }

            if(_image != null)
            {
                _image.sprite = sprite;
                _image.enabled = true;
            }
        }

        // Update compares against this value, so the sprite is reloaded only when the device
        // changes.
        _lastInputType = inputType;
    }

    public void OnEnable()
    {
        var inputType = Game.Current.UIInput.InputType;
        UpdateImage(inputType);
    }

    public void Update()
    {
        var inputType = Game.Current.UIInput.InputType;

        if(inputType != _lastInputType)
        {
            UpdateImage(inputType);
        }
    }
}

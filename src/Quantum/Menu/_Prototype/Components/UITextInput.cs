/*
 * Wraps a Unity InputField as a UIElement. Hovering focuses the field and turns off the keyboard
 * maps selected by the arguments 4, 0, along with the back shortcut, so typing does not trigger
 * menu controls. Unselect and OnDisable turn them back on. A mouse click opens Steam's gamepad
 * text input with a 15-character limit, and its result arrives through
 * SteamWrapper.OnGamepadTextInput into UpdateText while the component is enabled.
 */
using Rewired;
using Steamworks;
using UnityEngine;
using UnityEngine.UI;

public class UITextInput : UIElement
{
    public InputField Input;
    private bool _unselectNextFrame;

    public override void OnHoverEnter()
    {
        base.OnHoverEnter();

        Input.ActivateInputField();
        // The caret is moved to the end on the next OnUpdate, after activation has taken effect.
        _unselectNextFrame = true;
        InputHandler.KeyboardPlayer.controllers.maps.SetMapsEnabled(false, ControllerType.Keyboard, 4, 0);
        BackButton.DisableShortcut = true;
    }

    public override void OnClick(UIInput input)
    {
        base.OnClick(input);

        if (input.InputType == InputType.Mouse)
        {
            SteamUtils.ShowGamepadTextInput(EGamepadTextInputMode.k_EGamepadTextInputModeNormal,
                EGamepadTextInputLineMode.k_EGamepadTextInputLineModeSingleLine, "Room name", 15, Input.text);
        }
    }

    public override void OnUpdate(UIInput input)
    {
        base.OnUpdate(input);
        
         if (_unselectNextFrame)
        {
            // With false, MoveTextEnd places the caret at the end without selecting text.
            Input.MoveTextEnd(false);
            _unselectNextFrame = false;
        }
    }

    public override void Unselect()
    {
        base.Unselect();
        Input.DeactivateInputField();
        InputHandler.KeyboardPlayer.controllers.maps.SetMapsEnabled(true, ControllerType.Keyboard, 4, 0);
        BackButton.DisableShortcut = false;
    }

    public void UpdateText(string text)
    {
        Input.text = text;
    }

    private void OnEnable()
    {
        SteamWrapper.OnGamepadTextInput += UpdateText;
    }

    private void OnDisable()
    {
        // Restores the maps and shortcut in case the object is disabled while still focused.
        InputHandler.KeyboardPlayer.controllers.maps.SetMapsEnabled(true, ControllerType.Keyboard, 4, 0);
        BackButton.DisableShortcut = false;
        SteamWrapper.OnGamepadTextInput -= UpdateText;
    }
}

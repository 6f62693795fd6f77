/*
 * A UIElement button that plays a pre-click sound on press. On click it invokes OnButtonClick and
 * then plays a click sound. With CustomSounds set it uses its own PreClick and Click settings,
 * otherwise the shared menu sounds; a null setting plays nothing.
 */
using UnityEngine.Events;
using UnityEngine;

public class UIButton : UIElement
{
    public bool CustomSounds;
    public SoundEffectSetting PreClick;
    public SoundEffectSetting Click;
    
    public UnityEvent OnButtonClick;
    
    public override void OnClick(UIInput input)
    {
        base.OnClick(input);
        // Listeners run after the base class has applied the hover style and before the click
        // sound plays.
        OnButtonClick.Invoke();
        var sound = CustomSounds ? Click : Game.Assets.AudioSettings.MenuClick;
        if (sound != null)
        {
            Game.PlaySound(sound);
        }
    }

    public override void OnPress(UIInput input)
    {
        base.OnPress(input);
        var sound = CustomSounds ? PreClick : Game.Assets.AudioSettings.MenuPreclick;
        if (sound != null)
        {
            Game.PlaySound(sound);
        }
    }
}

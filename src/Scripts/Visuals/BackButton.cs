using UnityEngine;

public class BackButton : UIButton 
{
	public static bool DisableShortcut = false;

	public bool AllowSelectedButtonPress = true;

	public override void OnUpdate(UIInput input)
	{
		base.OnUpdate(input);

		// This static flag turns off the Abort shortcut for every back button. Clicking still
		// works.
		if (DisableShortcut) return;

		// Press only shows the pressed state. Navigation happens once, on release.
		if (input.AbortDown)
		{
			OnPress(input);
		}
		else if(input.AbortUp)
		{
			GoBack();
		}
	}

	public override void OnClick(UIInput input) {
		if (gameObject.activeInHierarchy) {
			// if we don't use this check when we use the abort binding to go
			// back some buttons are activated that shouldn't be
			if (AllowSelectedButtonPress || !input.ConfirmUp) {
				GoBack();
			}
		}
    }

	private void GoBack()
	{
		OnButtonClick.Invoke();
		Game.Current.NavigateBack();
		Game.PlaySound(Game.Assets.AudioSettings.MenuBack);
	}
}

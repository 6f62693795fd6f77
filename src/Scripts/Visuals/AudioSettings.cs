/*
 * Audio settings menu state. On entering AudioSettings or IngameAudioSettings, it loads the
 * current volumes into the sliders and shows itself. Slider callbacks write the values back and
 * apply them immediately. On exit, it writes the settings file and hides.
 */
using UnityEngine;

public class AudioSettings : MonoBehaviour, IState {
	public UIPanel Collection;
	public UISlider MasterVolume;
	public UISlider MusicVolume;
	public UISlider SFXVolume;

	public int Priority => 50;
	public bool IsActiveDuringState(EGameState state, bool isAllreadyActive) => state == EGameState.AudioSettings || state == EGameState.IngameAudioSettings;

	public void UpdateVisuals()
	{
		// Settings hold 0 to 1 and sliders hold 0 to 100, so 0.75 shows as 75.
		MasterVolume.Value = Mathf.RoundToInt(UserSettings.MasterVolume * 100);
		MusicVolume.Value = Mathf.RoundToInt(UserSettings.MusicVolume * 100);
		SFXVolume.Value = Mathf.RoundToInt(UserSettings.SFXVolume * 100);
    }

    public void OnMasterVolumeChange(int volume)
	{
		// Slider 75 becomes 0.75 and is applied at once, while saving to disk waits until
		// StateExit.
		UserSettings.MasterVolume = volume / 100f;
		UserSettings.ApplyAudioSettings();
    }

	public void OnMusicVolumeChange(int volume)
	{
		UserSettings.MusicVolume = volume / 100f;
		UserSettings.ApplyAudioSettings();
	}

	public void OnSFXVolumeChange(int volume)
	{
		UserSettings.SFXVolume = volume / 100f;
		UserSettings.ApplyAudioSettings();
	}

	public void StateEnter(EGameState previousState, EGameState currentState)
	{
		UpdateVisuals();
		gameObject.SetActive(true);
	}

	public void StateExit(EGameState previouseState, EGameState currentState) {
		// Volume changes are written to disk only here, when leaving the state.
		UserSettings.WriteInitFile();
		gameObject.SetActive(false);
	}

	public void Init() { }

	public void StateUpdate(UIInput uiInput) { }

	public void StateChange(EGameState previouseState, EGameState currentState) { }
}

/*
 * Holds Steam-wide static state and helpers: game constants, overlay state from a callback,
 * gamepad text input forwarded to OnGamepadTextInput subscribers, and avatar loading into Unity
 * textures. GetPlayerAvatarImage picks the avatar handle for the requested size and copies its
 * RGBA pixels into a shared per-size buffer. CreateTexture then writes them into the caller's
 * texture, reusing it when the dimensions match.
 */
using System;
using Steamworks;
using UnityEngine;

public class SteamWrapper : MonoBehaviour {
	private static Callback<GameOverlayActivated_t> _gameOverlayActivated = Callback<GameOverlayActivated_t>.Create(OnGameOverlayActivated);
	private static Callback<GamepadTextInputDismissed_t> _gamepadTextInputDismissed = Callback<GamepadTextInputDismissed_t>.Create(OnTextInputDismissed);

	public static event Action<string> OnGamepadTextInput;

	private static bool _initialized = false;
	private static bool _initializing = false;

	/// <summary>
	/// Returns CSteamID.Nil until Steam is initialized, instead of querying SteamUser.
	/// </summary>
	public static CSteamID OwnID {
		get {
			if (!SteamManager.Initialized) {
				return CSteamID.Nil;
			}
			return SteamUser.GetSteamID();
		}
	}

	public static bool OverlayActivated = false;

	/// <summary>
	/// Compared against the VERSION stat by SteamStatsWrapper; a stored value below this triggers a
	/// full stats reset.
	/// </summary>
	public const int VERSION = 11;
	public const int GAME_ID = 760810;

	private static void OnGameOverlayActivated(GameOverlayActivated_t param)
	{
		OverlayActivated = param.m_bActive == 1;
    }

	public static void Init() {
    }

	private void Update() {
		if (!_initialized && !_initializing && SteamManager.Initialized) {
			_initializing = true;
			Init();
		}
    }

	private static void OnTextInputDismissed(GamepadTextInputDismissed_t textInputDimissed)
	{
		// Cancelled input is dropped without notifying subscribers.
		if (!textInputDimissed.m_bSubmitted)
		{
			return;
		}

		var length = SteamUtils.GetEnteredGamepadTextLength();
		if(SteamUtils.GetEnteredGamepadTextInput(out string text, length))
		{
			OnGamepadTextInput?.Invoke(text);
		}
        else
		{
			Debug.LogError("OnTextInputDimissed didn't get text");
        }
    }


    /// <summary>
    /// Indexed by (int)size, so the order must match Small, Medium, Large; each buffer is
    /// overwritten on every call for that size.
    /// </summary>
    public static readonly byte[][] AvatarBuffer = new byte[][] {
		new byte[4096],		// small
		new byte[16384],	// medium
		new byte[135424],	// large
    };

	public static Texture2D GetPlayerAvatarImage(ref Texture2D texture, CSteamID player, AvatarSize size) {
		var imageHandle = 0;
		switch (size) {
			case AvatarSize.Small:
				imageHandle = SteamFriends.GetSmallFriendAvatar(player);
				break;
			case AvatarSize.Medium:
				imageHandle = SteamFriends.GetMediumFriendAvatar(player);
				break;
			case AvatarSize.Large:
				imageHandle = SteamFriends.GetLargeFriendAvatar(player);
				break;
			default:
				throw new ArgumentOutOfRangeException(nameof(size), size, null);
		}

		// A handle of 0 or less, or an unreadable size, yields null.
		if (imageHandle > 0
		    && SteamUtils.GetImageSize(imageHandle, out var avatarWidth, out var avatarHeight)) {
			var buffer = AvatarBuffer[(int) size];

			if (SteamUtils.GetImageRGBA(imageHandle, buffer, buffer.Length)) {
				return CreateTexture(ref texture, buffer, (int) avatarWidth, (int) avatarHeight);
			}
		}

		return null;
    }

	public static Texture2D CreateTexture(ref Texture2D texture, byte[] colors, int width, int height)
	{
		// The caller's texture is replaced through ref only when missing or differently sized; the
		// old one is destroyed first.
		if (texture == null || texture.width != width || texture.height != height)
		{
			if (texture != null)
			{
				UnityEngine.Object.Destroy(texture);
			}

			texture = new Texture2D(width, height);
		}

		for (var y = 0; y < height; ++y)
		{
			for (var x = 0; x < width; ++x)
			{
				// Four bytes per pixel, row by row: with width 32, pixel (2,1) starts at
				// 4*(32+2)=136.
				var offset = 4 * ((y * width) + x);
				Color32 color = new Color32(colors[offset + 0], colors[offset + 1], colors[offset + 2], colors[offset + 3]);
				// The row is flipped because Unity textures start at the bottom, while the buffer
				// is read from the top row down.
				texture.SetPixel(x, height - 1 - y, color);
			}
		}

		texture.Apply();
		return texture;
	}
}

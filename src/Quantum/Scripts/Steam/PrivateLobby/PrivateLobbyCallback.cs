/*
 * Static lobby events. The Invoke methods let other classes raise them and do nothing when no
 * handler is attached.
 */
using System;

namespace Steam
{
	public static class PrivateLobbyCallback
	{
		public static event Action OnDataChanged;
		public static event Action<GameplaySelection> OnGameplaySelectionUpdate;

		public static void InvokeOnDataChanged() => OnDataChanged?.Invoke();

		public static void InvokeOnGameplaySelectionUpdate(GameplaySelection selection) => OnGameplaySelectionUpdate?.Invoke(selection);

		public static bool OnDataChangedNotNull() => OnDataChanged != null;
	}
}

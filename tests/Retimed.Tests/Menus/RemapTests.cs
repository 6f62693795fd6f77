using System.IO;
using Rewired;
using UnityEngine;
using Xunit;

namespace Retimed.Tests
{
	[Collection("Engine")]
	public class RemapTests
	{
		[Fact]
		public void Probe()
		{
			GameRun.Boot();
			GameRun.Press(KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Return);
			GameRun.Frames(30);
			System.Console.WriteLine("state " + Game.Current.State);
			GameRun.Press(KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Return);
			GameRun.Frames(30);
			System.Console.WriteLine("state " + Game.Current.State);
			foreach (var s in Game.Current.MainState.ActiveStates) System.Console.WriteLine("  " + s + " " + ((Component)s).name);
			UnityEngine.Input.PressKey(KeyCode.Escape);
			for (int i = 0; i < 6; i++) { GameRun.Frames(1); System.Console.WriteLine("frame " + i + " " + Game.Current.State); }
		}
	}
}

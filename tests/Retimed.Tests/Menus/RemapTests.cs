/*
 * Drives the menus by key presses to the Controls screen and checks keyboard remapping. A key
 * pressed on a remap row rebinds the action and is saved. The reset button appears only after a
 * map changes. The controller screen opens and closes. Each test starts on the Controls screen,
 * which the constructor reaches with two Down presses and Return. Dispose reloads the default
 * keyboard and mouse maps so that a binding changed in one test cannot leak into the next.
 */
using System;
using System.Linq;
using Rewired;
using UnityEngine;
using Xunit;

namespace Retimed.Tests
{
	[Collection("Engine")]
	public class RemapTests : IDisposable
	{
		public RemapTests()
		{
			// Restores the default maps before booting, so a binding changed by an earlier test is
			// gone when this one starts.
			Dispose();
			GameRun.Boot();
			GameRun.Press(KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Return);
			GameRun.Frames(20);
			Assert.Equal(EGameState.Controls, Game.Current.State);
		}

		public void Dispose()
		{
			ButtonRemap.KeyboardPlayer.controllers.maps.LoadDefaultMaps(ControllerType.Keyboard);
			ButtonRemap.KeyboardPlayer.controllers.maps.LoadDefaultMaps(ControllerType.Mouse);
		}

		/// <summary>
		/// Returns the first element bound to action id 0 with a positive axis contribution in the
		/// default keyboard map. The reset test expects its default key to be D.
		/// </summary>
		static ActionElementMap MoveRight() => ButtonRemap.KeyboardPlayer.controllers.maps
			.GetMap(ControllerType.Keyboard, 0, "Default", "Default").ElementMapsWithAction(0).First(e => e.axisContribution == Pole.Positive);

		[Fact]
		public void AKeyPressedOnARowOfTheKeyboardScreenIsBoundShownAndSaved()
		{
			GameRun.Press(KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Return);
			GameRun.Frames(20);
			Assert.Equal(EGameState.ButtonRemap, Game.Current.State);

			// Return opens the first row for listening, and the frames that follow let it wait for
			// a key before K is pressed.
			GameRun.Press(KeyCode.Return);
			GameRun.Frames(10);
			GameRun.Press(KeyCode.K);
			Assert.Equal(KeyCode.K, MoveRight().keyCode);
			Assert.Equal("K", GameRun.Find<ButtonRemap>().Root.GetChild(0).GetComponent<UIButton>().Label.TMPBackground.text);

			GameRun.Press(KeyCode.Escape);
			Assert.Equal(EGameState.Controls, Game.Current.State);
			// Loading the defaults and then reloading the user data store shows that the K binding
			// came from what was saved, not from the live map.
			Dispose();
			ReInput.userDataStore.Load();
			Assert.Equal(KeyCode.K, MoveRight().keyCode);
			Assert.Equal(0, Engine.ExceptionCount);
		}

		[Fact]
		public void ResetIsOfferedOnlyForChangedMapsAndRestoresTheDefaults()
		{
			ControlSettings controls = GameRun.Find<ControlSettings>();
			Assert.True(controls.ResetRemappingButton.Inactive);

			// Deleting the element map makes the keyboard map differ from its defaults, but the
			// button state only follows after UpdateVisuals runs.
			MoveRight().controllerMap.DeleteElementMap(MoveRight().id);
			controls.UpdateVisuals();
			Assert.False(controls.ResetRemappingButton.Inactive);

			// Four Down presses and Return reach the reset row. Afterwards the button is inactive
			// again and the binding is back to D.
			GameRun.Press(KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Return);
			Assert.True(controls.ResetRemappingButton.Inactive);
			Assert.Equal(KeyCode.D, MoveRight().keyCode);
		}

		[Fact]
		public void TheControllerScreenOpensWithARowPerActionAndLeadsBack()
		{
			GameRun.Press(KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Return);
			ControllerButtonRemap remap = GameRun.Find<ControllerButtonRemap>();
			Assert.Equal(EGameState.ControllerButtonRemap, Game.Current.State);
			Assert.True(remap.gameObject.activeInHierarchy);
			Assert.Equal(6, remap.Root.childCount);
			Assert.Equal("Settings/Controls/Move", remap.Root.GetChild(0).GetComponent<ButtonRemapRow>().Label.Text);

			GameRun.Frames(20);
			GameRun.Press(KeyCode.Escape);
			Assert.Equal(EGameState.Controls, Game.Current.State);
			Assert.False(remap.gameObject.activeInHierarchy);
			Assert.Equal(0, Engine.ExceptionCount);
		}
	}
}

/*
 * Registers the bootstrap, main and level scenes by name with their build methods, and moves Game
 * earlier in script execution order.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public static class ProjectScenes
{
	public const string Bootstrap = "Bootstrap";
	public const string Main = "Main";

	public static void Register()
	{
		Engine.ScriptExecutionOrder[typeof(Game)] = -100;
		SceneManager.RegisterScene(Bootstrap, BootstrapScene.Build);
		SceneManager.RegisterScene(Main, MainScene.Build);
		LevelScenes.Register();
	}
}

using System;
using Quantum;
using Quantum.Retimed.Util;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Bootstrap scene controller. It loads "Main" additively, waits for any button (or a lobby id from
/// the command line), then enters the main menu and unloads itself.
/// </summary>
public class LoadMainScene : MonoBehaviour
{
    /// <summary>
    /// Static, so other code can tell whether the bootstrap scene is still running. It is true from
    /// Start until the main menu is entered.
    /// </summary>
    public static bool BootstrapSceneActive = false;

    public GameObject Loading;
    public GameObject PressAnyKey;

    private AsyncOperation AsyncSceneHandle;
    private UIInput        _uiInput;

    private Scene BootstrapScene;

    private int _frameCount;

    private bool _autoContinue;

    // Start is called before the first frame update
    void Start()
    {
        BootstrapSceneActive = true;

        // Taken before "Main" is loaded additively, so the unload at the end targets this scene
        // and not the new one.
        BootstrapScene = SceneManager.GetActiveScene();

        Loading.SetActive(true);
        PressAnyKey.SetActive(false);

        String[] args = Environment.GetCommandLineArgs();
        Debug.Log("CommandLineArgs:\n" + args.ToDebugString());

        for (Int32 i = 0; i < args.Length; i++)
        {
            // Must be followed by a numeric lobby id. The first one that parses wins; a bad one is
            // logged and the scan goes on.
            if (args[i] == "+connect_lobby")
            {
                Debug.Log("command +connect_lobby found");
                if (i + 1 < args.Length)
                {
                    String idString = args[i + 1];
                    if (UInt64.TryParse(idString, out UInt64 lobbyID))
                    {
                        QuantumRoom.InvitedLobby = lobbyID;
                        _autoContinue = true;
                        break;
                    }
                    Debug.LogError($"Couldn't parse '{idString}'");
                }
                else
                {
                    Debug.LogError($"Next command not available currentIndex:{i} total length:{args.Length}");
                }
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (_frameCount == 1)
        {
            // HAX: this avoids a bug where start/awake functions for scripts in the startup scene are not called if it is already loaded when we start loading this scene
            // it has to be the first frame (not Start()) since we want to avoid this issue when the load is so fast it completes immediately
            AsyncSceneHandle = SceneManager.LoadSceneAsync("Main", LoadSceneMode.Additive);
        }

        // The handle is only set on frame 1, so requiring a later frame keeps it from being read
        // while still null.
        if (_frameCount > 1 && AsyncSceneHandle.isDone)
        {
            // The null check makes the prompt setup run once, on the first frame the load is done.
            if (_uiInput == null)
            {
                _uiInput = new UIInput();
                Loading.SetActive(false);
                PressAnyKey.SetActive(true);
                var le = PressAnyKey.AddComponent<I2.Loc.Localize>();
                le.Term = "Menu/PressAnyKeyToStart";
                le.SecondaryTerm = "Font/TMPFont";
            }


            var mTrack = Game.Assets.AudioSettings.MainMenuTrack;
            // Without this check the menu track would be switched again every frame.
            if (!MusicSystem.IsTrackPlayingOrScheduled(Game.Current.MenuMusic, mTrack))
            {
                MusicSystem.SetLayerID(MusicSystem.SwitchMusic (Game.Current.MenuMusic, mTrack), 1);
            }

            InputHandler.GetInput(ref _uiInput, Time.unscaledDeltaTime);

            // With a lobby id, the prompt is skipped and the menu opens on the first frame after
            // loading.
            if (_uiInput.AnyButton || _autoContinue)
            {

                DisplaySwitchControllerAssignment.Show();
                Game.Current.StartState = EGameState.MainMenu;
                Game.ChangeMainGameState(EGameState.MainMenu);
                SceneManager.UnloadSceneAsync(BootstrapScene);
                gameObject.SetActive(false);
                BootstrapSceneActive = false;
            }
        }
        _frameCount++;
    }
}

/*
 * Pressing L loads the named scene additively and sets a flag. On the next Update, the loaded
 * scene is merged into a new empty scene named after a running counter, so successive loads end up
 * in scenes named 0, 1, 2 and so on. Pressing U unloads the named scene. OnGUI lists the active
 * scene and every loaded scene with its build index.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneLoadingTest : MonoBehaviour
{
    public string sceneName;
    int totalSceneLoaded = 0;
    
    void Update()
    {
        // The merge waits a frame because an additive LoadScene finishes loading only in the next
        // frame.
        if (sceneLoading)
        {
            Scene sceneToMerge = SceneManager.GetSceneByName(sceneName);
            SceneManager.CreateScene(totalSceneLoaded.ToString());
            Scene scene = SceneManager.GetSceneByName(totalSceneLoaded.ToString());
            // Moves the objects of the loaded scene into the new scene named after the counter.
            SceneManager.MergeScenes(sceneToMerge, scene);
            totalSceneLoaded++;
            sceneLoading = false;
        }

        if (Input.GetKeyDown(KeyCode.L))
        {
            SceneManager.LoadScene(sceneName, LoadSceneMode.Additive);
            sceneLoading = true;
        }

        if (Input.GetKeyDown(KeyCode.U)) {

            SceneManager.UnloadSceneAsync(sceneName);
        }
    }

    bool sceneLoading;

    void OnGUI()
    {
        var rect = new Rect(20, 20, 400, 20);
        DisplayScene(rect, SceneManager.GetActiveScene());
        rect.y += 30;
        GUI.Label(rect, "LoadedScenes");
        var sceneCount = SceneManager.sceneCount;
        // Each loaded scene gets its own row, 20 pixels below the one before.
        for (int i = 0; i < sceneCount; i++)
        {
            rect.y += 20;
            DisplayScene(rect, SceneManager.GetSceneAt(i));
        }
    }

    private void DisplayScene(Rect position, Scene scene)
    {
        GUI.Label(position, "name:" + scene.name + " index: " + scene.buildIndex);
    }
}

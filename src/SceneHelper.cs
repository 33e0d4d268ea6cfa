/*
 * Static wrappers over Unity's SceneManager that let callers name a scene either by string or by a
 * SceneMode value cast to a build index, so each SceneMode member's number must equal that scene's
 * index in the build settings.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneHelper
{
    public static Scene GetActiveScene()
    {
        return SceneManager.GetActiveScene();
    }

    public static bool IsActiveScene(SceneMode scene_mode)
    {
        // A scene not in the build settings reports build index -1.
        return GetActiveSceneIndex() == (int)scene_mode;
    }

    public static int GetActiveSceneIndex()
    {
        return SceneManager.GetActiveScene().buildIndex;
    }

    public static void LoadScene(SceneMode scene_mode)
    {
        SceneManager.LoadScene((int)scene_mode);
    }

    public static void LoadScene(string scene_name)
    {
        SceneManager.LoadScene(scene_name);
    }

    /// <summary>
    /// Returns the AsyncOperation so callers can poll progress or hold activation.
    /// </summary>
    public static AsyncOperation LoadSceneAsync(SceneMode scene_mode)
    {
        return SceneManager.LoadSceneAsync((int)scene_mode);
    }

    public static AsyncOperation LoadSceneAsync(string scene_name)
    {
        return SceneManager.LoadSceneAsync(scene_name);
    }

}

// Stand-in for UnityEngine.SceneManagement: loads a scene that the start registered.
namespace UnityEngine.SceneManagement;

public static class SceneManager
{
    // Inside a frame the load happens at the frame's end, as the engine loads on the next frame.
    public static void LoadScene(string sceneName) => Engine.RequestScene(sceneName);
}

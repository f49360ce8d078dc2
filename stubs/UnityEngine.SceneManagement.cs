// Stand-in for Unity's scene manager (UnityEngine.SceneManagement): Unity cannot run here. A load
// happens at the end of the frame (Frame_Loop): what DontDestroyOnLoad did not keep is destroyed.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        internal static int s_iActive;

        public static void LoadScene(int _iBuildIndex)      { Frame_Loop.s_iLoadScene = _iBuildIndex; }
        public static Scene GetActiveScene()                { return new Scene { buildIndex = s_iActive }; }
    }
}

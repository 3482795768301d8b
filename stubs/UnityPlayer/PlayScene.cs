// Stand-in for the Unity scene Play_Scene, composed in code.
namespace UnityPlayer
{
    public static partial class Scenes
    {
        private static void BuildPlayScene()
        {
        }
    }
}

using UnityEngine.SceneManagement;

namespace Core
{
    public class SceneService
    {
        public void LoadScene(string sceneName)
        {
            SceneManager.LoadScene(sceneName);
        }
    }
}

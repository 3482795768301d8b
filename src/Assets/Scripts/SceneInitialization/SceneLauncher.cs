/*
 * In Start, asks the serialized BaseApp to load the game when the scene begins.
 */
using Core;
using UnityEngine;

namespace JALDALIX
{
    public class SceneLauncher : AppMono
    {
        [SerializeField] private BaseApp baseApp;

        private void Start()
        {
            baseApp.LoadGame();
        }
    }
}

/*
 * App entry point built on BaseApp's hooks. It turns off multi-touch, registers the scene and
 * touch service singletons, and loads the login scene when the app starts.
 */
using Core;
using UnityEngine;

namespace JALDALIX
{
    public class JALDALIXApp : BaseApp
    {
        protected override void ConfigApp()
        {
            Input.multiTouchEnabled = false;
        }

        protected override void SetAllServices()
        {
            AddService(Singleton<SceneService>.Instance);
            AddService(Singleton<TouchService>.Instance);
        }

        protected override void StartApp()
        {
            this.Get<SceneService>().LoadScene("LoginScene");
        }   
    }
}

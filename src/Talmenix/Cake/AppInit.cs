/*
 * Starts the welcome scene when this component starts and exposes a static call that ends it; both
 * calls go through LazyEasyAccess<BBProductAppControl>.Ins.
 */
using UnityEngine;
using Talmenix.Product;
using Talmenix.Uno;

namespace Talmenix.Cake
{
    /**
    *App初始化，加载欢迎页
    */
    public class AppInit : MonoBehaviour
    {
        void Start()
        {
            LazyEasyAccess<BBProductAppControl>.Ins.StartWelcomeScene(
          new BBProductWelcomeSceneOptions
          {
              EndSettings = new EndWelcomeSettingsSelfDestroy(),
          });
            
        }

        /**
        *结束欢迎页
        */
        public static void EndWelScene()
        {
            // Static, so callers can end the welcome scene without holding an AppInit reference.
            LazyEasyAccess<BBProductAppControl>.Ins.EndWelcomeScene();
        }
    }
}

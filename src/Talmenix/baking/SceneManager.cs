/*
 * Queues a scene change and runs it after a short delay from one persistent singleton. LoadScene
 * stores the target scene and a countdown and sets the loading flag; Update counts down each
 * frame, then passes the scene's name to UnoSceneLoader and clears the flag.
 */
using Talmenix.Uno;
using UnityEngine;
using UnityEngine.UI;

namespace Talmenix.baking
{
    /// <summary>
    /// 场景管理器
    /// </summary>
    public class SceneManager : BakingCommon.Singleton<SceneManager>
    {
        /// <summary>
        /// 是否正在读取界面
        /// </summary>
        private bool isLoading;

        /// <summary>
        /// 加载倒计时
        /// </summary>
        private float loadingDelayCountdown;

        /// <summary>
        /// 加载完成后的目标场景类型
        /// </summary>
        public SceneType targetSceneAfterLoadingScene = SceneType.Welcome;

        /// <summary>
        /// 当前场景类型
        /// </summary>
        public SceneType currentScene;


        /// <summary>
        /// 静态实例
        /// </summary>
        public static SceneManager Ins
        {
            get
            {
                // With no instance yet, a new GameObject carrying this component is created and
                // stored, so Ins never returns null.
                if (BakingCommon.Singleton<SceneManager>.Instance == null)
                {
                    var obj = new UnityEngine.GameObject("SceneManager");
                    BakingCommon.Singleton<SceneManager>._instance = obj.AddComponent<SceneManager>();
                }

                return BakingCommon.Singleton<SceneManager>.Instance;
            }
        }

        // Use this for initialization
        protected override void Awake()
        {
            base.Awake();
            // Keeps this object through scene loads, so the singleton is not lost when the target
            // scene replaces the current one.
            DontDestroyOnLoad(this.gameObject);
        }

        void Update()
        {
            if (isLoading)
            {
                // The check comes before the decrement, so a 0.3s delay at about 60 frames per
                // second fires on roughly the nineteenth frame.
                if (loadingDelayCountdown <= 0)
                {
                    //读取界面 1000秒应该卡住了
                    loadingDelayCountdown = 1000;
                    UnoSceneLoader.LoadScene(targetSceneAfterLoadingScene.ToStringScene(), null);
                    isLoading = false;
                }

                loadingDelayCountdown -= UnityEngine.Time.deltaTime;

            }
        }

        /// <summary>
        /// 加载场景
        /// </summary>
        /// <param name="scene">场景枚举</param>
        /// <param name="delay">延迟时间 确保检测到键盘按下</param>
        public void LoadScene(SceneType scene, float delay = 0.3f)
        {
            // While a load is pending, later requests are dropped: they change neither the target
            // scene nor the countdown.
            if (!isLoading)
            {
                isLoading = true;
                targetSceneAfterLoadingScene = scene;
                loadingDelayCountdown = delay;
            }
        }
    }
}

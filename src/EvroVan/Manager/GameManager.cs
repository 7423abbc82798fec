/*
 * Bootstraps the game once per process and then opens the first screen. The Init scene's
 * GameManager runs the synchronous setup chain in _init, keeps itself alive across scene loads,
 * and then opens either the first-game tutorial or the home window. Other code calls Init() to
 * test the static inited flag; while that flag is false, Init() loads the Init scene so that setup
 * runs first. A second, coroutine-based phase in AsyncInit brings up the ad, analytics, socket,
 * protocol and resource services one frame at a time, and it relies on instance having been set by
 * _init.
 */
using System.Collections;
using EvroVan.AdSDK;
using EvroVan.Common;
using EvroVan.Common.Event;
using EvroVan.DTO;
using EvroVan.Enumeration.Resource;
using EvroVan.Manager;
using EvroVan.Manager.Http;
using EvroVan.Manager.Resource;

using UnityEngine;

namespace EvroVan.Manager {
    public class GameManager : MonoBehaviour {
        /// <summary>
        /// Set only inside _init, before the managers are initialised, and read by Init() as the
        /// gate for every caller.
        /// </summary>
        public static bool inited = false;
        private static bool hasEnterTutorial = false;
        private static GameManager instance = null;

        private static bool asyncInit = false;

        /// <summary>
        /// Returns false after starting the Init scene load, so a caller that gets false should
        /// stop its own work and let the scene's GameManager run setup.
        /// </summary>
        public static bool Init() {
            if (!inited) {
                Debug.Log("Try Init GameManager!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
                UnityEngine.SceneManagement.SceneManager.LoadScene("Init");
                return false;
            }

            Debug.Log("GameManager Inited!");
            return true;
        }

        void Start() {
            // Invoke calls _init by name after 0.1 seconds, so renaming _init silently stops the
            // whole setup.
            Invoke("_init", 0.1f);
        }

        void _init() {
            // If the Init scene is loaded again, the new GameManager skips setup and only performs
            // the navigation below, while instance still points at the first object kept alive by
            // DontDestroyOnLoad.
            if (!inited) {
                instance = this;

                Elvinex.Util.LogTimeUtil.Global.Log("GameManager._init");
                Elvinex.Util.LogTimeUtil logTimeUtil = new Elvinex.Util.LogTimeUtil("GameManager._init", 300L);

                inited = true;

                DontDestroyOnLoad(this.gameObject);
                Screen.sleepTimeout = SleepTimeout.NeverSleep;
                logTimeUtil.Log("DontDestroyOnLoad");
                ResourceManager.ReadResourceVersion(); // the configs below are read from the newer copy

                Debug.Log("Start Init GameManager!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
                // Order matters here: AssetBundleManager must be ready before InitGlobalStatic,
                // which loads prefabs from the auto_statics bundle that AssetBundleManager.Init
                // preloads.
                HttpManager.Init();
                logTimeUtil.Log("HttpManager");
                AssetBundleManager.Init();
                logTimeUtil.Log("AssetBundleManager");
                PkConfig.Init();
                logTimeUtil.Log("PkConfig");
                GameConfig.Init();
                logTimeUtil.Log("GameConfig");
                ServerConfig.Init();
                logTimeUtil.Log("ServerConfig");
                Common.Constant.Init(Debug.isDebugBuild);
                logTimeUtil.Log("Constant");
                InitGlobalStatic();
                logTimeUtil.Log("InitGlobalStatic");
                CatManager.init();
                logTimeUtil.Log("CatManager");
                InterstitialAdManager.init();
                logTimeUtil.Log("InterstitialAdManager");
                AchievementManager.init();
                logTimeUtil.Log("AchievementManager");
                DeviceManager.GetScreenDpi();
                logTimeUtil.Log("DeviceManager");

                logTimeUtil.LogFromInit();
                Debug.Log("Complete Init GameManager!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
            }

            // The static hasEnterTutorial flag keeps the tutorial from opening a second time in
            // the same process, even if the new-user check still reports true.
            if (Common.Constant.Facade.UserService.IsNewUserFirstLogin() && !hasEnterTutorial) {
                WindowManager.PlayFirstGame(null); //第一次进游戏 教一步
                hasEnterTutorial = true;
            } else {
                WindowManager.GoHome(null);
            }
        }

        public static void AsyncInit() {
            // A call made before _init is dropped with a warning and does not set asyncInit, so a
            // later call can still start the phase.
            if (instance == null) {
                Debug.LogWarningFormat("instance is null");
                return;
            }

            if (asyncInit) {
                return;
            }
            asyncInit = true;

            instance.StartCoroutine(RealAsyncInit());
        }

        /// <summary>
        /// Each yield return null moves the next step to a later frame; PreLoadReward comes after
        /// AdSDKManager.Init because it uses AdSDKManager.Instance, and ProtocolManager is
        /// initialised before ProtocolDispatcher.
        /// </summary>
        private static IEnumerator RealAsyncInit() {
            Elvinex.Util.LogTimeUtil logTimeUtil = new Elvinex.Util.LogTimeUtil("GameManager.RealAsyncInit", 100L);

            yield return new WaitForSeconds(0.1f);

            AdSDKManager.Init();
            yield return null;

            AdSDKManager.Instance.PreLoadReward((int)UADControlType.WITHDRAW);
            yield return null;

            ThirdPart.AnalyticsManager.Init();
            yield return null;

            Elvinex.Socket.SocketClient.Init();
            logTimeUtil.Log("SocketClient");
            yield return null;

            Protocol.ProtocolManager.Init();
            logTimeUtil.Log("ProtocolManager");
            yield return null;

            Protocol.ProtocolDispatcher.Init();
            logTimeUtil.Log("ProtocolDispatcher");
            yield return null;

            ResourceManager.Init();
            logTimeUtil.Log("ResourceManager");

            logTimeUtil.LogFromInit();
            yield return null;
        }

        /// <summary>
        /// 初始化一些全局单实例
        /// </summary>
        private static void InitGlobalStatic() {
            Debug.Log("init Global Static prefabs!");
            Application.targetFrameRate = 60;
            // Each prefab in the bundle is instantiated once and renamed to its prefab name, which
            // drops Unity's "(Clone)" suffix, then kept across scene loads.
            GameObject[] prefabs = AssetBundleManager.LoadAll<GameObject>("prefabs/auto_statics");
            foreach (GameObject prefab in prefabs) {
                GameObject go = Instantiate(prefab);
                go.name = prefab.name;
                DontDestroyOnLoad(go);
            }
        }
    }
}

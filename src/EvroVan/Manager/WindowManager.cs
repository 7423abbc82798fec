/*
 * Controls popup windows and scene changes. The static entry points forward to the single instance
 * set in Awake, so they fail if called before any WindowManager has woken. Scene switches go
 * through loadScene, which refuses overlapping loads and runs loadSceneAsync as a coroutine. After
 * the load it re-fits the canvas and main camera for the new scene, then runs a callback that
 * finds the scene's UI and starts play. Windows are instantiated under windowHolder, each
 * optionally behind a dimming overlay; windowMap pairs every window with its overlay (or null) so
 * onWindowRemove and clearAllWindows can tear down both. The blur background fades in and out with
 * DOTween tweens.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Elvinex.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;

using static EvroVan.Common.Constant;
using EvroVan.Manager.Resource;
using EvroVan.UI.Controller;
using EvroVan.UI.Game;
using EvroVan.UI.Home.Windows;
using EvroVan.VO;

namespace EvroVan.Manager
{
    public class WindowManager : MonoBehaviour
    {
        /// <summary>
        /// Set by the first Awake only; every static method dereferences it.
        /// </summary>
        public static WindowManager instance;
        /// <summary>
        /// Raised when any dimming overlay created by showWindow is clicked; listeners are shared
        /// by all windows, and this class does not remove them.
        /// </summary>
        public static UnityEvent OnBackgroundClick = new UnityEvent();

        public Image blurBackground;    // full screen blur
        public Camera blurCamera;       // full screen blur camera

        private Canvas canvas;
        /// <summary>
        /// Prefab instantiated by showLoadingTip; its root needs an Image, whose color is set to
        /// black with the requested alpha.
        /// </summary>
        public GameObject loadingTemplete;
        /// <summary>
        /// The one live loading window; showLoadingTip reuses it while it is set, and
        /// hideLoadingTip clears it.
        /// </summary>
        private WindowBase loadingTip;       // loading window
        /// <summary>
        /// Prefab for the dimming layer behind a window; it needs an Image, and a Button is added
        /// to it at runtime.
        /// </summary>
        public GameObject overlayTemplete;
        public GameObject tipTemplete;      // small tip object templete
        public SceneLoading sceneLoading;   // scene loading
        /// <summary>
        /// Maps each window shown through showWindow to its overlay object, or to null when the
        /// window was shown with overlay 0.
        /// </summary>
        private Dictionary<WindowBase, GameObject> windowMap;  //all window

        /// <summary>
        /// Parent of every instantiated window and overlay; sibling order decides which one is
        /// drawn on top.
        /// </summary>
        public Transform windowHolder;      // all window's
        /// <summary>
        /// Set by loadScene and cleared only when loadSceneAsync finishes; while it is true,
        /// further load requests are dropped.
        /// </summary>
        public bool isSceneLoading;         // flag: is a new scene loading

        /// <summary>
        /// Invoked once per frame during a load with the AsyncOperation progress value.
        /// </summary>
        private readonly SceneLoadingEvent onSceneLoadProgress = new SceneLoadingEvent();       // scene loading progress event

        public class SceneLoadingEvent : UnityEvent<float>
        {
        }

        /// <summary>
        /// Resolves the song before loading starts and captures it in the callback. The callback
        /// runs only after the SingleGame scene is active, so FindObjectOfType can see its GameUI.
        /// Keeping the screen awake stays in effect after the callback. If another load is already
        /// running, loadScene drops the request and complete is not invoked.
        /// </summary>
        public static void PlaySingleGame(int songId = 1, UnityAction complete = null)
        {
            var songInfo = Facade.SongService.GetSongVoBySongId(songId);
            instance.loadScene("SingleGame", () =>
            {
                Screen.sleepTimeout = SleepTimeout.NeverSleep;

                var gameUi = FindObjectOfType<GameUI>();
				gameUi.PlaySong(songInfo);

                if (complete != null)
                    complete.Invoke();
            });
        }
		/// <summary>
		/// Runs complete first, then closes any GameLoading found in the Home scene; if there is no
		/// GameLoading, the callback just ends.
		/// </summary>
		public static void GoHome(UnityAction complete = null)
		{
			instance.loadScene("Home", () =>
			{
				Screen.sleepTimeout = SleepTimeout.NeverSleep;

				if (complete != null)
					complete.Invoke();

				//loading close
				var gameLoading = FindObjectOfType<EvroVan.UI.GameLoading>();

                if(gameLoading == null)
                    return;

                gameLoading.Close();

			});
		}

        /// <summary>
        /// Works like PlaySingleGame but uses the fixed song id 10002 and GameUI.PlayFirstSong.
        /// After complete it closes a GameLoading if one exists in the loaded scene.
        /// </summary>
        public static void PlayFirstGame(UnityAction complete = null)
        {
            var songInfo = Facade.SongService.GetSongVoBySongId(10002);
            instance.loadScene("SingleGame", () =>
            {
                Screen.sleepTimeout = SleepTimeout.NeverSleep;
                var gameUi = FindObjectOfType<GameUI>();
                gameUi.PlayFirstSong(songInfo);

                if (complete != null)
                    complete.Invoke();

                var gameLoading = FindObjectOfType<EvroVan.UI.GameLoading>();

                if (gameLoading == null)
                    return;

                gameLoading.Close();

            });
        }
		/// <summary>
		/// Same flow as PlaySingleGame, but it targets the PKGame scene and its PkGameUI.
		/// </summary>
		public static void PlayPkGame(int songId, UnityAction complete = null)
        {
            var songInfo = Facade.SongService.GetSongVoBySongId(songId);
            instance.loadScene("PKGame", () =>
            {
                Screen.sleepTimeout = SleepTimeout.NeverSleep;
                var pkGameUi = FindObjectOfType<PkGameUI>();
                pkGameUi.PlaySong(songInfo);
                if (complete != null)
                    complete.Invoke();
            });
        }
        
        /// <summary>
        /// A songId of 0 requests a random song id from SongService; this entry point takes no
        /// completion callback.
        /// </summary>
        public static void PlayAppreciateGame(int songId = 0)
        {
            if (songId == 0)
            {
                songId = Facade.SongService.GetRandomSongId();
            }

            var songInfo = Facade.SongService.GetSongVoBySongId(songId);
            instance.loadScene("SingleGame", () =>
            {
                Screen.sleepTimeout = SleepTimeout.NeverSleep;

                var gameUi = FindObjectOfType<GameUI>();
                gameUi.PlaySong(songInfo, true, false);
            });
        }
        /// <summary>
        /// overlay is the alpha of the black dimming layer, and 0 or less creates none. A
        /// blurDuration below 0 skips the blur; otherwise it is the fade-in time in seconds.
        /// </summary>
        public static WindowBase Show(GameObject windowPrefab, float overlay = 0.5f, float blurDuration = -1)
        {
            return instance.showWindow(windowPrefab, overlay, blurDuration);
        }

        /// <summary>
        /// Looks the prefab up by name in the prefabs/windows asset bundle. When it is not found,
        /// it logs a warning and returns null, so callers must check the result before using it.
        /// </summary>
        public static WindowBase Show(string assetPath, float overlay = 0.5f, float blurDuration = -1)
        {
            var windowPrefab = AssetBundleManager.Load<GameObject>("prefabs/windows", assetPath);

            if (windowPrefab != null)
            {
                return instance.showWindow(windowPrefab, overlay, blurDuration);
            }
            else
            {
                Debug.LogWarning("Can't find asset at:prefabs/windows/" + assetPath);
                return null;
            }
        }

        /// <summary>
        /// With invokeRemove true, each window's own Remove runs; with false, windows and overlays
        /// are destroyed directly.
        /// </summary>
        public static void ClearAllWindows(bool invokeRemove = true)
        {
            instance.clearAllWindows(invokeRemove);
        }

        public static WindowBase ShowLoading(float overlay = 0.5f)
        {
            return instance.showLoadingTip(overlay);
        }

        public static void HideLoading()
        {
            instance.hideLoadingTip();
        }

        /// <summary>
        /// Shows the tip without an overlay or blur. The text and autoHideTime go to the Tip
        /// component, and the Tip is returned as the WindowBase.
        /// </summary>
        public static WindowBase ShowTip(string text, float autoHideTime = 3)
        {
            var window = instance.showWindow(instance.tipTemplete, 0, -1);

            var tip = window.GetComponent<Tip>();
            tip.Show(text, autoHideTime);

            return tip;
        }

        /// <summary>
        /// Loads the CommonTip window with a 0.6 dimming overlay and fills in its title and
        /// content.
        /// </summary>
        public static WindowBase ShowTip(string title, string content)
        {
            var commonTip = Show("CommonTip", 0.6f).GetComponent<CommonTip>();
            commonTip.UpdateData(title, content);

            return commonTip;
        }

        /// <summary>
        /// Only the first instance becomes the singleton and gets the canvas, the camera fit and
        /// windowMap; later instances leave the static reference alone.
        /// </summary>
        private void Awake()
        {
            if (instance == null)
            {
                instance = this;
                ResetCanvasAndCamera();
                windowMap = new Dictionary<WindowBase, GameObject>();
            } 
        }

        /// <summary>
        /// Re-binds the canvas to the current main camera and fits the camera so its visible width
        /// is 7.5 world units. orthographicSize is half the height, and height = width / aspect.
        /// For a 9:16 screen, aspect 0.5625 gives 7.5 / 0.5625 = 13.33 units high, so the size is
        /// 6.67.
        /// </summary>
        private void ResetCanvasAndCamera()
        {
            canvas = GetComponent<Canvas>();
            if (canvas != null)
            {
                canvas.worldCamera = Camera.main;
                canvas.sortingLayerName = "Window";
            }
            if (Camera.main != null)
            {
                float windowBaseWidth = 7.5f;
                var realWidth = windowBaseWidth / Camera.main.aspect;
                Camera.main.orthographicSize = realWidth / 2;

                // Screens with aspect below 0.48, such as 9:19.5 (about 0.46), get the window
                // area's top edge pulled down by 80 units; other screens get no inset.
                if (Camera.main.aspect < 0.48f)
                {
                    windowHolder.GetComponent<RectTransform>().offsetMax = new Vector2(0, -80f);
                }
                else
                {
                    windowHolder.GetComponent<RectTransform>().offsetMax = new Vector2(0, 0);
                }
            }
        }

        /// <summary>
        /// Only one load runs at a time; a second request during a load is logged and discarded,
        /// along with its completeAction.
        /// </summary>
        public void loadScene(string sceneName, Action completeAction = null)
        {
            if (!isSceneLoading)
            {
                isSceneLoading = true;
                StartCoroutine(loadSceneAsync(sceneName, completeAction));
            }
            else
            {
                Debug.LogWarning("can't load new scene, because a scene is loading..... ");
            }
        }
        
        /// <summary>
        /// The first yield delays the load by one frame. When the scene is done, the loading screen
        /// is hidden and the canvas and camera are refitted, because Camera.main may now be the new
        /// scene's camera. The flag is cleared before completeAction runs, so the callback can
        /// start another load itself.
        /// </summary>
        private System.Collections.IEnumerator loadSceneAsync(string sceneName, Action completeAction = null)
        {
            yield return null;

            AsyncOperation asyncOperation = SceneManager.LoadSceneAsync(sceneName);

            asyncOperation.allowSceneActivation = true;
            while (!asyncOperation.isDone)
            {
				onSceneLoadProgress.Invoke(asyncOperation.progress);
                yield return null;
            }

            sceneLoading.hideLoading();
            ResetCanvasAndCamera();
            isSceneLoading = false;

            if (completeAction != null)
            {
                completeAction.Invoke();
            }
        }

        /// <summary>
        /// Returns the existing loading window instead of stacking a second one. A newly created
        /// one is neither added to windowMap nor hooked to onWindowRemove.
        /// </summary>
        public WindowBase showLoadingTip(float overlay)
        {
            if(loadingTip != null)
               return loadingTip;
            
            GameObject window = UnityEngine.Object.Instantiate(loadingTemplete, windowHolder);
            WindowBase wb = window.GetComponent<WindowBase>();
            
            window.GetComponent<Image>().color = new Color(0,0,0,overlay);
            loadingTip = wb;
            return wb;
        }

        /// <summary>
        /// Unity's boolean test on loadingTip is also false for a destroyed object. Clearing the
        /// reference lets the next ShowLoading create a fresh window.
        /// </summary>
        public void hideLoadingTip()
        {
            if (loadingTip)
            {
                loadingTip.Remove();

                if (windowMap.ContainsKey(loadingTip) && windowMap[loadingTip] != null)
                {
                    Destroy(windowMap[loadingTip]);
                    windowMap.Remove(loadingTip);
                }
                loadingTip = null;
            }
        }

        /// <summary>
        /// The overlay is instantiated before the window, so it is an earlier sibling under
        /// windowHolder and renders behind it. Its added Button forwards clicks to the static
        /// OnBackgroundClick. The window's OnWindowRemove is hooked to onWindowRemove so its
        /// overlay gets cleaned up. Dictionary.Add throws if the same WindowBase is registered
        /// twice.
        /// </summary>
        public WindowBase showWindow(GameObject prefab, float overlay, float blurDuration)
        {
            GameObject overlayCache = null;
            
            if (overlay > 0)
            {
                overlayCache = Instantiate(overlayTemplete, windowHolder);
                overlayCache.GetComponent<UnityEngine.UI.Image>().color = new Color(0,0,0,overlay);
                overlayCache.AddComponent<Button>().onClick.AddListener(onBackgroundClick);
            }
            if (blurDuration >= 0)
            {
               showBlurBackground(blurDuration); 
            }

            GameObject window = UnityEngine.Object.Instantiate(prefab, windowHolder);
            WindowBase wb = window.GetComponent<WindowBase>();
            wb.OnWindowRemove.AddListener(onWindowRemove);
            windowMap.Add(wb, overlayCache);
            
            return wb;
        }

        private void onBackgroundClick()
        {
            OnBackgroundClick.Invoke();
        }

        /// <summary>
        /// Unsubscribes itself so the handler runs once per window, then strips the overlay's click
        /// listeners, destroys the overlay and drops the map entry. A window missing from windowMap
        /// only gets the blur hidden and the listener removed.
        /// </summary>
        private void onWindowRemove(WindowBase window, bool isBackGroundHide=true)
        {
            if(isBackGroundHide)
               hideBlurBackground();
            
            window.OnWindowRemove.RemoveListener(onWindowRemove);

            if (windowMap.ContainsKey(window))
            {
                if (windowMap[window] != null)
                {
                    windowMap[window].GetComponent<Button>().onClick.RemoveAllListeners();
                    Destroy(windowMap[window]);
                }
                windowMap.Remove(window);
            }
        }

        public void clearAllWindows(bool invokeRemove = true)
        {
            hideBlurBackground();
            
            if (invokeRemove)
            {
                // The keys are copied because Remove may raise OnWindowRemove, whose handler
                // deletes from windowMap; enumerating the dictionary itself would then fail.
                var enumerator = new List<WindowBase>(windowMap.Keys).GetEnumerator();
                while (enumerator.MoveNext())
                {
                    enumerator.Current.Remove();
                }
            }
            else
            {
                // Iterating the live dictionary works here: Destroy takes effect at the end of the
                // frame, and nothing leaves windowMap until the Clear below.
                var enumerator = windowMap.Keys.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    if (windowMap[enumerator.Current] != null)
                    {
                        UnityEngine.Object.Destroy(windowMap[enumerator.Current]);
                    }

                    UnityEngine.Object.Destroy(enumerator.Current.gameObject);
                }

                windowMap.Clear();
            }
        }

        /// <summary>
        /// DOKill stops any running fade, including a pending hide whose completion would
        /// deactivate the image. The blur camera is placed at the origin, rendered once by hand and
        /// disabled again, so it does not keep rendering every frame. The image then fades from
        /// transparent to opaque over animationDuration seconds.
        /// </summary>
        public void showBlurBackground(float animationDuration = 2)
        {
            blurBackground.DOKill();
            blurBackground.gameObject.SetActive(true);
            blurCamera.transform.position = Vector3.zero;
            blurCamera.gameObject.SetActive(true);
            blurCamera.Render();
            blurCamera.gameObject.SetActive(false);
            
            blurBackground.color = new Color(1, 1, 1, 0);
            blurBackground.DOFade(1, animationDuration);
        }

        /// <summary>
        /// Does nothing if the image is already inactive. Otherwise it fades out over one second
        /// and deactivates the image only when the fade completes, unless a later
        /// showBlurBackground kills the tween first.
        /// </summary>
        public void hideBlurBackground()
        {
            if (blurBackground.gameObject.activeSelf)
            {
                blurBackground.DOKill();
                blurBackground.DOFade(0, 1).OnComplete(() => { blurBackground.gameObject.SetActive(false); });
            }
        }
    }
}

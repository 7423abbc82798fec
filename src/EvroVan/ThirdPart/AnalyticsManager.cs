/*
 * Starts third-party analytics, crash reporting, attribution and push once per process, and offers
 * helpers that send Firebase analytics events. Static Init sets a flag, then starts an
 * asynchronous Firebase dependency check. Only when that check reports Available does it enable
 * analytics collection and hand off to PushManager for messaging. Bugly and AppsFlyer are
 * initialized straight after the check is started, without waiting for it. The instance helpers
 * wrap each FirebaseAnalytics.LogEvent call in try/catch and only write exceptions to the Unity
 * log.
 */
using System;
using Firebase;
using Firebase.Analytics;
using UnityEngine;

namespace EvroVan.ThirdPart
{
    public class AnalyticsManager
    {
        
        /// <summary>
        /// This is a lazily created singleton. The class keeps no per-instance state, so every
        /// instance method works only through Firebase's static API.
        /// </summary>
        private static AnalyticsManager instance;
        private const string BUGLY_IOS_APP_ID = "BUGLY_IOS_APP_ID_PLACEHOLDER";
        private const string BUGLY_ANDROID_APP_ID = "BUGLY_ANDROID_APP_ID_PLACEHOLDER";
        private const string APPS_FLYER_DEV_KEY = "APPS_FLYER_DEV_KEY_PLACEHOLDER";
        private const string ANDROID_PACKAGE_NAME = "com.elvinexapp.evrovan";
        private const string IOS_APP_ITUNES_ID = "IOS_APP_ID_PLACEHOLDER";

        /// <summary>
        /// The flag is set before any setup begins. A second Init call therefore just logs and
        /// returns, even if the first call's Firebase check is still pending or later fails.
        /// </summary>
        private static bool isInit;

        public static AnalyticsManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new AnalyticsManager();
                    
                }
                return instance;
            }
        }


        public static void Init()
        {
            if (!isInit)
            {
                isInit = true;
                Debug.Log("*********  AnalyticsManager 未初始化，正在初始化");
                // Messaging setup is chained inside this continuation, so it starts only after
                // dependencies resolve as Available. For any other status only an error is logged,
                // and neither analytics collection nor push is set up.
                FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task => {
                    var dependencyStatus = task.Result;
                    if (dependencyStatus == DependencyStatus.Available) {
                        InitFirebaseAnalytics();
                        PushManager.Instance.InitFirebaseMessage();
                    } else {
                        Debug.LogError(
                            "Could not resolve all Firebase dependencies: " + dependencyStatus);
                    }
                } );
                
                // These two run immediately on the calling thread, independent of the Firebase
                // check's outcome.
                InitBuglyAnalytics();
                InitAppsFlyer();
                
                
            } else {
                Debug.Log("*********  AnalyticsManager 已经初始化，不用再初始化了");
            }
        }

        
        public static void InitFirebaseAnalytics()
        {
            FirebaseAnalytics.SetAnalyticsCollectionEnabled(true);
        }

        /// <summary>
        /// Unlike the typed helpers below, this method has no try/catch, so any exception from
        /// Firebase reaches the caller.
        /// </summary>
        public void LogEvent(string eventName, Parameter[] parameters)
        {
            FirebaseAnalytics.LogEvent(eventName, parameters);
        }

        /// <summary>
        /// This builds a string-valued parameter. Callers collect several of them into the array
        /// passed to LogEvent.
        /// </summary>
        public Parameter GetEventParam(string paramName, string paramValue)
        {
            return new Parameter(paramName, paramValue);
        }

        /// <summary>
        /// The cat detail window calls this with an id like "cat_use_7" and the content type
        /// "button". Failures are logged, not thrown.
        /// </summary>
        public void LogSelectContentEvent(string itemId, string contentType)
        {
            
            try
            {
                FirebaseAnalytics.LogEvent(
                    FirebaseAnalytics.EventSelectContent,
                    new Parameter(FirebaseAnalytics.ParameterItemId, itemId),
                    new Parameter(FirebaseAnalytics.ParameterContentType, contentType)
                );
                
            }
            catch (Exception e)
            {
                Debug.Log(e.ToString());
            }
        }

        /// <summary>
        /// The value is sent as an integer amount alongside the currency name.
        /// </summary>
        public void LogEarnVirtualCurrencyEvent(string virtualCurrencyName, int value)
        {
            try
            {
                FirebaseAnalytics.LogEvent(
                    FirebaseAnalytics.EventEarnVirtualCurrency,
                    new Parameter(FirebaseAnalytics.ParameterVirtualCurrencyName, virtualCurrencyName),
                    new Parameter(FirebaseAnalytics.ParameterValue, value)
                    );
            }
            catch (Exception e)
            {
                Debug.Log(e.ToString());
            }
        }

        /// <summary>
        /// Level is sent as a long, and the parameters are added in the order level, then
        /// character.
        /// </summary>
        public void LogLevelUpEvent(string character, long level)
        {
            try
            {
                FirebaseAnalytics.LogEvent(
                    FirebaseAnalytics.EventLevelUp,
                    new Parameter(FirebaseAnalytics.ParameterLevel, level),
                    new Parameter(FirebaseAnalytics.ParameterCharacter, character)
                );
            }
            catch (Exception e)
            {
                Debug.Log(e.ToString());
            }
        }

        public void LogUnlockAchievementEvent(string achievementId)
        {
            try
            {
                FirebaseAnalytics.LogEvent(
                    FirebaseAnalytics.EventUnlockAchievement,
                    new Parameter(FirebaseAnalytics.ParameterAchievementId, achievementId)
                );
            }
            catch (Exception e)
            {
                Debug.Log(e.ToString());
            }
        }

        /// <summary>
        /// This records which item was bought, with which currency and how much. It mirrors the
        /// earn event but adds the item name.
        /// </summary>
        public void LogSpendVirtualCurrencyEvent(string itemName, string virtualCurrencyName, int value)
        {
            try
            {
                FirebaseAnalytics.LogEvent(
                    FirebaseAnalytics.EventSpendVirtualCurrency,
                    new Parameter(FirebaseAnalytics.ParameterItemName, itemName),
                    new Parameter(FirebaseAnalytics.ParameterVirtualCurrencyName, virtualCurrencyName),
                    new Parameter(FirebaseAnalytics.ParameterValue, value)
                );
            }
            catch (Exception e)
            {
                Debug.Log(e.ToString());
            }
        }

        /// <summary>
        /// Score and level are both longs, so large scores are passed without narrowing.
        /// </summary>
        public void LogPostScoreEvent(long score, long level, string character)
        {
            try
            {
                FirebaseAnalytics.LogEvent(
                    FirebaseAnalytics.EventPostScore,
                    new Parameter(FirebaseAnalytics.ParameterScore, score),
                    new Parameter(FirebaseAnalytics.ParameterLevel, level),
                    new Parameter(FirebaseAnalytics.ParameterCharacter, character)
                );
            } catch (Exception e) {
                Debug.Log(e.ToString());
            }
        }

        /// <summary>
        /// Registers the app id first, then turns on exception capture. The capture depends on the
        /// agent already being initialized.
        /// </summary>
        public static void InitBuglyAnalytics()
        {
            BuglyAgent.InitWithAppId(BUGLY_ANDROID_APP_ID);
            BuglyAgent.EnableExceptionHandler();


        }

        /// <summary>
        /// The dev key is set, the app id is taken from the package-name constant, and init is
        /// called with the key again plus the callback target name "AppsFlyerTrackerCallbacks".
        /// </summary>
        private static void InitAppsFlyer()
        {
            AppsFlyer.setAppsFlyerKey(APPS_FLYER_DEV_KEY);
            Debug.Log("*********  InitAppsFlyer 开始初始化");

            AppsFlyer.setAppID(ANDROID_PACKAGE_NAME);
            AppsFlyer.init(APPS_FLYER_DEV_KEY, "AppsFlyerTrackerCallbacks");
        }
        
    }
}

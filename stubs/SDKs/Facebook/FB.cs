// Stand-in for the Facebook Unity SDK (Facebook.Unity: FB, AccessToken, ILoginResult, delegates): init completes and login succeeds on a later frame with this machine's local user id and a fresh token.
using System;
using System.Collections.Generic;
using SdkStandIns;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result);

    public interface ILoginResult
    {
        string Error { get; }
        bool Cancelled { get; }
        AccessToken AccessToken { get; }
        string RawResult { get; }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; internal set; }
        public string UserId { get; internal set; }
        public DateTime ExpirationTime { get; internal set; }
    }

    internal class LoginResult : ILoginResult
    {
        public string Error { get; set; }
        public bool Cancelled { get; set; }
        public AccessToken AccessToken { get; set; }
        public string RawResult { get; set; }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

        /// <summary>
        /// The onHideUnity callback is ignored and never called here, while the SDK calls it when
        /// its own UI covers or uncovers the game.
        /// </summary>
        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null)
        {
            SdkLoop.Next(() =>
            {
                IsInitialized = true;
                onInitComplete?.Invoke();
            });
        }

        public static void ActivateApp() => Debug.Log("FB ActivateApp");

        /// <summary>
        /// This login always succeeds without a dialog and never reports an error or a cancel. The
        /// permissions are only logged, and the user id is a local hash, not a Facebook account id.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            SdkLoop.Next(() =>
            {
                var token = new AccessToken
                {
                    UserId = LocalUserId(),
                    TokenString = Guid.NewGuid().ToString("N"),
                    ExpirationTime = DateTime.UtcNow.AddDays(60)
                };
                AccessToken.CurrentAccessToken = token;
                Debug.LogFormat("FB login as {0} with {1}", token.UserId, string.Join(",", permissions));
                callback?.Invoke(new LoginResult
                {
                    AccessToken = token,
                    RawResult = "{\"user_id\":\"" + token.UserId + "\",\"access_token\":\"" + token.TokenString + "\"}"
                });
            });
        }

        public static void LogOut() => AccessToken.CurrentAccessToken = null;

        // The same numeric id on every run on this machine for this user (FNV-1a of the user and machine names).
        private static string LocalUserId()
        {
            ulong hash = 14695981039346656037;
            foreach (char c in Environment.UserName + "@" + Environment.MachineName)
                hash = (hash ^ c) * 1099511628211;
            return (hash % 1000000000000000).ToString();
        }
    }
}

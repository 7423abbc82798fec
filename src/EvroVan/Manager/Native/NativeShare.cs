/*
 * Hands share text and an optional image to an Android Java helper class. The Java objects are
 * created by static initializers the first time the class is used. That means the Android player
 * and its current activity must already exist.
 */
using System;
using UnityEngine;

namespace EvroVan.Manager.Native {
    public class NativeShare {
        public NativeShare() {
        }

        private static readonly AndroidJavaClass unityActivityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        private static readonly AndroidJavaObject activityObj = unityActivityClass.GetStatic<AndroidJavaObject>("currentActivity");
        private static readonly AndroidJavaObject nativeShare = new AndroidJavaObject("com.elvinexapp.common.share.NativeShare", activityObj);

        public static void share(String content, String url, Texture2D texture) {
            Debug.Log($"content:{content} url:{url}");

            // The texture is encoded to PNG and then Base64 so that it crosses JNI as a string;
            // EncodeToPNG needs a readable texture, and with no texture the string is null.
            string textureContent = null;
            if (texture != null) {
                byte[] imageBytes = texture.EncodeToPNG();
                textureContent = Convert.ToBase64String(imageBytes);
            }

            // content and url are joined with no separator between them.
            nativeShare.Call("share", new object[] { content + url, textureContent });

        }
    }
}

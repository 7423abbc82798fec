/*
 * A singleton that wires Firebase Cloud Messaging. AnalyticsManager calls InitFirebaseMessage once
 * Firebase dependencies resolve. That call turns off automatic token registration, subscribes the
 * token and message handlers, and asks for notification permission. UnregisterFirebaseMessage
 * detaches both handlers. The handlers themselves only write to the Unity log.
 */
using Firebase.Messaging;
using UnityEngine;

namespace EvroVan.ThirdPart
{
    public class PushManager
    {
        private static PushManager instance;

        public static PushManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new PushManager();
                }
                return instance;
            }
        }

        public void InitFirebaseMessage()
        {
            FirebaseMessaging.TokenRegistrationOnInitEnabled = false;
            
            FirebaseMessaging.TokenReceived += OnTokenReceived;
            FirebaseMessaging.MessageReceived += OnMessageReceived;

            // Only whether the permission request task faulted is logged, not which choice the
            // user made.
            FirebaseMessaging.RequestPermissionAsync().ContinueWith(t => {
                Debug.Log("RequestPermissionAsync: IsFaulted ? " + t.IsFaulted);
            });
        }

        
        public void UnregisterFirebaseMessage()
        {
            FirebaseMessaging.MessageReceived -= OnMessageReceived;
            FirebaseMessaging.TokenReceived   -= OnTokenReceived;
        }
        
        private void OnTokenReceived(object sender, TokenReceivedEventArgs token)
        {
            Debug.Log("Received Registration Token");
        }
        private void OnMessageReceived(object sender, MessageReceivedEventArgs e)
        {
            Debug.Log("Received a new message from: " + e.Message.From);
        }
        
    }
}

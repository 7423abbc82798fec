/*
 * Keeps the loading object alive across scene loads until Close destroys it.
 */
using Elvinex.UI;
using UnityEngine;

namespace EvroVan.UI
{
    public class GameLoading : MonoBehaviour
    {
        void Start()
        {
            DontDestroyOnLoad(gameObject);
        }

        public void Close()
        {
            Destroy(gameObject);
        }
    }
}

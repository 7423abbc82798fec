/*
 * Plays one of two ambient sources 3 seconds after Start, then again every 5 to 14 seconds.
 * envSound1 plays only on rolls 51–99.
 */
using UnityEngine;

public class NightTheme : MonoBehaviour
{
    public AudioSource envSound1;
    public AudioSource envSound2;

    // Start is called before the first frame update
    void Start()
    {
        Invoke("PlayEnv", 3);
    }

    void PlayEnv() {
        if (Random.Range(0, 100) > 50) {
            envSound1.Play();
        } else {
            envSound2.Play();
        }
        Invoke("PlayEnv", 5 + Random.Range(0, 10));
    }
}

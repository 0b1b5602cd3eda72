/*
 * Publishes the first AudioController through a static field and keeps that helper's object across
 * scene loads; any later helper destroys its own object.
 */
using UnityEngine;

public class SingletonHelper : MonoBehaviour
{
    public AudioController ThisAudioController;
    public static AudioController instance;
    private void Awake()
    {
        if (!instance)
        {
            instance = ThisAudioController;
            DontDestroyOnLoad(this.gameObject);
        }
        else
        {
            Destroy(this.gameObject);
        }
    }
}

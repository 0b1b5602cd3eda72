/*
 * Single persistent popup: the first instance becomes Instance and survives scene loads, and later
 * copies destroy themselves. LogNotificationToDisplay overwrites any shown text and opens the
 * container, and OKPressed plays a confirm sound and closes it.
 */
using UnityEngine;
using UnityEngine.UI;

public class GenericNotification : MonoBehaviour {

    public static GenericNotification Instance;
    public Text Message;
    public GameObject Container;

    void Awake()
    {
        if (!Instance)
        {
            Instance = this;
            DontDestroyOnLoad(this.gameObject);
        } else
        {
            Destroy(this.gameObject);
        }
        Container.SetActive(false);
    }

    public void LogNotificationToDisplay(string Message)
    {
        this.Message.text = Message;
        Container.SetActive(true);
    }

    public void OKPressed()
    {
        AudioController.Play(AudioHelper.Confirm);
        Container.SetActive(false);
    }
}

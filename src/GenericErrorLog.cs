/*
 * Keeps one error panel alive across scene loads: the first instance registers itself and
 * persists, and any later copy destroys itself. Callers pass a player-facing text, which stays
 * shown until OK hides the panel, and a report text that goes to the error log and an analytics
 * event.
 */
using UnityEngine;
using UnityEngine.UI;

public class GenericErrorLog : MonoBehaviour
{
    public static GenericErrorLog Instance;

    public Text ErrorMessage;
    public GameObject Container;

    void Awake()
    {
        if (!Instance)
        {
            Instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else
        {
            Destroy(this.gameObject);
        }

        Container.SetActive(false);
    }

    public void LogErrorToDisplay(string errMessage, string MessageToReport)
    {
        ErrorMessage.text = errMessage;
        Container.SetActive(true);

        // The report is cut to at most 100 characters, so a 250-character message keeps its first
        // 100 and a 40-character one stays whole.
        MessageToReport = MessageToReport.Substring(0, Mathf.Min(MessageToReport.Length, 100));
        Debug.LogError(MessageToReport);

        UnityEngine.Analytics.Analytics.CustomEvent("error_logger", new System.Collections.Generic.Dictionary<string, object>
        {
            {"message", MessageToReport },
            {"display", errMessage }
        });
    }

    public void OKPressedOnerror()
    {
        Container.SetActive(false);
    }

    public string GetDeviceInfo()
    {
            return "Device...";
    }
}

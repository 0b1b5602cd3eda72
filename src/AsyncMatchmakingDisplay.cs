/*
 * Keeps a scene-persistent matchmaking status panel in step with MultiplayerController. It
 * registers as a listener in Start and unregisters in OnDestroy. On each data change it shows the
 * container with the small waiting widget while matchmaking runs, and hides the whole container
 * otherwise. ShowExtendPanel and HideExtendPanel switch between the waiting widget and the extend
 * options.
 */
using UnityEngine;
using UnityEngine.UI;

public class AsyncMatchmakingDisplay : MonoBehaviour, MatchmakingInformationChangedListener {

    public GameObject MainContainerDisplay;

    public GameObject MiniIsWaitingWidget;
    public GameObject ExtendOptionsWidget;

    void Awake()
    {
        DontDestroyOnLoad(this);
    }
	// Use this for initialization
	void Start ()
    {
        MultiplayerController.Instance.RegisterMatchmakingDataChangedListener(this);
    }

    public void OnDestroy()
    {
        MultiplayerController.Instance.UnregisterMatchmakingDataChangedListener(this);
    }

    public void ShowExtendPanel()
    {
        MiniIsWaitingWidget.SetActive(false);
        ExtendOptionsWidget.SetActive(true);
    }

    public void HideExtendPanel()
    {
        MiniIsWaitingWidget.SetActive(true);
        ExtendOptionsWidget.SetActive(false);
    }

    public void CancelMatchmaking()
    {
        MultiplayerController.Instance.CancelMatchmaking();
    }

    public void UpdateData_MatchmakingInformation()
    {
        // Every update falls back to the waiting widget, so an open extend panel closes whenever
        // matchmaking data changes.
        if (MultiplayerController.Instance.IsMatchmakingInprogress)
        {
            HideExtendPanel();
            MainContainerDisplay.SetActive(true);
            MiniIsWaitingWidget.SetActive(true);
            ExtendOptionsWidget.SetActive(false);
        } else
        {
            MainContainerDisplay.SetActive(false);
        }
    }
}

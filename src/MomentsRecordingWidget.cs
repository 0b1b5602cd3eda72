/*
 * Keeps a capture button's UI state. CaptureMoment logs, disables the button and shows
 * "Processing..."; OnProcessingDone enables the button again and restores the "Capture" label.
 * OnSaveDone only logs its success code and file.
 */
using UnityEngine;
using UnityEngine.UI;

public class MomentsRecordingWidget : MonoBehaviour
{
	private void Start()
	{
	}

	private void OnProcessingDone()
	{
		UnityEngine.Debug.Log("[Recording Widget]::Processing done.");
		this.CaptureButton.interactable = true;
		this.ProgressReport.text = "Capture";
	}

	private void OnSaveDone(int success, string file)
	{
		UnityEngine.Debug.Log(string.Concat(new object[]
		{
			"[Recording Widget]::Save done invoked <success, file> ",
			success,
			", ",
			file
		}));
	}

	public void CaptureMoment()
	{
		UnityEngine.Debug.Log("[Recording Widget]::Capturing moment...");
		this.CaptureButton.interactable = false;
		this.ProgressReport.text = "Processing...";
	}

	public Button CaptureButton;

	public Text ProgressReport;
}

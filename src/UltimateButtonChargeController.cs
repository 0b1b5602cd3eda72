using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sits on a touch button and shows whether its move can be used. The fill image is full while
/// the move is available, empty while it cools down, and the jump button uses it for the air
/// jumps that are left. The shown fill moves towards its target over time.
/// </summary>
public class UltimateButtonChargeController : MonoBehaviour
{
	public Image ChargeFillImage;
	/// <summary>
	/// Fill units per second; 4 goes from empty to full in a quarter of a second.
	/// </summary>
	public float FillSpeed = 4f;

	private float CurrentChargeValue = 1f;
	private float TargetChargeValue = 1f;

	void Awake()
	{
		if (ChargeFillImage != null)
		{
			ChargeFillImage.fillAmount = CurrentChargeValue;
		}
	}

	void Update()
	{
		CurrentChargeValue = Mathf.MoveTowards(CurrentChargeValue, TargetChargeValue, FillSpeed * Time.deltaTime);

		if (ChargeFillImage != null)
		{
			ChargeFillImage.fillAmount = CurrentChargeValue;
		}
	}

	/// <summary>
	/// The move can be used again, so the button fills up.
	/// </summary>
	public void ActivateMove()
	{
		TargetChargeValue = 1f;
	}

	/// <summary>
	/// The move is cooling down, so the button empties until ActivateMove is called.
	/// </summary>
	public void DeactivateMove()
	{
		TargetChargeValue = 0f;
	}

	/// <summary>
	/// Sets the fill the button moves towards, from 0 (empty) to 1 (full).
	/// </summary>
	public void ChangeChargeValueToTarget(float target)
	{
		TargetChargeValue = Mathf.Clamp01(target);
	}
}

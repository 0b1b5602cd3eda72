/*
 * Places its object at a given 2D position with a Z rotation; Start and Update are empty.
 */
using UnityEngine;

public class OpponentController : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}

	public void SetInformation(float posX, float posY, float velX, float velY, float rotZ)
	{
		base.transform.position = new Vector3(posX, posY, 0f);
		base.transform.rotation = Quaternion.Euler(0f, 0f, rotZ);
	}
}

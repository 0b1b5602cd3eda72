using System.Collections.Generic;
using UnityEngine;

public class BG_InfiniteScroller : MonoBehaviour {
    [SerializeField] public float ScrollSpeedX;
    [SerializeField] public GameObject SpriteGameObject;

    List<GameObject> objectList;

    // Use this for initialization
    void Start () {
		
	}

    // Update is called once per frame
    void Update()
    {
        // Offset grows with total elapsed time, e.g. speed 0.5 at 4s gives 2.
        Vector2 offset = new Vector2(Time.time * ScrollSpeedX, 0f);
    }
}

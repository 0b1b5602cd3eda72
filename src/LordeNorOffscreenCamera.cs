/*
 * Shows an arrow at the map edge while this object is outside the camera's numeric boundaries.
 * Start finds the centre object and the ProCamera2D boundaries, then builds a rectangle widened on
 * every side by outsideBorderBuffer. Each FixedUpdate tests the object's position against that
 * rectangle. While the object is outside, the arrow is moved to the nearest rectangle point and
 * turned toward the object.
 */
using Com.LuisPedroFonseca.ProCamera2D;
using UnityEngine.UI;
using UnityEngine;

public class LordeNorOffscreenCamera : MonoBehaviour {
    public GameObject arrowPointer;
    public GameObject centerOfMap;
    public ProCamera2DNumericBoundaries MainSceneCamera;
    public Vector2 ClosestPointAtEdge;

    public float arrowUpdateSpeed = 30f;
    public float outsideBorderBuffer = 5f;

    private Vector2 gizmoTestPoint;
    private Rect mainSceneBoundries;
    
    private void Awake() {
    }

    private void Start() {
        centerOfMap = GameObject.Find("CenterOfGame");
        if (centerOfMap == null)
        {
            Debug.Log("LordeNorOffscreenCamera::Start(), Center of map not found.");
        }
        if (ProCamera2D.Instance != null)
            MainSceneCamera = ProCamera2D.Instance.gameObject.GetComponent<ProCamera2DNumericBoundaries>();
        if (MainSceneCamera == null)
        {
            Debug.Log("LordeNorOffscreenCamera::Start(), Pro Camera 2D not found.");
        }

        // Bounds are offsets from the camera's position. For a camera at x 0, LeftBoundary -20,
        // RightBoundary 20 and a buffer of 5, the rect starts at x -25 and is 50 wide. With no
        // camera found, the rect keeps its zero size, and Contains is false for every point.
        if (MainSceneCamera != null)
            mainSceneBoundries = new Rect(MainSceneCamera.gameObject.transform.position.x + MainSceneCamera.LeftBoundary - outsideBorderBuffer, 
                            MainSceneCamera.gameObject.transform.position.y + MainSceneCamera.BottomBoundary - outsideBorderBuffer,
                            MainSceneCamera.RightBoundary - MainSceneCamera.LeftBoundary + (outsideBorderBuffer*2),
                            MainSceneCamera.TopBoundary - MainSceneCamera.BottomBoundary + (outsideBorderBuffer*2));
    }

    void DimAlphaOfCharacter() {
    }

    void ResetAlphaOfCharacter() {
    }

    private void FixedUpdate()
    {
        
        bool isCharacterOutsideMap = !mainSceneBoundries.Contains(gameObject.transform.position);

        if (isCharacterOutsideMap && arrowPointer != null)
            arrowPointer.SetActive(true);

        if (isCharacterOutsideMap)
        {
            Vector2 closestPt = SuperMath.ClosestPointOnSurface(mainSceneBoundries, transform.position);

            ClosestPointAtEdge = closestPt;
            // Only the stored field is shifted 12 units down. The arrow is placed at the unshifted
            // closestPt.
            ClosestPointAtEdge.y = ClosestPointAtEdge.y - 12f;

            // This is the largest angle in radians the arrow turns per call. With the default 30
            // and a 0.02 step, that is 0.6 radians.
            float step = arrowUpdateSpeed * Time.deltaTime;
            if (arrowPointer != null)
            {
                // At the edge point, turned in the screen's plane (about z) toward the character.
                Vector3 targetDirection = Vector3.RotateTowards(arrowPointer.transform.right, (Vector2)transform.position - closestPt, step, 0f);
                arrowPointer.transform.rotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(targetDirection.y, targetDirection.x) * Mathf.Rad2Deg);
                arrowPointer.transform.position = closestPt;
            }
        }

        if (!isCharacterOutsideMap && arrowPointer != null)
            arrowPointer.SetActive(false);
    }

    void OnDrawGizmos()
    {
    }
}

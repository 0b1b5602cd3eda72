// Stand-in for the RFX4 effects pack's RFX4_CameraShake: a camera-shake effect component (nothing
// shakes here; the game only holds a reference to it).
using UnityEngine;

public class RFX4_CameraShake : MonoBehaviour
{
}

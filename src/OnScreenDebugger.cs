using UnityEngine;
using UnityEngine.UI;

#if UNITY_EDITOR
using UnityEditor;
#endif

public class OnScreenDebugger : MonoBehaviour {

}

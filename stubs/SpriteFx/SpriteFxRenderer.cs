// Stand-in for the sprite effects asset's SpriteFxRenderer: a renderer component the fighters keep a
// field for but never use.
using UnityEngine;

public class SpriteFxRenderer : MonoBehaviour
{
}

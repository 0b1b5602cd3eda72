// Stand-in for Unity's UnityEngine.Matrix4x4: the game only copies a mesh's bind poses, so it carries no maths.
namespace UnityEngine
{
    public struct Matrix4x4
    {
    }
}

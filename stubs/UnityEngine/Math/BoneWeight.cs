// Stand-in for Unity's UnityEngine.BoneWeight (mesh skinning data): the game only copies a mesh's weights.
namespace UnityEngine
{
    public struct BoneWeight
    {
    }
}

// Stand-in for the Bone2D skeletal animation runtime: only the Armature component type (MakeupGameViewController declares a field of it
// and never reads it). No animation.
namespace Bone2D
{
    public class Armature : UnityEngine.MonoBehaviour { }
}

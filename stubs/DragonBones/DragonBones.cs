// Stand-in for the DragonBones Unity runtime (DragonBones.UnityArmatureComponent): the armature keeps the animation name it is given
// and prints the animation played. No renderer. DragonBones.Armature is there as a type only (MakeupGameViewController declares a field
// of it and never reads it).
using System;
using UnityEngine;

namespace DragonBones
{
    public class Armature { }

    public class UnityArmatureComponent : MonoBehaviour
    {
        string m_AnimationName;

        public string animationName
        {
            get { return m_AnimationName; }
            set
            {
                m_AnimationName = value;
                Console.WriteLine("[dragonbones] " + gameObject.name + ": " + value);
            }
        }
    }
}

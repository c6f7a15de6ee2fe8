// Stand-in for the Spine runtime (spine-csharp, spine-unity): a skeleton keeps its slots, the attachments they show and the ones they
// can show; SkeletonAnimation keeps the animation name, loop and time scale it is given and prints the animation played. No renderer.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public class Skeleton
    {
        public readonly List<Slot> Slots = new List<Slot>();
        /// <summary>The attachments a slot can show, by slot name then attachment name (the skin's).</summary>
        public readonly Dictionary<string, Dictionary<string, Attachment>> Skin = new Dictionary<string, Dictionary<string, Attachment>>();

        /// <summary>
        /// A null name finds nothing here; spine-csharp's FindSlot throws ArgumentNullException.
        /// </summary>
        public Slot FindSlot(string slotName)
        {
            return Slots.Find(s => s.Name == slotName);
        }

        public Attachment GetAttachment(string slotName, string attachmentName)
        {
            Dictionary<string, Attachment> attachments;
            Attachment attachment;
            return Skin.TryGetValue(slotName, out attachments) && attachments.TryGetValue(attachmentName, out attachment) ? attachment : null;
        }
    }

    public class Slot
    {
        public readonly string Name;
        public Attachment attachment;

        public Slot(string name) { Name = name; }

        public Attachment Attachment
        {
            get { return attachment; }
            // Only stores the attachment; spine-csharp's setter also restarts the slot's
            // attachment time.
            set { attachment = value; }
        }
    }

    public abstract class Attachment
    {
        public string Name { get; private set; }

        protected Attachment(string name) { Name = name; }
    }

    public class RegionAttachment : Attachment
    {
        public object RendererObject;
        public string Path;
        public float X, Y, Rotation, ScaleX = 1, ScaleY = 1, Width, Height;
        public float[] offset = new float[8];
        public float[] uvs = new float[8];

        public RegionAttachment(string name) : base(name) { }

        /// <summary>The corners' places (bottom-left, top-left, top-right, bottom-right, x then y) from the size, scale, rotation and
        /// position, as Spine computes them.</summary>
        public void UpdateOffset()
        {
            float x1 = -Width * 0.5f * ScaleX, y1 = -Height * 0.5f * ScaleY, x2 = -x1, y2 = -y1;
            double r = Rotation * Math.PI / 180;
            float cos = (float)Math.Cos(r), sin = (float)Math.Sin(r);
            float[] c = { x1, y1, x1, y2, x2, y2, x2, y1 };
            for (int i = 0; i < 8; i += 2)
            {
                offset[i] = c[i] * cos - c[i + 1] * sin + X;
                offset[i + 1] = c[i] * sin + c[i + 1] * cos + Y;
            }
        }

        /// <summary>The region's texture corners (u, v of the top-left and bottom-right); rotate: the region is stored turned 90 degrees.</summary>
        public void SetUVs(float u, float v, float u2, float v2, bool rotate)
        {
            uvs = rotate ? new[] { u, v2, u, v, u2, v, u2, v2 } : new[] { u, v2, u2, v2, u2, v, u, v };
        }
    }

    public class MeshAttachment : Attachment
    {
        public object RendererObject;
        public string Path;
        public int[] Bones;
        public int[] Edges;
        public int[] Triangles;
        public float[] Vertices;
        public int WorldVerticesLength, HullLength;
        public bool RegionRotate;
        public float RegionU, RegionV, RegionU2, RegionV2;
        public float[] RegionUVs;
        public float[] UVs;

        public MeshAttachment(string name) : base(name) { }

        /// <summary>Maps the mesh's region coordinates into the region's place on its page.</summary>
        public void UpdateUVs()
        {
            if (RegionUVs == null) return;
            UVs = new float[RegionUVs.Length];
            float w = RegionU2 - RegionU, h = RegionV2 - RegionV;
            for (int i = 0; i + 1 < RegionUVs.Length; i += 2)
            {
                UVs[i] = RegionRotate ? RegionU + RegionUVs[i + 1] * w : RegionU + RegionUVs[i] * w;
                UVs[i + 1] = RegionRotate ? RegionV + h - RegionUVs[i] * h : RegionV + RegionUVs[i + 1] * h;
            }
        }
    }

    public enum TextureWrap { MirroredRepeat, ClampToEdge, Repeat }

    public class AtlasPage
    {
        public string name;
        public int width, height;
        public TextureWrap uWrap, vWrap;
        public object rendererObject;
    }

    public class AtlasRegion
    {
        public AtlasPage page;
        public int width, height, originalWidth, originalHeight;
        public bool rotate;
    }
}

namespace Spine.Unity
{
    public class SkeletonAnimation : MonoBehaviour
    {
        /// <summary>Real Spine builds it from the skeleton data in Awake; here the scene fills it, and it exists from the start.</summary>
        public Skeleton skeleton = new Skeleton();
        public bool loop;
        public float timeScale = 1;
        string m_AnimationName;

        public string AnimationName
        {
            get { return m_AnimationName; }
            // Only stores and logs the name; spine-unity's setter starts the animation on track 0,
            // or clears that track for an empty name.
            set
            {
                m_AnimationName = value;
                Console.WriteLine("[spine] " + gameObject.name + ": " + value + (loop ? " (loop)" : ""));
            }
        }
    }
}

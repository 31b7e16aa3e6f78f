// Stand-in for Unity's physics, as far as the game uses it: trigger colliders. A collider is a
// world-space box from its size, centre and transform; each frame, two live colliders of which
// one is a trigger that start or stop overlapping send OnTriggerEnter/OnTriggerExit to both.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Engine.UpdateTriggers receives every live collider from the active scene objects through
    /// Physics.Step, and the box a collider covers comes from its bounds, which its subclasses
    /// shape through LocalCenter and LocalSize.
    /// </summary>
    public class Collider : Component
    {
        public bool m_Enabled = true;
        public bool m_IsTrigger;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }
        internal bool Live { get { return m_Enabled && !destroyed && gameObject.activeInHierarchy; } }
        internal virtual Vector3 LocalCenter { get { return Vector3.zero; } }
        internal virtual Vector3 LocalSize { get { return Vector3.one; } }

        /// <summary>The axis-aligned world box around the collider's transformed local box.</summary>
        public Bounds bounds
        {
            get
            {
                var m = transform.localToWorldMatrix;
                var c = LocalCenter; var h = LocalSize * 0.5f;
                var b = new Bounds(m.MultiplyPoint3x4(c), Vector3.zero);
                for (int i = 0; i < 8; i++)
                    b.Encapsulate(m.MultiplyPoint3x4(c + new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z)));
                return b;
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 m_Center;
        public Vector3 m_Size = Vector3.one;
        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 size { get { return m_Size; } set { m_Size = value; } }
        internal override Vector3 LocalCenter { get { return m_Center; } }
        internal override Vector3 LocalSize { get { return m_Size; } }
    }

    public class SphereCollider : Collider
    {
        public Vector3 m_Center;
        public float m_Radius = 0.5f;
        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public float radius { get { return m_Radius; } set { m_Radius = value; } }
        internal override Vector3 LocalCenter { get { return m_Center; } }
        internal override Vector3 LocalSize { get { return Vector3.one * (m_Radius * 2f); } }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 m_Center;
        public float m_Radius = 0.5f;
        public float m_Height = 2f;
        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public float radius { get { return m_Radius; } set { m_Radius = value; } }
        public float height { get { return m_Height; } set { m_Height = value; } }
        internal override Vector3 LocalCenter { get { return m_Center; } }
        internal override Vector3 LocalSize { get { return new Vector3(m_Radius * 2f, Mathf.Max(m_Height, m_Radius * 2f), m_Radius * 2f); } }
    }

    /// <summary>
    /// Only stores a velocity, and nothing in this stub moves the body by it, unlike Unity's
    /// simulated Rigidbody.
    /// </summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
    }

    public static class Physics
    {
        internal static void Step()
        {
            var colliders = Engine.SceneObjects().Where(g => g.activeInHierarchy)
                .SelectMany(g => g.components.OfType<Collider>()).Where(c => c.Live).ToList();
            Engine.UpdateTriggers(colliders);
        }
    }
}

namespace UnityEngine
{
    /// <summary>Layer masks: layer names are "Layer" + number, as no project settings name them here.</summary>
    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }
        public static int NameToLayer(string layerName)
        {
            return layerName.StartsWith("Layer") && int.TryParse(layerName.Substring(5), out int n) ? n : -1;
        }
    }
}

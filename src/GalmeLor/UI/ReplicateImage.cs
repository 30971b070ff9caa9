/*
 * Turns a UI graphic's mesh into a row of copies, each moved by a fixed offset, and tints the
 * copies at or past a lit count. ModifyMesh reads the mesh as a triangle list into a reused
 * buffer. ReplicateVertices appends the moved copies after the original vertices, then moves and
 * possibly tints the originals in place. The result replaces the mesh. Each property setter marks
 * the graphic's vertices dirty so the mesh is rebuilt with the new settings.
 */
using System.Collections.Generic;

namespace GalmeLor.UI
{
    using UnityEngine;
    using UnityEngine.Serialization;
    using UnityEngine.UI;

    [AddComponentMenu("UI/Effects/ReplicateImage", 14)]
    public class ReplicateImage : BaseMeshEffect
    {
        /// <summary>
        /// Upper bound that the numCopies setter clamps to and that ReplicateVertices checks again.
        /// </summary>
        private const int kMaxCopies = 32;

        [SerializeField] private bool m_centered;

        /// <summary>
        /// Multiplied channel by channel into the colour of unlit copies; the default keeps RGB and
        /// halves alpha.
        /// </summary>
        [SerializeField] private Color m_UnlitColor = new Color(1, 1, 1, 0.5f);

        [SerializeField] private Vector2 m_vOffset = new Vector2(64, 0);

        [FormerlySerializedAs("m_iCount")]
        [SerializeField] private int m_numCopies = 2;

        /// <summary>
        /// Copies with an index below this keep their colour, where index 0 is the original mesh;
        /// no setter clamps it.
        /// </summary>
        [SerializeField] private int m_iLitCount = 1;

        /// <summary>
        /// Buffer kept across rebuilds, holding the triangle stream between reading and re-adding
        /// it.
        /// </summary>
        private List<UIVertex> m_verts = new List<UIVertex>();

        protected ReplicateImage()
        { }

        public Color unlitColor
        {
            get { return m_UnlitColor; }
            set
            {
                m_UnlitColor = value;

                if (graphic != null)
                {
                    graphic.SetVerticesDirty();
                }
            }
        }

        public Vector2 offset
        {
            get { return m_vOffset; }
            set
            {
                // Both axes are clamped to [-256, 256] before the equality test, so a value that
                // clamps to the current offset triggers no rebuild.
                if (value.x > 256)
                {
                    value.x = 256;
                }

                if (value.x < -256)
                {
                    value.x = -256;
                }

                if (value.y > 256)
                {
                    value.y = 256;
                }

                if (value.y < -256)
                {
                    value.y = -256;
                }

                if (m_vOffset == value)
                {
                    return;
                }

                m_vOffset = value;

                if (graphic != null)
                {
                    graphic.SetVerticesDirty();
                }
            }
        }

        public int numCopies
        {
            get { return m_numCopies; }
            set
            {
                // Clamped to 1..32; unlike offset, the vertices are marked dirty even when the
                // value is unchanged.
                if (value < 1) {
                    value = 1;
                }
                else if (value > kMaxCopies)
                {
                    value = kMaxCopies;
                }

                m_numCopies = value;

                if (graphic != null)
                {
                    graphic.SetVerticesDirty();
                }
            }
        }

        public int litCount
        {
            get { return m_iLitCount; }
            set
            {
                m_iLitCount = value;

                if (graphic != null)
                {
                    graphic.SetVerticesDirty();
                }
            }
        }

        public bool centered
        {
            get { return m_centered; }
            set
            {
                m_centered = value;

                if (graphic != null)
                {
                    graphic.SetVerticesDirty();
                }
            }
        }

        protected void ReplicateVertices(List<UIVertex> verts)
        {
            // Sanity checks
            if (verts.Count <= 0 || verts.Count > 64)
            {
                // Streams that are empty or longer than 64 vertices pass through unchanged.
                return;
            }

            if (m_numCopies <= 0 || m_numCopies > kMaxCopies)
            {
                return;
            }

            UIVertex vert;
            int vertCount = verts.Count;
            // Example: a simple quad gives 6 stream vertices; with 3 copies the list grows to 18.
            int newVertsCount = vertCount * m_numCopies;

            if (verts.Capacity < newVertsCount)
            {
                verts.Capacity = newVertsCount;
            }

            int     litCount = m_iLitCount;
            Color32 unlitColor32 = m_UnlitColor;
            Vector2 vOffset = Vector2.zero;

            if (m_centered)
            {
                // Shifts the whole row back by half its span: an offset of (64,0) with 3 copies
                // gives (-64,0), so the copies land at -64, 0 and 64.
                vOffset = -0.5f * m_vOffset * (m_numCopies - 1);
            }

            // Starts at 1 because copy 0 is the original set, handled after this loop. The
            // originals must still be unmoved here, because each copy is read from verts[j] and
            // would otherwise pick up vOffset twice.
            for (int i = 1; i < m_numCopies; ++i)
            {
                Vector2 vDirectedOffset = vOffset + m_vOffset * i;
                for (int j = 0; j < vertCount; ++j)
                {
                    vert = verts[j];
                    vert.position.x += vDirectedOffset.x;
                    vert.position.y += vDirectedOffset.y;

                    if (i >= litCount)
                    {
                        // Unlit copies -- tint by the unlit color
                        vert.color.r = (byte)(vert.color.r * unlitColor32.r / 255);
                        vert.color.g = (byte)(vert.color.g * unlitColor32.g / 255);
                        vert.color.b = (byte)(vert.color.b * unlitColor32.b / 255);
                        vert.color.a = (byte)(vert.color.a * unlitColor32.a / 255);
                    }

                    verts.Add(vert);
                }
            }

            // Apply the offset to the first set
            if (m_numCopies > 0)
            {
                for (int j = 0; j < vertCount; ++j)
                {
                    vert = verts[j];
                    vert.position.x += vOffset.x;
                    vert.position.y += vOffset.y;

                    // The original set is tinted only when litCount is exactly zero.
                    if (litCount == 0)
                    {
                        // Unlit copies -- tint by the unlit color
                        vert.color.r = (byte)(vert.color.r * unlitColor32.r / 255);
                        vert.color.g = (byte)(vert.color.g * unlitColor32.g / 255);
                        vert.color.b = (byte)(vert.color.b * unlitColor32.b / 255);
                        vert.color.a = (byte)(vert.color.a * unlitColor32.a / 255);
                    }

                    verts[j] = vert;
                }
            }
        }

        public override void ModifyMesh(VertexHelper vh)
        {
            // Fills the buffer with the mesh as a triangle list, three vertices per triangle.
            vh.GetUIVertexStream(m_verts);

            // Cleared so the rebuilt mesh holds only the replicated stream added below.
            vh.Clear();

            ReplicateVertices(m_verts);

            vh.AddUIVertexTriangleStream(m_verts);
        }
    }
}

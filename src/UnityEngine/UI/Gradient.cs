/*
 * Recolours a UI mesh with a colour gradient laid across its horizontal or vertical extent.
 * ModifyMesh first scans the triangle stream for the minimum and maximum coordinate. It then maps
 * each real vertex to a 0–1 position, shifts that position by Offset, and samples the gradient
 * there. BlendColor combines the sample with the vertex's own colour.
 */
using System.Collections.Generic;

namespace UnityEngine.UI
{
    /// <summary>
    /// 渐变效果组件，应用在Text或图片上
    /// </summary>
    [AddComponentMenu("UI/Effects/UGUI_Gradient")]
    public class Gradient : BaseMeshEffect
    {
        /// <summary>
        /// Subtracted from each vertex's normalised position before sampling, so a positive value
        /// moves the gradient toward the far edge.
        /// </summary>
        [SerializeField] [Range(-1f, 1f)] private float _offset = 0f;

        [SerializeField] private GradientType _gradientType;

        /// <summary>
        /// By default the gradient runs black to white; with Multiply blending, this darkens the
        /// start edge.
        /// </summary>
        [SerializeField]
        private UnityEngine.Gradient _effectGradient = new UnityEngine.Gradient()
        {
            colorKeys = new GradientColorKey[]
            {
                new GradientColorKey(Color.black, 0.0f),
                new GradientColorKey(Color.white, 1.0f),
            }
        };

        /// <summary>
        /// Multiply tints the existing colours; Add brightens them; any other mode replaces them
        /// outright with the gradient colour.
        /// </summary>
        [SerializeField] private GradientBlend _blendMode = GradientBlend.Multiply;

        public GradientBlend BlendMode
        {
            get { return _blendMode; }
            set { _blendMode = value; }
        }

        public UnityEngine.Gradient EffectGradient
        {
            get { return _effectGradient; }
            set { _effectGradient = value; }
        }

        public GradientType GradientType
        {
            get { return _gradientType; }
            set { _gradientType = value; }
        }

        public float Offset
        {
            get { return _offset; }
            set { _offset = value; }
        }

        /// <summary>
        /// Gradient types other than Horizontal and Vertical fall through the switch and leave the
        /// mesh unchanged.
        /// </summary>
        public override void ModifyMesh(VertexHelper helper)
        {
            if (!IsActive() || helper.currentVertCount == 0)
                return;

            List<UIVertex> uiVertices = new List<UIVertex>();
            helper.GetUIVertexStream(uiVertices);
            int screenVtx = uiVertices.Count;
            switch (GradientType)
            {
                case GradientType.Horizontal:
                    // The extent is measured from the triangle stream, but colours are written to
                    // the helper's indexed vertices. Both sets share the same positions, so the
                    // range matches.
                    float minX = uiVertices[0].position.x;
                    float maxX = uiVertices[0].position.x;
                    float posX = 0;
                    for (int i = screenVtx - 1; i >= 1; --i)
                    {
                        posX = uiVertices[i].position.x;
                        if (posX > maxX)
                            maxX = posX;
                        else if (posX < minX)
                            minX = posX;
                    }

                    float midX = 1f / (maxX - minX);
                    UIVertex uiVertex = new UIVertex();
                    // Normalised position equals (x - minX) / (maxX - minX) - Offset. With minX
                    // -50, maxX 50, x 0 and Offset 0.2, the gradient is sampled at 0.3.
                    for (int i = 0; i < helper.currentVertCount; i++)
                    {
                        helper.PopulateUIVertex(ref uiVertex, i);
                        uiVertex.color = BlendColor(uiVertex.color,
                            EffectGradient.Evaluate((uiVertex.position.x - minX) * midX - Offset));
                        helper.SetUIVertex(uiVertex, i);
                    }

                    break;
                // Same procedure as the horizontal case, applied along y, so the gradient runs
                // from the lowest vertex to the highest.
                case GradientType.Vertical:
                    float minY = uiVertices[0].position.y;
                    float maxY = uiVertices[0].position.y;
                    float posY = 0;
                    for (int i = screenVtx - 1; i >= 1; --i)
                    {
                        posY = uiVertices[i].position.y;
                        if (posY > maxY)
                            maxY = posY;
                        else if (posY < minY)
                            minY = posY;
                    }

                    float midY = 1f / (maxY - minY);
                    UIVertex uiGVertex = new UIVertex();
                    for (int i = 0; i < helper.currentVertCount; i++)
                    {
                        helper.PopulateUIVertex(ref uiGVertex, i);
                        uiGVertex.color = BlendColor(uiGVertex.color,
                            EffectGradient.Evaluate((uiGVertex.position.y - minY) * midY - Offset));
                        helper.SetUIVertex(uiGVertex, i);
                    }

                    break;
            }
        }

        /// <summary>
        /// Unity colour arithmetic is per channel including alpha, so Multiply also scales
        /// transparency. Add can produce channel values above 1.
        /// </summary>
        private Color BlendColor(Color colorA, Color colorB)
        {
            switch (BlendMode)
            {
                case (GradientBlend.Add):
                    return (colorA + colorB);
                case (GradientBlend.Multiply):
                    return (colorA * colorB);
                default:
                    return colorB;
            }
        }
    }
}

/*
 * Spreads the characters of a UI Text mesh apart by pushing each character quad right by the
 * spacing times its index. It writes the moved positions back into the VertexHelper.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 文本间距效果,应用在Text组件
/// </summary>
[AddComponentMenu("UI/Effects/TextSpacing")]
public class TextSpacing : BaseMeshEffect
{
    public float _textSpacing = 1.0f;
    
    //文字间隔
    public override void ModifyMesh(VertexHelper vh)
    {
        if (!IsActive() || vh.currentVertCount == 0)
        {
            return;
        }

        var newList = new List<UIVertex>();
        vh.GetUIVertexStream(newList);

        var count = vh.currentIndexCount;
        UIVertex uiVertex;
        // The stream holds six vertices per quad (v0,v1,v2,v2,v3,v0), and quad 0 stays put. Stream
        // slots 0–2 map to helper vertex quad*4+slot, and slot 4 maps to vertex 3. For example,
        // i=10 is in quad 1, moves by one spacing, and writes helper vertex 7.
        for (var i = 6; i < count; i++)
        {
            uiVertex = newList[i];
            uiVertex.position += new Vector3(_textSpacing * (i / 6), 0, 0);
            newList[i] = uiVertex;
            if (i % 6 <= 2)
                vh.SetUIVertex(uiVertex, i / 6 * 4 + i % 6);
            if (i % 6 == 4)
                vh.SetUIVertex(uiVertex, i / 6 * 4 + i % 6 - 1);
        }
    }
}

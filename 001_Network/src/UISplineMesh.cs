/*
 * Turns the inherited spline points into a flat ribbon mesh and drives the ribbon's shader.
 * UpdateMesh reads the local spline points and places two vertices per point, one Width to each
 * side of the path. It stitches consecutive pairs into quads, adding a wrap-around quad when
 * Closed, then uploads vertices, colors, normals, triangles and UVs to the MeshFilter. Create
 * allocates a UIRender material descriptor, which OnWillRenderObject applies before rendering and
 * OnDestroy frees. ScaleToRect remaps node positions while keeping the borders at a fixed size,
 * then rebuilds the mesh; Progress and Color write shader properties.
 */
using System;
using UnityEngine;

public class UISplineMesh : UISpline
{
    // mesh which simulate UISpline control
    MeshFilter m_MeshFilter = null;
    /// <summary>
    /// Both components are found or added on the GameObject by UpdateMesh, not here, so both fields
    /// stay null until UpdateMesh first runs.
    /// </summary>
    MeshRenderer m_MeshRenderer = null;

    // material with custom shader, represents spline visual appearance
    UIMaterial m_MaterialDescr = null;


    /// <summary>
    /// Instantiates the object from _FileName under _Parent through UITools, then runs Create,
    /// which also builds the mesh once.
    /// </summary>
    public static UISplineMesh Create(UINode _Parent, string _ID,
        Rect _Rect, string _FileName)
    {
        UISplineMesh mesh = UITools.InstantiateObject<UISplineMesh>(_Parent, _ID, _FileName);
        mesh.Create(_Rect);
        return mesh;
    }


    public float SmoothPixelNum
    {
        // Read from the shared material, so it is the value every user of that material sees.
        // Exactly zero switches UpdateMesh into vertex rounding through PixelPerfect.
        get { return renderer.sharedMaterial.GetFloat("_SmoothPixelNum"); }
    }

    /// <summary>
    /// renderer.material gives this renderer its own material copy on first access in Unity, so
    /// setting Progress or Color does not change other objects that share the source material.
    /// </summary>
    public float Progress
    {
        get { return renderer.material.GetFloat("_Progress"); }
        set { renderer.material.SetFloat("_Progress", value); }
    }

    public override Color Color
    {
        get { return renderer.material.GetColor("_ColorOverlay"); }
        set { renderer.material.SetColor("_ColorOverlay", value); }
    }

    /// <summary>
    /// True only for an exact zero; any other value, however small, leaves the vertices unrounded.
    /// </summary>
    bool PixelPerfect
    {
        get { return SmoothPixelNum == 0; }
    }


    public override void Create(Rect _rect)
    {
        base.Create(_rect);

        // The lambda reads m_MeshRenderer each time it is called. That field is first set by the
        // UpdateMesh call just below.
        m_MaterialDescr = UIRender.AllocMaterial(new UISpecialMaterial(
            _Material => m_MeshRenderer.sharedMaterial,
            null, GetAttributes(), false));

        UpdateMesh();
    }

    /// <summary>
    /// Modify Spline nodes in respect to anchors in corner "border" points.
    /// </summary>
    public void ScaleToRect(Rect _Rect, RectOffset _Border)
    {
        // Replaces Nodes with scaled clones, leaving the old node objects untouched, then rebuilds
        // the mesh.
        Nodes = ScaleSplineNodesToRect(_Rect, new RectOffs(_Border.left, _Border.right, _Border.top, _Border.bottom));
        UpdateMesh();
    }

    public void UpdateMesh()
    {
        // assign MeshFilter to object
        if (m_MeshFilter == null)
            m_MeshFilter = gameObject.GetComponent<MeshFilter>();
        // GetComponent comes first so that a component already on the object is reused;
        // AddComponent runs only when none exists.
        if (m_MeshFilter == null)
            m_MeshFilter = gameObject.AddComponent<MeshFilter>();

        // assign MeshRenderer to object
        if (m_MeshRenderer == null)
            m_MeshRenderer = gameObject.GetComponent<MeshRenderer>();
        if (m_MeshRenderer == null)
            m_MeshRenderer = gameObject.AddComponent<MeshRenderer>();

        // clear previous mesh data
        m_MeshFilter.mesh.Clear();

        // spline has no points
        UISplinePoint[] sp = SplineLocal.ToArray();
        // Both end branches read sp[1] or sp[sp.Length - 2], so a single point would index out of
        // range; fewer than two points return early.
        if (sp.Length < 2)
            return;

        // spline control points
        int cps = sp.Length + (Closed ? 0 : -1);

        // mesh vertex data
        int vertex_num = sp.Length * 2;
        // An open spline has n-1 segments and a closed one has n, counting the wrap from the last
        // point to the first. Each segment is one quad of two triangles. Example: 3 points open
        // give 6 vertices, 4 triangles and 12 indices; closed they give 6 vertices, 6 triangles
        // and 18 indices.
        int triang_num = cps * 2;
        // Holds the distance between the vertex pair just written. Before rounding it equals 2 ×
        // Width for distinct neighbouring points, because both offsets are a normalized direction
        // scaled by Width.
        float width = 0f;
        Vector3[] vertex = new Vector3[vertex_num];
        Vector3[] normal = new Vector3[vertex_num];
        Vector2[] uv = new Vector2[vertex_num];
        Color[] colors = new Color[vertex_num];
        int[] triang = new int[triang_num * 3];


        if (Closed)
        {
            // closed spline (the first and last control points are connected)
            // soft edges between segments
            // start vertices
            Vector3 dir_v2prev = (sp[sp.Length - 1].Position - sp[0].Position).normalized;
            Vector3 dir_v2next = (sp[1].Position - sp[0].Position).normalized;
            Vector3 dir = dir_v2prev + dir_v2next;
            // Same bisector-and-flip rule as the middle points, with the last point standing in as
            // the predecessor of point 0.
            if (Mathf.Approximately(dir.sqrMagnitude, 0.0f))
                dir = Vector3.Cross(dir_v2next, Vector3.forward);
            else if (Vector3.Cross(dir_v2prev, dir_v2next).z < 0f)
                dir *= -1;
            dir = dir.normalized * Width;
            Vector3 dir_neg = dir * -1;

            vertex[0] = sp[0].Position + dir;
            vertex[1] = sp[0].Position + dir_neg;
            width = (vertex[1] - vertex[0]).magnitude;

            // UV x runs from -Width to +Width across the ribbon, and y is Width on both vertices;
            // Width 4 gives (-4, 4) and (4, 4).
            uv[0] = new Vector2(-0.5f * width, 0.5f * width);
            uv[1] = new Vector2(0.5f * width, 0.5f * width);

            normal[0] = Vector3.forward;
            normal[1] = Vector3.forward;

            colors[0] = sp[0].Color;
            colors[1] = sp[0].Color;
        }
        else
        {
            // open spline (the first and last control points are NOT connected)
            // hard edges
            // start vertices
            Vector3 dir_v2next = (sp[1].Position - sp[0].Position).normalized;
            // An open end has only one neighbour, so its offset is plainly perpendicular to the
            // first segment, which gives square ends.
            Vector3 dir = Vector3.Cross(dir_v2next, Vector3.forward).normalized * Width;
            Vector3 dir_neg = dir * -1;

            vertex[0] = sp[0].Position + dir;
            vertex[1] = sp[0].Position + dir_neg;
            width = (vertex[1] - vertex[0]).magnitude;

            uv[0] = new Vector2(-0.5f * width, 0.5f * width);
            uv[1] = new Vector2(0.5f * width, 0.5f * width);

            normal[0] = Vector3.forward;
            normal[1] = Vector3.forward;

            colors[0] = sp[0].Color;
            colors[1] = sp[0].Color;
        }

        // Fills the vertex pairs for points 1..n-2. For each point it also adds the quad back to
        // the previous pair, triangles (2i-2, 2i-1, 2i) and (2i-1, 2i, 2i+1), in the index block
        // starting at (i-1)*6. The segment into the last point, and any wrap segment, are written
        // by the end branch below.
        for (int i = 1; i < sp.Length - 1; i++)
        {
            // segment middle vertices (soft edges)
            Vector3 dir_prev = (sp[i - 1].Position - sp[i].Position).normalized;
            Vector3 dir_next = (sp[i + 1].Position - sp[i].Position).normalized;
            Vector3 dir = dir_prev + dir_next;

            // Opposite unit directions (a straight run) cancel to zero, so the perpendicular
            // Cross(dir_next, forward) is used. Otherwise the bisector is flipped when
            // Cross(dir_prev, dir_next).z is negative, which keeps the +dir vertex on one side.
            // Example: along +x the straight case gives (0,-1,0). A turn from -x to +y sums to
            // (-1,1,0); z is -1, so it flips to (1,-1,0), still on the -y side.
            if (Mathf.Approximately(dir.sqrMagnitude, 0.0f))
            {
                // factor is close to 180 degree, bug in method Vector3::Normalize
                dir = Vector3.Cross(dir_next, Vector3.forward);
            }
            else if (Vector3.Cross(dir_prev, dir_next).z < 0f)
            {
                // factor is lesser than 180 degree
                dir *= -1;
            }

            dir = dir.normalized * Width;
            Vector3 dir_neg = dir * -1;

            vertex[i * 2] = sp[i].Position + dir;
            vertex[i * 2 + 1] = sp[i].Position + dir_neg;
            width = (vertex[i * 2 + 1] - vertex[i * 2]).magnitude;

            uv[i * 2] = new Vector2(-0.5f * width, 0.5f * width);
            uv[i * 2 + 1] = new Vector2(0.5f * width, 0.5f * width);

            normal[i * 2] = Vector3.forward;
            normal[i * 2 + 1] = Vector3.forward;

            colors[i * 2] = sp[i].Color;
            colors[i * 2 + 1] = sp[i].Color;

            triang[(i - 1) * 6 + 0] = i * 2 - 2;
            triang[(i - 1) * 6 + 1] = i * 2 - 1;
            triang[(i - 1) * 6 + 2] = i * 2;

            triang[(i - 1) * 6 + 3] = i * 2 - 1;
            triang[(i - 1) * 6 + 4] = i * 2;
            triang[(i - 1) * 6 + 5] = i * 2 + 1;
        }

        if (Closed)
        {
            // end vertices
            Vector3 dirPrev = (sp[sp.Length - 2].Position - sp[sp.Length - 1].Position).normalized;
            Vector3 dirNext = (sp[0].Position - sp[sp.Length - 1].Position).normalized;
            Vector3 dir = dirPrev + dirNext;
            if (Mathf.Approximately(dir.sqrMagnitude, 0.0f))
                dir = Vector3.Cross(dirNext, Vector3.forward);
            else if (Vector3.Cross(dirPrev, dirNext).z < 0f)
                dir *= -1;
            dir = dir.normalized * Width;
            Vector3 dir_neg = dir * -1;

            vertex[vertex_num - 2] = sp[sp.Length - 1].Position + dir;
            vertex[vertex_num - 1] = sp[sp.Length - 1].Position + dir_neg;
            width = (vertex[vertex_num - 1] - vertex[vertex_num - 2]).magnitude;

            uv[vertex_num - 2] = new Vector2(-0.5f * width, 0.5f * width);
            uv[vertex_num - 1] = new Vector2(0.5f * width, 0.5f * width);

            normal[vertex_num - 2] = Vector3.forward;
            normal[vertex_num - 1] = Vector3.forward;

            colors[vertex_num - 2] = sp[sp.Length - 1].Color;
            colors[vertex_num - 1] = sp[sp.Length - 1].Color;

            // Writes the last two quads: first the segment from point n-2 to n-1 in triangle slots
            // triang_num-4 and triang_num-3, then the wrap quad joining the last pair to vertices
            // 0 and 1. With 3 points this gives (2,3,4), (3,4,5), (4,5,0) and (5,0,1).
            triang[(triang_num - 4) * 3 + 0] = vertex_num - 4;
            triang[(triang_num - 4) * 3 + 1] = vertex_num - 3;
            triang[(triang_num - 4) * 3 + 2] = vertex_num - 2;

            triang[(triang_num - 3) * 3 + 0] = vertex_num - 3;
            triang[(triang_num - 3) * 3 + 1] = vertex_num - 2;
            triang[(triang_num - 3) * 3 + 2] = vertex_num - 1;

            triang[(triang_num - 2) * 3 + 0] = vertex_num - 2;
            triang[(triang_num - 2) * 3 + 1] = vertex_num - 1;
            triang[(triang_num - 2) * 3 + 2] = 0;

            triang[(triang_num - 1) * 3 + 0] = vertex_num - 1;
            triang[(triang_num - 1) * 3 + 1] = 0;
            triang[(triang_num - 1) * 3 + 2] = 1;
        }
        else
        {
            // end vertices
            Vector3 dir_prev = (sp[sp.Length - 2].Position - sp[sp.Length - 1].Position).normalized;
            // dir_prev points backwards, so this cross product is the negation of the one used at
            // the start. Putting dir_neg into the even slot keeps even vertices on the same side
            // as vertex 0, so the last quad does not twist.
            Vector3 dir = Vector3.Cross(dir_prev, Vector3.forward).normalized * Width;
            Vector3 dir_neg = dir * -1;

            vertex[vertex_num - 2] = sp[sp.Length - 1].Position + dir_neg;
            vertex[vertex_num - 1] = sp[sp.Length - 1].Position + dir;
            width = (vertex[vertex_num - 1] - vertex[vertex_num - 2]).magnitude;

            uv[vertex_num - 2] = new Vector2(-0.5f * width, 0.5f * width);
            uv[vertex_num - 1] = new Vector2(0.5f * width, 0.5f * width);

            normal[vertex_num - 2] = Vector3.forward;
            normal[vertex_num - 1] = Vector3.forward;

            colors[vertex_num - 2] = sp[sp.Length - 1].Color;
            colors[vertex_num - 1] = sp[sp.Length - 1].Color;

            // With no wrap, only the final segment's quad is added, into the last two triangle
            // slots.
            triang[(triang_num - 2) * 3 + 0] = vertex_num - 4;
            triang[(triang_num - 2) * 3 + 1] = vertex_num - 3;
            triang[(triang_num - 2) * 3 + 2] = vertex_num - 2;

            triang[(triang_num - 1) * 3 + 0] = vertex_num - 3;
            triang[(triang_num - 1) * 3 + 1] = vertex_num - 2;
            triang[(triang_num - 1) * 3 + 2] = vertex_num - 1;
        }

        // Rounding runs after UVs and widths are computed, so the UVs still reflect the unrounded
        // geometry.
        if (PixelPerfect)
        {
            for (int i = 0; i < vertex.Length; i++)
                vertex[i] = vertex[i].Round();
        }

        // set mesh data
        m_MeshFilter.mesh.vertices = vertex;
        m_MeshFilter.mesh.colors = colors;
        m_MeshFilter.mesh.normals = normal;
        // Triangles are assigned after the vertices, and the earlier Clear dropped the old
        // indices, so no triangle refers past the new vertex array when the point count shrinks.
        m_MeshFilter.mesh.triangles = triang;
        m_MeshFilter.mesh.uv = uv;
    }

    /// <summary>
    /// Returns the axis-aligned x/y bounds of the Nodes positions and ignores z; nodes at (0,0) and
    /// (10,5) give Rect(0,0,10,5). Empty Nodes yields an all-zero Rect.
    /// </summary>
    Rect GetSplineRect()
    {
        if (Nodes.Length < 1)
            return new Rect();

        // get rectangle of spline bounds
        float minx = float.MaxValue;
        float miny = float.MaxValue;
        float maxx = float.MinValue;
        float maxy = float.MinValue;
        for (int i = 0; i < Nodes.Length; i++)
        {
            minx = Mathf.Min(minx, Nodes[i].Position.x);
            miny = Mathf.Min(miny, Nodes[i].Position.y);
            maxx = Mathf.Max(maxx, Nodes[i].Position.x);
            maxy = Mathf.Max(maxy, Nodes[i].Position.y);
        }

        return new Rect(minx, miny, maxx - minx, maxy - miny);
    }

    /// <summary>
    /// Works on clones, so the current Nodes are not modified. Only x and y are remapped; z is
    /// kept.
    /// </summary>
    UISplineNode[] ScaleSplineNodesToRect(Rect _Rect, RectOffs _Border)
    {
        UISplineNode[] res = new UISplineNode[Nodes.Length];
        
        Rect src_rect = GetSplineRect();
            
        for (int i = 0; i < Nodes.Length; i++)
        {
            Vector3 pos = Nodes[i].Position;

            pos.x = GetX(pos.x, src_rect, _Rect, _Border);
            pos.y = GetY(pos.y, src_rect, _Rect, _Border);

            res[i] = Nodes[i].Clone();
            res[i].Position = pos;
        }

        return res;
    }

    /// <summary>
    /// Nine-slice style mapping along x. Points inside the left border keep their coordinate,
    /// points inside the right border keep their distance to the right edge, and the middle band is
    /// stretched to fill the rest. Example: source width 100, borders 10/10, target width 200 at x
    /// 0. Then x=5 stays 5, x=95 becomes 195, and x=50 becomes 10 + 40 × 180/80 = 100.
    /// </summary>
    float GetX(float _SrcX, Rect _SrcRect, Rect _DstRect, RectOffs _Border)
    {
        if(_SrcX < _Border.left)
            // left border
            return _SrcX;

        if(_SrcX > _SrcRect.xMax - _Border.right)
            // right border
            return _DstRect.xMax - _Border.right + (_SrcX - _SrcRect.width + _Border.right);

        float src_band = _SrcRect.width - _Border.horizontal;
        // When the borders exactly fill the source width there is no band to scale, and returning
        // the input avoids a division by zero.
        if (src_band == 0f)
            return _SrcX;
        float h_scale = (_DstRect.width - _Border.horizontal) / src_band;
        return _Border.left + (_SrcX - _Border.left) * h_scale;   
    }

    /// <summary>
    /// Same mapping as GetX, applied to the y axis with the top and bottom borders.
    /// </summary>
    float GetY(float _SrcY, Rect _SrcRect, Rect _DstRect, RectOffs _Border)
    {
        if (_SrcY < _Border.top)
            // top border
            return _SrcY;

        if (_SrcY > _SrcRect.yMax - _Border.bottom)
            // bottom border
            return _DstRect.yMax - _Border.bottom + (_SrcY - _SrcRect.height + _Border.bottom);

        float src_band = _SrcRect.height - _Border.vertical;
        if (src_band == 0f)
            return _SrcY;
        float v_scale = (_DstRect.height - _Border.vertical) / src_band;
        return _Border.top + (_SrcY - _Border.top) * v_scale;
    }

    #region Engine messages

    /// <summary>
    /// Unity calls this for each camera that will render the object, so the material descriptor is
    /// applied before every draw.
    /// </summary>
    protected void OnWillRenderObject()
    {
        // apply material
        if (m_MaterialDescr != null)
            m_MaterialDescr.Apply();
    }

    /// <summary>
    /// Frees the descriptor from Create. The null check covers an object destroyed before Create
    /// allocated it.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        // deallocate material
        if (m_MaterialDescr != null)
            UIRender.DeallocMaterial(m_MaterialDescr);
    }

    #endregion
}

/// <summary>
/// Builds a clipped node that holds a ring of ray images fanned around its centre, and can spin
/// them. The static Create makes the node through UITools and then runs the private Create. That
/// method adds a zero-size rotation node at the centre, with one pivot and image per 30 degrees.
/// Update then turns that rotation node when the flag is set.
/// </summary>
public class UIRays : UINode {
    private const float ANGULAR_SPEED = 30f;
    private UINode m_RotationNode;
    private bool m_Rotate;

    public UIRays() {
    }

    public static UIRays Create(UINode _Group, string _ID, UnityEngine.Rect _Rect, bool _Rotate) {
        UIRays result = UITools.CreateObject<UIRays>(_Group, _ID);
        result.Create(_Rect, _Rotate);
        return result;
    }

    private void Create(UnityEngine.Rect _Rect, bool _Rotate) {
        // Trims one unit from the bottom of the given rect before the node is created.
        UnityEngine.RectOffset rectOffset = new UnityEngine.RectOffset(0, 0, 0, 1);
        base.Create(rectOffset.Remove(_Rect));
        EnableAttribute(UIAttributeClipping.ID, true);
        UnityEngine.Rect lRect;
        // Converts the centre into coordinates relative to this node's Rect, giving a zero-size
        // pivot around which all rays rotate.
        lRect = new UnityEngine.Rect(_Rect.center.x - Rect.x, _Rect.center.y - Rect.y, 0f, 0f);
        m_RotationNode = UINode.Create(this, "rotation", lRect, false);
        m_RotationNode.OptimizeStrategy = UIOptimizeStrategy.Parallel;

        float angular;
        angular = ANGULAR_SPEED;

        int lCount;
        // 360 / 30 gives 12 rays at 0, 30, ..., 330 degrees.
        lCount = UnityEngine.Mathf.RoundToInt(360f / angular);
        for (int i = 0; i < lCount; i++) {
            CrtRay(m_RotationNode, angular * i);
        }
        m_Rotate = _Rotate;
    }

    private void Update() {
        // Spins about z by deltaTime × 30, so the speed is 30 degrees per second whatever the
        // frame rate.
        if (m_Rotate) {
            ((UnityEngine.Component)m_RotationNode).transform.Rotate(new UnityEngine.Vector3(0f, 0f, UnityEngine.Time.deltaTime * ANGULAR_SPEED));
        }
    }

    private UINode CrtRay(UINode _Group, float _Angle) {
        UIStyle style;
        style = UIRender.GetStyle("dialog_rays");
        UnityEngine.Rect rect;
        rect = new UnityEngine.Rect(0f, 0f, style.SpriteSize.width, style.SpriteSize.height);
        UINode pivot;
        pivot = UINode.Create(_Group, "ray_pivot", rect, false);
        UnityEngine.Rect position;
        // Shifted left by half its width so the ray is centred on its pivot's origin.
        position = new UnityEngine.Rect(-0.5f * style.SpriteSize.width, 0f, style.SpriteSize.width, style.SpriteSize.height);
        // The pivot, not the image, is rotated, so each ray swings around the shared centre.
        var ray = UIImage.Create(pivot, "ray", position, style);
        ((UnityEngine.Component)pivot).transform.Rotate(new UnityEngine.Vector3(0f, 0f, _Angle));
        return ray;
    }
}

/*
 * Builds a glow widget from stacked images that spin around the widget's centre and get their
 * alpha set every frame. Each SpriteConfig gives a style and two callbacks that take the current
 * time and the frame delta. Create makes one full-size UIImage per config, in config order.
 * Animate pairs each config with its image by index and starts one endless coroutine for each
 * pair. Animation starts at creation and again whenever the node is enabled.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class UIAnimatedGlow : UINode 
{
    /// <summary>
    /// Describes one layer: deltaAngle returns the degrees to rotate this frame and deltaAlpha
    /// returns the alpha to set, both given Time.time and Time.deltaTime.
    /// </summary>
    public class SpriteConfig
    {
        public UIStyle imageStyle;
        public Func<float, float, float> deltaAngle;
        public Func<float, float, float> deltaAlpha;

        public SpriteConfig(UIStyle _imageStyle, Func<float, float, float> _deltaAngle, Func<float, float, float> _deltaAlpha)
        {
            imageStyle = _imageStyle;
            deltaAngle = _deltaAngle;
            deltaAlpha = _deltaAlpha;
        }
    }

    /// <summary>
    /// Kept parallel with m_Sprites, so index i of each refers to the same layer.
    /// </summary>
    private UIAnimatedGlow.SpriteConfig[] m_SpriteConfig;

    private List<UIImage> m_Sprites = new List<UIImage>();

    public static UIAnimatedGlow Create(UINode _Group, Rect _Rect, UIAnimatedGlow.SpriteConfig[] _SpriteConfig)
    {
        UIAnimatedGlow animatedGlow = UITools.CreateObject<UIAnimatedGlow>(_Group, "AnimatedGlow");
        animatedGlow.Create(_Rect, _SpriteConfig);

        return animatedGlow;
    }

    public static UIAnimatedGlow Create(UINode _Group, Rect _Rect)
    {
        // Default single layer: the angle step is deltaTime*5 radians scaled by max(sin(2t), 0.5)
        // and converted to degrees, so the spin speed varies between 2.5 and 5 rad/s. For example,
        // at 60 fps with sin(2t) = 1 the step is about 0.0833 rad, or 4.77 degrees. Alpha stays at
        // 1.
        SpriteConfig[] spriteConfig = { new SpriteConfig(UIRender.GetStyle("glowing_part3"), 
                                          (time, deltaTime) => { return deltaTime * 5 * Mathf.Max(Mathf.Sin(time * 2), 0.5f) * 180.0f / Mathf.PI; }, 
                                          (time, deltaTime) => { return 1.0f; }) };

        UIAnimatedGlow animatedGlow = UITools.CreateObject<UIAnimatedGlow>(_Group, "AnimatedGlow");
        animatedGlow.Create(_Rect, spriteConfig);

        return animatedGlow;
    }

    private void Create(Rect _rect, UIAnimatedGlow.SpriteConfig[] _spriteConfig)
    {
        base.Create(_rect);

        m_SpriteConfig = _spriteConfig;

        foreach (SpriteConfig spriteConfig in m_SpriteConfig)
        {
            // Each image covers the whole widget rect in local space, so rotating about the widget
            // centre keeps the layers concentric.
            UIImage sprite = UIImage.Create(this, "image", new Rect(0.0f, 0.0f, Rect.width, Rect.height), spriteConfig.imageStyle);
            m_Sprites.Add(sprite);
        }

        Animate();
    }

    protected override void DoEnable()
    {
        base.DoEnable();

        Animate();
    }

    private void Animate()
    {
        // Covers the case where DoEnable runs before Create has stored any configs.
        if(m_SpriteConfig == null)
            return;

        int i = 0;
        foreach (SpriteConfig spriteConfig in m_SpriteConfig)
        {
            StartCoroutine(EndlessMoving(m_Sprites[i++], spriteConfig.deltaAngle, spriteConfig.deltaAlpha));
        }
    }

    private IEnumerator EndlessMoving(UIImage _sprite, Func<float, float, float> _deltaAngle, Func<float, float, float> _deltaAlpha)
    {
        while (true)
        {
            // The pivot is recomputed each frame from the world-space rect, so moving the widget
            // moves the centre of rotation. Rotation accumulates because RotateAround changes the
            // transform in place.
            Vector3 goCenter = new Vector3(RectInWCS.center.x, RectInWCS.center.y, 0.0f);
            _sprite.gameObject.transform.RotateAround(goCenter, Vector3.forward, _deltaAngle(Time.time, Time.deltaTime));

            _sprite.SetAlpha(_deltaAlpha(Time.time, Time.deltaTime));

            // Each loop waits for the end of the frame, so the next step reads the next frame's
            // Time values.
            yield return new WaitForEndOfFrame();
        }
    }
}

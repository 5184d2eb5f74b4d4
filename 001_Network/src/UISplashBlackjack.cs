/*
 * Blackjack splash screen built from the BlackjackSplash skin. It shows a background scaled to
 * cover the area, a centred logo and a thin progress bar. The bar's full-width image sits inside a
 * clipping node, and the node's width follows m_Progress on every update.
 */
using UnityEngine;

public class UISplashBlackjack : UISplash
{
    private float m_ProgressWidth;
    private UINode m_ProgressClippingNode;

    public UISplashBlackjack()
    {
    }

    protected override string SkinPath
    {
        get
        {
            return "BlackjackSplash";
        }
    }

    protected override void CreateView()
    {
        // background
        {
            UIStyle style = Skin.GetStyle("blackjack_splash_background");
            // First scales the sprite to the area's height. If it is still too narrow, it scales
            // up to the full width and is centred, so any overflow is cut evenly. For example, an
            // 800x600 sprite in a 1000x500 area gives 666.7 wide, then scales by 1.5 to 1000x750
            // at y = -125.
            float w = RectInLCS.height / style.SpriteSize.height;
            float w2 = style.SpriteSize.width * w;
            float h = RectInLCS.height;

            // check width
            if(w2 < RectInLCS.width)
            {
                w = RectInLCS.width / w2;
                w2 = RectInLCS.width;
                h *= w;
            }
            UIImage.Create(this, "background", new Rect((RectInLCS.width - w2) * 0.5f, (RectInLCS.height - h) * 0.5f, w2, h), style);
        }

        // logo
        {
            UIStyle style = Skin.GetStyle("blackjack_splash_logo");
            UIImage.Create(this, "logo", new Rect((RectInLCS.width - style.SpriteSize.width) * 0.5f, (RectInLCS.height - style.SpriteSize.height) * 0.5f, style.SpriteSize.width, style.SpriteSize.height), style);
        }

        // progress bar
        {
            UIStyle style = Skin.GetStyle("blackjack_splash_progress");

            m_ProgressWidth = 340f;
            // The bar is 340 wide, 3 high and sits 229 below the area's centre.
            Rect progressPanelRect = new Rect((RectInLCS.width - m_ProgressWidth) * 0.5f, RectInLCS.center.y + 229f, m_ProgressWidth, 3f);
            m_ProgressClippingNode = UINode.Create(this, "progress_clip", progressPanelRect, false);
            // Clipping lets a narrower node hide part of the full-width image inside it, rather
            // than squashing the image.
            m_ProgressClippingNode.EnableAttribute(UIAttributeClipping.ID, true);
            UIImage.Create(m_ProgressClippingNode, "splash_progress", new Rect(0, 0, progressPanelRect.width, progressPanelRect.height), style);
        }

        base.CreateView();

        // Runs after base.CreateView, so the bar shows the current progress from the first frame.
        SetProgressWidth();
    }

    protected override void DoUpdate()
    {
        base.DoUpdate();

        SetProgressWidth();
    }

    private void SetProgressWidth()
    {
        if(ExtensionUINode.IsNotNULL(m_ProgressClippingNode))
        {
            Rect clipRect = m_ProgressClippingNode.Rect;
            // The width is 340 times the progress, but never less than 10. For example, a progress
            // of 0.5 gives 170.
            clipRect.width = Mathf.Max(10f, m_ProgressWidth * m_Progress);
            m_ProgressClippingNode.Rect = clipRect;
        }
    }
}

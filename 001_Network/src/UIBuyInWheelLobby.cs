/*
 * Adds lobby overlays to the buy-in wheel. Outside HD, it adds a table-info text and a balloon
 * label that shows the current wheel text while dragging. When a move begins, the table info is
 * hidden and the balloon shown; the balloon text is refreshed on every update; when the move
 * finishes, the two are swapped back. In HD both fields stay null, so the hooks add nothing to the
 * base behavior.
 */
using UnityEngine;

public abstract class UIBuyInWheelLobby : UIBuyInWheel, IUITableDisplay
{
    protected UIText m_TableInfo;
    protected UILabel m_Baloon;

    protected UIBuyInWheelLobby()
    {
    }

    protected UILobbyController Controller
    {
        get;
        private set;
    }

    /// <summary>
    /// Calls the base Create first, because the overlays are placed relative to WheelNode, which
    /// that call builds.
    /// </summary>
    public void Create(Rect _Rect, UILobbyController _Controller)
    {
        base.Create(_Rect);

        Controller = _Controller;

        if (!AppConfig.IS_HD)
        {
            m_TableInfo = UIText.Create(WheelNode, "canplay_label", new Rect(0, -37,
                WheelNode.RectInLCS.width, 34), string.Empty, UIRender.GetStyle("lobby_canplay_label"));
        }

        var baloonStyle = UIRender.GetStyle("lobby_wheel_baloon");
        // Centered horizontally on the wheel. y = -height + 6 puts the balloon outside the wheel's
        // y = 0 edge, overlapping it by 6.
        var baloonRect = new Rect(WheelNode.RectInLCS.center.x - baloonStyle.SpriteSize.width*.5f, -baloonStyle.SpriteSize.height + 6, baloonStyle.SpriteSize.width, baloonStyle.SpriteSize.height);
        if (!AppConfig.IS_HD)
        {
            m_Baloon = UILabel.Create(WheelNode, "baloon", baloonRect, string.Empty, baloonStyle);
            // Starts hidden and is shown only by OnMoveBegan.
            m_Baloon.gameObject.SetActive(false);
        }
    }

    protected override void OnMoveBegan(bool _Instant)
    {
        base.OnMoveBegan(_Instant);
        
        if (m_TableInfo.IsNotNULL())
        {
            m_TableInfo.gameObject.SetActive(false);
        }
        if (m_Baloon.IsNotNULL())
        {
            // The text is set before showing so the balloon never appears with stale text.
            m_Baloon.Text = GetCurrentWheelText();
            m_Baloon.gameObject.SetActive(true);
        }
    }

    protected override void OnMoveFinished(bool _Instant)
    {
        base.OnMoveFinished(_Instant);

        if (m_TableInfo.IsNotNULL())
        {
            m_TableInfo.gameObject.SetActive(true);
        }
        if (m_Baloon.IsNotNULL())
        {
            m_Baloon.gameObject.SetActive(false);
        }
    }

    protected override void OnMoveUpdate(bool _Instant)
    {
        base.OnMoveUpdate(_Instant);

        if (m_Baloon.IsNotNULL())
        {
            m_Baloon.Text = GetCurrentWheelText();
        }
    }

    public abstract void SelectTable(TableInfo _Table);
}

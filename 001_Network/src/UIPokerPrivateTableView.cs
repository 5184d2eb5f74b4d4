using UnityEngine;

/// <summary>
/// "New table" tile at an end of the lobby's table row; tapping it opens the private table form
/// through the lobby controller.
/// </summary>
public class UIPokerPrivateTableView : UIBasePrivateView
{
    public static readonly UISize SIZE = new UISize(260f, 200f);

    private UILobbyController m_Controller;

    /// <summary>
    /// The tile follows the row, one margin beyond its end.
    /// </summary>
    public override bool LinkToList { get { return true; } }

    public static UIPokerPrivateTableView Create(UIDraggable _TableList, UILobbyController _Controller)
    {
        UIPokerPrivateTableView result = UITools.CreateObject<UIPokerPrivateTableView>(_TableList, "private_table");
        result.Create(new Rect(0f, (_TableList.RectInLCS.height - SIZE.height) * 0.5f, SIZE.width, SIZE.height), _Controller);
        return result;
    }

    private void Create(Rect _Rect, UILobbyController _Controller)
    {
        Create(_Rect);
        m_Controller = _Controller;

        UIImage.Create(this, "background", RectInLCS, UIRender.GetStyle("lobby_private_table"));
        UIText.Create(this, "label", new Rect(RectInLCS.x, RectInLCS.yMax - 50f, RectInLCS.width, 50f), Language.Get("TABLE_GRID_NEW_TABLE"), UIRender.GetStyle("lobby_private_table_label"));
        UIButton.Create(this, "new_table_button", RectInLCS, string.Empty, UIRender.GetStyle("button_shadow_hover"), () =>
        {
            if (m_Controller != null)
                m_Controller.CreatePrivateTable();
        }, UIButtonHoverModificator.AppearingEffect);
    }
}

/*
 * Shows how many players are online. From Awake onward it polls the server with an OnlineCount
 * packet every 10 seconds and writes the reply into a text label created by Create. Each tick and
 * each reply is skipped while the node is gone or inactive.
 */
using Network.Packets;
using UnityEngine;

// number of players appears at PVP and tournaments screens
[AddComponentMenu("GUI/Scripts/OnlineCounter")]
public class UIOnlineCounter : UINode
{
    #region variables
    public static UIOnlineCounter instance;

    private UIText m_OnlineCount;
    #endregion

    #region methods
    public static UIOnlineCounter Create(UINode _Group, string _ID, Rect _Rect)
    {
        var _Node = UITools.CreateObject<UIOnlineCounter>(_Group, _ID);
        _Node.Create(_Rect);
        return (_Node);
    }

    protected override void DoAwake()
    {
        base.DoAwake();

        StartUpdate();
    }

    public override void Create(Rect _Rect)
    {
        base.Create(_Rect);

        m_OnlineCount = UIText.Create(this, "player_online_label", RectInLCS, string.Empty, UIRender.GetStyle(AppConfig.IS_HD ? "player_online_label_hd" : "player_online_label"));
    }

    // update every 10 seconds
    private void StartUpdate()
    {
        // The first call runs immediately and then every 10 seconds. The method is looked up by
        // name, so renaming UpdatePlayersCount silently stops polling.
        InvokeRepeating("UpdatePlayersCount", 0f, 10f);
    }

    private void UpdatePlayersCount()
    {
        if (this.IsNULL() == true || gameObject.activeInHierarchy == false)
            return;

        // A request goes out only while the connector is unblocked and the client is connected;
        // otherwise the tick does nothing.
        if (Connector.instance.Blocked == false && GameClient.instance.IsConnected)
        {
            GameClient.instance.Send(new OnlineCount(
                                    (int _PlayersQty) =>
                                    {
                                        // allows to change a scene when onlineCount appears
                                        if (this.IsNULL() == true || gameObject.activeInHierarchy == false)
                                            return;

                                        // The label can be missing when the reply arrives, so it
                                        // is checked before its text is replaced.
                                        if (m_OnlineCount.IsNotNULL() == true)
                                            m_OnlineCount.Text = Utility.StringFormat(Language.Get("MAIN_PLAYERS_ONLINE"), _PlayersQty.ToString("N", Utility.CurrencyFormatInfo));
                                    }));
        }
    }
    #endregion
}

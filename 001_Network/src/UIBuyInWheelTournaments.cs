using UnityEngine;

/// <summary>
/// Stake wheel of the sit'n'go panel: one entry per sit'n'go desk type (buy-in + fee); the entry
/// nearest the centre is reported to the panel whenever the wheel settles.
/// </summary>
public class UIBuyInWheelTournaments : UIBuyInWheel
{
    private UISitnGo m_SitnGo;

    public UIBuyInWheelTournaments()
    {
    }

    public static UIBuyInWheelTournaments Create(UINode _Group, Rect _Rect, UISitnGo _SitnGo)
    {
        UIBuyInWheelTournaments result = UITools.CreateObject<UIBuyInWheelTournaments>(_Group, "buyin_wheel_tournaments");
        // The panel is known before the labels are built by the base Create.
        result.m_SitnGo = _SitnGo;
        result.Create(_Rect);

        // Starts on the dearest stake the player can pay for.
        int start = 0;
        SitNGoTournamentDeskType[] types = Account.instance.SitNGoTournamentDeskTypes;
        if (types != null)
        {
            for (int i = 0; i < types.Length; i++)
            {
                if (types[i].TournamentBuyIn + types[i].TournamentFee <= Account.instance.Info.RealAmount)
                    start = i;
            }
        }
        result.Select(start, true);
        return result;
    }

    public int CurrentCategory
    {
        get
        {
            if (Draggable.IsNULL())
                return -1;
            EntryView closest = Draggable.GetClosestChild() as EntryView;
            return closest != null ? closest.CategoryID : -1;
        }
    }

    public void Select(int _Category, bool _Instant)
    {
        foreach (UINode child in Draggable.Movable.GetChilds())
        {
            EntryView entry = child as EntryView;
            if (entry != null && entry.CategoryID == _Category)
            {
                Draggable.Recenter(entry, _Instant);
                break;
            }
        }
        if (m_SitnGo.IsNotNULL())
            m_SitnGo.UpdateContent(_Category);
    }

    protected override void CreateLabels()
    {
        SitNGoTournamentDeskType[] types = Account.instance.SitNGoTournamentDeskTypes;
        if (types == null)
            return;
        for (int i = 0; i < types.Length; i++)
        {
            // Entries sit side by side along the strip, the first one on its centre.
            Rect strip = Draggable.RectInLCS;
            EntryView.Create(Draggable.Movable, new Rect(strip.center.x - UIBuyinView.Width * 0.5f + i * UIBuyinView.Width, strip.center.y - UIBuyinView.Height * 0.5f, UIBuyinView.Width, UIBuyinView.Height), this, i, types[i]);
        }
    }

    protected override void OnMoveFinished(bool _Instant)
    {
        base.OnMoveFinished(_Instant);

        int category = CurrentCategory;
        if (category >= 0 && m_SitnGo.IsNotNULL())
            m_SitnGo.UpdateContent(category);
    }

    /// <summary>
    /// One wheel entry: the stake's buy-in, greyed out while the player cannot pay buy-in + fee.
    /// </summary>
    private class EntryView : UIBuyinView
    {
        private int m_Category;
        private SitNGoTournamentDeskType m_Type;

        public static EntryView Create(UINode _Group, Rect _Rect, UIBuyInWheel _Wheel, int _Category, SitNGoTournamentDeskType _Type)
        {
            EntryView result = UITools.CreateObject<EntryView>(_Group, "buyin_" + _Category);
            result.m_Category = _Category;
            result.m_Type = _Type;
            result.Create(_Rect, _Wheel);
            return result;
        }

        public override string CategoryName
        {
            get { return Utility.ToDisplayCurrencyString(m_Type.TournamentBuyIn, true, false, false, true); }
        }

        public override int CategoryID
        {
            get { return m_Category; }
        }

        protected override bool CategoryAvailable
        {
            get { return m_Type.TournamentBuyIn + m_Type.TournamentFee <= Account.instance.Info.RealAmount; }
        }
    }
}

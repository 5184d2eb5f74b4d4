// The game's daily-bonus marathon offer: whether the lobby should open the marathon dialog by itself.
public class MarathonDailyBonus
{
    private bool m_Offered = false;

    // After each login: the bonus may be offered again.
    public void Init()
    {
        m_Offered = false;
    }

    // True once per login while today's bonus is there to claim; asking counts as offering it.
    public bool CanShow
    {
        get
        {
            if (m_Offered || RemoteConfig.DailyBonusUnavailable || Account.instance == null)
                return false;
            DailyBonusInfo t_Info = Account.instance.DailyBonusInfo;
            if (t_Info == null || t_Info.Claimed)
                return false;
            m_Offered = true;
            return true;
        }
    }
}

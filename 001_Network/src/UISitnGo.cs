/*
 * Builds the sit-and-go tournament panel: a caption, a fee text, a cost label, three prize labels,
 * a buy-in wheel and a play button. The wheel receives this panel, and UpdateContent fills the
 * labels and records which category the play button buys into.
 */
using System;
using UnityEngine;

public class UISitnGo : UINode
{
    /// <summary>
    /// Holds the index of the selected desk type. It starts at 0 and changes only through
    /// UpdateContent with an in-range index.
    /// </summary>
    int m_Category;
    /// <summary>
    /// These value labels and the buy-in label start empty and show nothing until UpdateContent is
    /// called.
    /// </summary>
    UIText m_FirstPlaceLabel;
    UIText m_SecondPlaceLabel;
    UIText m_ThirdPlaceLabel;
    UILabel m_BuyInLabel;


    public UISitnGo()
    {

    }

    public static UISitnGo Create(UINode _Group, UnityEngine.Rect _Rect, System.Action _Close)
    {
        UISitnGo _Node = UITools.CreateObject<UISitnGo>(_Group, "sitnGo_content");

        _Node.Create(_Rect, _Close);

        return _Node;
    }

    /// <summary>
    /// The base Create must run first because the caption and fee widths are read from RectInLCS.
    /// </summary>
    public void Create(UnityEngine.Rect _Rect, System.Action _Close)
    {
        base.Create(_Rect);

        UnityEngine.Rect captionRect = new UnityEngine.Rect(0, 0, RectInLCS.width, 45);
        UnityEngine.Rect feeLabelRect = new UnityEngine.Rect(0, 0, RectInLCS.width, 95);
        UnityEngine.Rect buyInValueRect = new UnityEngine.Rect(75, 95, 600, 80);
        UnityEngine.Rect wheelGroupRect = new UnityEngine.Rect(75, 190, 600, 160);
        UnityEngine.Rect playButtonRect = new UnityEngine.Rect(238, 374, 278, 55);


        UIText.Create(this, "caption", captionRect, Language.Get("TOURNAMENTS_SITNGO_CAPTION"), UIRender.GetStyle("sitngo_caption"));
        UIText.Create(this, "feeLabel", feeLabelRect, Language.Get("TOURNAMENTS_SITNGO_FEE"), UIRender.GetStyle("sitngo_fee"));

        m_BuyInLabel = UILabel.Create(this, "buyinValue", buyInValueRect, string.Empty, UIRender.GetStyle("buyin_value"));

        UINode wheelGroup = UINode.Create(this, "wheelGroup", wheelGroupRect);

        // The inner tile is shrunk by 5 through ContractRect, so the frame image drawn over the
        // full group rectangle surrounds it.
        UIImage.Create(wheelGroup, "inner_frame_background", Utility.ContractRect(wheelGroup.RectInLCS, 5), UIRender.GetStyle("menu_inner_tile"));
        UIImage.Create(wheelGroup, "buyinValue", wheelGroup.RectInLCS, UIRender.GetStyle("frame_holder"));

        UnityEngine.Rect firstPlaceLabelRect = new UnityEngine.Rect(65, 15, 115, 35);
        UnityEngine.Rect secondPlaceLabelRect = new UnityEngine.Rect(245, 15, 115, 35);
        UnityEngine.Rect thirdPlaceLabelRect = new UnityEngine.Rect(425, 15, 115, 35);

        UnityEngine.Rect firstPlaceDescRect = new UnityEngine.Rect(65, 50, 115, 30);
        UnityEngine.Rect secondPlaceDescRect = new UnityEngine.Rect(245, 50, 115, 30);
        UnityEngine.Rect thirdPlaceDescRect = new UnityEngine.Rect(425, 50, 115, 30);

        // The wheel takes the bottom 80 units of the 160-tall group, starting at y 80 and below
        // the place labels, which end at y 80.
        UnityEngine.Rect wheelRect = new UnityEngine.Rect(0, wheelGroup.RectInLCS.height - 80, wheelGroup.RectInLCS.width, 80);

        m_FirstPlaceLabel = UIText.Create(wheelGroup, "placeValueLabel", firstPlaceLabelRect, string.Empty, UIRender.GetStyle("sitngo_places_value_label"));
        m_SecondPlaceLabel = UIText.Create(wheelGroup, "placeValueLabel", secondPlaceLabelRect, string.Empty, UIRender.GetStyle("sitngo_places_value_label"));
        m_ThirdPlaceLabel = UIText.Create(wheelGroup, "placeValueLabel", thirdPlaceLabelRect, string.Empty, UIRender.GetStyle("sitngo_places_value_label"));

        UIText.Create(wheelGroup, "placeLabel", firstPlaceDescRect, Language.Get("TOURNAMENTS_SITNGO_FIRST_PLACE"), UIRender.GetStyle("sitngo_places_label"));
        UIText.Create(wheelGroup, "placeLabel", secondPlaceDescRect, Language.Get("TOURNAMENTS_SITNGO_SECOND_PLACE"), UIRender.GetStyle("sitngo_places_label"));
        UIText.Create(wheelGroup, "placeLabel", thirdPlaceDescRect, Language.Get("TOURNAMENTS_SITNGO_THIRD_PLACE"), UIRender.GetStyle("sitngo_places_label"));

        // The wheel is given this panel as its third argument.
        UIBuyInWheelTournaments wheel = UIBuyInWheelTournaments.Create(wheelGroup, wheelRect, this);


        UIButton buttonNode = UIButton.Create(this, "playButton", playButtonRect, true, true, false, string.Empty, _Node =>
        {
            UIText.Create(_Node, "label", _Node.RectInLCS, Language.Get("TOURNAMENTS_SITNGO_PLAY"), UIRender.GetStyle("play_sitngo_button_label"));

        }, UIRender.GetStyle("play_sitngo_button"), () =>
        {
            SitNGoTournamentDeskType[] deskTypes = Account.instance.SitNGoTournamentDeskTypes;

            // The total cost is the buy-in plus the fee; for example, a buy-in of 1000 and a fee
            // of 100 are checked against 1100 chips.
            long buyIn = deskTypes[m_Category].TournamentBuyIn;
            long totalPrice = deskTypes[m_Category].TournamentFee + buyIn;

            // If IsEnoughChips returns true, the tournament starts at once and the dialog closes.
            // Otherwise the callback closes the dialog only when it receives true, and the titles
            // and messages passed here are used for the not-enough-chips case.
            bool status = GameManager.instance.IsEnoughChips(totalPrice, (_Value) =>
            {
                if (_Value && _Close != null)
                {
                    _Close();
                }

            }, "NOT_ENOUGH_CHIPS_TITLE", "NOT_ENOUGH_CHIPS_MESSAGE", null);

            if (status)
            {
                // Only the buy-in, not the total with the fee, is passed to the table loader.
                PokerTableLoader.PlaySitnGoTournament(buyIn);

                if (_Close != null)
                {
                    _Close();
                }
            }
        });
    }


    /// <summary>
    /// An out-of-range category is ignored, so the labels and m_Category keep their previous
    /// values. A valid one fills the three prize labels and shows the cost as "buy-in + fee", for
    /// example "1000 + 100" before currency formatting.
    /// </summary>
    public void UpdateContent(int _Category)
    {
        SitNGoTournamentDeskType[] types = Account.instance.SitNGoTournamentDeskTypes;

        if (_Category >= 0 && _Category < types.Length)
        {
            SitNGoTournamentDeskType type = types[_Category];

            m_FirstPlaceLabel.Text = Utility.ToDisplayCurrencyString(type.FirstPlaceAward, true, false, false, true);
            m_SecondPlaceLabel.Text = Utility.ToDisplayCurrencyString(type.SecondPlaceAward, true, false, false, true);
            m_ThirdPlaceLabel.Text = Utility.ToDisplayCurrencyString(type.ThirdPlaceAward, true, false, false, true);

            string tournamentCost = string.Format("{0} + {1}", Utility.ToDisplayCurrencyString(type.TournamentBuyIn, true, false, false, true),
                                                               Utility.ToDisplayCurrencyString(type.TournamentFee, true, false, false, true));

            m_BuyInLabel.Text = tournamentCost;

            m_Category = _Category;
        }
    }
}

/*
 * Builds the shootout tournament panel from the account's shootout desk types and the player's
 * shootout level. A factory creates the node, then the instance Create lays out a caption, a
 * description with a gold award, a five-row prize table with three desk columns, separators, three
 * round buttons and a text line under each button. The desk data is read from Account.instance at
 * build time, and nothing refreshes it later, so the panel shows the values present when it is
 * created. At least three desk types must exist, because indexes 0, 1 and 2 are read directly.
 */
using System;
using UnityEngine;

public class UIShootout : UINode
{
    public UIShootout()
    {
    }

    /// <summary>
    /// Creates the node under _Group and builds its children at once; _Close is handed down to the
    /// round buttons so that they can close the hosting dialog.
    /// </summary>
    public static UIShootout Create(UINode _Group, UnityEngine.Rect _Rect, System.Action _Close)
    {
        UIShootout _Node = UITools.CreateObject<UIShootout>(_Group, "shootOut_content");

        _Node.Create(_Rect, _Close);

        return _Node;
    }

    /// <summary>
    /// The base Create must run first so that RectInLCS is set, because the caption width and every
    /// child layout below are based on it.
    /// </summary>
    public void Create(UnityEngine.Rect _Rect, System.Action _Close)
    {
        base.Create(_Rect);

        UnityEngine.Rect captionRect = new UnityEngine.Rect(0, 0, RectInLCS.width, 40);

        // The frame group is fixed at 820 by 490, so the rectangles inside it use absolute
        // coordinates and do not scale with _Rect.
        UnityEngine.Rect frameGroupRect = new UnityEngine.Rect(20, 50, 820, 490);

        UIText.Create(this, "shootout_caption", captionRect, Language.Get("TOURNAMENTS_SHOOT_CAPTION"), UIRender.GetStyle("shootout_caption"));

        UINode frameGroup = UINode.Create(this, "frameGroup", frameGroupRect);

        UIImage.Create(frameGroup, "inner_frame", frameGroup.RectInLCS, UIRender.GetStyle("frame_holder"));


        UnityEngine.Rect descriptionRect = new UnityEngine.Rect(45, 15, 730, 90);
        // The award in the description comes from the last desk type in the array, not the first,
        // and is formatted with the standard "C" currency specifier using the project's currency
        // format info.
        float goldAward = Account.instance.ShootoutTournamentDeskTypes[Account.instance.ShootoutTournamentDeskTypes.Length - 1].FirstPlaceAward;

        UIText.Create(frameGroup, "shootout_description", descriptionRect, Utility.StringFormat(Language.Get("TOURNAMENTS_SHOOT_DESCRIPTION"), goldAward.ToString("C", Utility.CurrencyFormatInfo)), UIRender.GetStyle("shootout_text"));


        // Each of the five rows is one finishing place, 37 units tall, starting at y 137; for
        // example, row 4 sits at 137 + 148 = 285 and ends at 322.
        for (int i = 0; i < 5; i++)
        {
            UnityEngine.Rect placeGroupRect = new UnityEngine.Rect(10, 137 + 37 * i, 799, 37);

            UINode placeGroup = UINode.Create(frameGroup, "placeGroup", placeGroupRect);

            // Each row has a 60-wide place label followed by three 247-wide columns at x 60, 307
            // and 554, one column per desk type from 0 to 2.
            UnityEngine.Rect labelRect = new UnityEngine.Rect(0, 0, 60, placeGroup.RectInLCS.height);
            UnityEngine.Rect firstLabelRect = new UnityEngine.Rect(60, 0, 247, placeGroup.RectInLCS.height);
            UnityEngine.Rect secondLabelRect = new UnityEngine.Rect(60 + 247, 0, 247, placeGroup.RectInLCS.height);
            UnityEngine.Rect thirdLabelRect = new UnityEngine.Rect(60 + 247 * 2, 0, 247, placeGroup.RectInLCS.height);

            // Only rows 0, 2 and 4 get a background tile, which gives the table alternating
            // stripes.
            if (i % 2 == 0)
            {
                UIImage.Create(placeGroup, "place_bg", placeGroup.RectInLCS, UIRender.GetStyle("menu_inner_tile"));
            }

            // The place label key is built from the row number plus one, so the keys run from
            // TOURNAMENTS_SHOOT_1 to TOURNAMENTS_SHOOT_5.
            UIText.Create(placeGroup, "label", labelRect, Language.Get(String.Format("TOURNAMENTS_SHOOT_{0}", i + 1)), UIRender.GetStyle("shootout_place_text"));

            ShootoutTournamentDeskType[] deskTypes = Account.instance.ShootoutTournamentDeskTypes;

            // The row index chooses which award text to show: row 0 shows the first-place texts
            // and row 4 shows the fifth-place texts, each read across desk types 0, 1 and 2.
            switch (i)
            {
                case 0:
                    UIText.Create(placeGroup, "label", firstLabelRect, deskTypes[0].FirstPlaceAwardText, UIRender.GetStyle("shootout_text"));
                    UIText.Create(placeGroup, "label", secondLabelRect, deskTypes[1].FirstPlaceAwardText, UIRender.GetStyle("shootout_text"));
                    UIText.Create(placeGroup, "label", thirdLabelRect, deskTypes[2].FirstPlaceAwardText, UIRender.GetStyle("shootout_text"));
                    break;
                case 1:
                    UIText.Create(placeGroup, "label", firstLabelRect, deskTypes[0].SecondPlaceAwardText, UIRender.GetStyle("shootout_text"));
                    UIText.Create(placeGroup, "label", secondLabelRect, deskTypes[1].SecondPlaceAwardText, UIRender.GetStyle("shootout_text"));
                    UIText.Create(placeGroup, "label", thirdLabelRect, deskTypes[2].SecondPlaceAwardText, UIRender.GetStyle("shootout_text"));
                    break;
                case 2:
                    UIText.Create(placeGroup, "label", firstLabelRect, deskTypes[0].ThirdPlaceAwardText, UIRender.GetStyle("shootout_text"));
                    UIText.Create(placeGroup, "label", secondLabelRect, deskTypes[1].ThirdPlaceAwardText, UIRender.GetStyle("shootout_text"));
                    UIText.Create(placeGroup, "label", thirdLabelRect, deskTypes[2].ThirdPlaceAwardText, UIRender.GetStyle("shootout_text"));
                    break;
                case 3:
                    UIText.Create(placeGroup, "label", firstLabelRect, deskTypes[0].FourthPlaceAwardText, UIRender.GetStyle("shootout_text"));
                    UIText.Create(placeGroup, "label", secondLabelRect, deskTypes[1].FourthPlaceAwardText, UIRender.GetStyle("shootout_text"));
                    UIText.Create(placeGroup, "label", thirdLabelRect, deskTypes[2].FourthPlaceAwardText, UIRender.GetStyle("shootout_text"));
                    break;
                case 4:
                    UIText.Create(placeGroup, "label", firstLabelRect, deskTypes[0].FifthPlaceAwardText, UIRender.GetStyle("shootout_text"));
                    UIText.Create(placeGroup, "label", secondLabelRect, deskTypes[1].FifthPlaceAwardText, UIRender.GetStyle("shootout_text"));
                    UIText.Create(placeGroup, "label", thirdLabelRect, deskTypes[2].FifthPlaceAwardText, UIRender.GetStyle("shootout_text"));
                    break;
            }
        }



        // The vertical separators are offset by 247, matching the column width, and run 340 units
        // down from y 140. They therefore cover both the prize rows and the button area below
        // them.
        UnityEngine.Rect firstSeparatorRect = new UnityEngine.Rect(75, 140, 4, 340);
        UnityEngine.Rect secondSeparatorRect = new UnityEngine.Rect(75 + 247, 140, 4, 340);
        UnityEngine.Rect thirdSeparatorRect = new UnityEngine.Rect(75 + 247 * 2, 140, 4, 340);

        UIImage firstSeparator = UIImage.Create(frameGroup, "separator", firstSeparatorRect, UIRender.GetStyle("game_menu_separator_v"));
        UIImage secondSeparator = UIImage.Create(frameGroup, "separator", secondSeparatorRect, UIRender.GetStyle("game_menu_separator_v"));
        UIImage thirdSeparator = UIImage.Create(frameGroup, "separator", thirdSeparatorRect, UIRender.GetStyle("game_menu_separator_v"));

        firstSeparator.SetAlpha(0.5f);
        secondSeparator.SetAlpha(0.5f);
        thirdSeparator.SetAlpha(0.5f);

        PokerPlayerInfo info = (PokerPlayerInfo)Account.instance.Info;

        ShootoutTournamentDeskType[] desks = Account.instance.ShootoutTournamentDeskTypes;

        // The three buttons and the labels under them share the x positions 90, 337 and 585, so
        // each label sits directly under its button.
        UnityEngine.Rect firstButtonRect = new UnityEngine.Rect(90, 360, 220, 55);
        UnityEngine.Rect secondButtonRect = new UnityEngine.Rect(335 + 2, 360, 220, 55);
        UnityEngine.Rect thirdButtonRect = new UnityEngine.Rect(585, 360, 220, 55);


        UIStyle buttonStyle = UIRender.GetStyle("play_sitngo_button");

        // Each round button passes its round number to PlayShootoutTournament, together with a
        // callback that makes the same call with only the round number, and the dialog's close
        // action.
        UIButton firstButton = UIButton.Create(frameGroup, "playButton", firstButtonRect, true, true, false, string.Empty, _Node =>
        {
            UIText.Create(_Node, "label", _Node.RectInLCS, Language.Get("TOURNAMENTS_SHOOT_ROUND_1"), UIRender.GetStyle("play_sitngo_button_label"));

        }, buttonStyle, () =>
        {
            PokerTableLoader.PlayShootoutTournament(1, () =>
            {
                PokerTableLoader.PlayShootoutTournament(1);

            }, _Close);
        });

        UIButton secondButton = UIButton.Create(frameGroup, "playButton", secondButtonRect, true, true, false, string.Empty, _Node =>
        {
            UIText.Create(_Node, "label", _Node.RectInLCS, Language.Get("TOURNAMENTS_SHOOT_ROUND_2"), UIRender.GetStyle("play_sitngo_button_label"));

        }, buttonStyle, () =>
        {
            PokerTableLoader.PlayShootoutTournament(2, () =>
            {
                PokerTableLoader.PlayShootoutTournament(2);

            }, _Close);
        });

        UIButton thirdButton = UIButton.Create(frameGroup, "playButton", thirdButtonRect, true, true, false, string.Empty, _Node =>
        {
            UIText.Create(_Node, "label", _Node.RectInLCS, Language.Get("TOURNAMENTS_SHOOT_ROUND_3"), UIRender.GetStyle("play_sitngo_button_label"));

        }, buttonStyle, () =>
        {
            PokerTableLoader.PlayShootoutTournament(3, () =>
            {
                PokerTableLoader.PlayShootoutTournament(3);

            }, _Close);
        });


        // The round 1 text shows desk 0's buy-in as a display currency string, while rounds 2 and
        // 3 insert the GoldByuin value of desks 1 and 2 unformatted.
        string firstButtonLabelText = Utility.StringFormat(Language.Get("TOURNAMENTS_SHOOT_ROUND_1_DESC"),
                                                           Utility.ToDisplayCurrencyString(Account.instance.ShootoutTournamentDeskTypes[0].TournamentBuyIn, true, false, false, true));

        string secondButtonLabelText = Utility.StringFormat(Language.Get("TOURNAMENTS_SHOOT_ROUND_2_DESC"),
                                                            desks[1].GoldByuin);

        string thirdButtonLabelText = Utility.StringFormat(Language.Get("TOURNAMENTS_SHOOT_ROUND_3_DESC"),
                                                           desks[2].GoldByuin);


        UIStyle firstButtonLabelStyle = UIRender.GetStyle("shootout_text");
        UIStyle secondButtonLabelStyle = UIRender.GetStyle("shootout_text");
        UIStyle thirdButtonLabelStyle = UIRender.GetStyle("shootout_text");

        // The thresholds are cumulative. At level 4, round 1 is disabled and marked as passed in
        // green, and the round 2 text is cleared. At level 5, the next block also disables round 2
        // and marks it passed, replacing the cleared text, and then clears round 3's text. At
        // level 3 or below, all three buttons stay enabled and keep their descriptions.
        if (info.ShootOutLevel > 3)
        {
            firstButton.SetState(false);
            firstButtonLabelText = Language.Get("TOURNAMENTS_SHOOT_PASSED");

            firstButtonLabelStyle = UIRender.GetStyle("shootout_text_green");
            secondButtonLabelText = string.Empty;
        }

        if (info.ShootOutLevel > 4)
        {
            secondButton.SetState(false);
            secondButtonLabelText = Language.Get("TOURNAMENTS_SHOOT_PASSED");

            secondButtonLabelStyle = UIRender.GetStyle("shootout_text_green");
            thirdButtonLabelText = string.Empty;
        }


        UnityEngine.Rect firstButtonLable = new UnityEngine.Rect(90, 425, 220, 60);
        UnityEngine.Rect secondButtonLable = new UnityEngine.Rect(335 + 2, 425, 220, 60);
        UnityEngine.Rect thirdButtonLable = new UnityEngine.Rect(585, 425, 220, 60);


        // These labels are created after the level checks, so they show the final text and style
        // chosen above.
        UIText.Create(frameGroup, "label", firstButtonLable, firstButtonLabelText, firstButtonLabelStyle);
        UIText.Create(frameGroup, "label", secondButtonLable, secondButtonLabelText, secondButtonLabelStyle);
        UIText.Create(frameGroup, "label", thirdButtonLable, thirdButtonLabelText, thirdButtonLabelStyle);
    }
}

/*
 * Builds a pair of large buttons, one for sit-and-go and one for shootout, and can optionally add
 * a description panel under each. _OnlyButtons switches between a fixed layout with descriptions
 * and a layout that centres the buttons in the node. Each button first calls _Close when it is
 * set, then opens the next screen.
 */
using System;
using UnityEngine;

public class UITournamentButtons : UINode
{
    public UITournamentButtons()
    {
    }

    public static UITournamentButtons Create(UINode _Group, UnityEngine.Rect _Rect, System.Action _Close, bool _OnlyButtons)
    {
        UITournamentButtons node = UITools.CreateObject<UITournamentButtons>(_Group, "tournamentButtons");

        node.Create(_Rect, _Close, _OnlyButtons);

        return node;
    }

    void Create(UnityEngine.Rect _Rect, System.Action _Close, bool _OnlyButtons)
    {
        base.Create(_Rect);

        UISize buttonSize = new UISize(348, 296);

        // Without descriptions, each button is 45 from the centre and the top is at y 150. With
        // buttons only, the offset is a sixth of the spare width and the buttons are centred
        // vertically. For example, a width of 1000 gives (1000 - 696) * 0.5 / 3 ≈ 50.7.
        float offset = !_OnlyButtons ? 45 : (RectInLCS.width - 2 * (buttonSize.width)) * 0.5f / 3;
        float buttonPosY = !_OnlyButtons ? 150 : (RectInLCS.height - buttonSize.height) * 0.5f;

        // The sit button sits to the left of the centre and the shootout button to the right,
        // leaving a gap of twice the offset between them.
        UnityEngine.Rect sitButtonRect = new UnityEngine.Rect(RectInLCS.center.x - offset - buttonSize.width, buttonPosY, buttonSize.width, buttonSize.height);
        UnityEngine.Rect shootoutButtonRect = new UnityEngine.Rect(RectInLCS.center.x + offset, buttonPosY, buttonSize.width, buttonSize.height);


        UIButton sitButton = UIButton.Create(this, "tournaments_sit_button", sitButtonRect, true, true, false, string.Empty, _Parent =>
        {
            UIImage.Create(_Parent, "icon", _Parent.RectInLCS, UIRender.GetStyle("sit_image"));
            UIText.Create(_Parent, "label", _Parent.RectInLCS, Language.Get("TOURNAMENTS_SITNGO_BUTTON"), UIRender.GetStyle("big_buttons_label"));

        }, UIRender.GetStyle("tournaments_sit_button"), delegate
        {
            if (_Close != null)
            {
                _Close();
            }

            UIDialogSitnGo.Instantiate();
        });


        UIButton shootoutButton = UIButton.Create(this, "tournaments_shootout_button", shootoutButtonRect, true, true, false, string.Empty, _Parent =>
        {
            UIImage.Create(_Parent, "icon", _Parent.RectInLCS, UIRender.GetStyle("shootout_image"));
            UIText.Create(_Parent, "label", _Parent.RectInLCS, Language.Get("TOURNAMENTS_SHOOTOUT_BUTTON"), UIRender.GetStyle("big_buttons_label"));

        }, UIRender.GetStyle("tournaments_shootout_button"), delegate
        {
            if (_Close != null)
            {
                _Close();
            }

            // The shootout dialog opens only when EnableMultiview is set; otherwise the multiview
            // tutorial is created instead.
            if (Account.instance.EnableMultiview)
            {
                UIDialogShootout.Instantiate();
            }
            else
            {
                UIMultiviewTutorial.Create();
            }
        });

        if (_OnlyButtons == false)
        {

            // Each panel is 4 units wider than a button and uses the fixed 45 gap from the centre,
            // matching the button offset in this layout.
            UISize panelSize = new UISize(buttonSize.width + 4, 140);

            UnityEngine.Rect sitDescriptionRect = new UnityEngine.Rect(RectInLCS.center.x - 45 - panelSize.width, 480, panelSize.width, panelSize.height);
            UnityEngine.Rect shootoutDescriptionRect = new UnityEngine.Rect(RectInLCS.center.x + 45, 480, panelSize.width, panelSize.height);

            UIImage sitHolder = UIImage.Create(this, "leftHolder", sitDescriptionRect, UIRender.GetStyle("tournaments_panel"));
            UIImage shootoutHolder = UIImage.Create(this, "rightHolder", shootoutDescriptionRect, UIRender.GetStyle("tournaments_panel"));

            UIText.Create(sitHolder, "leftHolderLabel", sitHolder.RectInLCS, Language.Get("TOURNAMENTS_SITNGO_DESCRIPTION"), UIRender.GetStyle("tournaments_panel_label"));
            UIText.Create(shootoutHolder, "rightHolderLabel", shootoutHolder.RectInLCS, Language.Get("TOURNAMENTS_SHOOTOUT_DESCRIPTION"), UIRender.GetStyle("tournaments_panel_label"));
        }
    }
}

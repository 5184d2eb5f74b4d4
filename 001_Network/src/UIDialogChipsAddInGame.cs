/*
 * Shows the in-game add-chips dialog for a table, or a not-enough-chips message when the player
 * cannot cover the table's minimum buy-in. The slider runs from the minimum buy-in to the smaller
 * of the account's real balance and the table's maximum. The resolvers re-read both values each
 * time they are called, so the limit follows balance changes while the dialog is open. Confirming
 * closes the dialog and, for poker only, sends the amount to the server; going over the maximum
 * closes it and opens the chip store.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIDialogChipsAddInGame
{
    public static string ID { get { return "UIDialogChipsAddInGame"; } }
    public static void Instantiate(Table _Table)
    {
        Int64 min = (Int64)_Table.Session.Table.Buyin.MinBuyin;
        // The cast to Int64 drops any fraction of the balance or maximum, e.g. 1234.7 becomes
        // 1234.
        Int64 MaxValue = (Int64)Math.Min(Account.instance.Info.RealAmount, _Table.Session.Table.Buyin.MaxBuyin);

        Func<Double> MaxValueResolver = () => (Int64)Math.Min(Account.instance.Info.RealAmount, _Table.Session.Table.Buyin.MaxBuyin);

        // With no previous buy-in the slider starts halfway, e.g. min 100 and max 500 give 300;
        // otherwise it starts at the previous buy-in, capped at the current max.
        Double defaultValue = _Table.Session.Table.YourBuyIn == 0 ? (min + MaxValue) * 0.5 : Math.Min(_Table.Session.Table.YourBuyIn, MaxValue);

        UIDialogModal Dialog = null;

        Action Close = () =>
        {
            if (Dialog.IsNotNULL())
            {
                Dialog.Remove();
            }
        };

        Func<Double> MaxOverResolver = () => (Int64)Math.Min(Account.instance.Info.RealAmount, _Table.Session.Table.Buyin.MaxBuyin);

        // Equal values still open the dialog, so the player can pick exactly the minimum.
        if (MaxValue >= min)
        {
            Dialog = UIDialogModal.Instantiate(ID, _Table, delegate(Rect _DialogRect)
                {
                    return UIWindowFrame.Create(null, "window_chips", _DialogRect, delegate(UINode _Frame, Rect _FrameRect)
                        {
                            UIChips Content = UIChips.Create(_Frame, "frame_chips", _FrameRect, Language.Get("DIALOG_CHIPS_ADDINGAME_TITLE"), (Double)min, MaxValueResolver, defaultValue, Language.Get("DIALOG_CHIPS_ADDINGAME_BUTTON"), Language.Get("DIALOG_CHIPS_BUY_CHIPS"), _OverMaxAllowed: false, _MaxOver: MaxOverResolver, _ShowRealTransfValueAfterValue: MaxOverResolver);

                            Content.ChipsAction = delegate(Double _Amount)
                                {
                                    Close();
                                    // Only poker sends a packet; roulette and blackjack send
                                    // nothing, yet the info dialog below is still shown for them.
                                    switch (_Table.Session.Table.GameID)
                                    {
                                        case GameID.POKER:
                                            // The packet's error callback shows the server's error
                                            // text in a dialog.
                                            GameClient.instance.Send(new Network.Packets.SetPokerMoney(_Table.Session.Table.ID, (Int64)_Amount, null,
                                                _Error => UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"), _Error), null));
                                            break;
                                        case GameID.ROULETTE:
                                            break;
                                        case GameID.BLACKJACK:
                                            break;
                                    }

                                    UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("GENERAL_INFO"), Language.Get("DIALOG_CHIPS_ADDINGAME_INFO"), true, UIDialog.BehaviourType.HideIfHidden, true);
                                };

                            Content.ChipsOverMax = delegate
                                {
                                    Close();

                                    StatisticManager.LogUIButtonClick("buyin_store_button");

                                    StoreItem.Select selector = delegate(List<StoreItem> _Items)
                                        {
                                            // Shortfall between the value chosen on the slider and
                                            // the current balance.
                                            Double difference = Content.ValueGUI - Account.instance.Info.RealAmount;

                                            // Returns the first listed item that covers the
                                            // shortfall, so the store's ordering decides which one
                                            // is chosen; null when no item is big enough.
                                            foreach (StoreItem item in _Items)
                                            {
                                                if (item.Amount >= difference)
                                                {
                                                    return item;
                                                }
                                            }

                                            return null;
                                        };

                                    MenuStore.Instantiate(UIStore.PageType.Chips, selector, null, false);
                                };

                            return Content.Rect;
                        }, Close);
                },
              true,
              null,
              UIDialog.BehaviourType.HideIfHidden);
        } else
        {
            // Reached when the capped maximum is below the minimum buy-in, e.g. a balance of 50 at
            // a table whose minimum is 100.
            GameManager.instance.IsEnoughChips(min,
              null,
              "NOT_ENOUGH_CHIPS_TITLE_FOR_PLAY",
              "NOT_ENOUGH_CHIPS_MESSAGE");
        }
    }
}

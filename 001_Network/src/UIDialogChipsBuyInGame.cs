/*
 * Runs the buy-in step for a table and reports back through callbacks: _Success receives the
 * chosen amount and _Close hears of cancelling. When the capped maximum exceeds the minimum, a
 * slider dialog is shown. When the two are equal, that single amount goes straight to _Success
 * with no dialog. When the maximum is lower, a not-enough-chips message is shown and gets Close as
 * its callback. The range, default and store shortcut follow the same rules as the in-game
 * add-chips dialog, but nothing is sent to the server here.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIDialogChipsBuyInGame
{
    public static string ID { get { return "UIDialogChipsBuyInGame"; } }
    public static void Instantiate(TableInfo _Table, UINodeObserver _Holder, Action<Int64> _Success, Action _Close)
    {
        Int64 min = (Int64)_Table.Buyin.MinBuyin;
        Int64 MaxValue = (Int64)Math.Min(Account.instance.Info.RealAmount, _Table.Buyin.MaxBuyin);

        Func<Double> MaxResoulver = () => (Int64)Math.Min(Account.instance.Info.RealAmount, _Table.Buyin.MaxBuyin);

        Int64 maxValue = (Int64)Math.Min(Account.instance.Info.RealAmount, _Table.Buyin.MaxBuyin);

        MaxValue = (Int64)Math.Min(Account.instance.Info.RealAmount, _Table.Buyin.MaxBuyin);

        // With no previous buy-in the slider starts at the midpoint, e.g. min 200 and max 1000
        // give 600; otherwise it starts at the previous buy-in, capped at the max.
        Double defaultValue = _Table.YourBuyIn == 0 ? (min + maxValue) * 0.5 : Math.Min(_Table.YourBuyIn, maxValue);

        UIDialogModal Dialog = null;

        // Used by the frame's close button, the store shortcut and the not-enough path; it calls
        // _Close before removing the dialog, so the caller hears of each of these exits.
        Action Close = () =>
        {
            if (_Close.IsNotNULL())
            {
                _Close();
            }

            if (Dialog.IsNotNULL())
            {
                Dialog.Remove();
            }
        };

        Func<Double> MaxOverResolver = () => (Int64)Math.Min(Account.instance.Info.RealAmount, _Table.Buyin.MaxBuyin);

        // Strictly greater: a range holding a single value is handled by the branch below without
        // asking the player.
        if (MaxValue > min)
        {
            Dialog = UIDialogModal.Instantiate(ID, _Holder, delegate(Rect _DialogRect)
                {
                    return UIWindowFrame.Create(null, "window_chips", _DialogRect, delegate(UINode _Frame, Rect _FrameRect)
                        {
                            UIChips Content = UIChips.Create(_Frame, "frame_chips", _FrameRect,
                                                             Language.Get("DIALOG_CHIPS_BUYINGAME_TITLE"),
                                                             min, MaxResoulver, defaultValue,
                                                             Language.Get("DIALOG_CHIPS_BUYINGAME_BUTTON"),
                                                             Language.Get("DIALOG_CHIPS_BUY_CHIPS"),
                                                             _OverMaxAllowed: false,
                                                             _MaxOver: MaxOverResolver,
                                                             _ShowRealTransfValueAfterValue: MaxOverResolver);

                            // Removes the dialog directly rather than through Close, so a
                            // successful buy-in fires _Success but not _Close; the fractional part
                            // of the amount is dropped.
                            Content.ChipsAction = delegate (Double _Amount)
                                {
                                    if (Dialog.IsNotNULL())
                                    {
                                        Dialog.Remove();
                                    }

                                    if (_Success.IsNotNULL())
                                    {
                                        _Success((Int64)_Amount);
                                    }
                                };

                            Content.ChipsOverMax = delegate
                                {
                                    Close();

                                    StatisticManager.LogUIButtonClick("buyin_store_button");

                                    StoreItem.Select selector = delegate (List<StoreItem> _Items)
                                        {
                                            // Shortfall between the slider value and the current
                                            // balance; the first store item covering it is
                                            // returned, or null if none does.
                                            Double difference = Content.ValueGUI - Account.instance.Info.RealAmount;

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
                        },
                        Close);
                },
                true,
                null,
                UIDialog.BehaviourType.HideIfHidden);
        }
        else if (min == MaxValue)
        {
            if (_Success.IsNotNULL())
                _Success(MaxValue);
        }
        else
        {
            // Close is handed to the check as its callback; no dialog was created on this path, so
            // only _Close does anything when it runs.
            GameManager.instance.IsEnoughChips(min,
                null,
                "NOT_ENOUGH_CHIPS_TITLE_FOR_PLAY",
                "NOT_ENOUGH_CHIPS_MESSAGE",
                Close);
        }
    }

    /// <summary>
    /// Appends a text line below the group's current content. Its height is the style's height for
    /// the group width minus horizontal padding, plus vertical padding. The text is placed at the
    /// group's yMax, and the group's rect then grows by that height, so successive calls stack
    /// downward.
    /// </summary>
    static void CreateText(UINode _Group, String _Title, UIStyle _Style)
    {
        Single height = _Style.CalcHeight(_Title, _Group.RectInLCS.width - _Style.Padding.horizontal) + _Style.Padding.vertical;

        Rect rect = new Rect(0.0f, _Group.RectInLCS.yMax, _Group.RectInLCS.width, height);

        UIText.Create(_Group, "text", rect, _Title, _Style);

        Rect groupRect = _Group.RectInLCS;
        groupRect.yMax += height;
        _Group.RectInLCS = groupRect;
    }
}

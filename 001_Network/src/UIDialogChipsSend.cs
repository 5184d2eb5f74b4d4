/*
 * Lets the player send chips to another player. For accounts holding at least MIN_ACCOUNT_MONEY, a
 * spinner shows while the server's transfer limit is fetched. The reply leads to one of three
 * outcomes: a limit-exhausted message, a too-little-available message, or the slider dialog. The
 * slider's maximum is the smaller of the limit and the balance. Confirming sends a Transfer packet
 * and shows a spinner until one of its callbacks hides it. The store shortcut, when enabled, calls
 * close and opens the chip store with this player passed in.
 */
using System;
using UnityEngine;
using Network.Packets;

public class UIDialogChipsSend
{
    /// <summary>
    /// Balance needed before the transfer limit is requested at all.
    /// </summary>
    static readonly Double MIN_ACCOUNT_MONEY = 30000.0;
    /// <summary>
    /// Serves as the slider's minimum transfer amount.
    /// </summary>
    static readonly Double DAILY_LIMIT = 1000.0;

    public static String ID { get { return "UIDialogChipsSend"; } }
    public static void Instantiate(PlayerInfo _Player)
    {
        UIProcessing.Instantiate();

        UIDialogModal dialog = null;

        Action close = () =>
        {
            if (dialog.IsNotNULL())
            {
                dialog.Remove();
            }
        };

        // Shared by the buy button of the limit-exhausted message and by the slider's over-max
        // action; when fired from the message, dialog is still null, so close removes nothing.
        Action sendChipsOverMax = () => 
        {
            close();
            StatisticManager.LogUIButtonClick("send_chips_overmax_store_button");
            PlayerInfo playerInfo = _Player;
            MenuStore.Instantiate(UIStore.PageType.Chips, null, playerInfo, false);
        };

        if ( Account.instance.Info.RealAmount >= MIN_ACCOUNT_MONEY)
        {
            GameClient.instance.Send(new GetTransferLimit((Int64 _Limit) => 
            {
                UIProcessing.DestroyInstance();

                Double min = DAILY_LIMIT;

                Func<Double> MaxResolver = () => Math.Min((Double)_Limit, Account.instance.Info.RealAmount);

                // Worked case: a limit of 5000 and a balance of 40000 give a max of 5000, and the
                // slider starts at (5000 + 1000) / 2 = 3000.
                Double maxValue = MaxResolver();

                // A zero limit is reported as an exceeded daily sending limit; it is checked first
                // so that it gets its own message with OK and buy buttons.
                if (_Limit == 0L)
                {
                    UIDialogText.Instantiate("error_chips",
                        new UISize(740,100), 
                        Language.Get("DIALOG_CHIPS_TRANSFER_TITLE"), 
                        Language.Get("ERROR_EXCEEDED_DAILY_SENDING_LIMIT"),
                        new UIContentButton[2]
                        {
                            new UIContentButton() { Text = Language.Get("GENERAL_OK"), Delegate = close },
                            new UIContentButton() { Text = Language.Get("DIALOG_CHIPS_TRANSFER_BUY"), Delegate = sendChipsOverMax }
                        },
                        false,
                        UIPriority.Dialog,
                        UIDialog.BehaviourType.HideIfHidden,
                        false);
                    StatisticManager.LogErrorMessage("ERROR_EXCEEDED_DAILY_SENDING_LIMIT");
                }
                else if (maxValue < min)
                {
                    // E.g. a balance of 40000 with a limit of 600 gives a max of 600, below the
                    // 1000 minimum, so no slider is shown.
                    UIDialogText.Instantiate("error_chips", 
                        Language.Get("DIALOG_CHIPS_TRANSFER_TITLE"), 
                        Utility.StringFormat(Language.Get("ERROR_AVAILABLE_LESS_THEN_MIN"), maxValue, min),
                        true, UIDialog.BehaviourType.HideIfHidden, false);
                    StatisticManager.LogErrorMessage("ERROR_AVAILABLE_LESS_THEN_MIN");
                }
                else
                {
                    // Buying is offered only when gift purchases are available and remote config
                    // is in send-and-buy mode; otherwise the buy label and the over-max resolver
                    // are passed as null.
                    Boolean canBuyChips = PaymentManager.instance.GiftPurchaseAvaible && RemoteConfig.SendChipsMode == Project.SendChipsMode.SendAndBuy;

                    dialog = UIDialogModal.Instantiate(ID, delegate(Rect _DialogRect)
                    {
                        return UIWindowFrame.Create(null, "window_chips", _DialogRect, delegate(UINode _Frame, Rect _FrameRect)
                        {
                            UIChips Content = UIChips.Create(_Frame, "frame_chips", _FrameRect,
                                             Language.Get("DIALOG_CHIPS_TRANSFER_TITLE"),
                                             min,
                                             MaxResolver,
                                             (maxValue + min) / 2.0,
                                             Language.Get("DIALOG_CHIPS_TRANSFER_BUTTON"),
                                             (canBuyChips ? Language.Get("DIALOG_CHIPS_TRANSFER_BUY") : null),
                                             canBuyChips,
                                             (canBuyChips ? MaxResolver : null),
                                             MaxResolver);

                            Content.ChipsAction = delegate(Double _Amount)
                            {
                                // The spinner stays up until the Transfer packet's success, error
                                // or third callback removes it.
                                UIProcessing.Instantiate(Language.Get("DIALOG_CHIPS_TRANSFERING"));

                                GameClient.instance.Send(new Transfer(_Player.ID, (Int64)_Amount,
                                    delegate()
                                    {
                                        UIProcessing.DestroyInstance();
                                        close();

                                        // Adds the sent amount to the local player info, so values
                                        // shown from it reflect the transfer.
                                        _Player.RealAmount += _Amount;
                                        _Player.Amount += _Amount;
                                    },
                                    delegate (String _Error)
                                    {
                                        UIProcessing.DestroyInstance();

                                        // Shows a fixed error text; the server's error string is
                                        // not displayed.
                                        UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"), Language.Get("ERROR_PACKET_TRANSFER"), true, UIDialog.BehaviourType.HideIfHidden, false);
                                        StatisticManager.LogErrorMessage("ERROR_PACKET_TRANSFER");
                                    },
                                    delegate()
                                    {
                                        UIProcessing.DestroyInstance();
                                    }));
                            };
                            
                            // Without buying, the over-max action is left unset.
                            if (canBuyChips)
                            {
                                Content.ChipsOverMax = delegate ()
                                {
                                    sendChipsOverMax();
                                };
                            }

                            return Content.Rect;
                        }, close);
                    }, true);
                }
            }, delegate (String _Error)
                {
                    // A failed limit request hides the spinner and shows an error; no transfer
                    // dialog opens.
                    UIProcessing.DestroyInstance();

                    UIProcessing.DestroyInstance();
                    UIDialogText.Instantiate("error_chips", Language.Get("DIALOG_CHIPS_TRANSFER_TITLE"), Language.Get("ERROR_PACKET_GET_TRANSFER_LIMIT"), true, UIDialog.BehaviourType.HideIfHidden, false);
                    StatisticManager.LogErrorMessage("ERROR_PACKET_GET_TRANSFER_LIMIT");
                }));
        }
        else
        {
            // Balance is under MIN_ACCOUNT_MONEY: the spinner shown at the start is hidden and the
            // limit is never requested.
            UIProcessing.DestroyInstance();

            UIDialogText.Instantiate("error_chips", Language.Get("DIALOG_CHIPS_TRANSFER_TITLE"), Language.Get("ERROR_MONEY_MUST_BE_LEAST_30K"), true, UIDialog.BehaviourType.HideIfHidden, false);
            StatisticManager.LogErrorMessage("ERROR_MONEY_MUST_BE_LEAST_30K");
        }
    }
}

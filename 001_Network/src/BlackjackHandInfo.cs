/*
 * Describes one player's blackjack hand, read from a HAND XML element. It holds the bet, payouts,
 * insurance, cards, soft value and state, and keeps the decisions the server allows as a set of
 * combined flags. The type can deep-copy a hand or an array of hands, collect hand numbers, copy
 * another hand's fields into itself, and produce localized text for the hand's value and cards.
 */
using System.Xml.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

using NetUtils = Network.NetUtils;

public class BlackjackHandInfo : ICloneable
{
    public int Number;
    public double Amount;
    public double Payout;
    public double Insurance;
    public double InsurancePayout;

    public CardInfo[] Cards;

    public BlackjackPlayerAction Actions;
    public BlackjackHandState HandState = BlackjackHandState.PLAYING;

    public int Value;

    public BlackjackHandInfo()
    {
    }

    public BlackjackHandInfo(XElement _Hand)
    {
        Number = _Hand.GetIntAttr("NUMBER");
        Amount = _Hand.GetDoubleAttr("BET");
        Insurance = _Hand.GetDoubleAttr("INSURANCE");
        InsurancePayout = _Hand.GetDoubleAttr("INSURANCE_PAYOUT");
        // Payout takes -1 when BET_PAYOUT is missing, so a missing payout can be told apart from a
        // payout of 0.
        Payout = _Hand.GetDoubleAttr("BET_PAYOUT", -1);

        Cards = NetUtils.ParseAllCards(_Hand.SelectElements("CARDS/CARD"));
        // Value holds the soft total, taken from VALUE_SOFT.
        Value = _Hand.GetIntAttr("VALUE_SOFT");

        XElement decisions = _Hand.SelectSingleElement("DECISIONS");
        // When there is no DECISIONS child, Actions keeps its zero default and no action is
        // offered.
        if(decisions != null)
        {
            // Each attribute that is true ORs its flag into Actions. For example, STAND and HIT
            // both true give Stand | Hit.
            if(decisions.GetBoolAttr("BET"))
            {
                Actions |= BlackjackPlayerAction.Bet;
            }

            if(decisions.GetBoolAttr("SURRENDER"))
            {
                Actions |= BlackjackPlayerAction.Surrender;
            }

            if(decisions.GetBoolAttr("STAND"))
            {
                Actions |= BlackjackPlayerAction.Stand;
            }

            if(decisions.GetBoolAttr("HIT"))
            {
                Actions |= BlackjackPlayerAction.Hit;
            }

            if(decisions.GetBoolAttr("DOUBLE"))
            {
                Actions |= BlackjackPlayerAction.Double;
            }

            if(decisions.GetBoolAttr("SPLIT"))
            {
                Actions |= BlackjackPlayerAction.Split;
            }

            if(decisions.GetBoolAttr("INSURE"))
            {
                Actions |= BlackjackPlayerAction.Insurance;
            }
        }

        HandState = NetUtils.ParseHandState(_Hand);
    }

    /// <summary>
    /// MemberwiseClone copies the value fields but shares the Cards reference. Cards is then
    /// replaced with the result of CardInfo.Clone.
    /// </summary>
    public object Clone()
    {
        BlackjackHandInfo result = (BlackjackHandInfo)this.MemberwiseClone();

        result.Cards = CardInfo.Clone(Cards);

        return result;
    }

    /// <summary>
    /// A null input returns null. Otherwise each hand is cloned into a new array of the same
    /// length; a null element would throw.
    /// </summary>
    public static BlackjackHandInfo[] Clone(BlackjackHandInfo[] _Hands)
    {
        BlackjackHandInfo[] hands = null;

        if(_Hands != null)
        {
            hands = new BlackjackHandInfo[_Hands.Length];
            for(int i = 0; i < _Hands.Length; ++i)
                hands[i] = (BlackjackHandInfo)_Hands[i].Clone();
        }

        return hands;
    }

    /// <summary>
    /// Returns the hand numbers in array order. A null input gives an empty array, not null.
    /// </summary>
    public static int[] GetIds(BlackjackHandInfo[] _Hands)
    {
        List<int> ids = new List<int>();

        if(_Hands != null)
        {
            foreach(BlackjackHandInfo hand in _Hands)
                ids.Add(hand.Number);
        }

        return ids.ToArray();
    }

    /// <summary>
    /// _Src.Cards must not be null, because the foreach would throw. Each card is copied through
    /// CloneCard into a new array.
    /// </summary>
    public void CopyFrom(BlackjackHandInfo _Src)
    {
        List<CardInfo> cardList = new List<CardInfo>();
        foreach(CardInfo card in _Src.Cards)
            cardList.Add(card.CloneCard());

        Cards = cardList.ToArray();
        Number = _Src.Number;
        Amount = _Src.Amount;
        Payout = _Src.Payout;
        Insurance = _Src.Insurance;
        InsurancePayout = _Src.InsurancePayout;
        Actions = _Src.Actions;
        HandState = _Src.HandState;
    }

    public string GetLocalizedValueStr()
    {
        // Blackjack, 777 and royal blackjack states show a localized banner; every other state
        // shows the numeric value.
        switch(HandState)
        {
        case BlackjackHandState.BJ:
            return Language.Get("BLACKJACK_BANNER_BJ", false, null);

        case BlackjackHandState.SEVENS:
            return Language.Get("BLACKJACK_BANNER_777", false, null);

        case BlackjackHandState.BJ_ROYAL:
            return Language.Get("BLACKJACK_BANNER_BJ_ROYAL", false, null);

        default:
            return Value.ToString();
        }
    }

    public string GetLocalizedCardsStr()
    {
        // Without cards this returns an empty string. Otherwise the localized card names are
        // joined with spaces.
        if(Cards == null)
            return string.Empty;

        return string.Join(" ",
            Cards.Select(item => Utility.GetPokerCardLocalizedName(item)).ToArray());
    }
}

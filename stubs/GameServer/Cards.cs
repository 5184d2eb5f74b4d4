// Stand-in for the game server: cards, a shuffled deck and the best-five-of-seven hand evaluation.
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace GameServer
{
    public struct Card
    {
        public int Suit;   // 1 clubs, 2 spades, 3 hearts, 4 diamonds (CardSuite)
        public int Value;  // 2..14, ace 14 (CardValue)

        public XElement ToXml() { return Xml.El("CARD", "SUITE", Suit, "VALUE", Value); }

        public override string ToString() { return "23456789TJQKA"[Value - 2] + "cshd".Substring(Suit - 1, 1); }
    }

    public class Deck
    {
        private readonly List<Card> m_Cards = new List<Card>();

        public Deck(Random _Random)
        {
            for (int suit = 1; suit <= 4; suit++)
                for (int value = 2; value <= 14; value++)
                    m_Cards.Add(new Card { Suit = suit, Value = value });
            for (int i = m_Cards.Count - 1; i > 0; i--)
            {
                int j = _Random.Next(i + 1);
                Card t = m_Cards[i];
                m_Cards[i] = m_Cards[j];
                m_Cards[j] = t;
            }
        }

        public Card Draw()
        {
            Card card = m_Cards[m_Cards.Count - 1];
            m_Cards.RemoveAt(m_Cards.Count - 1);
            return card;
        }
    }

    // A ranked five-card hand. Combination uses the client's CardCombination numbers (2 royal flush .. 11 high card).
    public class HandValue : IComparable<HandValue>
    {
        public long Score;
        public int Combination;
        public int HighCard, LowCard, Suit;
        public Card[] Cards;

        public int CompareTo(HandValue _Other) { return Score.CompareTo(_Other.Score); }

        public XElement ToXml()
        {
            XElement cost = Xml.El("COST", "COMBINATION", Combination, "HCARD", HighCard, "LCARD", LowCard, "SUIT", Suit);
            foreach (Card card in Cards)
                cost.Add(card.ToXml());
            return cost;
        }

        // The best five of up to seven cards (every five-card subset).
        public static HandValue Best(IList<Card> _Cards)
        {
            HandValue best = null;
            int n = _Cards.Count;
            for (int mask = 0; mask < (1 << n); mask++)
            {
                if (System.Numerics.BitOperations.PopCount((uint)mask) != Math.Min(5, n))
                    continue;
                List<Card> five = new List<Card>();
                for (int i = 0; i < n; i++)
                    if ((mask & (1 << i)) != 0)
                        five.Add(_Cards[i]);
                HandValue value = Evaluate(five.ToArray());
                if (best == null || value.Score > best.Score)
                    best = value;
            }
            return best;
        }

        // Category 8 straight flush .. 0 high card, then up to five ranks in order of importance.
        private static HandValue Evaluate(Card[] _Five)
        {
            Array.Sort(_Five, (x, y) => y.Value != x.Value ? y.Value.CompareTo(x.Value) : x.Suit.CompareTo(y.Suit));
            bool flush = _Five.Length == 5;
            foreach (Card card in _Five)
                flush &= card.Suit == _Five[0].Suit;
            int straightHigh = 0;
            if (_Five.Length == 5)
            {
                bool run = true;
                for (int i = 1; i < 5; i++)
                    run &= _Five[i].Value == _Five[i - 1].Value - 1;
                if (run)
                    straightHigh = _Five[0].Value;
                else if (_Five[0].Value == 14 && _Five[1].Value == 5 && _Five[2].Value == 4 && _Five[3].Value == 3 && _Five[4].Value == 2)
                    straightHigh = 5;
            }
            // Ranks grouped by count, then by rank.
            Dictionary<int, int> counts = new Dictionary<int, int>();
            foreach (Card card in _Five)
                counts[card.Value] = counts.TryGetValue(card.Value, out int c) ? c + 1 : 1;
            List<KeyValuePair<int, int>> groups = new List<KeyValuePair<int, int>>(counts);
            groups.Sort((x, y) => x.Value != y.Value ? y.Value.CompareTo(x.Value) : y.Key.CompareTo(x.Key));
            List<int> ranks = new List<int>();
            foreach (KeyValuePair<int, int> g in groups)
                ranks.Add(g.Key);

            int category;
            if (straightHigh > 0 && flush) { category = 8; ranks = new List<int> { straightHigh }; }
            else if (groups[0].Value == 4) category = 7;
            else if (groups[0].Value == 3 && groups.Count > 1 && groups[1].Value == 2) category = 6;
            else if (flush) category = 5;
            else if (straightHigh > 0) { category = 4; ranks = new List<int> { straightHigh }; }
            else if (groups[0].Value == 3) category = 3;
            else if (groups[0].Value == 2 && groups.Count > 1 && groups[1].Value == 2) category = 2;
            else if (groups[0].Value == 2) category = 1;
            else category = 0;

            long score = category;
            for (int i = 0; i < 5; i++)
                score = score * 16 + (i < ranks.Count ? ranks[i] : 0);
            int[] combination = { 11, 10, 9, 8, 7, 6, 5, 4, 3 };
            HandValue value = new HandValue { Score = score, Cards = _Five, Combination = combination[category] };
            if (category == 8 && straightHigh == 14)
                value.Combination = 2;
            value.HighCard = ranks[0];
            value.LowCard = (category == 6 || category == 2) ? ranks[1] : 0;
            value.Suit = (category == 5 || category == 8) ? _Five[0].Suit : 0;
            return value;
        }
    }
}

/*
 * Immutable playing card of suit and value, read from an XML element's SUITE and VALUE integer
 * attributes, with value equality and copy helpers.
 */
using System;
using System.Xml.Linq;

public class CardInfo : ICloneable
{
	public readonly CardSuite Suite;
	public readonly CardValue Value;

	/// <summary>
	/// Leaves Suite and Value at their enum defaults, since readonly fields can be set only in a
	/// constructor.
	/// </summary>
	public CardInfo()
	{
	}

	public CardInfo(CardSuite _Suite, CardValue _Value)
	{
		Suite = _Suite;
		Value = _Value;
	}

	/// <summary>
	/// Returns null for a null element, so an optional child node can be passed straight in.
	/// </summary>
	public static CardInfo Parse(XElement _Card)
	{
		if (_Card == null)
		{
			return null;
		}
		return new CardInfo((CardSuite)_Card.GetIntAttr("SUITE"), (CardValue)_Card.GetIntAttr("VALUE"));
	}

	public override bool Equals(object obj)
	{
		if (obj == null)
		{
			return false;
		}
		CardInfo card = obj as CardInfo;
		if ((object)card == null)
		{
			return false;
		}
		return card.Suite == Suite && card.Value == Value;
	}

	public override int GetHashCode()
	{
		// Hash is built from suit and value, matching Equals, so equal cards hash alike.
		return (Suite.GetHashCode() * 397) ^ Value.GetHashCode();
	}

	public override string ToString()
	{
		return string.Format("{0}{1}", Value, Suite);
	}

	public object Clone()
	{
		return new CardInfo(Suite, Value);
	}

	/// <summary>
	/// A null array gives null, and otherwise each element is cloned into a new array; elements
	/// must be non-null.
	/// </summary>
	public static CardInfo[] Clone(CardInfo[] _Cards)
	{
		CardInfo[] cards = null;
		if (_Cards != null)
		{
			cards = new CardInfo[_Cards.Length];
			for (int i = 0; i < _Cards.Length; i++)
			{
				cards[i] = (CardInfo)_Cards[i].Clone();
			}
		}
		return cards;
	}

	public CardInfo CloneCard()
	{
		return new CardInfo(Suite, Value);
	}

	/// <summary>
	/// Casting to object keeps the null checks from calling this operator again. Two nulls are
	/// equal; otherwise object.Equals defers to the Equals override.
	/// </summary>
	public static bool operator ==(CardInfo c1, CardInfo c2)
	{
		if ((object)c1 == null)
		{
			return (object)c2 == null;
		}
		return object.Equals(c1, c2);
	}

	public static bool operator !=(CardInfo c1, CardInfo c2)
	{
		if ((object)c1 == null)
		{
			return (object)c2 != null;
		}
		return !object.Equals(c1, c2);
	}
}

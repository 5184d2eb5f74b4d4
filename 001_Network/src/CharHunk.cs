/*
 * Wraps one symbol, a string of at most four UTF-16 units, and classifies its code point: as a
 * glyph from fixed CJK, Hangul, kana and Thai ranges, as a variation selector, as emoji when
 * EmojiStyle is non-empty, and by text direction through UIString. ToInt32 derives and caches the
 * code point, and all classification, including the nested Range, compares those integers. The
 * static constructor fills the range list and a bloom filter before any IsGlyph query can run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CharHunk {
	private static List<Range> m_GlyphRanges = new List<Range>();
	/// <summary>
	/// Holds every code point of m_GlyphRanges as a fast pre-check for IsGlyph.
	/// </summary>
	private static BloomFilter.Filter<int> m_GlyphFilter = new BloomFilter.Filter<int>(100000, 0.01f);
	private static readonly Range m_VariationSelectors = new Range(new CharHunk('\uFE00'), new CharHunk('\uFE0F'), "Variation selectors");

	/// Unicode string that compose the symbol itself.
	[NonSerialized]
	public readonly string Hunk;

	/// Is this character part of some emojis unicode sequence?
	public readonly string EmojiStyle;

	// It can be null initially but never null after after ToInt32 called
	private int? m_Int;

	/// <summary>
	/// Takes the emoji style from the char itself; the string form takes it from the caller.
	/// </summary>
	public CharHunk(char _Character) {
		Hunk = new string(_Character, 1);
		EmojiStyle = UIString.GetEmojiStyle(_Character);
		m_Int = null;
	}

	/// <summary>
	/// Null or over four chars is logged and the constructor returns early, leaving Hunk and
	/// EmojiStyle null, so ToInt32 yields 0.
	/// </summary>
	public CharHunk(string _Hunk, string _EmojiStyle = null) {
		if (_Hunk == null) { Print.LogError("Hunk can't be null!"); return; }

		if (_Hunk.Length > 4) { 
			Print.LogError("Length of a hunk shouldn't exceed 4!"); 
			return; 
		}

		Hunk = _Hunk;
		EmojiStyle = _EmojiStyle;
		m_Int = null;
	}

	/// <summary>
	/// An ArgumentException while building is logged and swallowed, leaving the list and filter
	/// with whatever was added before it.
	/// </summary>
	static CharHunk() {
		try {
			m_GlyphRanges.Add(new Range(new CharHunk('\u4E00'), new CharHunk('\u9FCF'), "CJK Unified Ideographs (Han)")); // CJK Unified Ideographs (Han)
			m_GlyphRanges.Add(new Range(new CharHunk('\u3400'), new CharHunk('\u4DBF'), "CJK Extension-A"));  // CJK Extension-A

			m_GlyphRanges.Add(new Range(new CharHunk('\uF900'), new CharHunk('\uFAFF'), "CJK Compatibility Ideographs")); // CJK Compatibility Ideographs
			
			m_GlyphRanges.Add(new Range(new CharHunk('\u2F00'), new CharHunk('\u2FDF'), "CJK Radicals / KangXi Radicals"));	// CJK Radicals / KangXi Radicals
			m_GlyphRanges.Add(new Range(new CharHunk('\u2E80'), new CharHunk('\u2EFF'), "CJK Radicals Supplement")); // CJK Radicals Supplement

			m_GlyphRanges.Add(new Range(new CharHunk('\u31C0'), new CharHunk('\u31EF'), "CJK Strokes")); // CJK Strokes
			
			m_GlyphRanges.Add(new Range(new CharHunk('\u2FF0'), new CharHunk('\u2FFF'), "Ideographic Description Characters")); // Ideographic Description Characters
			m_GlyphRanges.Add(new Range(new CharHunk('\u1100'), new CharHunk('\u11FF'), "Hangul Jamo")); // Hangul Jamo
			m_GlyphRanges.Add(new Range(new CharHunk('\uA960'), new CharHunk('\uA97F'), "Hangul Jamo Extended-A")); // Hangul Jamo Extended-A
			m_GlyphRanges.Add(new Range(new CharHunk('\uD7B0'), new CharHunk('\uD7FF'), "Hangul Jamo Extended-B")); // Hangul Jamo Extended-B
			m_GlyphRanges.Add(new Range(new CharHunk('\u3130'), new CharHunk('\u318F'), "Hangul Compatibility Jamo")); // Hangul Compatibility Jamo
			m_GlyphRanges.Add(new Range(new CharHunk('\uFFA0'), new CharHunk('\uFFDC'), "Halfwidth Jamo")); // Halfwidth Jamo

			m_GlyphRanges.Add(new Range(new CharHunk('\uAC00'), new CharHunk('\uD7AF'), "Hangul Syllables")); // Hangul Syllables

			m_GlyphRanges.Add(new Range(new CharHunk('\u3040'), new CharHunk('\u309F'), "Hiragana")); // Hiragana

			m_GlyphRanges.Add(new Range(new CharHunk('\u30A0'), new CharHunk('\u30FF'), "Katakana")); // Katakana
			m_GlyphRanges.Add(new Range(new CharHunk('\u31F0'), new CharHunk('\u31FF'), "Katakana Phonetic Extensions")); // Katakana Phonetic Extensions
			m_GlyphRanges.Add(new Range(new CharHunk('\uFF65'), new CharHunk('\uFF9F'), "Halfwidth Katakana")); // Halfwidth Katakana

			m_GlyphRanges.Add(new Range(new CharHunk('\u0E30'), new CharHunk('\u0E30'), "Thai character sara a")); // Thai Sara A
			m_GlyphRanges.Add(new Range(new CharHunk('\u0E32'), new CharHunk('\u0E32'), "Thai character sara aa")); // Thai Sara Aa

			// E.g. Hiragana U+3040..U+309F adds 96 values to the filter.
			foreach (Range r in m_GlyphRanges) {
				foreach (int i in r.ToIntArray()) {
					m_GlyphFilter.Add(i);
				}
			}
		} 
		catch (ArgumentException e) {
			Print.LogException(e);
		}
	}

	public bool IsEmoji { get { return !string.IsNullOrEmpty(EmojiStyle); } }
	public bool IsGlyph { 
		get { 
			// A bloom filter never misses an added value, so a miss here is final; a hit may be
			// false and is confirmed by scanning the ranges.
			return m_GlyphFilter.Contains(ToInt32()) &&
				m_GlyphRanges.Any(r => r.Contains(this));
		} 
	}
	public bool IsVariationSelector { get { return m_VariationSelectors.Contains(this); } }

	/// <summary>
	/// Null or empty gives 0; one char gives its value; a high+low surrogate pair gives the
	/// combined code point, e.g. D83D DE00 gives 0x1F600; any other shape gives 0. The first result
	/// is cached in m_Int.
	/// </summary>
	public int ToInt32() {
		return m_Int ?? (int)(m_Int = string.IsNullOrEmpty(Hunk) 
			? "\0"[0]
			: Hunk.Length == 1 
				? Hunk[0] 
				: Hunk.Length == 2 
					? char.IsHighSurrogate(Hunk[0]) && char.IsLowSurrogate(Hunk[1]) 
						? char.ConvertToUtf32(Hunk[0], Hunk[1])
						: "\0"[0]
					: "\0"[0]);
	}
	
	/// <summary>
	/// Order matters: a code point matching several predicates takes the first (right-to-left, then
	/// neutral, then paired), and one matching none is left-to-right.
	/// </summary>
	public CharHunkDirection Direction {
		get { 
			if (UIString.IsRightToLeft(ToInt32())) return CharHunkDirection.RightToLeft;
			if (UIString.IsNeutral(ToInt32())) return CharHunkDirection.Neutral;
			if (UIString.IsPairedSign(ToInt32())) return CharHunkDirection.Paired;

			return CharHunkDirection.LeftToRight;	
		}
	}
	
	/// <summary>
	/// Converts unicode CharHunk to hexadecimal string representation in the form {0x%%%%%%}{0xHHHHHH...}
	/// </summary>
	public string ToHexString() {
		return UIString.ToHexString(Hunk);
	}

	private class Range {
		public readonly CharHunk Low;
		public readonly CharHunk Hi;
		public readonly string Name;

		/// <summary>
		/// Low above Hi is only logged; the range is still stored as given.
		/// </summary>
		public Range(CharHunk _Low, CharHunk _Hi, string _Name) {
			if (_Low.ToInt32() > _Hi.ToInt32()) 
				Print.LogError("Low should be less then Hi! Low: " + _Low.ToHexString() + " Hi: " + _Hi);

			Low = _Low;
			Hi = _Hi;
			Name = _Name;
		}

		/// <summary>
		/// Inclusive, so the length is Hi − Low + 1; a one-point range like U+0E30 gives one value.
		/// </summary>
		public int[] ToIntArray() {
			int[] output = new int[Hi.ToInt32() - Low.ToInt32() + 1];
			for (int i = 0; i < output.Length; i++) {
				output[i] = Low.ToInt32() + i;
			}

			return output;
		}

		public bool Contains(CharHunk _Value) {
			return _Value.ToInt32() >= Low.ToInt32() && _Value.ToInt32() <= Hi.ToInt32();
		}
	}
}

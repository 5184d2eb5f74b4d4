/*
 * Holds text as a list of CharHunk entries, where a hunk is one code point or a two-code-point
 * pair listed in m_UnicodePairs, and offers string-like editing, splitting, measuring and
 * joining-letter shaping over those hunks. Text enters through the string constructor, which
 * decodes UTF-16 with ReadSymbol, or through Insert and Append, which also accept single chars and
 * buffer a high surrogate until its low half arrives. Insert(int, CharHunk) is where pairing, the
 * optional maximum length and variation-selector filtering are applied; Append(UIString),
 * Prepend(UIString), the indexer setter and the CharHunks list bypass it. The static constructor
 * fills tables shared by every instance: CharDic and ShapeDic drive CombineSymbols,
 * m_PairedSignDic and the direction helpers classify code points, and the EmojiSymbols resource
 * supplies pair and style data.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Xml;
using System.Text;
using System.Linq;
using System.IO;
using static UIStyle;

public class UIString : IEnumerable, IEnumerable<CharHunk>
{
	/// <summary>
	/// Scratch record of a code point and its ShapeDic shape, used by CombineSymbols for the
	/// current letter and for its nearest neighbours that are not shape-1 marks.
	/// </summary>
	private struct CharProperties
	{
		public int Value;
		public byte Shape;

		public CharProperties( int _CharHunk, byte _Shape )
		{
			this.Value = _CharHunk;
			this.Shape = _Shape;
		}
	}

	/// <summary>
	/// Each first code point maps to exactly one second code point; a second resource entry with
	/// the same first code makes Add throw inside the static constructor.
	/// </summary>
	private static Dictionary<int, int> m_UnicodePairs = new Dictionary<int, int>();	// This is for combined emojis, so unicode chars will be formed into pairs.
																	// This variable also will ensure that pairs of chars will be written into the list as one char hunk.
	private static Dictionary<long, string> m_EmojiStyles = new Dictionary<long, string>();	// Emoji styles, read from the EmojiSymbols resource.

	/// <summary>
	/// Maps a joining letter to a base code; CombineSymbols appends base+0 with no joins, +1 when
	/// joined to the previous letter, +2 when joined to the next, +3 when joined on both sides. A
	/// letter given shape 2 or 4 needs an entry here, since CombineSymbols indexes this dictionary
	/// directly for those shapes.
	/// </summary>
	public static Dictionary<int, int> CharDic = new Dictionary<int, int>();
	/// <summary>
	/// Shape per code point as read by CombineSymbols: 1 is skipped when looking for neighbours, 2
	/// joins only the previous letter, 4 joins both sides; code points absent here read as 0 and
	/// are passed through unchanged.
	/// </summary>
	public static Dictionary<int, byte> ShapeDic = new Dictionary<int, byte>();
	/// <summary>
	/// Filled symmetrically, so looking up either member of a pair gives the other one.
	/// </summary>
	public static Dictionary<int, int> m_PairedSignDic = new Dictionary<int, int>();
	/// <summary>
	/// Membership list for IsNeutral, searched linearly on every call.
	/// </summary>
	public static int[] m_NeutralCharacters = new int[] { 32, 58, 59, 46, 44, 33, 63, 34, 39, 10, 45, 61, 43, 95, 9 };

	private List<CharHunk> m_CharHunks;
	/// <summary>
	/// Null means no limit; a non-positive value passed to a constructor is logged and also leaves
	/// this null.
	/// </summary>
	private readonly int? m_MaxLength;
	/// <summary>
	/// High surrogate received by Insert(int, char) and still waiting for its low half, with the
	/// index it was meant for; cleared once paired or rejected.
	/// </summary>
	private char? m_HighSurrogateBuffer;
	private int m_HighSurrogateBufferIndex;
	/// <summary>
	/// Cached extractor returned by GetWordExtractor while the text is unchanged.
	/// </summary>
	private WordExtractor m_WordExtractor;

	/// <summary>
	/// Capacity only presizes the list; it does not limit length, only _MaxLength does.
	/// </summary>
	public UIString( int _Capacity, int? _MaxLength )
	{
		m_CharHunks = new List<CharHunk>( _Capacity );

		// Make sure that max length is ok.
		if( _MaxLength.HasValue == true && _MaxLength.Value <= 0 )
		{
			Print.Log( "MaxLength should be > 0!" );
		}
		else
		{
			m_MaxLength = _MaxLength;
		}
	}

	/// <summary>
	/// The maximum length doubles as initial capacity; _CutInitialString has no effect here because
	/// the list starts empty.
	/// </summary>
	public UIString( int? _MaxLength = null, bool _CutInitialString = true )
	{
		if( _MaxLength.HasValue == true )
		{
			m_CharHunks = new List<CharHunk>( _MaxLength.Value );
		}
		else
		{
			m_CharHunks = new List<CharHunk>();
		}

		// Make sure that max length is ok.
		if( _MaxLength.HasValue == true && _MaxLength.Value <= 0 )
		{
			Print.Log( "MaxLength should be > 0!" );
		}
		else
		{
			m_MaxLength = _MaxLength;
		}
	}

	/// <summary>
	/// Splits the string into hunks, merging two consecutive code points into one hunk when they
	/// form a registered pair. Each hunk goes through Append, so hunks beyond the maximum length
	/// are refused.
	/// </summary>
	public UIString( string _String, int? _MaxLength = null, bool _CutInitialString = true ) : this( _MaxLength, _CutInitialString )
	{
		if( _String != null )
		{
			m_CharHunks = new List<CharHunk>( _String.Length );
			int index = 0;

			// index is advanced by ReadSymbol, by one or two UTF-16 units per call.
			while( index < _String.Length )
			{
				int start = index;

				// A null result means an unpaired surrogate; ReadSymbol has already moved past it,
				// so the loop skips it (for a high surrogate followed by a non-low char, both
				// units are skipped).
				int? symbol = ReadSymbol( _String, ref index );
				if( symbol == null )
				{
					continue;
				}

				// Only a code point that starts a registered pair needs a second read; the bounds
				// check keeps ReadSymbol from being called at the end of the string.
				if( m_UnicodePairs.ContainsKey( symbol.Value ) && index < _String.Length )
				{
					int oldIndex = index;
					int? symbol2 = ReadSymbol( _String, ref index );
					if( symbol2 != null && m_UnicodePairs[symbol.Value] == symbol2.Value )
					{
						// The style key packs both code points: first 5 and second 7 give 5 + (7
						// << 32) = 30064771077.
						Append( new CharHunk( _String.Substring( start, index - start ), GetEmojiStyle( symbol.Value + ( ( (long)symbol2.Value ) << 32 ) ) ) );
					}
					else
					{
						// Not a pair: the first symbol becomes its own hunk, and the second one,
						// already consumed, is kept as a separate hunk rather than re-read.
						Append( new CharHunk( _String.Substring( start, oldIndex - start ), GetEmojiStyle( symbol.Value ) ) );
						if( symbol2 != null )
						{
							Append( new CharHunk( _String.Substring( oldIndex, index - oldIndex ), GetEmojiStyle( symbol2.Value ) ) );
						}
					}
				}
				else
				{
					Append( new CharHunk( _String.Substring( start, index - start ), GetEmojiStyle( symbol.Value ) ) );
				}

				// Guards against an endless loop should an iteration consume no characters.
				if( start == index )
				{
					Print.LogError( "We're standing in place!" );
					break;
				}
			}
		}
		else
		{
			m_CharHunks = new List<CharHunk>();
		}

		if( _CutInitialString == true )
		{
			CutString();
		}
	}

	/// <summary>
	/// The hunk is added straight to the list, so no pairing, length check or cut is applied to it.
	/// </summary>
	public UIString( CharHunk _Hunk, int? _MaxLength = null, bool _CutInitialString = true ) : this( _MaxLength, _CutInitialString )
	{
		m_CharHunks.Add( _Hunk );
	}

	/// <summary>
	/// Pending surrogate state and the cap are carried over; the list itself is new, so later edits
	/// to one string's list don't change the other's.
	/// </summary>
	public UIString( UIString _UIString, bool _CutInitialString = true )
	{
		m_CharHunks = new List<CharHunk>( _UIString.m_CharHunks );
		m_HighSurrogateBuffer = _UIString.m_HighSurrogateBuffer;
		m_HighSurrogateBufferIndex = _UIString.m_HighSurrogateBufferIndex;
		m_MaxLength = _UIString.m_MaxLength;

		if( _CutInitialString == true )
		{
			CutString();
		}
	}

	/// <summary>
	/// No maximum length is set, so this copy is unbounded; Substring returns strings built this
	/// way.
	/// </summary>
	public UIString( CharHunk[] _Hunks )
	{
		m_CharHunks = new List<CharHunk>( _Hunks );
	}

	/// <summary>
	/// Builds every shared table once, before the first use of the class. A missing EmojiSymbols
	/// resource is only logged, leaving pairs and styles empty.
	/// </summary>
	static UIString()
	{
		// Base codes for CombineSymbols; the shaped variants are reached by adding 1 to 3 to these
		// values.
		CharDic.Add( '\u0627', '\uFE8D' );
		CharDic.Add( '\u0622', '\uFE81' );
		CharDic.Add( '\u0628', '\uFE8F' );
		CharDic.Add( '\u067E', '\uFB56' );
		CharDic.Add( '\u062A', '\uFE95' );
		CharDic.Add( '\u062B', '\uFE99' );
		CharDic.Add( '\u062C', '\uFE9D' );
		CharDic.Add( '\u0686', '\uFB7A' );
		CharDic.Add( '\u062D', '\uFEA1' );
		CharDic.Add( '\u062E', '\uFEA5' );
		CharDic.Add( '\u062F', '\uFEA9' );
		CharDic.Add( '\u0630', '\uFEAB' );
		CharDic.Add( '\u0631', '\uFEAD' );
		CharDic.Add( '\u0632', '\uFEAF' );
		CharDic.Add( '\u0698', '\uFB8A' );
		CharDic.Add( '\u0633', '\uFEB1' );
		CharDic.Add( '\u0634', '\uFEB5' );
		CharDic.Add( '\u0635', '\uFEB9' );
		CharDic.Add( '\u0636', '\uFEBD' );
		CharDic.Add( '\u0637', '\uFEC1' );
		CharDic.Add( '\u0638', '\uFEC5' );
		CharDic.Add( '\u0639', '\uFEC9' );
		CharDic.Add( '\u063A', '\uFECD' );
		CharDic.Add( '\u0641', '\uFED1' );
		CharDic.Add( '\u0642', '\uFED5' );
		CharDic.Add( '\u06A9', '\uFB8E' );
		CharDic.Add( '\u06AF', '\uFB92' );
		CharDic.Add( '\u0644', '\uFEDD' );
		CharDic.Add( '\u0645', '\uFEE1' );
		CharDic.Add( '\u0646', '\uFEE5' );
		CharDic.Add( '\u0648', '\uFEED' );
		CharDic.Add( '\u0647', '\uFEE9' );
		CharDic.Add( '\u06CC', '\uFBFC' );
		CharDic.Add( '\u064A', '\uFEF1' );
		CharDic.Add( '\u0626', '\uFE89' );
		CharDic.Add( '\u0624', '\uFE85' );
		CharDic.Add( '\u0629', '\uFE93' );
		CharDic.Add( '\u06C0', '\uFBA4' );
		CharDic.Add( '\u0623', '\uFE83' );
		CharDic.Add( '\u0625', '\uFE87' );
		CharDic.Add( '\u0643', '\uFED9' );
		CharDic.Add( '\u0649', '\uFEEF' );
		CharDic.Add( '\u0679', '\uFB66' );
		CharDic.Add( '\u067A', '\uFB5E' );
		CharDic.Add( '\u067B', '\uFB52' );
		CharDic.Add( '\u067F', '\uFB62' );
		CharDic.Add( '\u0680', '\uFB5A' );
		CharDic.Add( '\u0683', '\uFB76' );
		CharDic.Add( '\u0684', '\uFB72' );
		CharDic.Add( '\u0687', '\uFB7E' );
		CharDic.Add( '\u0688', '\uFB88' );
		CharDic.Add( '\u068C', '\uFB84' );
		CharDic.Add( '\u068D', '\uFB82' );
		CharDic.Add( '\u068E', '\uFB86' );
		CharDic.Add( '\u06A4', '\uFB6A' );
		CharDic.Add( '\u06A6', '\uFB6E' );
		CharDic.Add( '\u06AD', '\uFBD3' );
		CharDic.Add( '\u06B1', '\uFB9A' );
		CharDic.Add( '\u06B3', '\uFB96' );
		CharDic.Add( '\u06BA', '\uFB9E' );
		CharDic.Add( '\u06BB', '\uFBA0' );
		CharDic.Add( '\u06BE', '\uFBAA' );
		CharDic.Add( '\u06C1', '\uFBA6' );
		CharDic.Add( '\u06C5', '\uFBE0' );
		CharDic.Add( '\u06C6', '\uFBD9' );
		CharDic.Add( '\u06C7', '\uFBD7' );
		CharDic.Add( '\u06C8', '\uFBDB' );
		CharDic.Add( '\u06C9', '\uFBE2' );
		CharDic.Add( '\u06CB', '\uFBDE' );
		CharDic.Add( '\u06D0', '\uFBE4' );
		CharDic.Add( '\u06D2', '\uFBAE' );
		CharDic.Add( '\u06D3', '\uFBB0' );
		// Shape classes for CombineSymbols; marks of shape 1 are looked through when finding a
		// letter's neighbours.
		ShapeDic.Add( '\u0610', 1 ); // Marks that don't join.
		ShapeDic.Add( '\u0611', 1 );
		ShapeDic.Add( '\u0612', 1 );
		ShapeDic.Add( '\u0613', 1 );
		ShapeDic.Add( '\u0614', 1 );
		ShapeDic.Add( '\u0615', 1 );
		ShapeDic.Add( '\u0616', 1 );
		ShapeDic.Add( '\u0617', 1 );
		ShapeDic.Add( '\u0618', 1 );
		ShapeDic.Add( '\u0619', 1 );
		ShapeDic.Add( '\u061A', 1 );
		ShapeDic.Add( '\u064B', 1 );
		ShapeDic.Add( '\u064C', 1 );
		ShapeDic.Add( '\u064D', 1 );
		ShapeDic.Add( '\u064E', 1 );
		ShapeDic.Add( '\u064F', 1 );
		ShapeDic.Add( '\u0650', 1 );
		ShapeDic.Add( '\u0651', 1 );
		ShapeDic.Add( '\u0652', 1 );
		ShapeDic.Add( '\u0653', 1 );
		ShapeDic.Add( '\u0654', 1 );
		ShapeDic.Add( '\u0655', 1 );
		ShapeDic.Add( '\u0656', 1 );
		ShapeDic.Add( '\u0657', 1 );
		ShapeDic.Add( '\u0658', 1 );
		ShapeDic.Add( '\u0659', 1 );
		ShapeDic.Add( '\u065A', 1 );
		ShapeDic.Add( '\u065B', 1 );
		ShapeDic.Add( '\u065C', 1 );
		ShapeDic.Add( '\u065D', 1 );
		ShapeDic.Add( '\u065E', 1 );
		ShapeDic.Add( '\u0670', 1 );
		ShapeDic.Add( '\u06D6', 1 );
		ShapeDic.Add( '\u06D7', 1 );
		ShapeDic.Add( '\u06D8', 1 );
		ShapeDic.Add( '\u06D9', 1 );
		ShapeDic.Add( '\u06DA', 1 );
		ShapeDic.Add( '\u06DB', 1 );
		ShapeDic.Add( '\u06DC', 1 );
		ShapeDic.Add( '\u06DD', 1 );
		ShapeDic.Add( '\u06DE', 1 );
		ShapeDic.Add( '\u06DF', 1 );
		ShapeDic.Add( '\u06E0', 1 );
		ShapeDic.Add( '\u06E1', 1 );
		ShapeDic.Add( '\u06E2', 1 );
		ShapeDic.Add( '\u06E3', 1 );
		ShapeDic.Add( '\u06E4', 1 );
		ShapeDic.Add( '\u06E5', 1 );
		ShapeDic.Add( '\u06E6', 1 );
		ShapeDic.Add( '\u06E7', 1 );
		ShapeDic.Add( '\u06E8', 1 );
		ShapeDic.Add( '\u06E9', 1 );
		ShapeDic.Add( '\u06EA', 1 );
		ShapeDic.Add( '\u06EB', 1 );
		ShapeDic.Add( '\u06EC', 1 );
		ShapeDic.Add( '\u06ED', 1 );
		ShapeDic.Add( '\u0627', 2 ); // Joining with the left only.
		ShapeDic.Add( '\u0622', 2 );
		ShapeDic.Add( '\u0625', 2 );
		ShapeDic.Add( '\u0623', 2 );
		ShapeDic.Add( '\u062F', 2 );
		ShapeDic.Add( '\u0630', 2 );
		ShapeDic.Add( '\u0631', 2 );
		ShapeDic.Add( '\u0632', 2 );
		ShapeDic.Add( '\u0698', 2 );
		ShapeDic.Add( '\u0648', 2 );
		ShapeDic.Add( '\u0624', 2 );
		ShapeDic.Add( '\u0629', 2 );
		ShapeDic.Add( '\u06C0', 2 );
		ShapeDic.Add( '\u0649', 4 ); // Joining at both sides.
		ShapeDic.Add( '\u0688', 2 );
		ShapeDic.Add( '\u068C', 2 );
		ShapeDic.Add( '\u068D', 2 );
		ShapeDic.Add( '\u068E', 2 );
		ShapeDic.Add( '\u06BA', 2 );
		ShapeDic.Add( '\u06C5', 2 );
		ShapeDic.Add( '\u06C6', 2 );
		ShapeDic.Add( '\u06C7', 2 );
		ShapeDic.Add( '\u06C8', 2 );
		ShapeDic.Add( '\u06C9', 2 );
		ShapeDic.Add( '\u06CB', 2 );
		ShapeDic.Add( '\u06D2', 2 );
		ShapeDic.Add( '\u06D3', 2 );
		ShapeDic.Add( '\u0628', 4 ); // Joining at both sides.
		ShapeDic.Add( '\u067E', 4 );
		ShapeDic.Add( '\u062A', 4 );
		ShapeDic.Add( '\u062B', 4 );
		ShapeDic.Add( '\u062C', 4 );
		ShapeDic.Add( '\u0686', 4 );
		ShapeDic.Add( '\u062D', 4 );
		ShapeDic.Add( '\u062E', 4 );
		ShapeDic.Add( '\u0633', 4 );
		ShapeDic.Add( '\u0634', 4 );
		ShapeDic.Add( '\u0635', 4 );
		ShapeDic.Add( '\u0636', 4 );
		ShapeDic.Add( '\u0637', 4 );
		ShapeDic.Add( '\u0638', 4 );
		ShapeDic.Add( '\u0639', 4 );
		ShapeDic.Add( '\u063A', 4 );
		ShapeDic.Add( '\u0641', 4 );
		ShapeDic.Add( '\u0642', 4 );
		ShapeDic.Add( '\u06A9', 4 );
		ShapeDic.Add( '\u0644', 4 );
		ShapeDic.Add( '\u0645', 4 );
		ShapeDic.Add( '\u0646', 4 );
		ShapeDic.Add( '\u0647', 4 );
		ShapeDic.Add( '\u06CC', 4 );
		ShapeDic.Add( '\u0626', 4 );
		ShapeDic.Add( '\u064A', 4 );
		ShapeDic.Add( '\u0643', 4 );
		ShapeDic.Add( '\u0679', 4 );
		ShapeDic.Add( '\u067A', 4 );
		ShapeDic.Add( '\u067B', 4 );
		ShapeDic.Add( '\u06AF', 4 );
		ShapeDic.Add( '\u0680', 4 );
		ShapeDic.Add( '\u0683', 4 );
		ShapeDic.Add( '\u0684', 4 );
		ShapeDic.Add( '\u0687', 4 );
		ShapeDic.Add( '\u06A4', 4 );
		ShapeDic.Add( '\u06A6', 4 );
		ShapeDic.Add( '\u06AD', 4 );
		ShapeDic.Add( '\u06B1', 4 );
		ShapeDic.Add( '\u06B3', 4 );
		ShapeDic.Add( '\u06BB', 4 );
		ShapeDic.Add( '\u06BE', 4 );
		ShapeDic.Add( '\u06C1', 4 );
		ShapeDic.Add( '\u06D0', 4 );
		// Each bracket-like sign is added in both directions so GetPairedSign works from either
		// side.
		m_PairedSignDic.Add( '\u2E28', '\u2E29' );
		m_PairedSignDic.Add( '\u2E29', '\u2E28' );
		m_PairedSignDic.Add( '\u00AB', '\u00BB' );
		m_PairedSignDic.Add( '\u00BB', '\u00AB' );
		m_PairedSignDic.Add( '\u2039', '\u203A' );
		m_PairedSignDic.Add( '\u203A', '\u2039' );
		m_PairedSignDic.Add( '\u207D', '\u207E' );
		m_PairedSignDic.Add( '\u207E', '\u207D' );
		m_PairedSignDic.Add( '\u208D', '\u208E' );
		m_PairedSignDic.Add( '\u208E', '\u208D' );
		m_PairedSignDic.Add( '\u2770', '\u2771' );
		m_PairedSignDic.Add( '\u2771', '\u2770' );
		m_PairedSignDic.Add( '\u2772', '\u2773' );
		m_PairedSignDic.Add( '\u2773', '\u2772' );
		m_PairedSignDic.Add( '\u2774', '\u2775' );
		m_PairedSignDic.Add( '\u2775', '\u2774' );
		m_PairedSignDic.Add( '\u2768', '\u2769' );
		m_PairedSignDic.Add( '\u2769', '\u2768' );
		m_PairedSignDic.Add( '\u276A', '\u276B' );
		m_PairedSignDic.Add( '\u276B', '\u276A' );
		m_PairedSignDic.Add( '\u276C', '\u276D' );
		m_PairedSignDic.Add( '\u276D', '\u276C' );
		m_PairedSignDic.Add( '\u276E', '\u276F' );
		m_PairedSignDic.Add( '\u276F', '\u276E' );
		m_PairedSignDic.Add( '\uFD3E', '\uFD3F' );
		m_PairedSignDic.Add( '\uFD3F', '\uFD3E' );
		m_PairedSignDic.Add( '\uFE64', '\uFE65' );
		m_PairedSignDic.Add( '\uFE65', '\uFE64' );
		m_PairedSignDic.Add( '\uFE59', '\uFE5A' );
		m_PairedSignDic.Add( '\uFE5A', '\uFE59' );
		m_PairedSignDic.Add( '\uFE5B', '\uFE5C' );
		m_PairedSignDic.Add( '\uFE5C', '\uFE5B' );
		m_PairedSignDic.Add( '\uFE5D', '\uFE5E' );
		m_PairedSignDic.Add( '\uFE5E', '\uFE5D' );
		m_PairedSignDic.Add( '\uFF60', '\uFF5F' );
		m_PairedSignDic.Add( '\uFF5F', '\uFF60' );
		m_PairedSignDic.Add( '\uFF08', '\uFF09' );
		m_PairedSignDic.Add( '\uFF09', '\uFF08' );
		m_PairedSignDic.Add( '\uFF1C', '\uFF1E' );
		m_PairedSignDic.Add( '\uFF1E', '\uFF1C' );

		m_PairedSignDic.Add( '\u0028', '\u0029' );
		m_PairedSignDic.Add( '\u0029', '\u0028' );
		m_PairedSignDic.Add( '\u003C', '\u003E' );
		m_PairedSignDic.Add( '\u003E', '\u003C' );
		m_PairedSignDic.Add( '\u005B', '\u005D' );
		m_PairedSignDic.Add( '\u005D', '\u005B' );
		m_PairedSignDic.Add( '\u007B', '\u007D' );
		m_PairedSignDic.Add( '\u007D', '\u007B' );

		// Resources.Load returns null when no resource has that name, which leads to the error
		// branch.
		TextAsset emojiAsset = (TextAsset)Resources.Load( "EmojiSymbols" );
		if( emojiAsset == null )
		{
			Print.LogError( "Couldn't read emoji XML configuration!" );
		}
		else
		{
			using( XmlReader reader = XmlReader.Create( new StringReader( emojiAsset.text ) ) )
			{
				// Walks the XML node by node; only elements named "symbol" are read, every other
				// node is stepped over with Read.
				bool canContinue = reader.Read();
				while( canContinue == true )
				{
					if( reader.Name == "symbol" )
					{
						string code = reader.GetAttribute( "code" );
						string code2 = reader.GetAttribute( "code2" );
						if( code == null )
						{
							Print.LogError( "Invalid emoji xml!" );
						}
						else
						{
							// code and code2 are hexadecimal; a value that is not valid hex makes
							// Convert.ToInt32 throw.
							int ucode = System.Convert.ToInt32( code, 16 );
							string style = reader.GetAttribute( "style" );

							if( code2 != null ) // If combination of two chars:
							{
								int ucode2 = System.Convert.ToInt32( code2, 16 );
                                // A pair is registered only when Emoji.IsValid accepts the
                                // combined string; otherwise neither its style nor its pairing is
                                // stored.
                                if(Emoji.IsValid(char.ConvertFromUtf32(ucode) + char.ConvertFromUtf32(ucode2)))
                                {
                                    // Same key packing as the string constructor: first code point
                                    // in the low 32 bits, second in the high 32 bits.
                                    m_EmojiStyles.Add(ucode + ((long)ucode2 << 32), style);
                                    m_UnicodePairs.Add(ucode, ucode2);
                                }
                                else
                                {
                                    Debug.LogError("Do not support: " + style);
                                }
                            }
							else
							{
                                if (Emoji.IsValid(char.ConvertFromUtf32(ucode)))
                                {
                                    m_EmojiStyles.Add(ucode, style);
                                }
                                else
                                {
                                    Debug.LogError("Do not support: " + style);
                                }
                            }
						}

						// ReadOuterXml moves the reader past the whole symbol element, so its
						// content is not visited again; an empty result ends the loop.
						canContinue = reader.ReadOuterXml() != string.Empty;
					}
					else
					{
						canContinue = reader.Read();
					}
				}
			}
		}
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}

	IEnumerator<CharHunk> IEnumerable<CharHunk>.GetEnumerator()
	{
		return GetEnumerator();
	}

	/// <summary>
	/// Presizes the list but sets no maximum length.
	/// </summary>
	public static UIString CreateWithCapacity( int _Capacity )
	{
		return new UIString( _Capacity, null );
	}

	/// <summary>
	/// Length getter.
	/// </summary>
	public int Length
	{
		get { return m_CharHunks.Count; }
	}

	/// <summary>
	/// Getter for chars list. No setter because it should be heavily controlled by this class.
	/// </summary>
	public List<CharHunk> CharHunks
	{
		// Returns the live list, so changes made through it skip pairing, the length cap and
		// surrogate handling.
		get { return m_CharHunks; }
	}

	public LinkedList<WordData> Words
	{
		get;
		set;
	}

	/// <summary>
	/// Emoji styles static getter.
	/// </summary>
	public static Dictionary<long, string> EmojiStyles
	{
		get { return m_EmojiStyles; }
	}

	/// <summary>
	/// Clears character list.
	/// </summary>
	public void Clear()
	{
		m_CharHunks.Clear();
	}

	/// <summary>
	/// The cached extractor is reused while its Text equals ToString(), which rebuilds the text on
	/// every call. FontData is refreshed each time, but the delimiter is passed only when a new
	/// extractor is created.
	/// </summary>
	public WordExtractor GetWordExtractor( FontData _FontData, char delimiter = ' ' )
	{
		if( m_WordExtractor == null || m_WordExtractor.Text != ToString() )
		{
			m_WordExtractor = new WordExtractor( _FontData, this, delimiter );
		}
		m_WordExtractor.FontData = _FontData;
		return m_WordExtractor;
	}

	/// <summary>
	/// Inserts hunks one by one through Insert. Returns false once the cap is reached, leaving the
	/// hunks inserted so far in place; hunks that Insert merges or refuses still count as
	/// processed.
	/// </summary>
	public bool InsertRange( int _Index, UIString _String )
	{
		// Validate requirements:
		if( _Index < 0 || _Index > Length )
		{
			Print.LogError( "Index should be in [0,Length], not " + _Index );
			return false;
		}

		int currentIndex = _Index;
		for( int i = 0; i < _String.Length; i++ )
		{
			// m_MaxLength == Length is false when the cap is null, so unbounded strings never stop
			// here.
			if( m_MaxLength != null && m_MaxLength == Length )
			{
				return false;
			}

			// currentIndex advances only when a new list entry was created; after a merge into the
			// previous hunk the next hunk still goes right after it.
			if( Insert( currentIndex, _String.CharHunks[i] ) == true )
			{
				currentIndex++;
			}
		}
		return true;
	}

	// This function will ensure that lines of pair characters will always be stored in the same character hunk:
	public bool Insert( int _Index, CharHunk _Hunk )
	{
		// The cap is checked before anything else, so on a full string even a merge with the
		// previous hunk is refused.
		if( m_CharHunks.Count == m_MaxLength )
		{
			return false;
		}

		// Validate requirements:
		if( _Index < 0 || _Index > Length )
		{
			Print.LogError( "Index should be in [0,Length], not " + _Index );
			return false;
		}

		// If the inserted hunk also pairs of previous hunk
		if( _Index > 0 )
		{
			CharHunk oldHunk = m_CharHunks[_Index - 1];
			int? oldSymbol = oldHunk.ToInt32();
			int? symbol2 = _Hunk.ToInt32();

			// When the previous hunk starts a registered pair and this hunk is its partner, the
			// two are merged in place with the pair's style. The method returns false because no
			// new entry was added and Length is unchanged.
			if( symbol2 != null && oldSymbol != null && m_UnicodePairs.ContainsKey( oldSymbol.Value ) && m_UnicodePairs[oldSymbol.Value] == symbol2.Value )
			{
				m_CharHunks[_Index - 1] = new CharHunk( oldHunk.Hunk + _Hunk.Hunk, GetEmojiStyle( oldSymbol.Value + ( ( (long)symbol2.Value ) << 32 ) ) );
				return false;
			}
		}

		// Hunks reporting IsVariationSelector are dropped and never stored.
		if( _Hunk.IsVariationSelector == true )
		{
			return false;
		}

		m_CharHunks.Insert( _Index, _Hunk );
		return true;
	}

	public bool Append( int _Value )
	{
		// Hunks built from a code point carry no emoji style; char.ConvertFromUtf32 throws for
		// values outside the valid code point range or in the surrogate range.
		return Append( new CharHunk( char.ConvertFromUtf32( _Value ), null ) );
	}

	public bool Append( CharHunk _Hunk )
	{
		// Appending at Count lets Insert merge the hunk into a pair with the current last hunk.
		return Insert( m_CharHunks.Count, _Hunk );
	}

	public void Append( UIString _Other )
	{
		// Copies the other string's hunks directly, with no pairing at the seam and no length cap.
		m_CharHunks.AddRange( _Other.m_CharHunks );
	}

	public bool Prepend( CharHunk _Hunk )
	{
		return Insert( 0, _Hunk );
	}

	public void Prepend( UIString _Other )
	{
		// Same as Append(UIString) but at the front; neither pairing nor the cap is applied.
		m_CharHunks.InsertRange( 0, _Other.m_CharHunks );
	}

	public UIString Substring( int _Index )
	{
		// Takes everything from _Index to the end.
		return Substring( _Index, Length - _Index );
	}

	public UIString Substring( int _Index, int _Length )
	{
		// List.CopyTo throws when the range runs past the list; the result has no maximum length.
		CharHunk[] charHunks = new CharHunk[_Length];
		m_CharHunks.CopyTo( _Index, charHunks, 0, _Length );
		return new UIString( charHunks );
	}

	/// <summary>
	/// Compares only the first UTF-16 unit of each hunk with _Char. n separators always give n + 1
	/// parts, including empty ones: "a,b," split on ',' gives "a", "b" and "".
	/// </summary>
	public UIString[] Split( char _Char )
	{
		List<UIString> result = new List<UIString>();

		int startIndex = 0;
		for( int i = 0; i < m_CharHunks.Count; i++ )
		{
			if( m_CharHunks[i].Hunk[0] == _Char )
			{
				result.Add( Substring( startIndex, i - startIndex ) );
				startIndex = i + 1;
			}
		}
		result.Add( Substring( startIndex, m_CharHunks.Count - startIndex ) );
		return result.ToArray();
	}

	/// <summary>
	/// Same parts as Split, in reverse order, because each part is inserted at the front: "a,b"
	/// gives "b" then "a".
	/// </summary>
	public UIString[] SplitRevert( char _Char )
	{
		List<UIString> result = new List<UIString>();

		int startIndex = 0;
		for( int i = 0; i < m_CharHunks.Count; i++ )
		{
			if( m_CharHunks[i].Hunk[0] == _Char )
			{
				result.Insert( 0, Substring( startIndex, i - startIndex ) );
				startIndex = i + 1;
			}
		}
		result.Insert( 0, Substring( startIndex, m_CharHunks.Count - startIndex ) );
		return result.ToArray();
	}

	/// <summary>
	/// Feeds text one UTF-16 unit at a time. A high surrogate is held back and reported as false;
	/// the matching low surrogate, sent for the same index, completes one hunk. An unexpected or
	/// mismatched surrogate drops the buffer and returns false.
	/// </summary>
	public bool Insert( int _Index, char _Character )
	{
		// First confront all possible situations where input might be wrong:
		if( _Index < 0 )
		{
			Print.LogError( "Index can't be below zero!" );
			return false;
		}
		if( _Index > m_CharHunks.Count )
		{
			Print.LogError( "Index is more then charHunk count!" );
			return false;
		}

		// A case when we already have a high surrogate character stored in buffer.
		if( m_HighSurrogateBuffer != null )
		{
			// Index is supposed to be equal to index of recently received high surrogate:
			if( m_HighSurrogateBufferIndex != _Index )
			{
				// A different index means the low half never came, so the stored high surrogate is
				// dropped and the new character is refused as well.
				Print.Log( "Not received low surrogate for previously received high surrogate " + (int)m_HighSurrogateBuffer.Value + " at index " + m_HighSurrogateBufferIndex );
				m_HighSurrogateBuffer = null;
				return false;
			}
			// If there is high surrogate in buffer, but received char is low, then everything is fine:
			else if( char.IsLowSurrogate( _Character ) == true )
			{
				// The list may have shrunk since the high surrogate was buffered, which would
				// leave the stored index past the end.
				if( m_HighSurrogateBufferIndex > m_CharHunks.Count )
				{
					Print.LogError( "Invalid high surrogate buffer index: " + m_HighSurrogateBufferIndex );
					return false;
				}

				CharHunk newHunk = new CharHunk( new string( new char[]{ m_HighSurrogateBuffer.Value, _Character } ), GetEmojiStyle( char.ConvertToUtf32( m_HighSurrogateBuffer.Value, _Character ) ) );
				// The buffer is cleared before inserting, so a refused insert cannot leave a stale
				// surrogate behind.
				m_HighSurrogateBuffer = null; // Reset buffer states
				return Insert( m_HighSurrogateBufferIndex, newHunk );
			}
			// if there is high surrogate in buffer, and recently received char also is high, that means that previous high is corrupted(incorrectly received),
			// thus we simply forget it:
			else
			{
				m_HighSurrogateBuffer = null;
				Print.LogError( "Expected low surrogate" );
				return false;
			}
		}

		// No previous unfinished high surrogates. Check if there is something wrong with current character and act correspondingly:
		if( char.IsHighSurrogate( _Character ) == true )
		{
			// Nothing is inserted yet; the caller sees false and must send the low surrogate at
			// the same index next.
			m_HighSurrogateBuffer = _Character;
			m_HighSurrogateBufferIndex = _Index;
			return false;
		}
		else if( char.IsLowSurrogate( _Character ) == true )
		{
			Print.Log( "Got unexpected low surrogate" );
			return false;
		}

		// A plain BMP character becomes its own hunk and still passes through pairing and the cap.
		return Insert( _Index, new CharHunk( _Character ) );
	}

	public bool Append( char _Character )
	{
		// Uses the surrogate-aware path, so a char appended here can be buffered rather than
		// stored.
		return Insert( Length, _Character );
	}

	public bool AppendRange( UIString _String )
	{
		return InsertRange( Length, _String );
	}

	/// <summary>
	/// Removes the character hunk at the specified index.
	/// </summary>
	/// <param name="_Index">Index.</param>
	public void Remove( int _Index )
	{
		// Validate requirements:
		if( _Index < 0 )
		{
			Print.LogError( "Index should be >= 0!" );
			return;
		}
		if( _Index >= Length )
		{
			Print.LogError( "Index should be < Length!" );
			return;
		}
		m_CharHunks.RemoveAt( _Index );
	}

	public override string ToString()
	{
		// Concatenates the hunk texts, giving the plain string with pairs and surrogates kept
		// together.
		StringBuilder builder = new StringBuilder();
		foreach( CharHunk hunk in m_CharHunks )
		{
			builder.Append( hunk.Hunk );
		}
		return builder.ToString();
	}

	public UIString Revert()
	{
		// Reverses hunk order, so pairs and surrogate pairs stay intact. The result has no maximum
		// length, and Prepend never merges because it inserts at index 0.
		UIString result = new UIString();
		foreach( CharHunk hunk in this )
		{
			result.Prepend( hunk );
		}
		return result;
	}

	/// <summary>
	/// Keeps the longest tail of hunks whose summed widths fit _maxWidth, walking back from the
	/// end. The last hunk is always kept even if it alone is wider: with widths 3, 4, 5 and a
	/// maximum of 8, 5 is kept, 5 + 4 = 9 exceeds 8, so only the last hunk remains.
	/// </summary>
	public UIString TruncateBeginning( FontData _FontData, float _maxWidth )
	{
		UIString result = new UIString();
		float lineWidth = 0;
		bool firstSymbol = true;
		bool exit = false;

		for( int i = m_CharHunks.Count - 1; i >= 0 && exit == false; i-- )
		{
			float width = _FontData.GetCharacterWidth( m_CharHunks[i] );

			// Stops at the first hunk that does not fit, so no earlier, narrower hunk is
			// considered after it.
			if( firstSymbol == true || lineWidth + width <= _maxWidth )
			{
				result.Prepend( m_CharHunks[i] );
				lineWidth += width;
				firstSymbol = false;
			}
			else
			{
				exit = true;
			}
		}

		return result;
	}

	/// <summary>
	/// The first line is copied with its own maximum length and cut to it; later lines are appended
	/// with no cap.
	/// </summary>
	public static UIString Join( char _Char, UIString[] _Lines )
	{
		if( _Lines.Length < 1 )
		{
			return new UIString();
		}

		UIString result = new UIString();
		result = new UIString( _Lines[0] );

		for( int j = 1; j < _Lines.Length; j++ )
		{
			// Goes through Append(char), so a surrogate separator would be buffered instead of
			// stored.
			result.Append( _Char );
			result.Append( _Lines[j] );
		}
		return result;
	}

	/// <summary>
	/// Swaps each low surrogate that sits directly before a high surrogate into high-low order;
	/// correctly ordered pairs and all other characters are copied as they are. Units L H x become
	/// H L x.
	/// </summary>
	public static string FixString( string _Input )
	{
		StringBuilder builder = new StringBuilder();

		for( int i = 0; i < _Input.Length; i++ )
		{
			if( i < _Input.Length - 1 )
			{
				// Only pairs lying side by side are repaired; each match consumes both units.
				if( char.IsLowSurrogate( _Input[i] ) == true && char.IsHighSurrogate( _Input[i + 1] ) == true )
				{
					builder.Append( _Input[i + 1] );
					builder.Append( _Input[i] );
					i++;
					continue;
				}

				if( char.IsLowSurrogate( _Input[i + 1] ) == true && char.IsHighSurrogate( _Input[i] ) == true )
				{
					builder.Append( _Input[i] );
					builder.Append( _Input[i + 1] );
					i++;
					continue;
				}
			}

			builder.Append( _Input[i] );
		}

		return builder.ToString();
	}

	/// <summary>
	/// Writes each UTF-16 unit as uppercase hex with no padding, separated by spaces: units 10 and
	/// 255 give "A FF".
	/// </summary>
	public static string ToHexString( string _Input )
	{
		string result = string.Empty;
		for( int i = 0; i < _Input.Length; i++ )
		{
			result += ( (int)_Input[i] ).ToString( "X" );
			if( i != _Input.Length - 1 )
			{
				result += " ";
			}
		}
		return result;
	}

	public static string GetEmojiStyle( char _Character )
	{
		return GetEmojiStyle( (long)_Character );
	}

	/// <summary>
	/// Returns null when the code or packed pair key has no style.
	/// </summary>
	public static string GetEmojiStyle( long _CharacterCode )
	{
		string result = null;
		m_EmojiStyles.TryGetValue( _CharacterCode, out result );
		return result;
	}

	public CharHunk this[int index]
	{
		get { return m_CharHunks[index]; }
		// Replaces the hunk directly, without pairing or surrogate checks.
		set { m_CharHunks[index] = value; }
	}

	/// <summary>
	/// Produces a new string where each joining letter is replaced by the form that fits its
	/// neighbours, using ShapeDic for shape and CharDic for the base code. Emoji hunks, marks and
	/// unknown characters are copied unchanged. Some letter sequences collapse into a single
	/// character. The result has no maximum length.
	/// </summary>
	public UIString CombineSymbols()
	{
		UIString result = CreateWithCapacity( this.Length );
		CharProperties previous = new CharProperties( 0, 0 ), current = new CharProperties( 0, 0 ), next = new CharProperties( 0, 0 );

		for( int i = 0; i < this.Length; )
		{
			// Emoji hunks are copied unchanged and take no part in shaping.
			if( this[i].IsEmoji == true )
			{
				result.Append( this[i] );
				i++;
			}
			else
			{
				current.Value = this[i].ToInt32();
				// TryGetValue leaves Shape as 0 for code points not in ShapeDic.
				ShapeDic.TryGetValue( current.Value, out current.Shape );

				// Finds the next hunk that is not a shape-1 mark; if every following hunk is a
				// mark, next ends as the last of them.
				for( int j = i + 1; j < this.Length; j++ )
				{
					next.Value = this[j].ToInt32();
					ShapeDic.TryGetValue( next.Value, out next.Shape );
					if( next.Shape != 1 )
					{
						break;
					}
				}

				// Same search backwards for the previous non-mark hunk; when i is 0 the loop
				// doesn't run and the i != 0 checks below stand in for it.
				for( int j = i - 1; j >= 0; j-- )
				{
					previous.Value = this[j].ToInt32();
					ShapeDic.TryGetValue( previous.Value, out previous.Shape );
					if( previous.Shape != 1 )
					{
						break;
					}
				}

				// "ريال"
				if( current.Value == '\u0631' && i + 3 < this.Length && this[i + 1].ToInt32() == '\u064A' && this[i + 2].ToInt32() == '\u0627' && this[i + 3].ToInt32() == '\u0644' )
				{
					byte next2Char = 0;
					if( i + 4 >= Length || ShapeDic.TryGetValue( this[i + 4].ToInt32(), out next2Char ) == false || next2Char == 4 && next2Char == 2 )
					{
						// Reached when the four-letter sequence ends the string or is followed by
						// a hunk with no ShapeDic entry; the four hunks become one character and i
						// skips past all of them.
						result.Append( '\uFDFC' );
						i += 4;
						continue;
					}
				}

				// "ﻼ" & "ﻻ"
				if( current.Value == '\u0644' && i + 1 < this.Length )
				{
					if( this[i + 1].ToInt32() == '\u0627' )
					{
						// In each case the first literal is used when the previous letter joins on
						// both sides and the second when it does not; both hunks are consumed.
						result.Append( previous.Shape == 4 ? 'ﻼ' : 'ﻻ' );
						i += 2;
						continue;
					}
					else if( this[i + 1].ToInt32() == '\u0625' )
					{
						result.Append( previous.Shape == 4 ? 'ﻺ' : 'ﻹ' );
						i += 2;
						continue;
					}
					else if( this[i + 1].ToInt32() == '\u0623' )
					{
						result.Append( previous.Shape == 4 ? 'ﻸ' : 'ﻷ' );
						i += 2;
						continue;
					}
					else if( this[i + 1].ToInt32() == '\u0622' )
					{
						result.Append( previous.Shape == 4 ? 'ﻶ' : 'ﻵ' );
						i += 2;
						continue;
					}
				}

				// For a both-sides letter with base B: a middle letter joined on both sides gives
				// B+3, joined only forward gives B+2, only backward gives B+1, neither gives B.
				if( current.Shape == 4 )
				{
					if( i != 0 )
					{
						if( i == this.Length - 1 )
						{
							if( previous.Shape == 4 || previous.Value == '\u0640' )
							{
								result.Append( (char)( CharDic[current.Value] + 1 ) );
							}
							else
							{
								result.Append( (char)CharDic[current.Value] );
							}
						}
						else
						{
							if( next.Shape == 2 || next.Shape == 4 || next.Value == '\u0640' )
							{
								if( previous.Shape == 4 || previous.Value == '\u0640' )
								{
									if( current.Value == '\u0649' )
									{
										result.Append( '\uFBE9' );
									}
									else
									{
										result.Append( (char)( CharDic[current.Value] + 3 ) );
									}
								}
								else
								{
									if( current.Value == '\u0649' )
									{
										result.Append( '\uFBE8' );
									}
									else
									{
										result.Append( (char)( CharDic[current.Value] + 2 ) );
									}
								}
							}
							else
							{
								if( previous.Shape == 4 || previous.Value == '\u0640' )
								{
									result.Append( (char)( CharDic[current.Value] + 1 ) );
								}
								else
								{
									result.Append( (char)CharDic[current.Value] );
								}
							}
						}
					}
					else
					{
						// First letter: nothing before it, so only a forward join is possible,
						// giving B+2 or B.
						if( next.Shape == 2 || next.Shape == 4 || next.Value == '\u0640' )
						{
							if( current.Value == '\u0649' )
							{
								result.Append( '\uFBE8' );
							}
							else
							{
								result.Append( (char)( CharDic[current.Value] + 2 ) );
							}
						}
						else
						{
							if( current.Value == '\u0649' )
							{
								result.Append( '\uFEEF' );
							}
							else
							{
								result.Append( (char)( CharDic[current.Value] ) );
							}
						}
					}
				}
				else if( current.Shape == 2 )
				{
					if( i != 0 )
					{
						if( previous.Shape == 4 || previous.Value == '\u0640' )
						{
							result.Append( (char)( CharDic[current.Value] + 1 ) );
						}
						else
						{
							result.Append( (char)CharDic[current.Value] );
						}
					}
					else
					{
						result.Append( (char)CharDic[current.Value] );
					}
				}
				else
				{
					// Shape 0 and shape-1 marks are copied as their code point; marks are
					// therefore kept, each on its own iteration.
					result.Append( current.Value );
				}

				i++;
			}
		}
		return result;
	}

	/// <summary>
	/// Checks whether specified unicode char is of 'right to left' reading direction.
	/// </summary>
	/// <returns><c>true</c>, if right to left was ised, <c>false</c> otherwise.</returns>
	/// <param name="_Ent">Enter.</param>
	public static bool IsRightToLeft( int _Ent )
	{
		// All bounds are exclusive: 1434 is inside the first range, 1433 and 1632 are not.
		if( ( _Ent > 1433 && _Ent < 1632 ) || ( _Ent > 1641 && _Ent < 1776 ) || ( _Ent > 1785 && _Ent < 1792 ) ||
			( _Ent > 65129 && _Ent < 65280 ) || ( _Ent > 64329 && _Ent < 65022 ) ||
			( _Ent > 1865 && _Ent < 1920 ) )
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Determines whether specified unicode char is numeric.
	/// </summary>
	/// <returns><c>true</c> if this the specified _Ent is weak; otherwise, <c>false</c>.</returns>
	/// <param name="_Ent">Specified char.</param>
	public static bool IsWeak( int _Ent )
	{
		// Inclusive range 48 to 57.
		if( _Ent >= 48 && _Ent <= 57 )
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Determines whether specified unicode char is paired sign.
	/// </summary>
	/// <returns><c>true</c> if this instance is paired sign the specified _Ent; otherwise, <c>false</c>.</returns>
	/// <param name="_Ent">Specified char.</param>
	public static bool IsPairedSign( int _Ent )
	{
		if( m_PairedSignDic.ContainsKey( _Ent ) )
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Takes unicode char and searches in dictionary for corresponding pair.
	/// </summary>
	/// <returns>The paired sign.</returns>
	/// <param name="_Ent">Specified char.</param>
	public static int GetPairedSign( int _Ent )
	{
		// Throws KeyNotFoundException for a code point with no pair, so callers check IsPairedSign
		// first.
		return m_PairedSignDic[_Ent];
	}

	/// <summary>
	/// Determines whether specified unicode char is neutral.
	/// </summary>
	/// <returns><c>true</c> if this instance is neutral the specified _Ent; otherwise, <c>false</c>.</returns>
	/// <param name="_Ent">Specified char.</param>
	public static bool IsNeutral( int _Ent )
	{
		foreach( int character in m_NeutralCharacters )
		{
			if( character == _Ent )
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Checks whether specified unicode char is of 'left to right' reading direction.
	/// </summary>
	/// <returns><c>true</c>, if left to right was ised, <c>false</c> otherwise.</returns>
	/// <param name="_Ent">Enter.</param>
	public static bool IsLeftToRight( int _Ent )
	{
		// Anything that is not right-to-left, weak or neutral counts as left-to-right, including
		// emoji and unknown code points.
		if( IsRightToLeft( _Ent ) == false && IsWeak( _Ent ) == false && IsNeutral( _Ent ) == false )
		{
			return true;
		}
		return false;
	}

	public List<CharHunk>.Enumerator GetEnumerator()
	{
		// Returns the list's struct enumerator, so foreach over a UIString avoids boxing; the
		// explicit interface versions above box it.
		return m_CharHunks.GetEnumerator();
	}

	public bool IsEqualTo( UIString _Obj )
	{
		if( this == null || _Obj == null )
		{
			return false;
		}

		// Hunks are compared by ToInt32 only, so emoji styles are ignored.
		if( this.Length != _Obj.Length )
		{
			return false;
		}

		for( int i = 0; i < this.Length; i++ )
		{
			if( this[i].ToInt32() != _Obj[i].ToInt32() )
			{
				return false;
			}
		}
		return true;
	}

	private void CutString()
	{
		// With a maximum of 3 and 5 hunks, the 2 hunks from index 3 are removed.
		if( m_MaxLength != null && Length > m_MaxLength )
		{
			m_CharHunks.RemoveRange( m_MaxLength.Value, Length - m_MaxLength.Value );
		}
	}

	/// <summary>
	/// Reads one code point starting at _Index and leaves _Index after the units it consumed.
	/// Returns null, after logging, at the end of input or for an unpaired surrogate.
	/// </summary>
	private static int? ReadSymbol( string _Input, ref int _Index )
	{
		if( _Index >= _Input.Length )
		{
			Print.LogError( "Index our of bounds!" );
			return null;
		}

		// The index moves past the first unit before any check, so even a rejected unit is
		// consumed.
		char firstChar = _Input[_Index++];

		// If first char is high surrogate, then:
		if( char.IsHighSurrogate( firstChar ) == true )
		{
			// A high surrogate as the final unit has no partner; it stays consumed and yields
			// null.
			if( _Index == _Input.Length )
			{
				Print.LogWarning( "Expected low surrogate after: " + ( (int)firstChar ).ToString( "X" ) + " got EOL instead" );
				return null;
			}
			char nextChar = _Input[_Index++];

			if( char.IsLowSurrogate( nextChar ) == false )
			{
				Print.LogWarning( "Expected low surrogate after: " + ( (int)firstChar ).ToString( "X" ) + " Instead got this: " + ( (int)nextChar ).ToString( "X" ) + " Index: " + _Index );
				return null;
			}

			return char.ConvertToUtf32( firstChar, nextChar );
		}

		// If first char is low surrogate, then this is reverse order. Such pieces are not supposed to be alone. Log all situations when not:
		if( char.IsLowSurrogate( firstChar ) == true )
		{
			// A lone low surrogate yields null but stays consumed, so callers continue after it.
			Print.LogWarning( "Unexpected low surrogate: " + ( (int)firstChar ).ToString( "X" ) + " Index: " + _Index );
			return null;
		}

		return firstChar;
	}

	public static UIString operator +( UIString _Str1, UIString _Str2 )
	{
		// The copy keeps _Str1's maximum length and is cut to it; _Str2's hunks then go through
		// Append, so pairs merge at the seam and hunks past the cap are dropped.
		UIString newString = new UIString( _Str1, true );
		foreach( CharHunk ch in _Str2 )
		{
			newString.Append( ch );
		}
		return newString;
	}
}

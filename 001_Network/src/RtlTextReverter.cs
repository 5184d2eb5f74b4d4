using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// Method reverts some parts of the text in accordance with right to left typing
/// 
///! Never use something like temporary string hunking to make string usage. It will slow down the method at least in two times
/// 

public class RtlTextReverter {
	
	private class PairedTrace {
		public int Open;
		public int? Close;
		public int PairedSign;

		public PairedTrace(int _Place, int _PairedSign) {
			Open = _Place;
			PairedSign = _PairedSign;
			Close = null;
		}
	}
	
	private UIString[] m_Result;
	private bool       m_IsFirstRtl;
	
	public RtlTextReverter() {
	}

	// Algorithm colored of standard (read some intro: http://www.w3.org/International/clreq#candidate_recommendations__inline_level_layout)

	// Invoke text processing
	public void Process(UIString[] _Lines) {
		m_Result = new UIString[_Lines.Length];
		
		for (int iLine = 0; iLine < _Lines.Length; ++iLine) {
			m_Result[iLine] = ProcessPiece(_Lines[iLine], TracePaires(_Lines[iLine]), 0, _Lines[iLine]);
		}
	}

    /// Returns processed text
    public UIString[] GetResult() {
		return m_Result;
	}

	// Find brackets and other paired signs in piece of text, connects open and close signs
	// into a list of traces.
	LinkedList<PairedTrace> TracePaires(UIString _Text) {
		LinkedList<PairedTrace> result = new LinkedList<PairedTrace>();

		LinkedListNode<PairedTrace> current = null;

		for (int i = 0; i < _Text.Length; ++i) {
			CharHunk hunk = _Text[i];
			if (current != null && current.Value.PairedSign == hunk.ToInt32()) {
				current.Value.Close = i;
				current = current.Previous;
			} else if (hunk.Direction == CharHunkDirection.Paired) {
				current = result.AddLast(new PairedTrace(i, UIString.GetPairedSign(hunk.ToInt32())));
			}
		}

		return result;
	}
	
	/// Check wether exists RTL after neutral characters: http://www.w3.org/International/clreq#direction-continued
	/// IF there is RTL after neutral characters then treat netural as RTL
	/// IF there is no RTL after neutral characters then treat netural as LTR
	private UIString ProcessPiece(UIString _Piece, LinkedList<PairedTrace> _Paires, int _Offset = 0, UIString _Original = null) {
		// Whether the first strong character is right-to-left decides where trailing neutrals go
		// at the end of the piece.
		m_IsFirstRtl = false;
		foreach (var hunk in _Piece) {
			var direction = hunk.Direction;

			if (direction == CharHunkDirection.RightToLeft) {
				m_IsFirstRtl = true;
				break;
			}
			else if (direction == CharHunkDirection.LeftToRight)
				break;
		}
		bool isFirstRtl = m_IsFirstRtl;
		
		// left collects the output from right to left, right holds the current left-to-right run,
		// and buffer holds neutrals until the next strong character picks their side.
		UIString left = UIString.CreateWithCapacity(_Piece.Length);    // Поток с левой стороны
		UIString right = UIString.CreateWithCapacity(_Piece.Length);    // Поток с правого края из которого потом сформируется output
		UIString buffer = UIString.CreateWithCapacity(_Piece.Length);     // Поток с нейтральными символами перед ними, 
		bool prevRTL = false;         // было встречено RTL символы
		bool prevBuf = false;         // были встречены нейтральные символы
		
		var pair = _Paires.First;
		
		for (int i = 0; i < _Piece.Length; i++) {
			var hunk = _Piece[i];
			var direction = hunk.Direction;
			switch (direction) {
				case CharHunkDirection.Paired:
					// _Offset turns the local index into a line index, because traces hold
					// positions in _Original.
					if (pair != null && i + _Offset == pair.Value.Open) {
						if (pair.Value.Close != null) {
							PairedTrace pairedTrace = pair.Value;
							pair = pair.Next;
							// Removing the front trace before recursing lets nested pieces see
							// their own inner brackets first.
							_Paires.RemoveFirst();
							var pairedstring = ProcessPiece(_Original.Substring(pairedTrace.Open + 1, pairedTrace.Close.Value - pairedTrace.Open - 1),
								_Paires, pairedTrace.Open + 1, _Original);
							pairedstring.Prepend(_Original[pairedTrace.Open]);
							pairedstring.Append(_Original[pairedTrace.Close.Value]);
							// The bracketed text plus both signs is consumed at once. For "(ab)"
							// at i, i moves on 3, and the loop's ++ skips past ')'.
							i += pairedstring.Length - 1; // -1 because we are in for

							if (prevRTL) {
								if (prevBuf) {
									left.Prepend(buffer.Revert());
								}
								left.Prepend(pairedstring);
							} else {
								if (prevBuf) {
									right.Append(buffer);
								}
								right.Append(pairedstring);
							}

							if (prevBuf) {
								buffer.Clear();
								prevBuf = false;
							}

							continue;
						}
					}

					buffer.Append(hunk);
					prevBuf = true;
					break;
				case CharHunkDirection.Neutral:
					buffer.Append(hunk);
					prevBuf = true;
					break;
				case CharHunkDirection.LeftToRight:
					if (prevBuf) {
						if (prevRTL) {
							left.Prepend(buffer.Revert());
						} else {
							right.Append(buffer);
						}
						buffer.Clear();
						prevBuf = false;
					}
					
					prevRTL = false;
					right.Append(hunk);
					break;
				case CharHunkDirection.RightToLeft:
					if (!prevRTL) {
						if (prevBuf) {
							// Neutrals between a left-to-right run and a right-to-left character
							// go reversed before the run, then the whole run is flushed into left.
							right.Prepend(buffer.Revert());
						}
						
						left.Prepend(right);
						right.Clear();
						if (prevBuf) {
							buffer.Clear();
						}
						prevBuf = false;
					} else if (prevBuf) {
						left.Prepend(buffer.Revert());
						buffer.Clear();
						prevBuf = false;
					}
					
					prevRTL = true;
					left.Prepend(hunk);
					
					break;
				default:
					Print.LogError("Undefined text direction: " + hunk.Hunk);
					break;
			}
		}

		// The order of these branches matters: trailing neutrals follow the last strong direction,
		// then the first strong direction, and otherwise stay left-to-right.
		if (prevBuf && prevRTL) { // it is important because right part has not yet been processed
			left.Prepend(buffer.Revert());
		} else if (prevBuf && isFirstRtl) {
			right.Prepend(buffer.Revert());
			left.Prepend(right);
		} else if (prevBuf) {
			right.Append(buffer);
			left.Prepend(right);
		} else {
			left.Prepend(right);
		}
		
		return left;
	}
}

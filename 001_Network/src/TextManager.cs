/*
 * Loads line-breaking rules from text assets into two character sets and answers whether a
 * character may start or end a line. Awake fills the sets before publishing instance, so queries
 * made through instance see loaded rules. Rules from all assets are merged.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class TextManager : MonoBehaviour
{
    /// <summary>
    /// Each asset's second line lists characters banned at a line start and its third line lists
    /// those banned at a line end; the first line is not read.
    /// </summary>
    public TextAsset[] LineBreakRules;
    
    private HashSet<char> LiteralsNotPermittedInTheLineStart;
    private HashSet<char> LiteralsNotPermittedInTheLineEnd;

    #region Singleton
    public static TextManager instance { get; private set; }
    #endregion

    #region MonoBehaviour
    void Awake()
    {
        InitGlyphData();

        instance = this;
    }

    void OnDestroy()
    {
        instance = null;
    }
    #endregion

    #region Public methods
    public bool IsNotPermittedInTheLineStart(char _Value)
    {
        return LiteralsNotPermittedInTheLineStart.Contains(_Value);
    }

    public bool IsNotPermittedInTheLineEnd(char _Value)
    {
        return LiteralsNotPermittedInTheLineEnd.Contains(_Value);
    }
    #endregion

    #region Private methods
    // Load data
    void InitGlyphData()
    {
        LiteralsNotPermittedInTheLineStart = new HashSet<char>();
        LiteralsNotPermittedInTheLineEnd = new HashSet<char>();

        foreach (TextAsset ta in LineBreakRules)
        {
            // Null entries in the inspector array are skipped.
            if (ta == null)
                continue;

            string fileText = ta.text;
            string[] data = fileText.Split('\n');

            // Splitting on '\n' needs at least two newlines to produce three lines. Shorter assets
            // are skipped with a warning.
            if (data.Length < 3)
            {
                Print.LogWarning("Line break rules are missing");
                continue;
            }

            // For example, the text "hdr\n)]\n([" bans ')' and ']' at a line start and '(' and '['
            // at a line end.
            string notInTheLineStart = data[1];
            string notInTheLineEnd = data[2];

            if (String.IsNullOrEmpty(notInTheLineStart) || String.IsNullOrEmpty(notInTheLineEnd))
            {
                Print.LogWarning("Line break rules are empty");
                continue;
            }

            foreach (char ch in notInTheLineStart)
            {
                if (!LiteralsNotPermittedInTheLineStart.Contains(ch))
                {
                    LiteralsNotPermittedInTheLineStart.Add(ch);
                }
            }
            // Removing the space after merging means a space used to separate characters in the
            // rule line is never treated as banned.
            LiteralsNotPermittedInTheLineStart.Remove(' ');

            foreach (char ch in notInTheLineEnd)
            {
                if (!LiteralsNotPermittedInTheLineEnd.Contains(ch))
                {
                    LiteralsNotPermittedInTheLineEnd.Add(ch);
                }
            }
            LiteralsNotPermittedInTheLineEnd.Remove(' ');
        }
    }
    #endregion
}

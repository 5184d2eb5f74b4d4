/*
 * Describes how a UI element's text and background look in each interaction state, and lays out
 * its text. Per-state sprite data lives in four UIStyleState objects that the getters pick by
 * UIStyleStateType, while padding and font settings are shared by all states. Text is measured by
 * running SplitText, then CalcSize over the lines, then CalcScreenSize to add padding. When
 * FitText is set, a shrunken copy from GetFitStyle does the measuring. SplitText requests glyphs
 * into the font texture, cuts the text into words with WordExtractor and packs them into lines
 * with LineBuilder, keeping TextManager's rules on characters that cannot start or end a line.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

#pragma warning disable 0649

[Serializable]
public class UIStyle
{
   #region  Serializable

    public string   Name;

    public UIStyleState StateNormal;
    public UIStyleState StateActive;
    public UIStyleState StateHover;
    public UIStyleState StateFocused;

    public RectOffset   Border          = new RectOffset();
    public RectOffset   Padding         = new RectOffset();
    public Color        FontColor       = Color.white;
    public Font         Font;
    /// <summary>
    /// Font size in layout units. FontSizePP scales it to pixels for glyph lookups, while emoji are
    /// measured at this unscaled value.
    /// </summary>
    public int          FontSize;
    /// <summary>
    /// Lower bound for GetFitStyle: shrinking never goes below this size.
    /// </summary>
    public int          FontSizeMinimum;
    public FontStyle    FontStyle;
    public TextAnchor   Alignment;
    public WrapStyles   WrapStyle;
    /// <summary>
    /// When true and a width is given, CalcSize measures with a copy from GetFitStyle whose font is
    /// shrunk to fit that width.
    /// </summary>
    public bool         FitText;
    /// <summary>
    /// Selects the pixel-perfect paths. Sprite sizes are divided by UICamera.pixelSize instead of
    /// the sprite's own scale, and padding is applied through UIUtils with the state's scale.
    /// </summary>
    public bool         PixelPerfect;
    public UITextEffect TextEffect;
    public Vector2      ContentOffset;

    public AudioClip    ClickSfx;

    #endregion //  Serializable
    
    /// <summary>
    /// Every state is created non-null here, so the null checks in the getters only matter when a
    /// state field is later set to null.
    /// </summary>
    public UIStyle()
    {
        StateNormal     = new UIStyleState();
        StateHover      = new UIStyleState();
        StateActive     = new UIStyleState();
        StateFocused    = new UIStyleState();
    }
    
    /// <summary>
    /// Deep-copies the style: Border, Padding and all four states are new objects, so editing the
    /// copy leaves the source untouched, while the Font and ClickSfx references are shared. A null
    /// source gives the same result as the default constructor.
    /// </summary>
    public UIStyle(UIStyle _Style)
    {
        if (_Style == null)
        {
            StateNormal     = new UIStyleState();
            StateHover      = new UIStyleState();
            StateActive     = new UIStyleState();
            StateFocused    = new UIStyleState();
        }
        else
        {
            Name = _Style.Name;
            Border             = new RectOffset(_Style.Border.left, _Style.Border.right, _Style.Border.top, _Style.Border.bottom);
            Padding            = new RectOffset(_Style.Padding.left, _Style.Padding.right, _Style.Padding.top, _Style.Padding.bottom);
            FontColor          = _Style.FontColor;
            Font               = _Style.Font;
            FontSize           = _Style.FontSize;
            FontSizeMinimum    = _Style.FontSizeMinimum;
            FontStyle          = _Style.FontStyle;
            Alignment          = _Style.Alignment;
            WrapStyle          = _Style.WrapStyle;
            FitText            = _Style.FitText;
            TextEffect         = _Style.TextEffect;
            ContentOffset      = _Style.ContentOffset;
            ClickSfx           = _Style.ClickSfx;
            PixelPerfect       = _Style.PixelPerfect;

            StateNormal        = new UIStyleState(_Style.StateNormal);
            StateHover         = new UIStyleState(_Style.StateHover);
            StateActive        = new UIStyleState(_Style.StateActive);
            StateFocused       = new UIStyleState(_Style.StateFocused);
        }
    }

    #region Variables

    /// <summary>
    /// Shared default-constructed instance. UIStyle is mutable, so a change made through this field
    /// is seen by every user of it.
    /// </summary>
    public  static  UIStyle none = new UIStyle();
    /// <summary>
    /// Font size in screen pixels, rounded up; e.g. FontSize 15 at pixelSize 1.5 gives 22.5,
    /// reported as 23. All glyph requests and metric lookups use this size.
    /// </summary>
    public  int     FontSizePP
            {
                     get { return Mathf.CeilToInt(FontSize * UICamera.pixelSize); }
            }
    #endregion Variables

    #region Properties

    /// <summary>
    /// Normal-state sprite size in layout units. A missing state logs an error and yields an empty
    /// UISize instead of throwing; ActiveSize and HoverSize below do the same for their states.
    /// </summary>
    public UISize SpriteSize
    {
        get
        {
            if(StateNormal == null)
            {
                Print.LogError("Sprite is null on style " + Name);
                return new UISize();
            }
            return StateNormal.GetScreenSize(PixelPerfect);
        }
    }

    public UISize ActiveSize
    {
        get
        {
            if (StateActive == null)
            {
                Print.LogError("Active is null on style " + Name);
                return new UISize();
            }
            return StateActive.GetScreenSize(PixelPerfect);
        }
    }

    public UISize HoverSize
    {
        get
        {
            if (StateHover == null)
            {
                Print.LogError("Hover is null on style " + Name);
                return new UISize();
            }
            return StateHover.GetScreenSize(PixelPerfect);
        }
    }

    #endregion Properties

    #region StyleState

    /// <summary>
    /// Each of these per-state getters picks the state matching the type. It falls back to a
    /// neutral value (empty name, zero size, white, no reflection, stretch) when that state is null
    /// or the type matches none of the four.
    /// </summary>
    public string GetSpriteName(UIStyleStateType _StyleType)
    {
        if (_StyleType == UIStyleStateType.Hover && StateHover != null)
            return StateHover.ImageName;
        if (_StyleType == UIStyleStateType.Active && StateActive != null)
            return StateActive.ImageName;
        if (_StyleType == UIStyleStateType.Normal && StateNormal != null)
            return StateNormal.ImageName;
        if (_StyleType == UIStyleStateType.Focused && StateFocused != null)
            return StateFocused.ImageName;
        return string.Empty;
    }

    public UISize GetSpriteSize(UIStyleStateType _StyleType)
    {
        if (_StyleType == UIStyleStateType.Hover && StateHover != null)
            return StateHover.GetScreenSize(PixelPerfect);
        if (_StyleType == UIStyleStateType.Active && StateActive != null)
            return StateActive.GetScreenSize(PixelPerfect);
        if (_StyleType == UIStyleStateType.Normal && StateNormal != null)
            return StateNormal.GetScreenSize(PixelPerfect);
        if (_StyleType == UIStyleStateType.Focused && StateFocused != null)
            return StateFocused.GetScreenSize(PixelPerfect);
        return new UISize(0, 0);
    }

    public Color GetColorMask(UIStyleStateType _StyleType)
    {
        if (_StyleType == UIStyleStateType.Hover && StateHover != null)
            return StateHover.ColorMask;
        if (_StyleType == UIStyleStateType.Active && StateActive != null)
            return StateActive.ColorMask;
        if (_StyleType == UIStyleStateType.Normal && StateNormal != null)
            return StateNormal.ColorMask;
        if (_StyleType == UIStyleStateType.Focused && StateFocused != null)
            return StateFocused.ColorMask;
        return Color.white;
    }

    public UIReflectType GetReflectType(UIStyleStateType _StyleType)
    {
        if (_StyleType == UIStyleStateType.Hover && StateHover != null)
            return StateHover.ReflectType;
        if (_StyleType == UIStyleStateType.Active && StateActive != null)
            return StateActive.ReflectType;
        if (_StyleType == UIStyleStateType.Normal && StateNormal != null)
            return StateNormal.ReflectType;
        if (_StyleType == UIStyleStateType.Focused && StateFocused != null)
            return StateFocused.ReflectType;
        return UIReflectType.None;
    }

    public UIScaleMode GetScaleMode(UIStyleStateType _StyleType)
    {
        if (_StyleType == UIStyleStateType.Hover && StateHover != null)
            return StateHover.ScaleMode;
        if (_StyleType == UIStyleStateType.Active && StateActive != null)
            return StateActive.ScaleMode;
        if (_StyleType == UIStyleStateType.Normal && StateNormal != null)
            return StateNormal.ScaleMode;
        if (_StyleType == UIStyleStateType.Focused && StateFocused != null)
            return StateFocused.ScaleMode;
        return UIScaleMode.StretchToFill;
    }

    /// <summary>
    /// Unlike the getters above, this returns the state even when it is null; an unrecognized type
    /// falls back to the normal state.
    /// </summary>
    public UIStyleState GetStyleState(UIStyleStateType _StyleType)
    {
        if (_StyleType == UIStyleStateType.Hover)
            return StateHover;
        if (_StyleType == UIStyleStateType.Active)
            return StateActive;
        if (_StyleType == UIStyleStateType.Normal)
            return StateNormal;
        if (_StyleType == UIStyleStateType.Focused)
            return StateFocused;
        return StateNormal;
    }

    /// <summary>
    /// Private twin of GetStyleState, used by the padding methods to get the state's sprite scale.
    /// </summary>
    private UIStyleState GetState(UIStyleStateType _StyleType)
    {
        if (_StyleType == UIStyleStateType.Hover)
            return StateHover;
        if (_StyleType == UIStyleStateType.Active)
            return StateActive;
        if (_StyleType == UIStyleStateType.Normal)
            return StateNormal;
        if (_StyleType == UIStyleStateType.Focused)
            return StateFocused;
        return StateNormal;
    }

    /// <summary>
    /// Yields one entry per value of UIStyleStateType through GetStyleState, so null states come
    /// out as null.
    /// </summary>
    public IEnumerable<UIStyleState> GetAllStates()
    {
        foreach (UIStyleStateType styleStateType in Enum.GetValues(typeof(UIStyleStateType)))
            yield return GetStyleState(styleStateType);
    }

    #endregion StyleState
    #region Paddings
    
    /// <summary>
    /// Grows the rect by Padding. In pixel-perfect mode the offsets go through UIUtils with the
    /// chosen state's sprite scale, which reads the sprite through AtlasManager.
    /// </summary>
    public Rect AddPaddingToRect(Rect _Rect, UIStyleStateType _StyleType = UIStyleStateType.Normal)
    {
        if (PixelPerfect)
            return UIUtils.AddOffsetPixelPerfect(Padding, _Rect, GetState(_StyleType).Scale());
        return Padding.Add(_Rect);
    }

    /// <summary>
    /// Inverse of AddPaddingToRect: shrinks the rect by Padding, using the same pixel-perfect
    /// branch.
    /// </summary>
    public Rect RemovePaddingFromRect(Rect _Rect, UIStyleStateType _StyleType)
    {
        if (PixelPerfect)
            return UIUtils.RemoveOffsetPixelPerfect(Padding, _Rect, GetState(_StyleType).Scale());
        return Padding.Remove(_Rect);
    }
    #endregion Paddings
    #region Size calcs

    /// <summary>
    /// Null text measures as 0. Otherwise the text is measured as a single line, without splitting
    /// or wrapping.
    /// </summary>
    public float CalcWidth(UIString _Text)
    {
        return _Text == null ? 0 : CalcWidth(new[] { _Text });
    }
    
    public float CalcWidth(UIString[] _Text)
    {
        return CalcSize(_Text).x;
    }

    public float CalcHeight(UIString[] _Text, float _Width)
    {
        return CalcSize(_Text).y;
    }
    
    /// <summary>
    /// Width with no wrap limit: CalcSize with width 0 splits only on newlines and never fits, so
    /// the result is the widest line.
    /// </summary>
    public float CalcWidth(string _Text)
    {
        return CalcSize(_Text, 0, true).x;
    }
    
    public float CalcHeight(string _Text, float _Width, bool _Fitting = true)
    {
        return CalcSize(_Text, _Width, _Fitting).y;
    }
    
    /// <summary>
    /// Main measuring path. Fitting applies only when it is requested, FitText is set and a width
    /// is given. The fitted copy then splits the text with its own smaller font, so the line breaks
    /// match the shrunk size. Width 0 means no wrapping.
    /// </summary>
    public Vector2 CalcSize(UIString _Text, float _Width = 0, bool _Fitting = true)
    {
        var style = this;
        if (_Fitting && FitText && _Width != 0)
            style = GetFitStyle(_Text, _Width, float.PositiveInfinity);
        return style.CalcSize(style.SplitText(_Text, _Width));
    }
    
    /// <summary>
    /// Wraps the string in a UIString with CombineSymbols applied, then measures it the same way as
    /// the UIString overload.
    /// </summary>
    public Vector2 CalcSize(string _Text, float _Width = 0, bool _Fitting = true)
    {
        return CalcSize(new UIString(_Text).CombineSymbols(), _Width, _Fitting);
    }

    public UIStyle GetFitStyle(string _Text, float _Width, float _Height = float.PositiveInfinity)
    {
        return GetFitStyle(new UIString(_Text).CombineSymbols(), _Width, _Height);
    }

    /// <summary>
    /// The screen variants add Padding to the measured content size.
    /// </summary>
    public Vector2 CalcScreenSize(UIString _Text, float _Width = 0, bool _Fitting = true)
    {
        return CalcScreenSize(CalcSize(_Text, _Width, _Fitting));
    }
    
    public Vector2 CalcScreenSize(string _Text, float _Width = 0, bool _Fitting = true)
    {
        return CalcScreenSize(CalcSize(_Text, _Width, _Fitting));
    }

    public float CalcScreenWidth(string _Text)
    {
        return CalcScreenSize(CalcSize(_Text, 0, true)).x;
    }

    public float CalcScreenWidth(UIString _Text)
    {
        return CalcScreenSize(CalcSize(_Text, 0, true)).x;
    }

    public float CalcScreenHeight(string _Text, float _Width, bool _Fitting = true)
    {
        return CalcScreenSize(CalcSize(_Text, _Width, _Fitting)).y;
    }
    
    /// <summary>
    /// Measures lines that are already split, without requesting glyphs. Characters not yet in the
    /// font texture therefore measure as zero; the UIString paths request them in SplitText first.
    /// No lines, or no font, gives zero. Each dimension is snapped to the pixel grid: at pixelSize
    /// 2 a width of 10.3 becomes Round(20.6)/2 = 10.5.
    /// </summary>
    public Vector2 CalcSize(UIString[] _Text)
    {
        if (_Text.Length < 1 || Font == null)
            return Vector2.zero;

        var textSize = CalculateLinesSize(_Text);
        textSize.x = Mathf.Round (textSize.x * UICamera.pixelSize)/UICamera.pixelSize;
        textSize.y = Mathf.Round (textSize.y * UICamera.pixelSize)/UICamera.pixelSize;

        return textSize;
    }
    
    /// <summary>
    /// Adds the total horizontal and vertical padding; e.g. 100x20 content with padding 5 on every
    /// side gives 110x30.
    /// </summary>
    public Vector2 CalcScreenSize(Vector2 _Size)
    {
        return new Vector2(_Size.x + Padding.horizontal, _Size.y + Padding.vertical);
    }

    public Vector2 CalcScreenSize(UIString[] _Text)
    {
        return CalcScreenSize(CalcSize(_Text));
    }

    public float CalcScreenWidth(UIString[] _Text)
    {
        return CalcScreenSize(CalcSize(_Text)).x;
    }
    
    public float CalcScreenHeight(UIString[] _Text)
    {
        return CalcScreenSize(CalcSize(_Text)).y;
    }
    
    /// <summary>
    /// Line height in layout units. It uses the font metrics at the pixel font size when UIRender
    /// has them, otherwise the pixel font size itself, and divides the result back by pixelSize.
    /// With no metrics, FontSize 20 at pixelSize 2 gives 40/2 = 20.
    /// </summary>
    public float GetLineHeight()
    {
        var fontMetrics = UIRender.GetFontMetrics(Font);
        var result = fontMetrics == null ? FontSizePP : fontMetrics.GetLineHeight(FontSizePP);
        result /= UICamera.pixelSize;
        return result;
    }
    
    /// <summary>
    /// Width in layout units of one character at the pixel font size, or 0 when the font has no
    /// info for it.
    /// </summary>
    public float GetCharacterWidth(char _Value)
    {
        return FontData.GetCharacterWidth(Font, FontSizePP, FontStyle, _Value);
    }
    
    public bool GetCharacterInfo(char _Value, out CharacterInfo _Info)
    {
        return FontData.GetCharacterInfo(Font, FontSizePP, FontStyle, _Value, out _Info);
    }
    
    public UIStyle GetFitStyle(UIString[] _Lines, float _Width, float _Height)
    {
        var textSize = CalcSize(_Lines);
        var ratio = Mathf.Min(_Width / textSize.x, _Height / textSize.y);
        var style = new UIStyle(this);
        style.FitText = false;
        if (ratio < 1.0f)
        {
            if(FontSize == 0)
                throw new Exception("UI: Does not support zero font size");
            style.FontSize = Mathf.Max(style.FontSizeMinimum, Mathf.FloorToInt(FontSize * ratio));
        } 
        return style;
    }

    /// <summary>
    /// Splits the text at the original font size first, so the fit is computed for that line
    /// layout.
    /// </summary>
    public UIStyle GetFitStyle(UIString _Text, float _Width, float _Height)
    {
        var lines = SplitText(_Text, _Width);

        return GetFitStyle(lines, _Width, _Height);
    }

    /// <summary>
    /// Height is the line height times the line count. Width is the widest line, found by summing
    /// character widths and counting each emoji as FontSize.
    /// </summary>
    private Vector2 CalculateLinesSize(UIString[] _Lines)
    {
        var lineHeight = GetLineHeight();
        var result = new Vector2(0, lineHeight * _Lines.Length);
        foreach (var line in _Lines)
        {
            float lineWidth = 0;
            foreach (var hunk in line)
            {
                if (hunk.IsEmoji)
                    lineWidth += FontSize;
                else
                    foreach (var ch in hunk.Hunk)
                        lineWidth += GetCharacterWidth(ch);
            }
            if (lineWidth > result.x)
                result.x = lineWidth;
        }
        return result;
    }

    #endregion //Size calcs

    #region Requested string to symbols map

    /// <summary>
    /// Loads the text's emoji and its font glyphs at the pixel size, so later width lookups can
    /// find them.
    /// </summary>
    public void RequestSymbols(UIString _Text)
    {
        var fontData = new FontData(Font, FontSize, FontSizePP, FontStyle);
        fontData.RequestSymbols(_Text);
    }

    #endregion //Requested string to symbols map

    #region UIString splitting

    /// <summary>
    /// Returns the lines for the given width, requesting glyphs first in every case. A width of 0
    /// or below, or WrapStyle None, only splits on explicit newlines. Wrap and WrapAndBreak cut
    /// words at spaces, while Hide cuts only at newlines, glyphs and emoji. Only WrapAndBreak
    /// splits a word that is wider than the line.
    /// </summary>
    public UIString[] SplitText(UIString _Text, float _AvailableWidth)
    {
        var fontData = new FontData(Font, FontSize, FontSizePP, FontStyle);
        fontData.RequestSymbols(_Text);

        if (_AvailableWidth <= 0 || WrapStyle == WrapStyles.None)
            return _Text.Split('\n');

        var wordBySpace = WrapStyle == WrapStyles.Wrap || WrapStyle == WrapStyles.WrapAndBreak;
        var extractor = _Text.GetWordExtractor(fontData, wordBySpace ? ' ' : '\n');
        var words = extractor.GetResult();
        var builder = new LineBuilder(_AvailableWidth);
        builder.Process(words, WrapStyle == WrapStyles.WrapAndBreak);
        return builder.GetResult();
    }

    /// <summary>
    /// Returns one line holding the text as cut by UIString.TruncateBeginning to the available
    /// width, after requesting its glyphs.
    /// </summary>
    public UIString[] TruncateText(UIString _Text, float _AvailableWidth)
    {
        var fontData = new FontData(Font, FontSize, FontSizePP, FontStyle);
        fontData.RequestSymbols(_Text);

        return new[] {_Text.TruncateBeginning(fontData, _AvailableWidth)};
    }

    #endregion UIString splitting

    #region class FontData

    /// <summary>
    /// Bundles the font settings a measurement needs. Character widths come from the font at
    /// FontSizePP and are divided by UICamera.pixelSize back to layout units, while each emoji
    /// takes FontSize as its width.
    /// </summary>
    public class FontData
    {
        public Font         Font;
        public int          FontSize;
        public int          FontSizePP;
        public FontStyle    FontStyle;

        public FontData(Font _Font, int _FontSize, int _FontSizePP, FontStyle _FontStyle)
        {
            Font        = _Font;
            FontSize    = _FontSize;
            FontSizePP  = _FontSizePP;
            FontStyle   = _FontStyle;
        }

        /// <summary>
        /// Both the emoji set and the font texture must hold the text's symbols before widths are
        /// read, because Unity's Font.GetCharacterInfo fails for characters that are not in the
        /// texture.
        /// </summary>
        public void     RequestSymbols(UIString _Text)
        {
            Emoji.instance.RequestSymbolsIntexture(_Text);

            Font.RequestCharactersInTexture(_Text.ToString(), FontSizePP, FontStyle);
        }

        /// <summary>
        /// Width of one hunk: FontSize for an emoji, otherwise the sum of its characters' widths.
        /// </summary>
        public float GetCharacterWidth(CharHunk _Value)
        {
            if (_Value.IsEmoji)
                return FontSize;

            float result = 0;
            foreach (var ch in _Value.Hunk)
                result += GetCharacterWidth(ch);
            return result;
        }

        public float GetCharacterWidth(char _Value)
        {
            return GetCharacterWidth(Font, FontSizePP, FontStyle, _Value);
        }

        public bool GetCharacterInfo(char _Value, out CharacterInfo _Info)
        {
            return GetCharacterInfo(Font, FontSizePP, FontStyle, _Value, out _Info);
        }

        #region Static functions

        /// <summary>
        /// A missing glyph counts as width 0. The pixel width is divided by pixelSize, e.g. 24 px
        /// at pixelSize 2 gives 12.
        /// </summary>
        public static float GetCharacterWidth(Font _Font, int _FontSize, FontStyle _FontStyle, char _Value)
	    {
	        CharacterInfo characterInfo;
	        if (!GetCharacterInfo(_Font, _FontSize, _FontStyle, _Value, out characterInfo))
                return 0;
		    return characterInfo.width / UICamera.pixelSize;
	    }

	    public static bool GetCharacterInfo(Font _Font, int _FontSize, FontStyle _FontStyle, char _Value, out CharacterInfo _Info)
	    {
            return _Font.GetCharacterInfo(_Value, out _Info, _FontSize, _FontStyle);
	    }

        #endregion Static functions

    }

    #endregion class FontData

    #region class WordData

    /// <summary>
    /// One layout word whose Width is cached from its FontData; SetFontData recomputes that width.
    /// </summary>
    public class WordData
    {
        [NonSerialized]
        public  UIString    Word;
        public  float       Width;
        public  FontData    FontData;
        /// <summary>
        /// True when an explicit newline came before this word, which makes LineBuilder end the
        /// current line before placing it.
        /// </summary>
        public  bool        FromNewLine;

        public WordData()
        {
        }

        /// <summary>
        /// Copies the word, but Width is recomputed from the source's FontData rather than copied.
        /// </summary>
        public WordData(WordData _Word)
        {
            Word = _Word.Word;
            FontData = null;
            Width = _Word.Width;
            FromNewLine = _Word.FromNewLine;
            SetFontData(_Word.FontData);
        }

        public WordData(UIString _Word, FontData _FontData, bool _FromNewLine = false)
        {
            Word        = _Word;
            FontData    = null;
            Width       = 0;
            FromNewLine = _FromNewLine;
            SetFontData(_FontData);
        }

        /// <summary>
        /// Width becomes the sum of the hunk widths, so FontData must be set before any width is
        /// read.
        /// </summary>
        public void SetFontData(FontData _FontData)
        {
            FontData = _FontData;
            float width = 0;
            foreach (var hunk in Word)
                width += FontData.GetCharacterWidth(hunk);
            Width = width;
        }

        public bool IsNewLine()
        {
            return Word.ToString() == "\n";
        }

        /// <summary>
        /// Newline word built without FontData, so its Width stays 0.
        /// </summary>
        public static WordData CreateNewLineInstance()
        {
            return new WordData
                   {
                           Word = new UIString(CreateNewLineString())
                   };
        }

        /// <summary>
        /// Splits the word in place. This object keeps the leading hunks that fit maxWidth, and the
        /// returned WordData holds the rest, with Width equal to the old Width minus the kept
        /// width. The first hunk is always kept, even if it is wider, so every call makes progress.
        /// After the first hunk that does not fit, every later hunk goes to the remainder. E.g.
        /// hunks of width 4, 4 and 4 with maxWidth 9 keep 8 and return 4.
        /// </summary>
        public WordData TruncateByWidth(float maxWidth)
        {
            var result = new UIString();
            var truncateResult = new UIString();
            var width = 0f;
            // cycleState marks the first hunk, which is kept unconditionally; truncated latches
            // once a hunk has been rejected.
            var cycleState = true;
            var truncated = false;
            foreach (var hunk in Word.CharHunks)
            {
                var hunkWidth = FontData.GetCharacterWidth(hunk);
                if (cycleState || width + hunkWidth <= maxWidth)
                {
                    if (!truncated)
                    {
                        result.Append(hunk);
                        width += hunkWidth;
                        cycleState = false;
                        continue;
                    }
                }
                truncated = true;
                truncateResult.Append(hunk);
            }

            var truncatedWord = new WordData
            {
                Word = truncateResult,
                Width = Width - width,
                FontData = FontData
            };
            Word = result;
            Width = width;
            return truncatedWord;
        }
    }

    #endregion class WordData

    #region class WordExtractor

    /// <summary>
    /// Turns a UIString into a list of WordData. A delimiter hunk (the single delimiter character,
    /// any glyph or any emoji) becomes a word of its own, so spaces survive when lines are joined
    /// again. A newline ends the current word and marks the next word FromNewLine. E.g. "ab cd\nef"
    /// with delimiter ' ' gives "ab", " ", "cd" and "ef", with "ef" marked FromNewLine. With '\n'
    /// as the delimiter, only glyphs, emoji and newlines split words.
    /// </summary>
    public class WordExtractor
    {
        UIString                    m_CurrentWord;
        LinkedList<WordData>        m_Words;
        FontData                    m_FontData;
        bool                        m_NewLine;

        public readonly string      Text;
        
        public WordExtractor(FontData _FontData, UIString _Text, char delimiter = ' ')
        {
            // This is set before m_Words exists, so the setter only stores it and recomputes no
            // widths.
            FontData            = _FontData;
            Text                = _Text.ToString();
            m_Words             = new LinkedList<WordData>();
            m_CurrentWord       = new UIString();

            foreach (var hunk in _Text)
            {
                var isDelimiter     = (hunk.Hunk.Length == 1 && hunk.Hunk[0] == delimiter && delimiter != '\n') || hunk.IsGlyph || hunk.IsEmoji;
                var isNewLineSymbol = hunk.Hunk.Length == 1 && hunk.Hunk[0] == '\n';

                if(isDelimiter || isNewLineSymbol)
                    AddCurrentWordAndReset();

                if (isDelimiter)
                    AddWord(new UIString(hunk));
                else if (isNewLineSymbol)
                    m_NewLine = true;
                else
                    AppendHunk(hunk);
            }
            AddCurrentWordAndReset();
        }

        /// <summary>
        /// Changing the font data recomputes the width of every extracted word. Setting the same
        /// instance again does nothing.
        /// </summary>
        public FontData FontData
        {
            get { return m_FontData; }
            set
            {
                if (ReferenceEquals(m_FontData, value))
                    return;

                m_FontData = value;

                if (m_Words == null)
                    return;

                foreach (var word in m_Words)
                    word.SetFontData(m_FontData);
            }
        }

        /// <summary>
        /// Returns the live list, not a copy.
        /// </summary>
        public ICollection<WordData> GetResult()
        {
            return m_Words;
        }

        /// <summary>
        /// Empty words are never added, so a run of delimiters produces no empty entries.
        /// </summary>
        void AddCurrentWordAndReset()
        {
            if (m_CurrentWord.Length <= 0)
                return;
            AddWord(m_CurrentWord);
            m_CurrentWord = new UIString();
        }

        /// <summary>
        /// Consumes the pending newline flag, so only the first word after a newline is marked.
        /// </summary>
        void AddWord(UIString _Word)
        {
            m_Words.AddLast(new WordData(_Word, FontData, m_NewLine));
            m_NewLine = false;
        }

        void AppendHunk(CharHunk _Hunk)
        {
            m_CurrentWord.Append(_Hunk);
        }
    }

    #endregion class WordExtractor

    #region class LineBuilder

    /// <summary>
    /// Packs words greedily into lines no wider than the available width plus one pixelSize of
    /// slack. A line that overflows is broken at the last place TextManager allows, found by
    /// SearchAppropriateWordForLineBreak, and the words after that point carry over to the next
    /// line.
    /// </summary>
    class LineBuilder
    {
        float                       m_AvailableWidth;
        float                       m_LineWidth;
        TextManager                 m_TextManager;
        
        LinkedList<WordData>        m_LineWords;
        LinkedList<UIString>        m_Lines;

        bool                        m_NewLineWasExplicit;

        public LineBuilder(float _AvailableWidth)
        {
            m_AvailableWidth = _AvailableWidth;
            m_TextManager = TextManager.instance;
        }

        /// <summary>
        /// Must run before GetResult. It resets all of the builder's state and flushes the last,
        /// unfinished line at the end.
        /// </summary>
        public void Process(ICollection<WordData> _Words, bool _BreakLongWords)
        {
            m_LineWords = new LinkedList<WordData>();
            m_Lines     = new LinkedList<UIString>();
            m_LineWidth = 0;

            foreach (var word in _Words)
                AppendWord(word, _BreakLongWords);

            if (m_LineWords.Count != 0)
                AddLineToTheResult(GetLineStringAndResetLine(null));
        }

        public UIString[] GetResult()
        {
            var result = new UIString[m_Lines.Count];
            m_Lines.CopyTo(result, 0);
            return result;
        }

        void AddLineToTheResult(UIString _Value)
        {
            m_Lines.AddLast(_Value);
        }

        /// <summary>
        /// A word marked FromNewLine flushes the current line first. A word that overflows an empty
        /// line is either cut into width-sized chunks (when breaking is on) or placed alone on an
        /// over-wide line. If it overflows a non-empty line, the line is emitted up to the break
        /// point and the word is appended again against the carried-over words. Each pass leaves a
        /// shorter line, so this recursion ends.
        /// </summary>
        void AppendWord(WordData _Word, bool _BreakLongWords)
        {
            m_NewLineWasExplicit = false;
            if (_Word.FromNewLine)
            {
                if (m_LineWords.Count != 0)
                    AddLineToTheResult(GetLineStringAndResetLine(null));
                else if (m_NewLineWasExplicit)
                    AddLineToTheResult(new UIString(CreateWhiteSpaceString()));
                m_NewLineWasExplicit = true;
            }

            // The pixelSize of slack absorbs rounding; e.g. at pixelSize 1, a line width of 100.5
            // still fits an available width of 100.
            if (m_LineWidth + _Word.Width > m_AvailableWidth + UICamera.pixelSize)
            {
                if (m_LineWords.Count == 0)
                {
                    if(_BreakLongWords)
                        
                    {
                        // Works on a copy so the caller's WordData is not cut. Each prefix becomes
                        // its own line. Once the remainder fits, or is empty, it is added as a
                        // finished line too, so the next word starts on a new line.
                        var word = new WordData(_Word);
                        while (true)
                        {
                            var truncateResult = word.TruncateByWidth(m_AvailableWidth);
                            AddLineToTheResult(word.Word);
                            if (truncateResult.Width <= m_AvailableWidth || truncateResult.Word.Length == 0)
                            {
                                AddLineToTheResult(truncateResult.Word);
                                break;
                            }
                            word = truncateResult;
                        }
                    }
                    else
                        AddLineToTheResult(_Word.Word);
                }
                else
                {
                    var lineBreakNode = SearchAppropriateWordForLineBreak(_Word.Word);
                    AddLineToTheResult(GetLineStringAndResetLine(lineBreakNode));
                    AppendWord(_Word, _BreakLongWords);
                }
            }
            else
                AppendWordToLine(_Word);
        }

        void AppendWordToLine(WordData _Word)
        {
            m_LineWords.AddLast(_Word);
            m_LineWidth += _Word.Width;
        }

        /// <summary>
        /// With a null border, the whole line is emitted and reset. Otherwise the words from the
        /// first one through the border are emitted, and the rest become the new line, with
        /// m_LineWidth recomputed from them. The border must be in the line and must not be its
        /// first word, because the do-while appends the first word before comparing.
        /// </summary>
        UIString GetLineStringAndResetLine(LinkedListNode<WordData> _BorderNode)
        {
            var result = new UIString();
            if (_BorderNode == null)
            {
                foreach (var word in m_LineWords)
                    result.AppendRange(word.Word);
                m_LineWords.Clear();
                m_LineWidth = 0;
            }
            else
            {
                var node = m_LineWords.First;
                do
                {
                    result.AppendRange(node.Value.Word);
                    node = node.Next;
                } while (node != _BorderNode);
                result.AppendRange(_BorderNode.Value.Word);

                var newLineWords = new LinkedList<WordData>();
                m_LineWidth = 0;
                node = node.Next;
                while (node != null)
                {
                    var wordData = node.Value;
                    newLineWords.AddLast(new LinkedListNode<WordData>(node.Value));
                    m_LineWidth += wordData.Width;
                    node = node.Next;
                }
                m_LineWords = newLineWords;
            }
            
            return result;
        }

        /// <summary>
        /// Null means the whole line is emitted. That happens when a break between the last word
        /// and the incoming word is allowed, or when the line has fewer than two words. Otherwise
        /// the method walks back over adjacent pairs and returns the left word of the first pair
        /// that allows a break, so the words after it move down together with the incoming word. If
        /// that left word is the first on the line, or no pair allows a break, null is returned.
        /// </summary>
        LinkedListNode<WordData> SearchAppropriateWordForLineBreak(UIString _EntryWord)
        {
            if (LineBreakIsPossible(m_LineWords.Last.Value.Word, _EntryWord) || m_LineWords.Count < 2)
                return null;

            var currentWordNode = m_LineWords.Last;
            var prevWordNode = currentWordNode.Previous;
            while (prevWordNode != null)
            {
                if (LineBreakIsPossible(prevWordNode.Value.Word, currentWordNode.Value.Word))
                    return prevWordNode != m_LineWords.First ? prevWordNode : null;
                currentWordNode = currentWordNode.Previous;
                prevWordNode = currentWordNode.Previous;
            }
            return null;
        }

        /// <summary>
        /// A break is allowed when TextManager permits the left word's last character at a line end
        /// and the right word's first character at a line start.
        /// </summary>
        bool LineBreakIsPossible(UIString _LastWordOnTheCurrentLine, UIString _FirstWordOnTheNextLine)
        {
            var lastChar = _LastWordOnTheCurrentLine.ToString()[_LastWordOnTheCurrentLine.Length - 1];
            var firstChar = _FirstWordOnTheNextLine.ToString()[0];
            var endIsGood = !m_TextManager.IsNotPermittedInTheLineEnd(lastChar);
            var startIsGood = !m_TextManager.IsNotPermittedInTheLineStart(firstChar);

            return endIsGood && startIsGood;
        }
    }

    #endregion class LineBuilder

    #region enum WrapStyles

    /// <summary>
    /// Chooses how SplitText breaks lines when it is given a positive width.
    /// </summary>
    public enum WrapStyles
    {
        /// <summary>
        /// No wrapping: only explicit newlines start lines.
        /// </summary>
        None,
        /// <summary>
        /// Lines break between words at spaces; a word that is wider than the line stays whole on
        /// its own line.
        /// </summary>
        Wrap,
        /// <summary>
        /// Like Wrap, but a word that is wider than the line is cut into width-sized chunks.
        /// </summary>
        WrapAndBreak,
        /// <summary>
        /// Words are whole explicit lines, split further only at glyphs and emoji, so lines are
        /// never broken at spaces.
        /// </summary>
        Hide,
    }

    #endregion enum WrapStyles

    #region Static functions

    private static string CreateNewLineString()
    {
        return "\n";
    }

    private static string CreateWhiteSpaceString()
    {
        return " ";
    }

    #endregion Static functions
}

#pragma warning restore 0649

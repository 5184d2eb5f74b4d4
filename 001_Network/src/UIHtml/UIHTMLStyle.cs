/*
 * Reads a node's layout attributes once, at construction: width, height, valign, align and color.
 * Width and height accept plain or "px" values, or a percentage of the DOM rect. Alignment and
 * color stay settable afterwards, and the list code, for one, forces top alignment. A size of 0
 * means none was given or it couldn't be parsed.
 */
using System;
using System.Globalization;
using HtmlAgilityPack;
using UIEffects;
using UnityEngine;

namespace UIHtml
{
    public class UIHTMLStyle
    {
        public UIHTMLStyle(HtmlNode _Node, DOM _DOM)
        {
            string widthValue = _Node.GetAttributeValue("width", "0");
            // For example, width="50%" with a DOM 800 wide gives 400, and "120px" gives 120.
            if (widthValue.Contains("%"))
            {
                widthValue = widthValue.Replace("%", string.Empty);
                float widthPercent = GetFloatValue(widthValue, 0f);
                Width = (widthPercent / 100f) * _DOM.Rect.width;
            }
            else
            {
                widthValue = widthValue.Replace("px", string.Empty);
                Width = GetFloatValue(widthValue, 0f);
            }

            string heightValue = _Node.GetAttributeValue("height", "0");
            if (heightValue.Contains("%"))
            {
                heightValue = heightValue.Replace("%", string.Empty);
                float heightPercent = GetFloatValue(heightValue, 0f);
                Height = (heightPercent / 100f) * _DOM.Rect.height;
            }
            else
            {
                heightValue = heightValue.Replace("px", string.Empty);
                Height = GetFloatValue(heightValue, 0f);
            }

            // A value other than bottom, top or center matches none of the checks and leaves
            // VAlign at its enum default.
            string vAlignValue = _Node.GetAttributeValue("valign", "center");
            if(vAlignValue.ToLowerInvariant() == "bottom")
                VAlign = VALIGN.BOTTOM;
            if(vAlignValue.ToLowerInvariant() == "top")
                VAlign = VALIGN.TOP;
            if(vAlignValue.ToLowerInvariant() == "center")
                VAlign = VALIGN.CENTER;

            // When Language.Current is "ar" the default is right, otherwise left. An unknown value
            // leaves Align at its enum default.
            string alignValue = _Node.GetAttributeValue("align", Language.Current == "ar" ? "right" : "left");
            if(alignValue.ToLowerInvariant() == "center")
                Align = ALIGN.CENTER;
            if(alignValue.ToLowerInvariant() == "right")
                Align = ALIGN.RIGHT;
            if(alignValue.ToLowerInvariant() == "left")
                Align = ALIGN.LEFT;

            Color = HexToColor(_Node.GetAttributeValue("color", "#FFFFFFFF"));
        }

        public ALIGN Align { get; set; }
        public VALIGN VAlign { get; set; }

        public float Width { get; private set; }
        public float Height { get; private set; }

        public Color Color { get; set; }
        /// <summary>
        /// Parses with the invariant culture, so "1.5" reads the same whatever the device locale.
        /// Unparsable text yields _Default.
        /// </summary>
        private float GetFloatValue(string _Src, float _Default)
        {
            try 
            {
                float val;
                if(float.TryParse(_Src, NumberStyles.Any, CultureInfo.InvariantCulture, out val))
                    return val;
                return _Default;
            }
            catch(Exception)
            {
                return _Default;
            }
        }

        /// <summary>
        /// Expects RRGGBB or RRGGBBAA after the '#' is stripped; six digits give full alpha, and the
        /// short forms RGB and RGBA double each digit. Anything else, a colour name say, gives the
        /// attribute's default, white.
        /// </summary>
        private static Color HexToColor(string hex)
        {
            // For example, "#FF8000" becomes r=255, g=128, b=0, with alpha 255 because six digits
            // were given. "F80" is first widened to "FF8800".
            hex = hex.Replace ("#", string.Empty);
            if (hex.Length == 3 || hex.Length == 4)
                hex = string.Concat(Array.ConvertAll(hex.ToCharArray(), c => new string(c, 2)));
            uint value;
            // The parsed value is used only to check that the whole string is hex. The channels
            // are then read two digits at a time.
            if ((hex.Length != 6 && hex.Length != 8) || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
                return Color.white;
            byte r = byte.Parse(hex.Substring(0,2), System.Globalization.NumberStyles.HexNumber);
            byte g = byte.Parse(hex.Substring(2,2), System.Globalization.NumberStyles.HexNumber);
            byte b = byte.Parse(hex.Substring(4,2), System.Globalization.NumberStyles.HexNumber);
            byte a = hex.Length == 6 ? (byte)255 : byte.Parse(hex.Substring(6,2), System.Globalization.NumberStyles.HexNumber);
            return new Color32(r,g,b,a);
        }
    }
}

/*
 * Turns a text node into laid-out text with clickable links. Create joins the node's children into
 * one string, replacing a few HTML entities and trimming blank lines. It records each "a" child's
 * href along with the character position and length of its text, and returns null when no text
 * remains. Size comes from the UI style's text measurement. CalcRectForChilds wraps the text to
 * the current Width and cuts each wrapped line at link boundaries. It then emits a text node for
 * each plain run and a button for each link run, placed side by side with lines stacked downward,
 * and right to left on lines holding RTL characters.
 */
using HtmlAgilityPack;
using System;
using System.Collections.Generic;
using System.Linq;
using UIEffects;
using UnityEngine;

namespace UIHtml
{
    public class UIHTMLText : UIHTMLNode
    {
        private string m_Content;
        private List<Link> m_Links;

        public UIHTMLText()
        {
        }

        protected UIStyle Style { get; set; }

        protected UIStyle LinkStyle { get; set; }

        private struct Link
        {
            public string HyperLink;
            public int Position;
            public int Length;
        }

        public static UIHTMLText Create(UINode _Group, HtmlNode _TextNode, DOM _DOM)
        {
            return Create<UIHTMLText>(_Group, _TextNode, _DOM);
        }

        public static UIHTMLText Create<T>(UINode _Group, HtmlNode _TextNode, DOM _DOM) where T : UIHTMLText
        {
            string content = string.Empty;
            List<Link> links = new List<Link>();

            // Each child is cleaned separately and then appended. A link's Position is the length
            // of the text before it, so "See " followed by a link reading "docs" gives Position 4
            // and Length 4.
            if(_TextNode.ChildNodes != null && _TextNode.ChildNodes.Count > 0)
            {
                foreach(var child in _TextNode.ChildNodes)
                {
                    string sub = FixHtmlSymbols(child.InnerText);
                    sub = RemoveEmptyLines(sub);
                    if(child.Name == "a" && !string.IsNullOrEmpty(sub))
                    {
                        links.Add(new Link 
                            {   
                                HyperLink = child.GetAttributeValue("href", string.Empty), 
                                Length = sub.Length, 
                                Position = content.Length
                            });
                    }

                    content += sub;
                }
            }
            else
            {
                content = FixHtmlSymbols(_TextNode.InnerText);
                content = RemoveEmptyLines(content);
            }

            // No object is created for text that is empty after cleanup, so callers receive null.
            if(string.IsNullOrEmpty(content))
                return null;

            var obj = (UIHTMLText)UITools.CreateObject<T>(_Group, "htmltext");
            obj.Create(new Rect(0,0,0,0));
            obj.InitDefaultParams(_TextNode, _DOM);
            obj.m_Content = content;
            obj.m_Links = links;

            // The style is chosen by tag name, so an "h1" node looks up "menu_help_content_h1". If
            // there is none, the "p" style is used.
            obj.Style = UIRender.GetStyle("menu_help_content_" + _TextNode.Name.ToLowerInvariant());
            if(obj.Style == null)
                obj.Style = UIRender.GetStyle("menu_help_content_p");
            
            obj.LinkStyle = UIRender.GetStyle("menu_help_content_a");

            return obj;
        }

        /// <summary>
        /// Only these entities are replaced; any other entity stays as written. Both angle-quote
        /// entities become a plain double quote.
        /// </summary>
        private static string FixHtmlSymbols(string _Str)
        {
            _Str = _Str.Replace("&laquo;", "\"");
            _Str = _Str.Replace("&raquo;", "\"");
            _Str = _Str.Replace("&nbsp;", " ");
            _Str = _Str.Replace("&rsquo;", "'");
            _Str = _Str.Replace("&reg;", "®");
            _Str = _Str.Replace("&copy;", "©");
            _Str = _Str.Replace("&mdash;", "—");
            _Str = _Str.Replace("&ndash;", "–");
            _Str = _Str.Replace("&#8232;", "\n");

            return _Str;
        }

        protected override float CalcWidth(float _MaxAvaibleWidth)
        {
            return Mathf.Min(_MaxAvaibleWidth, Style.CalcWidth(m_Content));
        }

        protected override float CalcHeight(float _Width)
        {
            // The node's style height acts as a minimum.
            return Mathf.Max(NodeStyle.Height, Style.CalcHeight(m_Content, _Width));
        }

        /// <summary>
        /// A text node is a leaf, so the child passes have nothing to do.
        /// </summary>
        protected override void AdjustWidthForChilds()
        {
        }

        protected override void AdjustHeightForChilds()
        {
        }

        protected override void UpdateChildNodesPlacementsInternal()
        {
        }

        /// <summary>
        /// Wraps to the current Width, so it must run after the width passes.
        /// </summary>
        public override void CalcRectForChilds()
        {
            UIStyle ls = new UIStyle(Style);
            List<UIString> lines = new List<UIString>( Style.SplitText(new UIString(m_Content).CombineSymbols(), Width) );
            if(lines.Count == 0)
                return;

            UINode curDecorator = null;
            // curPos is the index in m_Content of the current line's first character, taken as the
            // sum of the earlier wrapped lines' lengths. linkIterator carries over between lines.
            int curPos = 0, linkIterator = 0;
            for(int l = 0; l < lines.Count; ++l)
            {
                //Checking for RTL TEXT
                bool rtl = false;
                foreach(var ch in lines[l])
                {
                    if(ch.Direction == CharHunkDirection.RightToLeft)
                    {
                        rtl = true;
                        break;
                    }
                }

                //Getting original font size
                float fs = Style.FontSize;

                //Make splited line
                List<UIString> tlines = new List<UIString>();
                List<int> tlineReference = new List<int>();
                int offset = 0;
                // Splits the line into alternating pieces, with -1 marking plain text and
                // otherwise a link index. For the line "Read the guide now" with a link at 9 of
                // length 5, the pieces are "Read the ", "guide" and " now".
                while(linkIterator < m_Links.Count && m_Links[linkIterator].Position < curPos + lines[l].Length)
                {
                    // The Max lets a link that began on an earlier line start at the current
                    // offset, which is 0 on the new line.
                    int linkStart = Mathf.Max(m_Links[linkIterator].Position - curPos, offset);
                    tlines.Add(lines[l].Substring(offset, linkStart - offset));
                    offset += tlines[tlines.Count-1].Length;
                    tlineReference.Add(-1);

                    int linkEnd = m_Links[linkIterator].Position + m_Links[linkIterator].Length - curPos;
                    int lineEnd = Mathf.Min(linkEnd, lines[l].Length);
                    tlines.Add(lines[l].Substring(offset, lineEnd - offset));
                    tlineReference.Add(linkIterator);

                    offset = lineEnd;
                    // The link runs on past this line, so linkIterator is not advanced and the
                    // next line resumes the same link from its start.
                    if(lineEnd < linkEnd)
                        break;
                    linkIterator++;
                }

                // The remaining tail is always added, even when empty, so every line ends with a
                // plain piece.
                tlines.Add(lines[l].Substring(offset, lines[l].Length - offset));
                tlineReference.Add(-1);
                curPos += lines[l].Length;

                UINode lastDecorator = null;
                for(int i = 0; i < tlines.Count; ++i)
                {
                    UINode decor;
                    if (tlineReference[i] < 0)
                        decor = UIText.Create(this, "content_text", new Rect(0, 0, ls.CalcWidth(tlines[i].ToString()), fs), tlines[i].ToString(), ls);
                    else
                    {
                        // Copied into a local so that each button's callback opens its own href.
                        string link = m_Links[tlineReference[i]].HyperLink;
                        decor = UIButton.Create(this, "content_link", UIText.ComputeBounding(new Rect(0, 0, ls.CalcWidth(tlines[i].ToString()), fs), new UIString[]{ tlines[i]}, ls), tlines[i].ToString(), LinkStyle,
                            () => {
                                GameManager.instance.OpenURL(link);
                            });
                    }

                    // The first piece starts at the left edge, or, on RTL lines, with its right
                    // side at RectInLCS.xMax. Later pieces follow the previous one to the right,
                    // or precede it on the left for RTL. Vertically, a line sits under the bottom
                    // of the previous line's last piece.
                    decor.Offset = new Vector2(lastDecorator.IsNULL() ? (rtl ? RectInLCS.xMax - decor.RectInWCS.width : 0f) : (rtl ? lastDecorator.Rect.xMin - decor.RectInWCS.width : lastDecorator.Rect.xMax),
                        curDecorator.IsNULL() ? 0 : curDecorator.Rect.yMax);
                    lastDecorator = decor;
                }

                curDecorator = lastDecorator;
            }
        }

        /// <summary>
        /// Drops leading and trailing blank lines and collapses each run of blank lines to one. For
        /// example, " a", "", " ", "b" becomes " a", " ", "b". Returns null when nothing is left.
        /// </summary>
        private static string RemoveEmptyLines(string _Str)
        {
            List<string> lines = new List<string>( _Str.Split(new char[]{ '\n' }) );
            while(lines.Count > 0 && LineIsEmpty(lines[0]))
                lines.RemoveAt( 0 );
            while(lines.Count > 0 && LineIsEmpty(lines[lines.Count-1]))
                lines.RemoveAt( lines.Count-1 );

            bool allClear = false;
            while(!allClear)
            {
                allClear = true;

                for(int i = 0; i < lines.Count-1; ++i)
                {
                    if(LineIsEmpty(lines[i]) && LineIsEmpty(lines[i+1]))
                    {
                        lines.RemoveAt(i);
                        allClear = false;
                        break;
                    }
                }
            }

            if(lines.Count == 0)
                return null;

            return string.Join("\n", lines.ToArray());
        }

        /// <summary>
        /// Only space, tab and newline are stripped, so a line holding other whitespace, such as
        /// '\r', counts as non-empty.
        /// </summary>
        private static bool LineIsEmpty(string _Line)
        {
            if(string.IsNullOrEmpty(_Line))
                return true;

            _Line = _Line.Replace("\n", string.Empty);
            _Line = _Line.Replace("\t", string.Empty);
            _Line = _Line.Replace(" ", string.Empty);

            return string.IsNullOrEmpty(_Line);
        }
    }
}

using HtmlAgilityPack;
using System.Collections.Generic;
using UnityEngine;

namespace UIHtml
{
    /// <summary>
    /// Block flow: children stacked top down across the block's width. Runs of inline content
    /// (text, links, emphasis) become one text node; p, div, table and list elements become
    /// blocks of their own.
    /// </summary>
    public abstract class UIHTMLBlock : UIHTMLNode
    {
        private static readonly HashSet<string> INLINE = new HashSet<string> { "#text", "a", "b", "i", "u", "em", "strong", "span", "font", "small", "big", "sup", "sub", "br" };

        protected DOM m_DOM;

        /// <summary>
        /// _ParseContent builds the children from the element's content at once.
        /// </summary>
        protected static T Create<T>(UINode _Group, HtmlNode _Node, DOM _DOM, bool _ParseContent) where T : UIHTMLBlock
        {
            T block = UITools.CreateObject<T>(_Group, _Node.Name);
            block.Create(new Rect(0, 0, 0, 0));
            block.m_DOM = _DOM;
            block.InitDefaultParams(_Node, _DOM);
            if (_ParseContent)
                block.ParseContent(_Node);
            return block;
        }

        private void ParseContent(HtmlNode _Node)
        {
            List<HtmlNode> run = new List<HtmlNode>();
            foreach (HtmlNode child in _Node.ChildNodes)
            {
                if (INLINE.Contains(child.Name))
                {
                    run.Add(child);
                    continue;
                }
                AddText(_Node, run);
                run.Clear();
                switch (child.Name)
                {
                    case "table":
                        Childs.Add(UIHTMLTable.Create<UIHTMLTable>(this, child, m_DOM));
                        break;
                    case "ul":
                    case "ol":
                        Childs.Add(UIHTMLList.Create(this, child, m_DOM));
                        break;
                    case "#comment":
                    case "head":
                    case "script":
                    case "style":
                        break;
                    default:
                        // p, div, body, headings and the rest flow as paragraphs.
                        Childs.Add(UIHTMLParagraph.Create(this, child, m_DOM));
                        break;
                }
            }
            AddText(_Node, run);
        }

        // One text node for a run of inline nodes: the element itself when the run is all of it,
        // else an element of the same name holding copies of the run.
        private void AddText(HtmlNode _Node, List<HtmlNode> _Run)
        {
            if (_Run.Count == 0)
                return;
            HtmlNode textNode;
            if (_Run.Count == _Node.ChildNodes.Count)
                textNode = _Node;
            else if (_Run.Count == 1 && _Run[0].Name == "#text")
                textNode = _Run[0];
            else
            {
                textNode = _Node.OwnerDocument.CreateElement(_Node.Name);
                foreach (HtmlNode inline in _Run)
                    textNode.AppendChild(inline.Clone());
            }
            UIHTMLText text = UIHTMLText.Create(this, textNode, m_DOM);
            if (text.IsNotNULL())
                Childs.Add(text);
        }

        /// <summary>
        /// An explicit width, else the widest child (children are measured first), at most the
        /// available width.
        /// </summary>
        protected override float CalcWidth(float _MaxAvaibleWidth)
        {
            if (NodeStyle.Width != 0f)
                return NodeStyle.Width;
            float width = 0f;
            foreach (UIHTMLNode child in Childs)
                width = Mathf.Max(width, child.Width);
            return Mathf.Min(_MaxAvaibleWidth, width);
        }

        protected override void AdjustWidthForChilds()
        {
            foreach (UIHTMLNode child in Childs)
            {
                // Blocks span the block; text and tables keep their width when it fits.
                if (child is UIHTMLBlock && child.NodeStyle.Width == 0f)
                    child.Width = Width;
                else
                    child.Width = Mathf.Min(child.Width, Width);
            }
        }

        protected override float CalcHeight(float _Width)
        {
            float height = 0f;
            foreach (UIHTMLNode child in Childs)
                height += child.Height;
            return Mathf.Max(NodeStyle.Height, height);
        }

        protected override void AdjustHeightForChilds()
        {
        }

        protected override void UpdateChildNodesPlacementsInternal()
        {
            float y = 0f;
            foreach (UIHTMLNode child in Childs)
            {
                child.Offset = new Vector2(0f, y);
                y += child.Height;
            }
            AdjustAlign();
        }

        public override void CalcRectForChilds()
        {
        }
    }
}

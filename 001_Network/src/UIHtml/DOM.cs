using HtmlAgilityPack;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

namespace UIHtml
{
    /// <summary>
    /// An HTML document laid out into nodes under a root node: the body becomes a block of
    /// paragraphs, tables, lists and text runs, measured across the root's width; the root then
    /// takes the height of the content.
    /// </summary>
    public class DOM
    {
        private UINode m_Root;
        private string m_Html;
        private Rect m_Rect;
        private UIHTMLNode m_Body;

        /// <summary>
        /// The area the document is laid out in (percent sizes are taken of it).
        /// </summary>
        public Rect Rect
        {
            get { return m_Rect; }
        }

        public static DOM Create(UINode _Root, string _Html)
        {
            DOM dom = new DOM();
            dom.m_Root = _Root;
            dom.m_Html = _Html ?? string.Empty;
            dom.m_Rect = _Root.RectInLCS;
            return dom;
        }

        /// <summary>
        /// Builds and lays out the nodes at once (so they exist when StartCoroutine returns),
        /// unless the owner or the root is gone.
        /// </summary>
        public IEnumerator ParseCoroutine(MonoBehaviour _Owner)
        {
            if (_Owner == null || m_Root.IsNULL())
                yield break;

            HtmlDocument document = new HtmlDocument();
            document.LoadHtml(m_Html);
            Normalize(document);
            HtmlNode body = document.DocumentNode.Descendants("body").FirstOrDefault() ?? document.DocumentNode;

            if (m_Body.IsNotNULL())
                m_Body.Remove(-1f);
            m_Body = UIHTMLParagraph.Create(m_Root, body, this);
            m_Body.name = "body";
            Layout();

            Rect rect = m_Root.RectInLCS;
            m_Root.RectInLCS = new Rect(rect.x, rect.y, rect.width, m_Body.Height);
        }

        // Whitespace runs in text read as one space, as in a browser; a br is a line break.
        private static void Normalize(HtmlDocument _Document)
        {
            foreach (HtmlNode node in _Document.DocumentNode.Descendants("#text").ToList())
            {
                HtmlTextNode text = (HtmlTextNode)node;
                text.Text = Regex.Replace(text.Text, @"\s+", " ");
            }
            foreach (HtmlNode br in _Document.DocumentNode.Descendants("br").ToList())
                br.ParentNode.ReplaceChild(_Document.CreateTextNode("\n"), br);
        }

        // Widths children first, then fitted top down; heights the same way; then each node
        // builds its pieces and the children are placed top down.
        private void Layout()
        {
            List<UIHTMLNode> nodes = new List<UIHTMLNode>();
            m_Body.GetChilds(ref nodes);

            foreach (UIHTMLNode node in nodes)
                node.CalcDirtyWidth(m_Rect.width);
            m_Body.Width = m_Rect.width;
            m_Body.AdjustWidth();

            foreach (UIHTMLNode node in nodes)
                node.CalcDirtyHeight();
            m_Body.AdjustHeight();

            foreach (UIHTMLNode node in nodes)
                node.CalcRectForChilds();
            m_Body.UpdateChildNodesPlacements();
        }
    }
}

/*
 * Turns an HTML list node into a three-column table. Each "li" child becomes one row: a
 * right-aligned prefix cell, a 10-wide spacer cell, then the item's inner HTML. The prefix is a
 * running number when numeric="true" and "-" otherwise. Between items it inserts an empty row
 * whose height comes from the "space" attribute. Rows are written as HTML strings, parsed again,
 * and passed through the table's ParseTr and AddRow, so list items are laid out exactly like table
 * cells. Create lets the base factory parse the rows and then sets vertical alignment to top.
 */
using HtmlAgilityPack;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

namespace UIHtml
{
    public class UIHTMLList : UIHTMLTable
    {
        private bool m_Numeric = true;
        private const string NON_NUMERIC_ITERATOR = "-";
        private float m_Space;

        public UIHTMLList()
        {
        }

        /// <summary>
        /// A null symbol gives "-". The 40-wide cell holds the marker and the 10-wide cell is the
        /// gap before the item body.
        /// </summary>
        private string GetPrefixNode(string _Symbol = null)
        {
            return $"<td width=\"40\" align=\"right\" valign=\"top\">{_Symbol ?? "-"}</td><td width=\"10\"></td>";
        }

        public static UIHTMLList Create(UINode _Group, HtmlNode _TableNode, DOM _DOM)
        {
            UIHTMLList list = Create<UIHTMLList>(_Group, _TableNode, _DOM);
            list.Init(_TableNode);
            return list;
        }

        private void Init(HtmlNode _Node)
        {
            NodeStyle.VAlign = VALIGN.TOP;
        }

        protected override void ParseChilds(HtmlNode _HtmlNode)
        {
            // A missing attribute gives "0". A value that doesn't parse leaves m_Space unchanged,
            // which is 0 on the first parse.
            string attributeValue = _HtmlNode.GetAttributeValue("space", "0");
            float temp;
            if (float.TryParse(attributeValue, NumberStyles.Any, CultureInfo.InvariantCulture, out temp))
            {
                m_Space = temp;
            }
            // Only a case-insensitive "true" enables numbering, so a missing attribute means "-"
            // markers.
            m_Numeric = _HtmlNode.GetAttributeValue("numeric", "false").ToLowerInvariant() == "true";

            // iterator counts only "li" items and numbers them. index counts every child node,
            // text nodes included, and is compared with ChildNodes.Count.
            int iterator = 0, index = 1;
            
            foreach (var child in _HtmlNode.ChildNodes)
            {
                switch (child.Name)
                {
                    case "li":
                        // For the second numbered item this builds a prefix cell containing "2";
                        // for a non-numeric list the cell holds "-".
                        string row = $"<tr>{GetPrefixNode(m_Numeric ? (++iterator).ToString() : null)}<td valign=\"top\">{child.InnerHtml}</td></tr>";

                        var rowDocument = new HtmlDocument();
                        // Loading wraps the fragment in a document, so the "tr" is found among the
                        // descendants rather than at the root.
                        rowDocument.Load(new StringReader(row));

                        var item = rowDocument.DocumentNode.Descendants().FirstOrDefault(d => d.Name == "tr");
                        AddRow(ParseTr(item));

                        // The gap is skipped only when this "li" is the very last child node of
                        // any kind. If a text node follows the last item, a gap row is still added
                        // after it.
                        if (index != _HtmlNode.ChildNodes.Count)
                        {
                            // The gap row has three cells so that it matches the item rows' column
                            // count.
                            string space = $"<tr><td height=\"{m_Space}\"></td><td height=\"{m_Space}\"></td><td height=\"{m_Space}\"></td></tr>";

                            var gapDocument = new HtmlDocument();
                            gapDocument.Load(new StringReader(space));

                            var gapRow = gapDocument.DocumentNode.Descendants().FirstOrDefault(d => d.Name == "tr");
                            AddRow(ParseTr(gapRow));
                        }
                        break;
                }

                index++;
            }
        }
    }
}

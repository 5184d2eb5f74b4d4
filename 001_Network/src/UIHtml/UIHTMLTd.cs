/*
 * A table cell built as a block named "td". It keeps the height its content needs in DirtyHeight,
 * so the table can size rows from it even after overwriting Height.
 */
using HtmlAgilityPack;
using UnityEngine;

namespace UIHtml
{
    public class UIHTMLTd: UIHTMLBlock
    {
        public float DirtyHeight { get; private set;}

        public UIHTMLTd()
        {
        }

        public static UIHTMLTd Create(UINode _Group, HtmlNode _TdNode, DOM _DOM)
        {
            var obj = Create<UIHTMLTd>(_Group, _TdNode, _DOM, true);
            obj.name = "td";
            return obj;
        }

        protected override float CalcHeight(float _Width)
        {
            DirtyHeight = base.CalcHeight(_Width);
            return DirtyHeight;
        }
    }
}

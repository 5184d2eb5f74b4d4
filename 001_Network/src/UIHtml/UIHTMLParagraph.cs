using HtmlAgilityPack;
using UnityEngine;

namespace UIHtml
{
    /// <summary>
    /// A block node created for p elements; its layout is inherited from UIHTMLBlock.
    /// </summary>
    public class UIHTMLParagraph : UIHTMLBlock
    {
        public UIHTMLParagraph()
        {
        }

        public static UIHTMLParagraph Create(UINode _Group, HtmlNode _TdNode, DOM _DOM)
        {
            var obj = Create<UIHTMLParagraph>(_Group, _TdNode, _DOM, true);
            obj.name = "p";
            return obj;
        }
    }
}

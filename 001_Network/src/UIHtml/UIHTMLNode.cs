/*
 * Base of the HTML layout tree. Each node keeps its child nodes, its parsed style, and its nearest
 * parent HTML node, found through the Unity transform hierarchy. Callers size nodes with
 * CalcDirtyWidth and CalcDirtyHeight. AdjustWidth and AdjustHeight let each node fix its
 * children's sizes top-down, and UpdateChildNodesPlacements positions children and applies
 * alignment, also top-down. RebuildDocBranch recomputes heights from a node up to the root, and
 * only the root reruns height adjustment and placement and then raises OnSizeChanged.
 */
using HtmlAgilityPack;
using System;
using System.Collections.Generic;
using UIEffects;
using UnityEngine;

namespace UIHtml
{
    public abstract class UIHTMLNode : UINode
    {
        public UIHTMLNode ParentHtmlNode;

        public List<UIHTMLNode> Childs = new List<UIHTMLNode>();

        public UIHTMLStyle NodeStyle;

        protected UIHTMLNode()
        {
        }

        public event Action OnSizeChanged;

        /// <summary>
        /// Rect is a struct-valued property, so the setter copies it, changes one field and assigns
        /// it back.
        /// </summary>
        public float Width
        {
            get
            {
                return Rect.width;
            }
            set
            {
                Rect rect = Rect;
                rect.width = value;
                Rect = rect;
            }
        }

        public float Height
        {
            get
            {
                return Rect.height;
            }
            set
            {
                Rect rect = Rect;
                rect.height = value;
                Rect = rect;
            }
        }

        public Vector2 Size
        {
            get
            {
                return new Vector2(Width, Height);
            }
        }

        protected void InitDefaultParams(HtmlNode _Node, DOM _DOM)
        {
            NodeStyle = new UIHTMLStyle(_Node, _DOM);
            // If the parent object has no UIHTMLNode, GetComponent yields null and this node acts
            // as a root in RebuildDocBranch.
            ParentHtmlNode = transform.parent.GetComponent<UIHTMLNode>();

            Color = NodeStyle.Color;
        }

        /// <summary>
        /// Appends in post-order: every descendant is added before the node that owns it.
        /// </summary>
        public void GetChilds(ref List<UIHTMLNode> _Childs)
        {
            foreach(UIHTMLNode child in Childs)
                child.GetChilds(ref _Childs);
            _Childs.Add(this);
        }

        public void CalcDirtyWidth(float _MaxAvaibleWidth)
        {
            Width = CalcWidth(_MaxAvaibleWidth);
        }

        public void CalcDirtyHeight()
        {
            Height = CalcHeight(Width);
        }

        /// <summary>
        /// The node adjusts its children before they recurse, so each child's own adjustment works
        /// with the size its parent just gave it.
        /// </summary>
        public void AdjustWidth()
        {
            AdjustWidthForChilds();
            foreach(var child in Childs)
                child.AdjustWidth();
        }

        public void AdjustHeight()
        {
            AdjustHeightForChilds();
            foreach(var child in Childs)
                child.AdjustHeight();
        }

        public void UpdateChildNodesPlacements()
        {
            UpdateChildNodesPlacementsInternal();
            foreach(var child in Childs)
                child.UpdateChildNodesPlacements();
        }

        protected abstract float CalcWidth(float _MaxAvaibleWidth);
        protected abstract void AdjustWidthForChilds();
        protected abstract float CalcHeight(float _Width);
        protected abstract void AdjustHeightForChilds();
        protected abstract void UpdateChildNodesPlacementsInternal();
        public abstract void CalcRectForChilds();

        public void Debug()
        {
            UIDebug.CreateBlackBox(this);
            foreach(var child in Childs)
                child.Debug();
        }

        /// <summary>
        /// Shifts all children by one common offset, so their layout relative to each other is kept
        /// while the block moves as a whole.
        /// </summary>
        protected void AdjustAlign()
        {
            Vector2 offset = GetAlignOffset(GetContentBounding());

            foreach(var child in Childs)
                child.Offset += offset;
        }

        /// <summary>
        /// For example, with Width 200 and content 120 wide, RIGHT gives x = 80 and CENTER gives
        /// 40. Content wider than the node gives 0, because of the Max.
        /// </summary>
        private Vector2 GetAlignOffset(Rect _ContentRect)
        {
            Vector2 off = Vector2.zero;

            if(NodeStyle.Align == ALIGN.LEFT)
                off.x = 0f;
            if(NodeStyle.Align == ALIGN.RIGHT)
                off.x = Mathf.Max(0f, Width - _ContentRect.width);
            if(NodeStyle.Align == ALIGN.CENTER)
                off.x = 0.5f * Mathf.Max(0f, Width - _ContentRect.width);
            if(NodeStyle.VAlign == VALIGN.TOP)
                off.y = 0f;
            if(NodeStyle.VAlign == VALIGN.BOTTOM)
                off.y = Mathf.Max(0f, Height - _ContentRect.height);
            if(NodeStyle.VAlign == VALIGN.CENTER)
                off.y = 0.5f * Mathf.Max(0f, Height - _ContentRect.height);

            return off;
        }

        protected virtual Rect GetContentBounding()
        {
            // Min starts at the node's size and max at zero. With children spanning x 10 to 50
            // inside a 200-wide node, the box is 10 to 50.
            float minX = Width, minY = Height, maxX = 0, maxY = 0;
            foreach(var child in Childs)
            {
                minX = Mathf.Min(minX, child.Rect.xMin);
                minY = Mathf.Min(minY, child.Rect.yMin);
                maxX = Mathf.Max(maxX, child.Rect.xMax);
                maxY = Mathf.Max(maxY, child.Rect.yMax);
            }

            return Rect.MinMaxRect(minX, minY, maxX, maxY);
        }

        /// <summary>
        /// Each ancestor only recomputes its own height from its children's current sizes. The root
        /// then readjusts and replaces the whole tree once.
        /// </summary>
        protected void RebuildDocBranch()
        {
            CalcDirtyHeight();
            if(ParentHtmlNode.IsNotNULL())
            {
                ParentHtmlNode.RebuildDocBranch();
            }
            else
            {
                AdjustHeight();
                UpdateChildNodesPlacements();

                OnSizeChanged?.Invoke();
            }
        }

        protected override void DoAwake()
        {
            base.DoAwake();

            OptimizeStrategy = UIOptimizeStrategy.Parallel;
        }
    }
}

/*
 * Lays out an HTML table as a grid of UIHTMLTd cells. Create parses each "tr" into a row, stores
 * the row's cells both as children and in the row grid, then builds column views over that grid.
 * Width is the style width, or the sum of column widths capped by the available width. Height is
 * the style height, or the sum of each row's tallest cell. The width pass shrinks the widest
 * columns until they fit, then spreads any slack evenly. The height pass gives every cell in a row
 * the row's height, and placement stacks rows and aligns the block. Subclasses override
 * ParseChilds to supply rows another way.
 */
using HtmlAgilityPack;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UIHtml
{
    public class UIHTMLTable : UIHTMLNode
    {
        public UIHTMLTable()
        {
        }

        /// <summary>
        /// The order matters. m_DOM is set before ParseChilds because ParseTr hands it to every
        /// cell. MakeColumns runs last because it needs the full grid.
        /// </summary>
        public static T Create<T>(UINode _Group, HtmlNode _TableNode, DOM _DOM) where T : UIHTMLTable
        {
            var htmlTable = UITools.CreateObject<T>(_Group, "htmltable");
            htmlTable.Create(new Rect(0, 0, 0, 0));
            ((UIHTMLTable)htmlTable).m_DOM = _DOM;
            htmlTable.InitDefaultParams(_TableNode, _DOM);

            htmlTable.ParseChilds(_TableNode);
            htmlTable.MakeColumns();

            return htmlTable;
        }

        /// <summary>
        /// The column count comes from the first row only. With rows of 2 and 3 cells there are 2
        /// columns, and the third cell of the longer row belongs to no column, so width passes
        /// never resize it.
        /// </summary>
        void MakeColumns()
        {
            if(m_TdGrid.Count > 0)
            {
                for(int i = 0; i < m_TdGrid[0].Count; ++i)
                    m_Columns.Add(new Column( m_TdGrid, i ));
            }
        }

        /// <summary>
        /// Cells go into Childs for the recursive tree passes, and into the grid for row and column
        /// logic.
        /// </summary>
        protected void AddRow(List<UIHTMLTd> _TdList)
        {
            foreach(UIHTMLTd td in _TdList)
                Childs.Add(td);
            m_TdGrid.Add(_TdList);
        }

        protected virtual void ParseChilds(HtmlNode _HtmlNode)
        {
            foreach(var child in _HtmlNode.ChildNodes)
            {
                switch(child.Name)
                {
                    case "tr":
                        {
                            AddRow( ParseTr(child) );
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Only "td" children become cells; text nodes and other tags are ignored. Each cell is
        /// created under this table, which becomes its parent HTML node.
        /// </summary>
        protected List<UIHTMLTd> ParseTr(HtmlNode _TrNode)
        {
            var trList = new List<UIHTMLTd>();
            foreach(var child in _TrNode.ChildNodes)
            {
                switch(child.Name)
                {
                    case "td":
                        {
                            var td = UIHTMLTd.Create(this, child, m_DOM);
                            trList.Add(td);
                        }
                        break;
                }
            }

            return trList;
        }

        protected override float CalcWidth(float _MaxAvaibleWidth)
        {
            // A nonzero style width wins outright, even above _MaxAvaibleWidth.
            if(NodeStyle.Width != 0f)
                return NodeStyle.Width;

            float resWidth = 0;
            foreach(Column c in m_Columns)
                resWidth += c.GetWidth();

            return Mathf.Min(_MaxAvaibleWidth, resWidth);
        }

        protected override float CalcHeight(float _Width)
        {
            if(NodeStyle.Height != 0f)
                return NodeStyle.Height;

            float resHeight = 0f;
            foreach(List<UIHTMLTd> tds in m_TdGrid)
            {
                float maxHeight = 0f;
                foreach(var td in tds)
                    maxHeight = Mathf.Max(maxHeight, td.Height);
                resHeight += maxHeight;
            }

            return resHeight;
        }

        /// <summary>
        /// For example, with Width 100 and columns 50, 50 and 20, the overdraft is 20. Both 50-wide
        /// columns lose ceil(20/2) = 10, giving 40, 40 and 20. Because of the Ceil, an odd split
        /// can overshoot, and the sum ends slightly under Width.
        /// </summary>
        protected override void AdjustWidthForChilds()
        {
            for(float overDraft = GetOverdraft(); overDraft > 0; overDraft = GetOverdraft())
            {
                var cList = GetAllColumnWhereWidthIsEqualTo( GetMaxColumnWidth() );
                if(cList.Count == 0)
                    break;

                float newWidth = Mathf.Ceil(overDraft / cList.Count);
                foreach(var c in cList)
                    c.AdjustColumnWidth(c.GetWidth() - newWidth);
            }

            // Any slack, including overshoot from the loop above, is shared equally. For example,
            // 1 spare unit across 2 columns adds 0.5 to each.
            float extraWidth = -GetOverdraft();
            if(extraWidth > 0 && m_Columns.Count > 0)
            {
                foreach(var c in m_Columns)
                    c.AdjustColumnWidth( c.GetWidth() + extraWidth / m_Columns.Count );
            }

            // GetWidth is the widest cell in the column, so writing it back makes every cell in
            // the column equally wide.
            foreach(var c in m_Columns)
                c.AdjustColumnWidth( c.GetWidth() );
        }

        protected override void AdjustHeightForChilds()
        {
            for(int i = 0; i < m_TdGrid.Count; ++i)
            {
                // Rows are sized from DirtyHeight, the cell's own computed height, rather than
                // Height, which this pass overwrites. A row can therefore shrink again when its
                // content shrinks.
                AdjustRowHeight(i, GetRowHeight(i));
            }
        }

        /// <summary>
        /// Resets each cell to the origin at its current size. Positions are set later through
        /// Offset in the placement pass.
        /// </summary>
        public override void CalcRectForChilds()
        {
            foreach(var tds in m_TdGrid)
            {
                foreach(var td in tds)
                    td.Rect = new Rect(0, 0, td.Width, td.Height);
            }
        }

        /// <summary>
        /// Rows are stacked top down and cells placed left to right; a row with no cells adds
        /// no height.
        /// </summary>
        protected override void UpdateChildNodesPlacementsInternal()
        {
            float y = 0;
            foreach(var tds in m_TdGrid)
            {
                UIHTMLTd tdWidthMaxHeight = null;
                foreach(var td in tds)
                {
                    if(tdWidthMaxHeight.IsNULL())
                        tdWidthMaxHeight = td;
                    // Keeps the tallest cell. That cell's height is how far the next row moves
                    // down.
                    tdWidthMaxHeight = td.Height > tdWidthMaxHeight.Height ? td : tdWidthMaxHeight;
                }

                float x = 0;
                foreach(var td in tds)
                {
                    td.Offset = new Vector2(x, y);
                    x += td.Width;
                }

                if(!tdWidthMaxHeight.IsNULL())
                    y += tdWidthMaxHeight.Height;
            }

            // Runs after all cells are placed, so the bounding box covers the whole grid.
            AdjustAlign();
        }

        private float GetRowHeight(int _Index)
        {
            float res = 0;
            foreach(var td in m_TdGrid[_Index])
            {
                res = Mathf.Max(res, td.DirtyHeight);
            }

            return res;
        }

        private void AdjustRowHeight(int _Index, float _Height)
        {
            foreach(var td in m_TdGrid[_Index])
                td.Height = _Height;
        }

        /// <summary>
        /// Sorts a copy in descending order so that m_Columns keeps its order. Returns 0 when there
        /// are no columns.
        /// </summary>
        private float GetMaxColumnWidth()
        {
            List<Column> sortColumns = new List<Column>(m_Columns);
            sortColumns.Sort( (_A, _B) =>
                    {
                        return -(_A.GetWidth().CompareTo(_B.GetWidth()));
                    });

            if(sortColumns.Count > 0)
                return sortColumns[0].GetWidth();

            return 0;
        }

        private List<Column> GetAllColumnWhereWidthIsEqualTo(float _Width)
        {
            // Exact float equality holds here because the target came from the same GetWidth on
            // these columns.
            return m_Columns.FindAll((_Column) => { return _Column.GetWidth() == _Width; });
        }

        /// <summary>
        /// A positive result means the columns are wider than the table; a negative one is free
        /// width.
        /// </summary>
        private float GetOverdraft()
        {
            float width = 0;
            foreach(var c in m_Columns)
                width += c.GetWidth();
            return width - Width;
        }

        /// <summary>
        /// A view over one column index across all rows. Rows too short for the index contribute no
        /// cell, and the column's width is its widest cell.
        /// </summary>
        private class Column
        {
            public Column(List<List<UIHTMLTd>> _Grid, int _ColIndex)
            {
                Index = _ColIndex;
                TdList = new List<UIHTMLTd>();
                for(int i = 0; i < _Grid.Count; ++i)
                {
                    if(_ColIndex < _Grid[i].Count)
                        TdList.Add(_Grid[i][_ColIndex]);
                }
            }

            public int Index { get; private set; }
            public List<UIHTMLTd> TdList { get; private set; }

            public float GetWidth()
            {
                float width = 0;
                foreach(var td in TdList)
                    width = Mathf.Max(width, td.Width);
                return width;
            }

            public void AdjustColumnWidth(float _Width)
            {
                foreach(var td in TdList)
                    td.Width = _Width;
            }
        }

        private List<List<UIHTMLTd>> m_TdGrid = new List<List<UIHTMLTd>>();
        private List<Column> m_Columns = new List<Column>();
        private DOM m_DOM;
    }
}

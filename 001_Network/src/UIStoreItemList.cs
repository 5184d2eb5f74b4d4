/*
 * Places a row of store items inside the inherited Movable node. Populate first picks one gap so
 * that the row either fits the view or ends on a partly visible item. It then creates a page node
 * per index at cumulative x positions and lets the caller fill each one through _CreateItem.
 */
using System;
using UnityEngine;

public class UIStoreItemList : UIDraggable
{

    private const int ITEM_DEFAULT_OFFSET = 5;

    public static UIStoreItemList Create(UINode _Group, string _ID, Rect _Rect)
    {
        UIStoreItemList dialog = UITools.CreateObject<UIStoreItemList>(_Group, _ID);
        dialog.Create(_Rect);
        return dialog;
    }

    public void Populate(
        int _Size,
        Func<int, float> _GetWidth,
        Func<int, float> _GetHeight,
        Action<UINode, int> _CreateItem
    )
    {
        // clear carousel
        Movable.RemoveAllNodes();

        // count amount of cards we could put on screen at the same time
        int offset = ITEM_DEFAULT_OFFSET;
        float spare_width = 0;
        for (int i = 0; i < _Size; ++i)
        {
            float size = _GetWidth(i);

            spare_width += size;

            // How far the first i+1 items, with 1 per gap, overhang the view width; a negative
            // value means they still fit.
            float difference = spare_width + (1 * i) - RectInLCS.width;

            if (difference < 0)
            {
                // whole stuff fits, check if its the last item
                if (i == _Size - 1)
                {
                    // Everything fits, so the leftover width is split across the i gaps. The
                    // result replaces the default only when it is smaller than 5.
                    int calcOffset = Mathf.FloorToInt((RectInLCS.width - spare_width) / i);

                    // check if offset didnt go over the limit
                    if (calcOffset < ITEM_DEFAULT_OFFSET)
                    {
                        offset = calcOffset;
                    }
                }
            }
            else if (difference > size * 0.75f)
            {
                // Overhang above 75% of the item: the gap is set so item i-1 shows 75% and item i
                // is off screen. It needs i > 1 for gaps to exist; otherwise the default 5 stays.
                if (i > 1)
                {
                    offset = Mathf.FloorToInt(
                        (RectInLCS.width + size +
                        _GetWidth(i - 1) * 0.25f -
                        spare_width) / (i - 1)
                    );
                }

                break;
            }
            else if (difference > size * 0.25f)
            {
                // Overhang between 25% and 75%: the gap is chosen so item i shows its first 25%.
                offset = Mathf.FloorToInt(
                    (RectInLCS.width + size * 0.75f -
                    spare_width) / (i)
                );

                break;
            }
            else
            {
                // Overhang up to 25%: item i shows 75%. Example: view 300 and items 100 wide. At
                // i=2 the difference is 2, so offset = floor((300 + 25 - 300) / 2) = 12, placing
                // items at 0, 112 and 224 with 76 of the third visible.
                offset = Mathf.FloorToInt(
                    (RectInLCS.width + size * 0.25f -
                    spare_width) / (i)
                );

                break;
            }
        }

        // get the starting offset based on displayed elements

        float spareOffset = 0;

        for (int i = 0; i < _Size; ++i)
        {
            CreateItem(_CreateItem, i, offset, spareOffset, _GetWidth(i), _GetHeight(i));

            // Every item is created whether or not it fits; the computed gap only affects spacing.
            spareOffset += (_GetWidth(i) + offset);
        }

        Movable.ApplyBoundChildRectToSelf();
    }

    private void Create(Rect _Rect)
    {
        base.Create(_Rect, new Vector2(1, 0), false);
    }

    private void CreateItem(
            Action<UINode, int> _CreateItem,
            int _Index,
            int _Offset,
            float _StartOffset,
            float _Width,
            float _Height
        )
    {
        UINode pageNode = UINode.Create(Movable, "page_" + _Index, new Rect(_StartOffset, 0, _Width, _Height));
        _CreateItem(pageNode, _Index);
    }
}

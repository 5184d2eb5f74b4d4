/*
 * Shows a vertically scrolling list whose items come from an asynchronous search and whose views
 * are made only as they come into sight. A search bumps a query ID, clears the items and cursors,
 * and hands FindItemsResponse to the find delegate; only the response with the latest ID is
 * applied. Views are cached per data item, so a non-reset response reuses views of items still
 * present and rebuilds the layout around the first visible one. Display grows an upward and a
 * downward cursor inside the draggable container, and the ISelector keeps the chosen item
 * highlighted across reloads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Основная логика отображения.
/// </summary>
public class UIObjectsList : UINode
{
    // Public
    /// <summary>
    /// Функция поиска всех объектов.
    /// </summary>
    public delegate void FindItemsDelegate(string _Query, int _QueryID, bool _Reset, ResponseDelegate _Response);

    /// <summary>
    /// Функция создания объекта.
    /// </summary>
    public delegate UIObjectsListItem CreateViewDelegate(UINode _Group, string _ObjectStyle, object _Item, int _Index);

    /// <summary>
    /// Обработчик ответа на запрос.
    /// </summary>
    public delegate void ResponseDelegate(ArrayList _Items, int _QueryID, bool _Reset);

    /// <summary>
    /// Уведомление о начале и окончании запроса.
    /// </summary>
    public Action<bool> OnStartRequest;

    /// <summary>
    /// Базовая логика выделения элементов.
    /// </summary>
    public interface ISelector
    {
        /// <summary>
        /// _View is the view showing _Item and can be null, as when UIObjectsList.SelectItem finds
        /// no cached view or SingleSelector auto-selects.
        /// </summary>
        void SelectItem(UIObjectsListItem _View, object _Item);

        void DisplayView(UIObjectsListItem _View, object _Item);

        void UpdateItems(ArrayList _Items, bool _Reset);
    }

    public delegate bool SelectItemDelegate(object _Item);

    /// <summary>
    /// Базовая логика выделения одного элемента.
    /// </summary>
    public sealed class SingleSelector : ISelector
    {
        /// <summary>
        /// Переопределяемый метод для выделения элемента.
        /// </summary>
        private Action<object> m_Select = null;

        private bool m_AutoSelect = false;

        /// <summary>
        /// The view drawn highlighted through its Enabled flag, tracked apart from m_SelectedItem
        /// because views are hidden and removed as results change while the selected item survives.
        /// </summary>
        private UIObjectsListItem m_SelectedView = null;

        private object m_SelectedItem = null;

        public SingleSelector(bool _AutoSelect, Action<object> _Select)
        {
            m_AutoSelect = _AutoSelect;
            m_Select = _Select;
        }

        #region ISelector
        /// <summary>
        /// The highlight moves to _View even when _Item is already selected, so a redisplayed item
        /// keeps its highlight on a new view, but m_Select fires only when the selection changes by
        /// Equals. _Item must not be null, since Equals is called on it.
        /// </summary>
        public void SelectItem(UIObjectsListItem _View, object _Item)
        {
            // Отключаем выделение у старого объекта.
            if (ExtensionUINode.IsNotEqual(_View, m_SelectedView))
            {
                if (ExtensionUINode.IsNotNULL(m_SelectedView)) m_SelectedView.Enabled = false;
                m_SelectedView = _View;
                if (ExtensionUINode.IsNotNULL(m_SelectedView)) m_SelectedView.Enabled = true;
            }
            // Если объект уже выделен, то оставляем его выделенным и не нужно отправлять сигнал в приложение.
            if (_Item.Equals(m_SelectedItem)) return;
            m_SelectedItem = _Item;
            // Сигнал в приложение об изменении состояния.
            if (m_Select != null) m_Select(_Item);
        }

        public void DisplayView(UIObjectsListItem _View, object _Item)
        {
            // Проверяем, объект должен быть выделен.
            if (_Item.Equals(m_SelectedItem))
            {
                SelectItem(_View, _Item);
            }
        }

        /// <summary>
        /// The highlight is always cleared first. Without reset the selection survives only if an
        /// Equal item is in the new list, and that new instance is kept (the last one if several
        /// match); with reset it is dropped. With auto-select and nothing kept, item 0 is selected
        /// with no view, so m_Select fires now and the highlight appears when DisplayView meets
        /// item 0's view.
        /// </summary>
        public void UpdateItems(ArrayList _Items, bool _Reset)
        {
            if (ExtensionUINode.IsNotNULL(m_SelectedView)) m_SelectedView.Enabled = false;
            m_SelectedView = null;
            if (!_Reset)
            {
                // Запоминаем, какой объект был выделен.
                object _SelectedItem = null;
                if (_Items != null)
                {
                    foreach (object _Item in _Items)
                    {
                        if (_Item.Equals(m_SelectedItem))
                        {
                            _SelectedItem = _Item;
                        }
                    }
                }
                // Устанавливаем, новый объект, который должен быть выделен.
                m_SelectedItem = _SelectedItem;
            }
            else
            {
                m_SelectedItem = null;
            }
            // Устанавливаем выбор первого объекта, если необходимо.
            if (m_AutoSelect && m_SelectedItem == null && _Items != null && _Items.Count > 0) SelectItem(null, _Items[0]);
        }
        #endregion
    }

    // Private
    private Dictionary<object, UIObjectsListItem> m_Cache = new Dictionary<object, UIObjectsListItem>();

    /// <summary>
    /// Draggable container of all views; the RectInLCS of its Movable child is stretched to span
    /// the views placed so far.
    /// </summary>
    private UIDraggable m_ItemsView = null;

    private UIScrollView m_ScrollView = null;

    private string m_Query = string.Empty;
    private ArrayList m_Items = null;

    /// <summary>
    /// Upward cursor: the view last placed at the top and, in m_FirstID, the next index going up;
    /// -1 means nothing is left above.
    /// </summary>
    private UIObjectsListItem m_FirstItem = null;

    private int m_FirstID;

    /// <summary>
    /// Downward cursor: the view last placed at the bottom and, in m_LastID, the next index going
    /// down. A fresh search sets -1 and 0, so filling starts at item 0 and runs downward only.
    /// </summary>
    private UIObjectsListItem m_LastItem = null;

    private int m_LastID = 0;

    public ArrayList Items
    {
        get
        {
            return m_Items;
        }
    }

    private UIObjectsListBorder m_BorderTop = null;

    private UIObjectsListBorder m_BorderButtom = null;

    private ISelector m_Selector = null;

    /// <summary>
    /// Incremented per search; responses with another ID are dropped, and views are stamped with it
    /// to mark those used by the current response.
    /// </summary>
    private int m_LastQueryID = 0;

    private string m_ObjectStyle;

    private FindItemsDelegate m_FindItems = null;

    private CreateViewDelegate m_CreateView = null;

    public const string DEFAULT_OBJECT_STYLE = "table_cell_toggle";

    public const string DEFAULT_BORDER_STYLE = "table_cell_empty";

    public static UIObjectsList Create(UINode _Group, string _ID, Rect _Rect, FindItemsDelegate _FindItems, CreateViewDelegate _CreateView, ISelector _Selector, string _ObjectStyle = DEFAULT_OBJECT_STYLE, string _BorderStyle = DEFAULT_BORDER_STYLE)
    {
        UIObjectsList _View = UITools.CreateObject<UIObjectsList>(_Group, _ID);
        _View.Create(_Rect, _FindItems, _CreateView, _Selector, _ObjectStyle, _BorderStyle);
        return (_View);
    }

    protected override void DoDisable()
    {
        // Сбрасываем текущее положение.
        base.DoDisable();
        if (ExtensionUINode.IsNotNULL(m_ItemsView))
        {
            m_ItemsView.ResetMoves();
        }
    }

    /// <summary>
    /// Выполнение запроса к асинхронной функции.
    /// </summary>
    public void SearchAgainUsingLastQuery(bool _Reset = true)
    {
        SearchObjects(m_Query, _Reset);
    }

    public void SearchManual(string _Query, bool _Reset = true)
    {
        SearchObjects(_Query, _Reset);
    }

    /// <summary>
    /// Selects only the first matching item, with its cached view or null if none is shown; nothing
    /// happens without a selector, predicate or loaded items.
    /// </summary>
    public void SelectItem(SelectItemDelegate _SelectItem)
    {
        if (_SelectItem == null) return;
        if (m_Items == null) return;
        foreach (object _Item in m_Items)
        {
            if (_SelectItem(_Item) && m_Selector != null)
            {
                UIObjectsListItem _View = null;
                m_Cache.TryGetValue(_Item, out _View);
                m_Selector.SelectItem(_View, _Item);
                break;
            }
        }
    }

    // Protected
    protected virtual void Create(Rect _Rect, FindItemsDelegate _FindItems, CreateViewDelegate _CreateView, ISelector _Selector, string _ObjectStyle, string _BorderStyle)
    {
        base.Create(_Rect);
        m_FindItems = _FindItems;
        m_CreateView = _CreateView;
        m_ObjectStyle = _ObjectStyle;
        m_Selector = _Selector;

        // Контейнер для обхектов.
        m_ItemsView = UIDraggable.Create(this, "list", RectInLCS, new Vector2(0, 1), false);
        // The Movable starts as a zero-height strip at the top, and DisplayObjectItems grows it as
        // views are added.
        m_ItemsView.Movable.RectInLCS = new Rect(0.0f, 0.0f, RectInLCS.width, 0.0f);
        // Moving the container re-runs the display, so space exposed by dragging gets filled.
        m_ItemsView.OnUpdate += DisplayObjectItems;
        m_ScrollView = UIScrollView.Create(this, "scroll_view", RectInLCS, m_ItemsView, new Vector2(-10, 0), UIScrollView.Oreintation.Vertical);

        // Borders exist only for a non-empty style; they are two and three camera heights tall,
        // and UpdateBorders pins them just outside the Movable's top and bottom edges.
        if (!string.IsNullOrEmpty(_BorderStyle))
        {
            // Бордер сверху.
            m_BorderTop = UIObjectsListBorder.Create(m_ItemsView, "border_top", new Rect(0.0f, -RectInLCS.height * 0.5f, RectInLCS.width, UICamera.height * 2.0f), _BorderStyle);
            // Бордер внизу.
            m_BorderButtom = UIObjectsListBorder.Create(m_ItemsView, "border_buttom", new Rect(0.0f, RectInLCS.height * 0.5f, RectInLCS.width, UICamera.height * 3.0f), _BorderStyle);
        }
    }

    protected override void UpdateSizes(Rect _Prev, Rect _New)
    {
        base.UpdateSizes(_Prev, _New);
        if (ExtensionUINode.IsNotNULL(m_ItemsView)) m_ItemsView.Rect = RectInLCS;
        if (ExtensionUINode.IsNotNULL(m_ScrollView)) m_ScrollView.Rect = RectInLCS;
        if (ExtensionUINode.IsNotNULL(m_BorderTop)) m_BorderTop.Rect = new Rect(0.0f, -RectInLCS.height * 0.5f, RectInLCS.width, UICamera.height * 2.0f);
        if (ExtensionUINode.IsNotNULL(m_BorderButtom)) m_BorderButtom.Rect = new Rect(0.0f, RectInLCS.height * 0.5f, RectInLCS.width, UICamera.height * 3.0f);
        DisplayObjectItems(true);
    }

    /// <summary>
    /// Выполнение запроса к асинхронной функции.
    /// </summary>
    private void SearchObjects(string _Query, bool _Reset)
    {
        // Сбрасываем данные, по которым будет идти отображение.
        // Если делать это лежит, то данные могут поступить раньше, чем вызовется метод очищения.
        m_Items = null;
        m_Query = _Query;
        m_LastItem = null;
        m_FirstItem = null;
        // Until a response arrives these values mean a fill from item 0 downward; a non-reset
        // response may replace them with its anchor.
        m_FirstID = -1;
        m_LastID = 0;

        // Запрашиваем информацию.
        m_LastQueryID++;

        // Информируем, что мы начали запрос.
        if (OnStartRequest != null) OnStartRequest(true);

        // FindItemsResponse checks the query ID, so an older request that answers late is ignored.
        if (m_FindItems != null) m_FindItems(_Query, m_LastQueryID, _Reset, FindItemsResponse);
    }

    private void FindItemsResponse(ArrayList _Items, int _QueryID, bool _Reset)
    {
        if (ExtensionUINode.IsNULL(this)) return;
        if (m_LastQueryID != _QueryID) return;

        // 1. Очистка от кэша.
        if (!_Reset)
        {
            // Находим первый видимый объект.
            bool _First = false;
            // The first active, visible cached view met becomes the anchor: the upward cursor
            // restarts one above its index, the downward one at its index, and the Movable
            // collapses to zero height at its top. A visible view at Index 7 gives m_FirstID 6 and
            // m_LastID 7.
            foreach (UIObjectsListItem _View in m_Cache.Values)
            {
                if (ExtensionUINode.IsNULL(_View)) continue;
                if (!_View.gameObject.activeSelf) continue;
                if (!m_ItemsView.IsVisible(_View)) continue;

                _First = true;
                m_FirstID = _View.Index - 1;
                m_LastID = _View.Index;
                m_ItemsView.Movable.RectInLCS = new Rect(0.0f, _View.Rect.yMin, RectInLCS.width, 0);
                break;
            }
            if (!_First)
            {
                // Устанавливаем нижний край, что контейнер не двигался.
                m_ItemsView.Movable.RectInLCS = new Rect(0.0f, 0.0f, RectInLCS.width, 0);
            }

            // Отключаем объекты, которые более не будут использоваться.
            foreach (object _Item in _Items)
            {
                UIObjectsListItem _View = null;
                m_Cache.TryGetValue(_Item, out _View);
                // Views of items still present are stamped with the new ID and hidden;
                // DisplayObjectItems reactivates each as it is placed again. _Items must not be
                // null here.
                if (ExtensionUINode.IsNotNULL(_View) && _View.QueryID != m_LastQueryID)
                {
                    _View.QueryID = m_LastQueryID;
                    _View.gameObject.SetActive(false);
                }
            }
            // Удаляем объекты, которые не используются.
            foreach (UIObjectsListItem _View in m_Cache.Values)
            {
                // Views whose item is absent from the response still carry an older ID and are
                // removed.
                if (ExtensionUINode.IsNotNULL(_View) && _View.QueryID != m_LastQueryID) _View.Remove();
            }
        }
        else
        {
            // Сброс кэша.
            m_Cache.Clear();
            // With the cache emptied every item gets a fresh view, and layout restarts from a
            // zero-height Movable at the top.
            m_ItemsView.Reset();
            m_ItemsView.Movable.RectInLCS = new Rect(0.0f, 0.0f, RectInLCS.width, 0);
        }

        // 2. Установка данных.
        m_Items = _Items;

        // 3. Информируем, что запрос завершен.
        if (OnStartRequest != null) OnStartRequest(false);

        // 4. Выделяем загруженные объекты.
        if (m_Selector != null) m_Selector.UpdateItems(m_Items, _Reset);

        // 5. Отображаем.
        DisplayObjectItems(true);
    }

    /// <summary>
    /// Отображение объектов.
    /// </summary>
    private void DisplayObjectItems(bool _Immediate)
    {
        if (m_Items == null) return;
        if (ExtensionUINode.IsNULL(m_ItemsView)) return;
        DisplayObjectItems(ref m_FirstItem, ref m_FirstID, -1);
        DisplayObjectItems(ref m_LastItem, ref m_LastID, +1);
        UpdateBorders();
    }

    /// <summary>
    /// Places items at one end while that end has no view yet or its last view is still visible,
    /// and the index is in range. Each item reuses its cached view or gets one from m_CreateView; a
    /// null view is skipped without ending the loop. The view is stamped, offered to the selector,
    /// then stacked beyond the Movable's edge, which grows by its height. With 60-high views from y
    /// 0, item 0 lands at 0 (Movable 0..60), item 1 at 60 (Movable 0..120).
    /// </summary>
    private void DisplayObjectItems(ref UIObjectsListItem _PrevItem, ref int _Index, int _Step)
    {
        // Создание новых в направлении _Step.
        while ((ExtensionUINode.IsNULL(_PrevItem) || m_ItemsView.IsVisible(_PrevItem)) && (_Index >= 0 && _Index < m_Items.Count))
        {
            int _ItemIndex = _Index;
            object _Item = m_Items[_Index];
            _Index += _Step;

            // Ищем в кэше.
            _PrevItem = null;
            m_Cache.TryGetValue(_Item, out _PrevItem);

            // Если не показано, то показываем.
            if (ExtensionUINode.IsNULL(_PrevItem)) m_Cache[_Item] = _PrevItem =  m_CreateView(m_ItemsView.Movable, m_ObjectStyle, _Item, _ItemIndex);
            if (ExtensionUINode.IsNULL(_PrevItem)) continue;

            // Включаем отображение.
            _PrevItem.gameObject.SetActive(true);
            // Index lets SelectView map a tap back to m_Items; QueryID marks the view as current
            // so the next non-reset response keeps it.
            _PrevItem.Index = _ItemIndex;
            _PrevItem.QueryID = m_LastQueryID;

            // Действия при выделении.
            _PrevItem.Selector = GetSelectViewAction();

            // Проверка, если должен был быть выделен, то выделяем.
            if (m_Selector != null) m_Selector.DisplayView(_PrevItem, _Item);

            // Расположение.
            Rect _MovableRect = m_ItemsView.Movable.RectInLCS;
            Rect _Rect = _PrevItem.Rect;
            if (_Step < 0)
            {
                _PrevItem.Rect = new Rect(_MovableRect.x, _MovableRect.yMin - _Rect.height, _Rect.width, _Rect.height);
                m_ItemsView.Movable.RectInLCS = Rect.MinMaxRect(_MovableRect.xMin, _MovableRect.yMin - _Rect.height, _MovableRect.xMax, _MovableRect.yMax);
            }
            else
            {
                _PrevItem.Rect = new Rect(_MovableRect.x, _MovableRect.yMax, _Rect.width, _Rect.height);
                m_ItemsView.Movable.RectInLCS = Rect.MinMaxRect(_MovableRect.xMin, _MovableRect.yMin, _MovableRect.xMax, _MovableRect.yMax + _Rect.height);
            }
        }
    }

    /// <summary>
    /// The top border ends at the Movable's top edge and the bottom border starts at its bottom
    /// edge, filling the space beyond the list's ends.
    /// </summary>
    private void UpdateBorders()
    {
        // Расположение бординов.
        if (ExtensionUINode.IsNotNULL(m_BorderTop)) m_BorderTop.Offset = new Vector2(0.0f, m_ItemsView.Movable.Rect.yMin - m_BorderTop.Rect.height);
        if (ExtensionUINode.IsNotNULL(m_BorderButtom)) m_BorderButtom.Offset = new Vector2(0.0f, m_ItemsView.Movable.Rect.yMax);
    }

    private Action<UIObjectsListItem> GetSelectViewAction()
    {
        // Without a selector views get a null action, and UIObjectsListItem then skips its tap
        // handling.
        if (m_Selector == null) return null;
        return SelectView;
    }

    private void SelectView(UIObjectsListItem _View)    
    {
        if (m_Items == null) return;
        if (ExtensionUINode.IsNULL(_View)) return;
        if (m_Selector == null) return;
        if (_View.Index >= 0 && _View.Index < m_Items.Count)
        {
            m_Selector.SelectItem(_View, m_Items[_View.Index]);
        }
    }
}

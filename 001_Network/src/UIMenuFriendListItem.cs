/*
 * Positions one friends-list slot from a slot index and can slide it toward another node with an
 * animation. The caller supplies a function that turns a slot index into a rect. Create and the
 * Place setter use that function to size and place the node. A full-size button over the item
 * forwards clicks. MoveTo blocks input, waits, then runs an ease-out move whose target is
 * recomputed every frame. The end callback fires when the move finishes, or on re-enable if the
 * node was enabled again before the move ended.
 */
using System;
using System.Collections;
using UnityEngine;

public abstract class UIMenuFriendListItem : UINode
{
    protected abstract UIStyle ButtonStyle { get; }
    public abstract PlayerInfo Player { get; }

    /// <summary>
    /// Length of one move in seconds; normalised time t is elapsed time divided by this.
    /// </summary>
    private const float   ANIMATION_TIME = 0.5f;

    private int           m_Place;
    private UINode        m_Group;
    /// <summary>
    /// Maps a slot index to the item's rect; Create stores it before any Place lookup, because the
    /// Place setter calls it.
    /// </summary>
    private Func<int, Rect> m_PlaceToRect;

    private Action m_OnEndAnimation;

    private bool m_Moving;
    /// <summary>
    /// Last target computed in the parent's local space; DoEnable snaps the item here if a move was
    /// still pending.
    /// </summary>
    private Vector3 m_Destination = Vector3.zero;

    /// <summary>
    /// m_PlaceToRect and m_Place must be set before Create(rect) runs, since Place reads m_Place
    /// and the rect comes from the function; MoveToPlace starts equal to the slot.
    /// </summary>
    public void Create(Func<int, Rect> _PlaceToRect, int _Place, UINode _Group, Action _Action)
    {
        m_PlaceToRect = _PlaceToRect;

        m_Place = _Place;
        MoveToPlace = _Place;
        m_Group = _Group;

        Create(m_PlaceToRect(Place));
        CreateContent();

        Rect notifyRect = RectInLCS;

        UIButton.Create(this,
            string.Format("user_profile_button_{0}", _Place),
            notifyRect,
            string.Empty,
            ButtonStyle,
            _Action,
            UIButtonHoverModificator.AppearingEffect);
    }

    public int Place
    {
        get
        {
            return m_Place;
        }
        set
        {
            // Snaps the item to the slot's rect at once, resets MoveToPlace to match and
            // re-enables input that MoveTo turned off.
            Rect           newPos  = m_PlaceToRect(value);

            Rect = newPos;
            m_Place = value;
            MoveToPlace = m_Place;
            IgnoreEvents = false;
        }
    }

    public UINode Group
    {
        get
        {
            return m_Group;
        }
        set
        {
            // Detaches from whatever node is the current Parent, which need not be m_Group;
            // assigning null leaves the item unlinked.
            if (Parent.IsNotNULL())
            {
                Parent.UnlinkChild(this);
            }

            m_Group = value;

            if (m_Group.IsNotNULL())
            {
                m_Group.LinkChild(this);
            }
        }
    }

    /// <summary>
    /// Target slot index; UIMenuFriendListPage.SetMovedItem reads it to decide where a moved item
    /// is stored.
    /// </summary>
    public int MoveToPlace { get; set; }

    protected virtual void CreateContent()
    {
    }

    /// <summary>
    /// Easing p = 2t - t². Each frame the virtual start is solved from the current position, so
    /// changing the target mid-move stays smooth. Example: from 0 to 100 with time 0.25 gives t 0.5
    /// and p 0.75, so pos 75 gives start (75-75)/0.25 = 0. With deltaTime 0.05, dt = 0.6 and p =
    /// 0.84, so the item moves to 84.
    /// </summary>
    private IEnumerator MoveToCoroutine(UINode _ToNode, Vector2 _Position)
    {
        // Standard easeoutquad.
        // Сделано, чтобы можно было менять целевую позицию во время анимации
        // с сохранением монотонности движения и корректности базовых свойств
        // интерполяции.
        float time = 0.0f;
        while (time < ANIMATION_TIME)
        {
            float t = Mathf.Clamp01(time / ANIMATION_TIME);

            Vector3 pos = transform.localPosition;
            SetDestination(_ToNode, _Position);
            Vector3 to = m_Destination;

            float p = -t * (t - 2);

            // Near the end 1-p tends to zero and the start solve would divide by it, so the item
            // snaps to the target instead.
            if (Mathf.Approximately(p, 1f))
            {
                transform.localPosition = to;
            }
            else
            {
                Vector3 from = new Vector3((pos.x - p * to.x) / (1f - p), (pos.y - p * to.y) / (1f - p), pos.z);

                float dt = Mathf.Clamp01((time + Time.deltaTime) / ANIMATION_TIME);
                p = -dt * (dt - 2);
                
                if (Mathf.Approximately(p, 1f))
                {
                    transform.localPosition = to;
                }
                else
                {
                    transform.localPosition = from + p * (to - from);
                }
            }

            yield return new WaitForEndOfFrame();

            // The item may have been destroyed during the frame wait, so the coroutine stops
            // before touching it again.
            if (this.IsNULL())
            {
                yield break;
            }

            time += Time.deltaTime;
        }

        // The callback runs before m_Moving is cleared and input is re-enabled.
        if (m_OnEndAnimation != null)
        {
            m_OnEndAnimation();
        }

        m_Moving = false;

        IgnoreEvents = false;
    }

    IEnumerator DelayCoroutine(float _Delay, Action _OnDelayEnd)
    {
        // Waits only half of the requested delay; a delay of 1 waits 0.5 seconds.
        yield return new WaitForSeconds(_Delay * 0.5f);

        if (this.IsNULL())
        {
            yield break;
        }

        if (_OnDelayEnd != null)
        {
            _OnDelayEnd();
        }
    }

    protected override void DoEnable()
    {
        base.DoEnable();

        // If a move was still pending when the node was enabled again, it finishes at once. The
        // item snaps to the stored destination, the callback fires and input is restored, so the
        // item is not left ignoring events.
        if(m_Moving)
        {
            IgnoreEvents = false;
            m_Moving = false;

            transform.localPosition = m_Destination;

            if (m_OnEndAnimation != null)
            {
                m_OnEndAnimation();
            }
        }
    }

    private void SetDestination(UINode _ToNode, Vector2 _Position)
    {
        // Converts the target node's world position into the parent's local space, adds the offset
        // and keeps the item's own z; this needs a non-null Parent.
        m_Destination = Parent.transform.InverseTransformPoint(_ToNode.transform.position);
        m_Destination.x += _Position.x;
        m_Destination.y += _Position.y;
        m_Destination.z = transform.localPosition.z;
    }

    public void MoveTo(UINode _ToNode, Vector2 _Position, float _Delay = 0, Action _OnEndAnimation = null)
    {
        // Input stays off until the move ends; a new callback replaces any earlier one.
        IgnoreEvents = true;
        m_OnEndAnimation = _OnEndAnimation;

        m_Moving = true;

        // просто, чтобы точно знать, куда наш объект должен переместиться.
        SetDestination(_ToNode, _Position);

        StartCoroutine(DelayCoroutine(_Delay, () => 
        {
            // StopAllCoroutines cancels every coroutine on this node, including an earlier move,
            // before the new move starts.
            StopAllCoroutines();
            StartCoroutine(MoveToCoroutine(_ToNode, _Position));
        }));
    }
}

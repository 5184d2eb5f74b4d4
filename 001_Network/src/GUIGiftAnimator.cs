/*
 * Animates gift icons flying between players' gift views at the table, and sets each receiver's
 * Gift when an icon lands. Gift events for this table queue an animation under the receiving
 * player's id. Update moves only the head of each queue, so gifts to one player play one after
 * another while different receivers animate together. The event handler is subscribed in DoAwake
 * and removed in DoDestroy.
 */
using System.Collections.Generic;
using UnityEngine;

public class GUIGiftAnimator : UINode
{
    private Table m_Table;
    /// <summary>
    /// Queues keyed by receiving player id; emptied lists stay in the dictionary.
    /// </summary>
    private Dictionary<ulong, List<AnimationDescr>> m_Animations = new Dictionary<ulong, List<AnimationDescr>>();

    public static GUIGiftAnimator Instantiate(Table _Table)
    {
        GUIGiftAnimator result = UITools.CreateObject<GUIGiftAnimator>(_Table, "GiftAnimator"); result.Create(_Table); return result;
    }

    private void Update()
    {
        foreach(var descr_pair in m_Animations)
        {
            if(descr_pair.Value.Count == 0) continue;

            var descr = descr_pair.Value[0];

            // A destroyed target ends every queued animation for that player and removes their
            // views.
            if(descr.To == null)
            {
                foreach(var anim in descr_pair.Value)
                {
                    anim.Clear();
                }

                descr_pair.Value.Clear();
                continue;
            }

            // The icon view is created only when an entry reaches the head of its queue.
            if(ExtensionUINode.IsNULL(descr.View))
            {
                descr.View = UINode.Create(this, "gift", new Rect(0, 0, 0, 0));
                UIWebImage.Create(descr.View, "gift", new Rect(-29, -29, 58, 58), AtlasManager.Instance.PrefetchStoreItemIcon(descr.Item.Icon));
            }

            // Phase grows by frame time and is clamped to 1, so a flight lasts about one second,
            // and at Phase 0.5 the icon is halfway. The start point follows the source each frame,
            // or falls back to the last coordinate once the source is gone.
            descr.Coord = Vector3.Lerp(descr.From != null ? descr.From.position : descr.Coord, descr.To.position, descr.Phase = Mathf.Clamp01(descr.Phase + Time.deltaTime));

            if(ExtensionUINode.IsNotNULL(descr.View))
            {
                // Visibility follows the EnableGifts setting every frame.
                descr.View.gameObject.SetActive(Account.instance.EnableGifts);
                descr.View.transform.position = new Vector3(descr.Coord.x, descr.Coord.y, descr.View.transform.position.z);
            }

            // On arrival the receiver's Gift is set and the entry leaves the queue, letting the
            // next one start.
            if(descr.Phase == 1)
            {
                var player = m_Table.GetPlayerByID(descr_pair.Key);
                if(player != null) player.Gift = new Property() { TypeID = descr.Item.TypeID };
                descr.Clear();
                descr_pair.Value.RemoveAt(0);
            }
        }
    }

    protected override void DoAwake()
    {
        base.DoAwake();
        EventSink.GameGiftReceived += EventSink_GameGiftReceived;
    }

    protected override void DoDestroy()
    {
        base.DoDestroy();
        EventSink.GameGiftReceived -= EventSink_GameGiftReceived;
    }

    private void EventSink_GameGiftReceived(GameGiftReceivedEventArgs _Args)
    {
        // Events for other tables, unknown items and property items are ignored.
        if(_Args.TableID != m_Table.Session.Table.ID) return;

        var item = ShopManager.instance.GetItemByTypeID(_Args.GiftID);
        if(item == null || item.IsProperty) return;

        bool anim = false;

        if(_Args.PlayerID != _Args.FromID)
        {
            UINode source = m_Table.GetGiftView(_Args.FromID);
            UINode target = m_Table.GetGiftView(_Args.PlayerID);
            if(ExtensionUINode.IsNotNULL(source) && ExtensionUINode.IsNotNULL(target))
            {
                anim = true;
                if(!m_Animations.ContainsKey(_Args.PlayerID))
                {
                    m_Animations[_Args.PlayerID] = new List<AnimationDescr>();
                }
                m_Animations[_Args.PlayerID].Add(new AnimationDescr() { Item = item, From = source.transform, To = target.transform, Coord = target.transform.position } );
            }
        }

        // Self-gifts, and gifts whose source or target view is missing, set Gift at once without
        // animation.
        if(!anim)
        {
            var receiver = m_Table.GetPlayerByID(_Args.PlayerID);
            if(receiver != null) receiver.Gift = new Property() { TypeID = _Args.GiftID };
        }

        // Info.Gift is updated immediately, even when Gift waits for the animation to land.
        var info_receiver = m_Table.GetPlayerByID(_Args.PlayerID);
        if(info_receiver != null) info_receiver.Info.Gift = new Property() { TypeID = _Args.GiftID };
    }

    private void Create(Table _Table)
    {
        base.Create(new Rect(0, 0, 0, 0));
        m_Table = _Table;
    }

    private class AnimationDescr
    {
        public ShopItem Item;
        public Transform From;
        public Transform To;
        public Vector3 Coord;
        public float Phase;
        public UINode View;

        public AnimationDescr()
        {
        }

        /// <summary>
        /// Removes the icon view if one was created.
        /// </summary>
        public void Clear()
        {
            if(ExtensionUINode.IsNotNULL(View))
                View.Remove();
        }
    }
}

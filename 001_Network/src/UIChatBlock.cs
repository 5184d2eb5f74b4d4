/*
 * Builds a chat-mute panel for one table. It has a grid of avatar slots for the dealer and the
 * other seated players, each covered by a lock toggle, plus an "all" toggle and a lower section
 * with toggles for lobby observers. Create lays out the static frame once, subscribes to the
 * table's player-added and player-removed events, and ends by calling UpdateAvatars and
 * UpdateObserverLocks. Those two methods clear their own container nodes and rebuild them from the
 * table's current mute flags. Toggle callbacks write the flags back to the Table and trigger the
 * same rebuilds, and DoDestroy drops the event subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIChatBlock : UINode
{
   /// <summary>
   /// Slots per row; RowOffset compares the number of slots it needs with this value to choose
   /// between one row and two.
   /// </summary>
   private const int ROW_CELLS_COUNT      = 5;
   private const float AVATAR_SIZE        = 120f;
   private const float AVATAR_NICK_OFFSET = 25f;

   private const float AVATAR_VERTICAL_OFFSET    = 40f;
   private const float AVATAR_HORIZONTAL_OFFSET  = 8f;
   private const float INNER_FRAME_VERTICAL_OFFSET = 55f;
   private const float INNER_FRAME_HORIZONTAL_OFFSET = 10f;
   private const float ALL_PLAYERS_TOGGLE_LEFT = 670f;
   private const float ALL_PLAYERS_TOGGLE_TOP  = 75f;
   private const float OBSERVERS_PLAYERS_TOGGLE_TOP = 400f;
   private const float ALL_PLAYERS_TOGGLE_LABEL_HEIGHT = 60f;
   /// <summary>
   /// Ten fixed slots in two rows of five. x = 30 + 128·k gives 30, 158, 286, 414 and 542, and the
   /// rows sit at y = 40 and y = 40·2 + 120 = 200. Slot 0 is used for the dealer.
   /// </summary>
   private readonly Rect[] m_AvailablePlayerRects = {
      new Rect(30f,                                                   AVATAR_VERTICAL_OFFSET, AVATAR_SIZE, AVATAR_SIZE),
      new Rect(30f + AVATAR_HORIZONTAL_OFFSET + AVATAR_SIZE,          AVATAR_VERTICAL_OFFSET, AVATAR_SIZE, AVATAR_SIZE),
      new Rect(30f + (AVATAR_HORIZONTAL_OFFSET + AVATAR_SIZE) * 2,    AVATAR_VERTICAL_OFFSET, AVATAR_SIZE, AVATAR_SIZE),
      new Rect(30f + (AVATAR_HORIZONTAL_OFFSET + AVATAR_SIZE) * 3,    AVATAR_VERTICAL_OFFSET, AVATAR_SIZE, AVATAR_SIZE),
      new Rect(30f + (AVATAR_HORIZONTAL_OFFSET + AVATAR_SIZE) * 4,    AVATAR_VERTICAL_OFFSET, AVATAR_SIZE, AVATAR_SIZE),
      new Rect(30f,                                                   AVATAR_VERTICAL_OFFSET * 2 + AVATAR_SIZE, AVATAR_SIZE, AVATAR_SIZE),
      new Rect(30f + AVATAR_HORIZONTAL_OFFSET + AVATAR_SIZE,          AVATAR_VERTICAL_OFFSET * 2 + AVATAR_SIZE, AVATAR_SIZE, AVATAR_SIZE),
      new Rect(30f + (AVATAR_HORIZONTAL_OFFSET + AVATAR_SIZE) * 2,    AVATAR_VERTICAL_OFFSET * 2 + AVATAR_SIZE, AVATAR_SIZE, AVATAR_SIZE),
      new Rect(30f + (AVATAR_HORIZONTAL_OFFSET + AVATAR_SIZE) * 3,    AVATAR_VERTICAL_OFFSET * 2 + AVATAR_SIZE, AVATAR_SIZE, AVATAR_SIZE),
      new Rect(30f + (AVATAR_HORIZONTAL_OFFSET + AVATAR_SIZE) * 4,    AVATAR_VERTICAL_OFFSET * 2 + AVATAR_SIZE, AVATAR_SIZE, AVATAR_SIZE)
   };
   
   /// <summary>
   /// The first Places + 1 entries of m_AvailablePlayerRects, set in Create. They are stored
   /// without RowOffset, which each user adds when placing a node.
   /// </summary>
   private Rect[] m_PlayerRects;
   /// <summary>
   /// Cache for RowOffset, filled on its first read outside player-row mode and never cleared, so
   /// later joins and leaves do not move the layout.
   /// </summary>
   private float? m_RowOffset;

   // Fields
   private Table m_Table;
   private UINode m_AvatarNode;
   /// <summary>
   /// Placeholder image in the last slot; UpdateAvatars shows it only while the session is
   /// spectating.
   /// </summary>
   private UINode m_LastEmptyAvatar;
   private UINode m_ObserversLocks;
   /// <summary>
   /// Container for the observer section. In player-row mode it is shifted up 140, so every child,
   /// m_ObserversLocks included, moves with it.
   /// </summary>
   private UINode m_ObserveresNode;

   // Methods
   public static UIChatBlock Create(UINode _Group, String _ID, Rect _Rect, Table _Table)
   {
      var block = UITools.CreateObject<UIChatBlock>(_Group, _ID);
      block.Create(_Rect, _Table);

      return block;
   }
   
   /// <summary>
   /// Player-row layout: a shorter panel (480 instead of 600), a RowOffset of 0 and the observer
   /// section placed higher.
   /// </summary>
   private bool OnPlayerRowMode { get { return AppConfig.IS_BLACKJACK; } }

   public void Create(Rect _Rect, Table _Table)
   {
      base.Create(new Rect(_Rect.x,
         _Rect.y,
         _Rect.width,
         OnPlayerRowMode? 480 : 600));
      
      this.m_Table = _Table;

      // With no table the block stays an empty frame: no subscriptions, no slots and no avatar or
      // observer rebuilds.
      if (this.m_Table.IsNULL())
         return;

      // Both subscriptions are removed in DoDestroy; the handlers rebuild only the avatar grid.
      this.m_Table.PlayerAdded += this.TableOnPlayerAdded;
      this.m_Table.PlayerRemoved += this.TableOnPlayerRemoved;
      
      int placesCount = m_Table.Session.Table.Places + 1; // plus 1 for dealer
      // GetRange throws unless placesCount is at most 10, the number of predefined slots, so a
      // table may have at most 9 places. For 6 places the first 7 rects are kept.
      m_PlayerRects = new List<Rect>(m_AvailablePlayerRects).GetRange(0, placesCount).ToArray();

      var style = UIRender.GetStyle("block_chat_semibold_shadow");
      var captionRect = new Rect(0f, 0f, this.RectInLCS.width, 40f);
      UIText.Create(this, "Caption", captionRect, Language.Get("CHAT_BLOCK_CAPTION", false, null), style, false, null);
      var innerFrame     = UIRender.GetStyle("menu_inner_frame");
      var innerFrameRect = new Rect(INNER_FRAME_HORIZONTAL_OFFSET, INNER_FRAME_VERTICAL_OFFSET, this.RectInLCS.width - 20f, this.RectInLCS.height - 110f);
      var innerFrameNode = UINode.Create(this, "InnerFrame", innerFrameRect, false);
      
      // special case - adjust observer locks block
      float observerYShift = OnPlayerRowMode? -140f : 0f;
      // observerYShift is negative, so the height grows by 140 while the origin moves up 140,
      // which keeps the node's bottom edge at the frame's bottom.
      m_ObserveresNode = UINode.Create(innerFrameNode, "ObserveresNode", new Rect(0, observerYShift, innerFrameNode.RectInLCS.width, innerFrameNode.RectInLCS.height - observerYShift), false);
      
      UIFrame.Create(innerFrameNode, "InnerFrame", innerFrameNode.RectInLCS, innerFrame);

      // One empty-place image per slot, dealer included. These are outside m_AvatarNode, so they
      // survive every avatar rebuild. The first RowOffset read here also fixes the cached offset.
      for (int i = 0; i < m_PlayerRects.Length; i++)
      {
         var rect = m_PlayerRects[i];
         rect.y += RowOffset;
         var avatarImage = UIImage.Create(innerFrameNode, "EmptyAvatar", rect, UIRender.GetStyle("block_chat_empty_place"));
         if (i + 1 == m_PlayerRects.Length)
         {
            m_LastEmptyAvatar = avatarImage;
         }
      }
      
      // Spans the whole inner frame so UpdateAvatars can drop every avatar, toggle and nick with
      // one RemoveAllNodes.
      m_AvatarNode = UINode.Create(innerFrameNode, "AvatarNode", innerFrameNode.RectInLCS, false);

      var playerToggleRect = new Rect(ALL_PLAYERS_TOGGLE_LEFT, ALL_PLAYERS_TOGGLE_TOP + RowOffset, UIToggle.DEFAULT_TOGGLE_WIDTH, UIToggle.DEFAULT_TOGGLE_HEIGHT);
      var labelRect = new Rect(ALL_PLAYERS_TOGGLE_LEFT, 15f + RowOffset, 144f, ALL_PLAYERS_TOGGLE_LABEL_HEIGHT);
      // Stores AllMuted on the table, then rebuilds the avatars, because every slot toggle reads
      // AllMuted for both its shown state and its Condition.
      UIUtils.CreateToggle(innerFrameNode, playerToggleRect, this.m_Table.AllMuted, _Value =>
      {
         this.m_Table.AllMuted = _Value;
         this.UpdateAvatars();
         return true;
      });
      UIText.Create(innerFrameNode, "AllToggleLabel", labelRect, Language.Get("CHAT_BLOCK_ALL", false, null), style, false, null);

      
      // observers part
      float observerPartY = OnPlayerRowMode ? 165f : 325f;
      var observerSeparatorRect = new Rect(20f, observerPartY, innerFrameNode.RectInLCS.width- AVATAR_VERTICAL_OFFSET, 4f);
      var observerSeparatorStyle = UIRender.GetStyle("chat_block_separator");
      UIImage.Create(innerFrameNode, "Separator", observerSeparatorRect, observerSeparatorStyle);

      float additionalLabelOffset = OnPlayerRowMode ? 14 : 4;
      var observerLabelRect = new Rect(observerSeparatorRect.x, observerSeparatorRect.y + additionalLabelOffset, observerSeparatorRect.width, 30);
      UIText.Create(innerFrameNode, "ObserversLabel", observerLabelRect, Language.Get("CHAT_BLOCK_FROM_LOBBY", false, null), style, false, null);
      
      UIStyle observerImage = null;
      // Any game other than the three listed leaves observerImage null, which skips the whole
      // picture-and-toggle block below.
      switch (_Table.Session.Table.GameID)
      {
         case GameID.POKER:
            if (AppConfig.IS_ODNOKLASSNIKI)
               observerImage = UIRender.GetStyle("chat_block_observers_poker_ok");
            else
               observerImage = UIRender.GetStyle("chat_block_observers_poker");
            break;
         case GameID.ROULETTE: 
            observerImage = UIRender.GetStyle("chat_block_observers_roulette");
            break;
         case GameID.BLACKJACK: 
            observerImage = UIRender.GetStyle("chat_block_observers_blackjack");
            break;
      }
      
      var imageLeft  = UIRender.GetStyle("chat_block_observers_people_left");
      var imageRight = UIRender.GetStyle("chat_block_observers_people_right");

      if (observerImage != null && imageLeft != null && imageRight != null)
      {
         float playersRowY = 365f;
         // The right crowd image is right-aligned at x = 600 (a 150-wide sprite starts at 450),
         // mirroring the left one that starts at 80. The toggle between them spans 80 to 580.
         var playersRectLeft = new Rect(80, playersRowY, imageLeft.SpriteSize.width, AVATAR_SIZE);
         var playersRectRight = new Rect(600 - imageRight.SpriteSize.width, playersRowY, imageRight.SpriteSize.width, AVATAR_SIZE);
         UIImage.Create(m_ObserveresNode, "ObserverImageLeft", playersRectLeft, imageLeft);
         UIImage.Create(m_ObserveresNode, "ObserverImageRight", playersRectRight, imageRight);
         
         var observerBaseRect = new Rect(80, playersRowY, 500, AVATAR_SIZE);
         // Writes the same ObserversMuted flag as the switch built in UpdateObserverLocks and then
         // rebuilds that section, so the two controls stay in step.
         UIToggle.Create(m_ObserveresNode, "ObserversToggleImage", observerBaseRect, this.m_Table.ObserversMuted, String.Empty, observerImage, _Value =>
         {
            this.m_Table.ObserversMuted = _Value;
            this.UpdateObserverLocks();
         });
      }

      m_ObserversLocks = UINode.Create(m_ObserveresNode, "ObserversLocks", new Rect(0, 0, innerFrameNode.RectInLCS.width, m_ObserveresNode.RectInLCS.height), false);
      // Initial fill; after this, rebuilds run only from toggle callbacks and table events.
      this.UpdateAvatars();
      this.UpdateObserverLocks();
   }

   protected override void DoDestroy()
   {
      base.DoDestroy();
      // Mirrors Create, which subscribes only when a table exists.
      if (this.m_Table.IsNotNULL())
      {
         this.m_Table.PlayerAdded -= this.TableOnPlayerAdded;
         this.m_Table.PlayerRemoved -= this.TableOnPlayerRemoved;
      }
   }

   private void UpdateObserverLocks()
   {
      if (this.m_Table.IsNULL() || this.m_ObserversLocks.IsNULL())
         return;

      // The section is rebuilt from scratch on every call, including calls from the toggle created
      // below, whose callback empties the very node that holds it.
      this.m_ObserversLocks.RemoveAllNodes();

      // These positions are fixed and not shifted by RowOffset. The label is 60 tall at y = 340,
      // so it ends where the switch starts at 400.
      var playerToggleRect = new Rect(ALL_PLAYERS_TOGGLE_LEFT, OBSERVERS_PLAYERS_TOGGLE_TOP, UIToggle.DEFAULT_TOGGLE_WIDTH, UIToggle.DEFAULT_TOGGLE_HEIGHT);
      var labelRect = new Rect(ALL_PLAYERS_TOGGLE_LEFT, OBSERVERS_PLAYERS_TOGGLE_TOP-60f, 144f, ALL_PLAYERS_TOGGLE_LABEL_HEIGHT);
      UIUtils.CreateToggle(m_ObserversLocks, playerToggleRect, this.m_Table.ObserversMuted, _Value =>
      {
         m_Table.ObserversMuted = _Value;
         UpdateObserverLocks();
         return true;
      });
      UIText.Create(m_ObserversLocks, "AllToggleLabel", labelRect, Language.Get("CHAT_BLOCK_SPECTATORS", false, null), UIRender.GetStyle("block_chat_semibold_shadow"), false, null);
      
      var togglesNode = UINode.Create(m_ObserversLocks, "Toggles", new Rect(0, 0, 0, 0), false);
      // Two lock icons at x 110 and 510 mirror ObserversMuted. They have no callback, and their
      // node ignores events, so they only display the state.
      var leftToggle =UIToggle.Create(togglesNode, "PlayerLockToggle", new Rect(110f,380f,ALL_PLAYERS_TOGGLE_LABEL_HEIGHT,80f), this.m_Table.ObserversMuted, String.Empty, UIRender.GetStyle("chat_block_locker_toggle"), null);
      var rightToggle = UIToggle.Create(togglesNode, "PlayerLockToggle", new Rect(510f, 380f, 60f, 80f), this.m_Table.ObserversMuted, String.Empty, UIRender.GetStyle("chat_block_locker_toggle"), null);
      leftToggle.Condition = true;
      rightToggle.Condition = true;
      
      // special case - other toggles needs to prevent interactions
      togglesNode.IgnoreEvents = true;
   }

   private void UpdateAvatars()
   {
      if (this.m_Table.IsNULL() || this.m_AvatarNode.IsNULL())
      {
         return;
      }

      // The last placeholder shows only while spectating. When the local account is seated it is
      // not drawn in this grid, and RowOffset likewise counts one place fewer.
      this.m_LastEmptyAvatar.gameObject.SetActive(m_Table.Session.Spectate);
      this.m_AvatarNode.RemoveAllNodes();
      
      // dealer
      var dealerRect   = m_PlayerRects[0];
      dealerRect.y += RowOffset;
      UIImage.Create(this.m_AvatarNode, "DealerAvatar", dealerRect, UIRender.GetStyle("chat_dealer_avatar"));
      
      var dealerToggleRect = dealerRect;
      // Shown locked if either AllMuted or DealerMuted is set. The callback writes only
      // DealerMuted, so once AllMuted is cleared the rebuilt toggle shows the dealer's own flag
      // again.
      var toggle = UIToggle.Create(this.m_AvatarNode, "PlayerLockToggle", dealerToggleRect, this.m_Table.AllMuted || this.m_Table.DealerMuted, String.Empty, UIRender.GetStyle("chat_block_locker_toggle"), _Value => this.m_Table.DealerMuted = _Value);
      toggle.Condition = !this.m_Table.AllMuted;

      // The nick label is 25 tall and sits directly above the avatar; for slot 0 in one-row mode,
      // y = 40 − 25 + 60 = 75.
      var dealerLabelRect = new Rect(m_PlayerRects[0].x, m_PlayerRects[0].y - AVATAR_NICK_OFFSET + RowOffset, m_PlayerRects[0].width, AVATAR_NICK_OFFSET);
      UIText.Create(this.m_AvatarNode, "DealerNick", dealerLabelRect, "Dealer", UIRender.GetStyle("chat_block_nick_label"), false, null);
      
      // Every player not flagged IsAccount, in table order. Each one needs slot i + 1, so their
      // count must stay below m_PlayerRects.Length or the array index throws.
      var observers = this.m_Table.Players.Where(_Player => !_Player.Info.IsAccount).ToArray();

      for (int i = 0; i < observers.Length; i++)
      {
         var rect = m_PlayerRects[i+1];
         Rect avatarRect = new Rect(rect.x, rect.y + RowOffset, rect.width, rect.height);
         Rect labelRect = new Rect(rect.x, rect.y - AVATAR_NICK_OFFSET + RowOffset, rect.width, AVATAR_NICK_OFFSET);
         Rect toggleRect = new Rect(rect.x, rect.y + RowOffset, rect.width, rect.height);

         PlayerBase player = observers[i];
         UIPlayerAvatar.Create(this.m_AvatarNode, "PlayerAvatar", avatarRect, player.Info);
         // The lambda captures this iteration's own player variable, so each toggle mutes only its
         // player. As with the dealer, AllMuted forces the locked look.
         UIToggle toggle2 = UIToggle.Create(this.m_AvatarNode, "PlayerLockToggle", toggleRect, this.m_Table.AllMuted || observers[i].Muted, string.Empty, UIRender.GetStyle("chat_block_locker_toggle"), _ToggleValue =>
         {
            if (player != null)
            {
               player.Muted = _ToggleValue;
            }
         });
         toggle2.Condition = !this.m_Table.AllMuted;
         UIText.Create(this.m_AvatarNode, "PlayerNick", labelRect, player.Info.Nick, UIRender.GetStyle("chat_block_nick_label"), false, null);
      }
   }

   /// <summary>
   /// Vertical shift added to every slot: 60 when all the needed slots fit in one row of five,
   /// otherwise 0, and always 0 in player-row mode. A seated local account is not counted. For
   /// example, 5 places need 6 slots, or 5 when the account is seated, so the offset is 60 only in
   /// that case.
   /// </summary>
   private float RowOffset
   {
      get
      {
         if (OnPlayerRowMode)
         {
            return 0f;
         }
         if (m_RowOffset.HasValue)
         {
            return m_RowOffset.Value;
         }
         
         int placesCount = m_Table.Session.Table.Places + 1; // plus 1 for dealer
         PlayerBase first = m_Table.Players.FirstOrDefault((PlayerBase _Player) => _Player.Info.IsAccount);
         bool isPlayerHere = first != null;

         int count = isPlayerHere ? placesCount - 1 : placesCount;
         bool isOneRow = count <= ROW_CELLS_COUNT;
         m_RowOffset = isOneRow ? ALL_PLAYERS_TOGGLE_LABEL_HEIGHT : 0;
         return m_RowOffset.Value;
      }
   }
   

   // Events
   private void TableOnPlayerRemoved(PlayerBase _Player)
   {
      // Any join or leave rebuilds the whole avatar grid, while RowOffset keeps its cached value.
      Print.Log("Leave");
      UpdateAvatars();
   }

   private void TableOnPlayerAdded(PlayerBase _Player)
   {
      Print.Log("Enter");
      UpdateAvatars();
   }
}

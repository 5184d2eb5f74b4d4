/*
 * Holds the layout data for poker seats and turns it into a UI place. PlayerPositionConfig holds
 * rects for a player's stake, chips and cards. PlacePositionConfig adds chair and button rects, an
 * orientation, indices and a position. CreatePlace records the seat's place index, builds a
 * UIPokerPlace at PlaceRect and links itself back as that place's Config. It then creates the
 * chair numbered from LocalIndex.
 */
using UnityEngine;

public class PlayerPositionConfig
{
    public PlayerPositionConfig()
    {
    }

    public Rect StakeRect
    {
        get;
        set;
    }

    public Rect ChipRect
    {
        get;
        set;
    }

    public Rect CardsRect
    {
        get;
        set;
    }

    public Rect StakeChipsRect
    {
        get;
        set;
    }

}

public class PlacePositionConfig
{
    private float PLACE_WIDTH   = 120.0f;
    private float PLACE_HEIGHT  = 200.0f;
    public PlacePositionConfig()
    {
        PositionConfig = new PlayerPositionConfig();
    }

    public Rect ChairRect
    {
        get;
        set;
    }

    public Rect ButtonRect
    {
        get;
        set;
    }

    public PlayerViewOrientation Orientation
    {
        get;
        set;
    }

    public int PlaceIndex
    {
        get;
        set;
    }

    public PlayerPositionConfig PositionConfig
    {
        get;
        set;
    }

    public Vector2 Position
    {
        get;
        set;
    }

    public Rect PlaceRect
    {
        get
        {
            // The origin is Position shifted by half of the fixed 120x200 place size, while the
            // width and height come from GUIPlayerViewPortraitPoker. For example, Position (10,
            // 20) gives an origin of (70, 120).
            return new Rect(Position.x + PLACE_WIDTH / 2.0f,
                            Position.y + PLACE_HEIGHT / 2.0f,
                            GUIPlayerViewPortraitPoker.PokerPlaceWidth,
                            GUIPlayerViewPortraitPoker.PokerPlaceHeight);
        }
    }

    public int LocalIndex
    {
        get;
        set;
    }


    public UIPokerPlace CreatePlace(UINode _Root, int[] _SeatPlaces, int _Index, Table _Table, bool _ButtonDisabled = false)
    {
        // _Index must be a valid position in _SeatPlaces or this throws. The same _Index also
        // names the node.
        PlaceIndex = _SeatPlaces[_Index];

        UIPokerPlace place  = UIPokerPlace.Create(_Root, string.Format("poker_place_{0}", _Index), PlaceRect, _Table, _ButtonDisabled);
        place.Config        = this;

        // Chair numbers are one-based, so a LocalIndex of 0 creates chair 1.
        place.CreateChair(LocalIndex + 1);

        return place;
    }
}

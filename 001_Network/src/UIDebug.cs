/*
 * Debug helpers that add translucent boxes and red marker images under a node, and draw rectangle
 * outlines as timed debug lines.
 */
using UnityEngine;

public class UIDebug
{
	public static UIImage CreateBlackBox( UINode _Group )
	{
		// By default the box covers the group's whole local rectangle.
		return CreateBlackBox(_Group,_Group.RectInLCS);
	}
	
	public static UIImage CreateBlackBox( UINode _Group, Rect _Rect )
	{
		UIImage node = UIImage.Create(_Group, "debugBox", _Rect, UIRender.GetStyle("blank_image") );
		// White at alpha 0.3, so content under the box stays visible.
		node.Color = new Color(1,1,1,0.3f);
		
		return node;
	}
	
	public static UINode CreateRedPoint( UINode _Group, Vector2 _Point )
	{
		// A 4x4 square centred on the point: a point at (10, 20) gives the rect from (8, 18) to
		// (12, 22).
		UIImage node = UIImage.Create(_Group, "debugPoint", new Rect(_Point.x-2, _Point.y-2, 4, 4), UIRender.GetStyle("white_pattern"));
		node.Color = new Color(1,0,0,0.8f);
		
		return node;
	}
	
	public static void DrawRect (Rect _Rect, Color _Color, float _Duration = 1, bool _DepthText = false)
	{
		// Draws the four edges in the z = 0 plane, going round the corners in order, and passes
		// the duration and depth flag to each line.
		Debug.DrawLine( new Vector3( _Rect.xMin, _Rect.yMin, 0 ),
		               new Vector3( _Rect.xMin, _Rect.yMax, 0 ),
		               _Color, _Duration, _DepthText );
		Debug.DrawLine( new Vector3( _Rect.xMin, _Rect.yMax, 0 ),
		               new Vector3( _Rect.xMax, _Rect.yMax, 0 ),
		               _Color, _Duration, _DepthText );
		Debug.DrawLine( new Vector3( _Rect.xMax, _Rect.yMax, 0 ),
		               new Vector3( _Rect.xMax, _Rect.yMin, 0 ),
		               _Color, _Duration, _DepthText );
		Debug.DrawLine( new Vector3( _Rect.xMax, _Rect.yMin, 0 ),
		               new Vector3( _Rect.xMin, _Rect.yMin, 0 ),
		               _Color, _Duration, _DepthText );
	}
	
	public static void DrawRect (Rect _Rect)
	{
		// White, shown for the default one second.
		DrawRect( _Rect, Color.white );
	}
}

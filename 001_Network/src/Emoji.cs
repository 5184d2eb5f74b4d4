/*
 * Loads emoji images on demand from Resources and packs them into a runtime atlas.
 * RequestSymbolsIntexture remembers every emoji hunk of a string and passes the unloaded ones to
 * GenerateStyles. GenerateStyles mutes rebuild events while packing, then raises one afterwards if
 * a rebuild was requested meanwhile. GenerateStyle loads each texture and flushes it into the
 * atlas at once.
 */
using Prime31;
using System;
using System.Collections.Generic;
using UnityEngine;

public class Emoji : SingleAtlas
{
	#region Constants
	private const int EMOJI_SIZE = 64;
	#endregion

	#region Fields
	public static Emoji instance;
	
	/// <summary>
	/// Every emoji hunk ever requested, which is kept for the full regeneration pass.
	/// </summary>
	private List<CharHunk> m_Styles = new List<CharHunk>();
	#endregion

	#region Methods
    static Emoji()
    {
		AbstractManager.initialize( typeof( Emoji));
    }

    new void Awake()
    {
        instance = this;

        Init();
    }
	
	public static bool IsValid( string _Code) { return true; }

	public void Rebuild() {
		ClearImagesFromMemory();
	}
	
	public void RequestSymbolsIntexture( UIString _String) {
		List<CharHunk> requests = new List<CharHunk>();
		foreach ( CharHunk c in _String)
			if ( c.IsEmoji) {
				if ( !m_Styles.Contains( c))
					m_Styles.Add( c);
				if ( !StyleIsLoaded( c.Hunk))
					requests.Add( c);
			}
		
		GenerateStyles( requests, true);
	}
	
	/// <summary>
	/// Each packed row is EMOJI_SIZE + 2 = 66 pixels high.
	/// </summary>
	protected override RectanglePacker CrtRectanglePacker( int _Width, int _Height) { return new StraightPacker( _Width, EMOJI_SIZE + 2); }
	
	private void GenerateStyles( List<CharHunk> _Hunks, bool _Root) {
		if ( _Root)
			m_MuteRebuildEvent = true;
		
		foreach ( CharHunk c in _Hunks)
			if ( !StyleIsLoaded( c.Hunk) && GenerateStyle( c) == null && _Root) {
				// If any style fails to load, every remembered style is generated again, once, and the
				// current list is abandoned.
				GenerateStyles( m_Styles, false);
				break; }
		
		if ( _Root) {
			m_MuteRebuildEvent = false;
			if ( m_RebuildRequest)
				InvokeRebuildEvent();
		}
	}
	
	private UIAtlasRect GenerateStyle( CharHunk _Hunk) {
		// The rect is registered before loading, so the pack order can fill it.
		m_Sprites[_Hunk.Hunk] = new UIAtlasRect( UIScaleMode.StretchToFill);
		
		Texture2D tex = LoadEmojiTex( _Hunk);
		if ( tex == null)
			return null;

		FlushImmidiate( new UIRuntimeAtlas.TexturePackOrder( _Hunk.Hunk, tex, m_Sprites[_Hunk.Hunk],
		                                                    EMOJI_SIZE, DestroyEmoji));
		// Returns null when the flush did not leave the style loaded.
		if ( !StyleIsLoaded( _Hunk.Hunk))
			return null;
		
		return GetSprite( _Hunk.Hunk);
	}
	
	private void DestroyEmoji( Texture2D _Texture) {
		UIRuntimeAtlas.TexturePackOrder.Unload( _Texture);
	}
	
	private Texture2D LoadEmojiTex( CharHunk _Hunk) {
		return Resources.Load( "Emoji/" + _Hunk.EmojiStyle) as Texture2D;
	}
	#endregion
}

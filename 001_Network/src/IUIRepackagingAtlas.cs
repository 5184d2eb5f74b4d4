/// <summary>
/// Creates a RectanglePacker of the given width and height from an existing source packer.
/// </summary>
public interface IUIRepackagingAtlas
{
	RectanglePacker CrtRectanglePacker(int _Width, int _Height, RectanglePacker _SourcePacker);
}

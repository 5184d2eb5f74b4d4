/// <summary>
/// A web image to load into the atlas. ImageKey names its sprite: the URL, with the data hash when
/// one is given (a new hash is a new image).
/// </summary>
public class ImageRequest
{
	public string Url { get; private set; }
	public WebImageScale WebImageScale { get; private set; }
	public UIStyle Style { get; private set; }
	public bool AsReadable { get; private set; }
	public string DataHash { get; private set; }
	public bool RemoteHashRequered { get; private set; }
	public int MaxWidth { get; private set; }
	public bool ClearUrl { get; private set; }
	public bool IgnoreProxy { get; private set; }

	public ImageRequest(string _Url, WebImageScale _WebImageScale)
		: this(_Url, _WebImageScale, null, false, null, false, int.MaxValue, false, false)
	{
	}

	public ImageRequest(string _Url, WebImageScale _WebImageScale, UIStyle _Style, bool _AsReadable, string _DataHash, bool _RemoteHashRequired, int _MaxWidth, bool _ClearUrl, bool _IgnoreProxy)
	{
		Url = _Url ?? string.Empty;
		WebImageScale = _WebImageScale;
		Style = _Style;
		AsReadable = _AsReadable;
		DataHash = _DataHash;
		RemoteHashRequered = _RemoteHashRequired;
		MaxWidth = _MaxWidth;
		ClearUrl = _ClearUrl;
		IgnoreProxy = _IgnoreProxy;
	}

	public string ImageKey
	{
		get { return string.IsNullOrEmpty(DataHash) ? Url : Url + "#" + DataHash; }
	}
}

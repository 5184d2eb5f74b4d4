/// <summary>
/// Web platforms: NONE is fixed at 0, then FACEBOOK, SITE, VK and YAHOO.
/// </summary>
public enum WebPlatform
{
	NONE		= 0
	, FACEBOOK
	, SITE
	, VK
	, YAHOO
}

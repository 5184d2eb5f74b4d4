/*
 * A store entry for free rewards that keeps video-ad and offer-wall settings read-only beside the
 * base item data. The base is given amount 0, no badge and no sale time.
 */
using System.Collections.Generic;

public class FreeItem : StoreItem
{
    public FreeItem(string _Icon, string _Title, string _Price, string _ItemID, ItemType _Type, 
		bool _VideoEnabled, int _VideoRewardMaxMultiplier, int _VideoRewardMultiplier, int _VideoRewardAmount, 
		Dictionary<string, Dictionary<string, string>> _VideoProvedersParameters, string _VideoOfferPriority, 
		bool _OfferWallEnabled, int _OfferwalMaxReward, string _OfferwallPriotity) : 
		base(_Icon, _Title, _Price, _ItemID, 0, BadgeType.None, _Type, 0)
    {
		VideoEnabled = _VideoEnabled;
		VideoRewardMaxMultiplier = _VideoRewardMaxMultiplier;
		VideoRewardMultiplier = _VideoRewardMultiplier;
		VideoRewardAmount = _VideoRewardAmount;
		VideoProviders = _VideoProvedersParameters;
		VideoOfferPriority = _VideoOfferPriority;
		OfferwallPriotity = _OfferwallPriotity;
		OfferWallEnabled = _OfferWallEnabled;
		OfferwalMaxReward = _OfferwalMaxReward;

		// Both passes of SelectDefaultItem test NotDefault, so a free item is never picked as the
		// default, even when it is the only item in the list.
		NotDefault = true;
    }

	public bool VideoEnabled { get; private set; }
	public int VideoRewardMaxMultiplier { get; private set; }
	public int VideoRewardMultiplier { get; private set; }
	public int VideoRewardAmount { get; private set; }
	public Dictionary<string, Dictionary<string, string>> VideoProviders { get; private set; }
	public string VideoOfferPriority { get; private set; }
	public string OfferwallPriotity { get; private set; }
	public bool OfferWallEnabled { get; private set; }
	public int OfferwalMaxReward { get; private set; }
}

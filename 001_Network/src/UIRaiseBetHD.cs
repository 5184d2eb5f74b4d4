/*
 * Supplies the high-definition layout and styles for the raise-bet slider by overriding the
 * rectangles and style lookups that UIRaiseBet uses. All geometry is derived from RectInLCS, and
 * the transfer balloon follows the thumb through PercentValue. Styles are looked up by name from
 * UIRender on each access, except the slider style, which is built once and cached.
 */
using UnityEngine;

public class UIRaiseBetHD : UIRaiseBet
{
	private const float LABEL_MARGIN = 5f;

	private const float LABEL_HEIGHT = 20f;

	private UIStyle m_SliderStyle;

	protected override Rect SliderRect => Rect.MinMaxRect(RectInLCS.xMin, LABEL_HEIGHT + AllinButtonExtension, RectInLCS.xMax, RectInLCS.yMax);

	/// <summary>
	/// The balloon follows the thumb. The usable track (slider height minus thumb height and
	/// vertical padding) is scaled by PercentValue and offset by half a thumb plus the top padding.
	/// The result is then raised 88 units above the thumb, and the balloon is centred at 142 wide.
	/// </summary>
	protected override Rect TransferPressedRect => new Rect(RectInLCS.center.x - 71f, SliderRect.y + ThumbHeight / 2f + SliderPadding.top + (SliderRect.height - ThumbHeight - SliderPadding.vertical) * (float)base.PercentValue + SliderThumbStyle.ContentOffset.y - 88f, 142f, 75f);

	/// <summary>
	/// Same position as the pressed balloon but 60 tall instead of 75.
	/// </summary>
	protected override Rect TransferUnpressedRect => new Rect(RectInLCS.center.x - 71f, SliderRect.y + ThumbHeight / 2f + SliderPadding.top + (SliderRect.height - ThumbHeight - SliderPadding.vertical) * (float)base.PercentValue + SliderThumbStyle.ContentOffset.y - 88f, 142f, 60f);

	/// <summary>
	/// The min label sits 25 units above the bottom edge and is inset 5 on each side, so its width
	/// is the full width minus 10.
	/// </summary>
	protected override Rect MinValueRect => new Rect(RectInLCS.x + LABEL_MARGIN, RectInLCS.yMax - 25f, RectInLCS.width - 10f, LABEL_HEIGHT);

	protected override Rect MaxValueRect => new Rect(RectInLCS.x + LABEL_MARGIN, RectInLCS.y + LABEL_MARGIN + AllinButtonExtension, RectInLCS.width - 10f, LABEL_HEIGHT);

	protected override Rect ValueRectLeft => new Rect(TransferPressed.RectInLCS.x, TransferPressed.RectInLCS.y, TransferPressed.RectInLCS.width / 2f + 16f, TransferPressed.RectInLCS.height);

	/// <summary>
	/// Starts where the left area ends and takes the remaining width, so the two areas together
	/// span the whole balloon.
	/// </summary>
	protected override Rect ValueRectRight => new Rect(TransferPressed.RectInLCS.x + ValueRectLeft.width, TransferPressed.RectInLCS.y, TransferPressed.RectInLCS.width - ValueRectLeft.width, TransferPressed.RectInLCS.height);

	protected override UIStyle RaiseBackgroundStyle => UIRender.GetStyle("raise_background_hd");

	protected override UIStyle MinMaxValueStyle => UIRender.GetStyle("dialog_transfer_minmax_value_hd");

	protected override UIStyle SliderStyle
	{
		get
		{
			if (m_SliderStyle == null)
			{
				// Built on first access and reused, with its normal-state image cleared so the
				// slider background draws no image.
				m_SliderStyle = new UIStyle(UIRender.GetStyle("raise_mark_empty_hd"));
				m_SliderStyle.StateNormal.ImageName = null;
			}
			return m_SliderStyle;
		}
	}

	protected override UIStyle SliderThumbStyle => UIRender.GetStyle("raise_thumb_hd");

	protected override UIStyle ValueLeftStyle => UIRender.GetStyle("dialog_transfer_value_left_hd");

	protected override UIStyle ValueRightStyle => UIRender.GetStyle("dialog_transfer_value_right_hd");

	protected override UIStyle BalloonStyle => UIRender.GetStyle("raise_balloon_hd");

	protected override UIStyle UnpressedBackgroundStyle => UIRender.GetStyle("raise_button_background_hd");

	protected override UIStyle UnpressedLabelStyle => UIRender.GetStyle("raise_button_hd");

	protected override UIStyle AllinBalloonStyle => UIRender.GetStyle("raise_balloon_allin_text_hd");

	protected override UIStyle SliderFullStyle => UIRender.GetStyle("raise_mark_filled_hd");

	protected override UIStyle SliderEmptyStyle => UIRender.GetStyle("raise_mark_empty_hd");
}

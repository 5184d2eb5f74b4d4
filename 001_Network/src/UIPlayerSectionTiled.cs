/*
 * Lays out a section's items as a centred grid of fixed-size cells while its toggle is open. When
 * data is missing it starts a load, and it shows either a loader or the subclass's load-more row
 * under the grid. The content height is then applied to the section, and the enclosing scroll view
 * is moved to it.
 */
using UnityEngine;

public abstract class UIPlayerSectionTiled : UIPlayerSection
{
	protected bool Loading { get; set; }
	protected float ItemSize { get; private set; }
	/// <summary>
	/// Example: width 400 with a cell width of 90 fits 4 columns.
	/// </summary>
	protected int NumItemsPerLine { get { return Mathf.FloorToInt(RectInLCS.width / ItemAreaSize.x); } }
	protected abstract bool NeedLoad { get; }
	protected abstract int NumItems { get; }
	protected abstract Vector2 ItemAreaSize { get; }

	public void Create(Rect _Rect, PlayerInfo _Player, float _ItemSize)
	{
		Create(_Rect, _Player);
		ItemSize = _ItemSize;
	}

	protected sealed override void UpdateSection(bool _Instant)
	{
		if (IsNULL(Group))
			return;

		Group.RemoveAllNodes();

		float yOffset = 0;

		if (Toggle.Toggled)
		{
			// The Loading flag blocks a second request while one is still pending.
			if (NeedLoad && !Loading)
			{
				Loading = true;
				LoadContent();
			}

			if (!NeedLoad && NumItems > 0 && NumItemsPerLine > 0)
			{
				yOffset += 10;

				int i = 0;
				do
				{
					// The leftover width is split evenly. Example: (400 - 4 × 90) * 0.5 = 20 on
					// each side.
					float xOffset = (RectInLCS.width - ItemAreaSize.x * NumItemsPerLine) * 0.5f;
					for (int k = 0; k < NumItemsPerLine; ++k)
					{
						if (i >= NumItems)
							break;

						CreateItem(i, xOffset, yOffset);

						++i;
						xOffset += ItemAreaSize.x;
					}
					yOffset += ItemAreaSize.y;
				} while (i < NumItems);

				yOffset += 7;
			}

			if (Loading)
			{
				yOffset += 10;
				UILoader.Create(Group, "loader", new Rect(0, yOffset, RectInLCS.width, 40), string.Empty, null, null);
				yOffset += 47;
			}
			else
			{
				CreateLoadMore(ref yOffset);
			}
		}

		// The content node's height becomes the total built height, which is zero while the
		// section is collapsed.
		Group.Rect = new Rect(0, TITLE_HEIGHT, RectInLCS.width, yOffset);

		ApplyBoundChildRectToSelf(Vector2.zero, new Vector2(RectInLCS.width, 0));

		MoveParentIterator(_Instant);
	}

	protected abstract void LoadContent();
	protected abstract void CreateItem(int _Index, float _xOffset, float _yOffset);
	protected abstract void CreateLoadMore(ref float _yOffset);
}

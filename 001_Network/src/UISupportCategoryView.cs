/*
 * Builds one support-category row. The static Create makes the object through UITools and then
 * runs the private Create. The private Create passes the rect and background to the selective
 * list-item base, then adds a square icon and a localized title side by side, both picked from the
 * SupportType.
 */
using UnityEngine;
public class UISupportCategoryView : UIObjectsListItemSelective
{
	#region Static Area
		public static UISupportCategoryView Create(UINode _Group, string _ID, Rect _Rect, SupportType _Type, string _Background)
		{
			UISupportCategoryView result = UITools.CreateObject<UISupportCategoryView>(_Group, _ID);
			result.Create(_Rect, _Type, _Background);				
		return result;
		}
	#endregion
	
	#region API
		private void Create(Rect _Rect, SupportType _Type, string _Background)
		{
			base.Create(_Rect, _Background);

			// The icon is a square whose side equals the row height, placed at the row's left
			// edge.
			UIImage.Create(this, "icon", new Rect(base.RectInLCS.x, base.RectInLCS.y, base.RectInLCS.height, base.RectInLCS.height), GetIconByType(_Type));
			// The title starts where the icon ends and takes the remaining width; e.g. a 400×60
			// row gives a 60×60 icon and a title 340 wide at x+60.
			UIText.Create(this, "title", new Rect(base.RectInLCS.x + base.RectInLCS.height, base.RectInLCS.y, base.RectInLCS.width - base.RectInLCS.height, base.RectInLCS.height), GetTitleByType(_Type),
				UIRender.GetStyle("events_category_title"));
		}

		private static UIStyle GetIconByType(SupportType _Type)
		{
			switch(_Type)
			{
				case SupportType.Finance:
					return UIRender.GetStyle("support_icon_finance");

				case SupportType.Technical:
					return UIRender.GetStyle("support_icon_tech");

				case SupportType.Profile:
					return UIRender.GetStyle("support_icon_profile");

				case SupportType.Complain:
					return UIRender.GetStyle("support_icon_complain");
			}
			
			// Any SupportType without a case here gets null; GetTitleByType does the same.
			return null;
		}

		private static string GetTitleByType(SupportType _Type)
		{
			switch(_Type)
			{
				case SupportType.Finance:
					return Language.Get("SUPPORT_CATEGORY_FINANCE");

				case SupportType.Technical:
					return Language.Get("SUPPORT_CATEGORY_TECH");

				case SupportType.Profile:
					return Language.Get("SUPPORT_CATEGORY_PROFILE");

				case SupportType.Complain:
					return Language.Get("SUPPORT_CATEGORY_COMPLAIN");
			}
			
			return null;
		}
	#endregion
}

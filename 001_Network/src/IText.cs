/*
 * Text element exposing its string, rendered UIString, quad sprites, bounding rect and style.
 */
using System.Collections.Generic;
using UnityEngine;

public interface IText
{
	List<UIQuad> GetSprites();

	string Text { get; set; }

	UIString RenderedText { get; set; }

	Rect Bounding { get; }

	UIStyle TextStyle { get; }
}

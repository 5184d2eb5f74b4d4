using System;
using System.Collections;
using UnityEngine;

// Small animations to run with StartCoroutine. Each runs over _Time seconds of game time, ends
// exactly on its last value, and stops early if its object is destroyed.
public static class Coroutines
{
	public static IEnumerator ScaleLerp(Transform _Transform, Vector3 _From, Vector3 _To, float _Time)
	{
		return Animate(_Transform, _From, _To, _Time, t => t);
	}

	// Overshoots and springs back to _To (the easeOutElastic curve).
	public static IEnumerator ScaleEaseOutElastic(Transform _Transform, Vector3 _From, Vector3 _To, float _Time)
	{
		return Animate(_Transform, _From, _To, _Time, EaseOutElastic);
	}

	// Blends the node's colour (alpha included) from _From to _To.
	public static IEnumerator ColorLerp(UINode _Node, Color _From, Color _To, float _Time)
	{
		float elapsed = 0f;
		while (elapsed < _Time)
		{
			if (_Node == null)
				yield break;
			_Node.Color = Color.Lerp(_From, _To, elapsed / _Time);
			yield return null;
			elapsed += Time.deltaTime;
		}
		if (_Node != null)
			_Node.Color = _To;
	}

	private static IEnumerator Animate(Transform _Transform, Vector3 _From, Vector3 _To, float _Time, Func<float, float> _Curve)
	{
		float elapsed = 0f;
		while (elapsed < _Time)
		{
			if (_Transform == null)
				yield break;
			_Transform.localScale = _From + (_To - _From) * _Curve(elapsed / _Time);
			yield return null;
			elapsed += Time.deltaTime;
		}
		if (_Transform != null)
			_Transform.localScale = _To;
	}

	private static float EaseOutElastic(float _T)
	{
		if (_T <= 0f)
			return 0f;
		if (_T >= 1f)
			return 1f;
		const float period = 0.3f;
		return Mathf.Pow(2f, -10f * _T) * Mathf.Sin((_T - period / 4f) * (2f * Mathf.PI) / period) + 1f;
	}
}

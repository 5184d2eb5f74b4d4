using System;
using UnityEngine;

/// <summary>
/// Extension methods on engine types that the UI and the atlases use.
/// </summary>
public static class ExtensionUnity
{
	public static Vector2 Ceil(this Vector2 _Value)
	{
		return new Vector2(Mathf.Ceil(_Value.x), Mathf.Ceil(_Value.y));
	}

	public static Vector3 Round(this Vector3 _Value)
	{
		return new Vector3(Mathf.Round(_Value.x), Mathf.Round(_Value.y), Mathf.Round(_Value.z));
	}

	/// <summary>
	/// Every edge within Mathf.Approximately of the other rect's.
	/// </summary>
	public static bool ApproximatelyEquals(this Rect _Rect, Rect _Other)
	{
		return Mathf.Approximately(_Rect.x, _Other.x) && Mathf.Approximately(_Rect.y, _Other.y) &&
			Mathf.Approximately(_Rect.width, _Other.width) && Mathf.Approximately(_Rect.height, _Other.height);
	}

	/// <summary>
	/// (xMin, yMin, xMax, yMax).
	/// </summary>
	public static Vector2 GetSize(this Rect _Rect)
	{
		return new Vector2(_Rect.width, _Rect.height);
	}

	public static Vector4 ToVector4(this Rect _Rect)
	{
		return new Vector4(_Rect.xMin, _Rect.yMin, _Rect.xMax, _Rect.yMax);
	}

	public static bool HasAlpha(this Texture2D _Texture)
	{
		return _Texture != null && _Texture.format != TextureFormat.RGB24;
	}

	/// <summary>
	/// Translation part of a transform matrix.
	/// </summary>
	public static Vector3 GetPosition(this Matrix4x4 _Matrix)
	{
		return new Vector3(_Matrix.m03, _Matrix.m13, _Matrix.m23);
	}

	/// <summary>
	/// Rotation of a transform matrix (columns normalised first, so scale is ignored).
	/// </summary>
	public static Quaternion GetRotation(this Matrix4x4 _Matrix)
	{
		Vector3 x = new Vector3(_Matrix.m00, _Matrix.m10, _Matrix.m20).normalized;
		Vector3 y = new Vector3(_Matrix.m01, _Matrix.m11, _Matrix.m21).normalized;
		Vector3 z = new Vector3(_Matrix.m02, _Matrix.m12, _Matrix.m22).normalized;
		float trace = x.x + y.y + z.z;
		if (trace > 0f)
		{
			float s = Mathf.Sqrt(trace + 1f) * 2f;
			return new Quaternion((y.z - z.y) / s, (z.x - x.z) / s, (x.y - y.x) / s, 0.25f * s);
		}
		if (x.x > y.y && x.x > z.z)
		{
			float s = Mathf.Sqrt(1f + x.x - y.y - z.z) * 2f;
			return new Quaternion(0.25f * s, (y.x + x.y) / s, (z.x + x.z) / s, (y.z - z.y) / s);
		}
		if (y.y > z.z)
		{
			float s = Mathf.Sqrt(1f + y.y - x.x - z.z) * 2f;
			return new Quaternion((y.x + x.y) / s, 0.25f * s, (z.y + y.z) / s, (z.x - x.z) / s);
		}
		float t = Mathf.Sqrt(1f + z.z - x.x - y.y) * 2f;
		return new Quaternion((z.x + x.z) / t, (z.y + y.z) / t, 0.25f * t, (x.y - y.x) / t);
	}

	/// <summary>
	/// Pixel format of encoded image data: JPEG and PNG without alpha (grey or RGB) give RGB24, other
	/// PNG ARGB32; unknown data counts as ARGB32.
	/// </summary>
	public static TextureFormat GetImageFormat(this byte[] _Data)
	{
		if (_Data == null || _Data.Length < 4)
			return TextureFormat.ARGB32;
		if (_Data[0] == 0xFF && _Data[1] == 0xD8)
			return TextureFormat.RGB24;
		bool png = _Data[0] == 0x89 && _Data[1] == (byte)'P' && _Data[2] == (byte)'N' && _Data[3] == (byte)'G';
		// IHDR colour type: 0 grey, 2 RGB, 3 palette, 4 grey+alpha, 6 RGBA.
		if (png && _Data.Length > 25 && (_Data[25] == 0 || _Data[25] == 2))
			return TextureFormat.RGB24;
		return TextureFormat.ARGB32;
	}
}

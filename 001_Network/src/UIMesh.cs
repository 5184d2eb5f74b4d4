using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds a mesh of quads: each Config adds its quads, moved by PosOffs and coloured with Color,
/// to sub-mesh Mesh; configs are laid out in order, so earlier ones draw underneath.
/// </summary>
public static class UIMesh
{
	public class Config
	{
		public List<UIQuad> Sprites;
		public Color Color = Color.white;
		public Vector2 PosOffs;
		public int Mesh;
	}

	/// <summary>
	/// Fills the mesh and returns its vertex count. Quad corners are snapped to screen pixels
	/// (except on axes the quad's PPOffset frees), then mirrored in the bounds of all quads as
	/// _Reflect asks.
	/// </summary>
	public static int Generate(Mesh _Mesh, UIReflectType _Reflect, List<Config> _Configs, ref Color[] _Colors)
	{
		int count = 0, meshes = 1;
		foreach (Config config in _Configs)
		{
			count += config.Sprites != null ? config.Sprites.Count * 4 : 0;
			meshes = Mathf.Max(meshes, config.Mesh + 1);
		}

		Vector3[] vertices = new Vector3[count];
		Vector2[] uvs = new Vector2[count];
		List<int>[] triangles = new List<int>[meshes];
		for (int i = 0; i < meshes; i++)
			triangles[i] = new List<int>();

		int v = 0;
		foreach (Config config in _Configs)
		{
			if (config.Sprites == null)
				continue;
			foreach (UIQuad quad in config.Sprites)
			{
				Rect pos = quad.Position;
				float x = Snap(pos.x + config.PosOffs.x, quad.PPOffset.x);
				float y = Snap(pos.y + config.PosOffs.y, quad.PPOffset.y);
				// Corners: top-left, bottom-left, bottom-right, top-right (y grows downward).
				vertices[v] = new Vector3(x, y, 0f);
				vertices[v + 1] = new Vector3(x, y + pos.height, 0f);
				vertices[v + 2] = new Vector3(x + pos.width, y + pos.height, 0f);
				vertices[v + 3] = new Vector3(x + pos.width, y, 0f);
				Rect uv = quad.UV;
				if (quad.Flipped)
				{
					uvs[v] = new Vector2(uv.xMax, uv.yMin);
					uvs[v + 1] = new Vector2(uv.xMin, uv.yMin);
					uvs[v + 2] = new Vector2(uv.xMin, uv.yMax);
					uvs[v + 3] = new Vector2(uv.xMax, uv.yMax);
				}
				else
				{
					uvs[v] = new Vector2(uv.xMin, uv.yMax);
					uvs[v + 1] = new Vector2(uv.xMin, uv.yMin);
					uvs[v + 2] = new Vector2(uv.xMax, uv.yMin);
					uvs[v + 3] = new Vector2(uv.xMax, uv.yMax);
				}
				triangles[config.Mesh].AddRange(new int[] { v, v + 1, v + 3, v + 3, v + 1, v + 2 });
				v += 4;
			}
		}

		Reflect(_Reflect, vertices);
		FillColors(_Configs, count, ref _Colors);

		_Mesh.Clear();
		_Mesh.subMeshCount = meshes;
		_Mesh.vertices = vertices;
		_Mesh.uv = uvs;
		_Mesh.colors = _Colors;
		for (int i = 0; i < meshes; i++)
			_Mesh.SetTriangles(triangles[i].ToArray(), i);
		_Mesh.RecalculateBounds();
		return count;
	}

	/// <summary>
	/// Recolours the vertices of a mesh built from the same configs.
	/// </summary>
	public static void UpdateColor(Mesh _Mesh, List<Config> _Configs, ref Color[] _Colors)
	{
		int count = 0;
		foreach (Config config in _Configs)
			count += config.Sprites != null ? config.Sprites.Count * 4 : 0;
		if (count != _Mesh.vertexCount)
			return;
		FillColors(_Configs, count, ref _Colors);
		_Mesh.colors = _Colors;
	}

	private static void FillColors(List<Config> _Configs, int _Count, ref Color[] _Colors)
	{
		if (_Colors == null || _Colors.Length != _Count)
			_Colors = new Color[_Count];
		int v = 0;
		foreach (Config config in _Configs)
		{
			if (config.Sprites == null)
				continue;
			for (int i = 0; i < config.Sprites.Count * 4; i++)
				_Colors[v++] = config.Color;
		}
	}

	private static float Snap(float _Value, float _Free)
	{
		if (_Free >= 1f || UICamera.pixelSize <= 0f)
			return _Value;
		return Mathf.Round(_Value * UICamera.pixelSize) / UICamera.pixelSize;
	}

	private static void Reflect(UIReflectType _Reflect, Vector3[] _Vertices)
	{
		if (_Reflect == UIReflectType.None || _Vertices.Length == 0)
			return;
		Vector3 min = _Vertices[0], max = _Vertices[0];
		foreach (Vector3 vertex in _Vertices)
		{
			min = Vector3.Min(min, vertex);
			max = Vector3.Max(max, vertex);
		}
		for (int i = 0; i < _Vertices.Length; i++)
		{
			if (_Reflect == UIReflectType.Horizontal)
				_Vertices[i].x = max.x + min.x - _Vertices[i].x;
			else if (_Reflect == UIReflectType.Vertical)
				_Vertices[i].y = max.y + min.y - _Vertices[i].y;
		}
	}
}

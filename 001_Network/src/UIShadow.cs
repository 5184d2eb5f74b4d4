/*
 * Renders a UIImage with the "UI/AlphaShadow" shader, whose main texture is generated at runtime
 * rather than taken from the atlas. Whenever the material is built or the sprite changes,
 * SetupMainTex asks the private ShadowTextureCreator for a texture. That helper places one quad
 * per glow rect, each textured with the sprite's atlas region. An offscreen camera renders the
 * quads into a texture one tenth the node's size, and a coroutine passes the result back to be set
 * as _MainTex.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class UIShadow : UIImage
{
	protected override UIMaterial LoadMaterial()
	{
		// The factory calls SetupMainTex, so building the material also starts the shadow render.
		return new UISpecialMaterial(
			(_Material) =>
			{
				Material mat = new Material(LoadShader(_Material, _Material.ForceBlendMode));
				SetupMainTex(mat);

				return mat;
			},
			LoadShader,
			GetAttributes(),
			true);
	}
	
	protected override void OnSpriteUpdate(UIAtlasRect _Sprite)
	{
		base.OnSpriteUpdate(_Sprite);
		// Re-renders for the new sprite only once a material exists.
		if (m_MaterialDescr != null && m_MaterialDescr.Material != null)
			SetupMainTex(m_MaterialDescr.Material);
	}

	/// <summary>
	/// Owns a hidden root object holding a camera and a pool of quad objects on the "ShadowTexture"
	/// layer; the camera sees only that layer.
	/// </summary>
	private class ShadowTextureCreator
	{
		private Material m_Material;
		private Camera m_Camera;
		private List<GameObject> m_Objects = new List<GameObject>();
		private GameObject m_Go;
		
		public ShadowTextureCreator()
		{
			m_Go = new GameObject("ShadowCreator");
			InitCamera(m_Go);
			InitMaterial();
		}

		public void CreateShadow(Texture _GlowTexture, Vector2[] _Uv, int _TexWidth, int _TexHeight, List<Rect> _Rects, Action<Texture> _Action, MonoBehaviour _CoroutineOwner)
		{
			// Hides the quads from any earlier call, so only the rects given now are rendered.
			// Pooled objects are reused, not recreated.
			Reset();

			m_Material.SetTexture("_MainTex", _GlowTexture);
			foreach (var rect in _Rects)
			{
				BuildMeshes(rect, _Uv);
			}
			_CoroutineOwner.StartCoroutine(RenderToTextureCoroutine(_TexWidth, _TexHeight, _Action));
		}

		public void Destroy()
		{
			GameObject.DestroyImmediate(m_Go);
		}

		/// <summary>
		/// Waits one frame after assigning the target before rendering. After the callback it waits
		/// another frame, detaches the target and hides the quads again.
		/// </summary>
		private IEnumerator RenderToTextureCoroutine(int _TexWidth, int _TexHeight, Action<Texture> _Action)
		{
			// Single-channel target with no depth buffer.
			var rt = new RenderTexture(_TexWidth, _TexHeight, 0, RenderTextureFormat.R8);
			m_Camera.targetTexture = rt;
			yield return null;
			var tex = RenderToTexture(_TexWidth, _TexHeight);
			if (_Action != null)
				_Action(tex);
			yield return null;
			m_Camera.targetTexture = null;
			
			Reset();
		}

		private Texture RenderToTexture(int _TexWidth, int _TexHeight)
		{
			// The camera stays disabled apart from this explicit Render, so it does not draw every
			// frame.
			m_Camera.enabled = true;
			m_Camera.Render();
			m_Camera.enabled = false;

			var currentRenderTexture = RenderTexture.active;
			RenderTexture.active = m_Camera.targetTexture;
			var texture2D = new Texture2D(_TexWidth, _TexHeight, TextureFormat.RGB24, false);
			// Reads the whole active target, which has the texture's size; the previous active
			// target is restored afterwards.
			texture2D.ReadPixels(new Rect(0, 0, _TexWidth, _TexHeight), 0, 0);
			texture2D.Apply();
			RenderTexture.active = currentRenderTexture;
			
			return texture2D;
			
		}

		private void InitMaterial()
		{
			if (m_Material == null)
			{
				m_Material = new Material(Shader.Find("UI/Blend"));
			}
		}

		private void Reset()
		{
			// Skips pooled entries whose objects have already been destroyed.
			foreach (var glow in m_Objects)		
				if(glow != null)
					glow.SetActive(false);
		}

		private void BuildMeshes(Rect _Rect, Vector2[] _Uv)
		{
			var go = Enqueue();
			var meshRenderer = go.GetComponent<MeshRenderer>();
			meshRenderer.sharedMaterial = m_Material;
			meshRenderer.enabled = true;

			// Corner order (0,0), (w,0), (0,h), (w,h) matches the UV order from GetGlowUVs; the
			// triangles 0,1,2 and 1,3,2 cover the quad.
			var vertices = new Vector3[] {
				new Vector3(0, 0, 0.0f),
				new Vector3(_Rect.width, 0, 0.0f),
				new Vector3(0, _Rect.height, 0.0f),
				new Vector3(_Rect.width, _Rect.height, 0.0f)
	        };

			var mesh = new Mesh();
			mesh.vertices = vertices;
			mesh.uv = _Uv;
			mesh.triangles = new int[] { 0, 1, 2, 1, 3, 2 };

			var meshFilter = go.GetComponent<MeshFilter>();
			meshFilter.mesh = mesh;

            // The rect's x and y become the quad's position under the root, at a fixed depth of
            // 10.
            go.transform.localPosition = new Vector3(_Rect.x, _Rect.y, 10.0f);
			go.SetActive(true);
		}

		GameObject Enqueue()
		{
			// Reuses the first inactive pooled quad; a new one is created only when every existing
			// one is in use.
			GameObject fx = m_Objects.Find(_Go => _Go != null && !_Go.activeSelf);

			if (fx == null)
			{


				fx = new GameObject("glow_renderer", typeof(MeshFilter), typeof(MeshRenderer));
				fx.transform.parent = m_Go.transform;
				fx.transform.localRotation = Quaternion.identity;
				fx.transform.localScale = Vector3.one;
				fx.layer = LayerMask.NameToLayer("ShadowTexture");
				
				m_Objects.Add(fx);
			}

			return fx;
		}

		private void InitCamera(GameObject _Go)
		{
			if (m_Camera == null)
			{
				var go = new GameObject("camera");
				m_Camera = go.AddComponent<Camera>();
				m_Camera.transform.parent = _Go.transform;
				m_Camera.transform.localPosition = new Vector3(Mathf.Round(UICamera.viewPort.width * 0.5f), Mathf.Round(UICamera.viewPort.height * 0.5f), 100);
				m_Camera.transform.localRotation = Quaternion.Euler(0, 180, 180);

			}

			m_Camera.CopyFrom(UICamera.Camera);
			// Set after CopyFrom so that these values, not the copied ones, apply: a mid-grey,
			// half-alpha clear and a mask for the shadow layer only.
			m_Camera.backgroundColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);
			m_Camera.cullingMask = 1 << LayerMask.NameToLayer("ShadowTexture");
			m_Camera.clearFlags = CameraClearFlags.SolidColor;
		}
	}

	private List<Rect> m_GlowRects;
	private ShadowTextureCreator m_TextureCreator;

	public static UIShadow Create(UINode _Group, string _ID, Rect _Rect, UIStyle _Style, List<Rect> _GlowRects)
	{
		var instance = UITools.CreateObject<UIShadow>(_Group, _ID);
		instance.Create(_Rect, _Style, _GlowRects);
		return instance;
	}

	public void Create(Rect _Rect, UIStyle _Style, List<Rect> _GlowRects)
	{
		// Copies the list so the caller's later changes do not affect this shadow.
		m_GlowRects = new List<Rect>(_GlowRects);
		base.Create(_Rect, UIStyleStateType.Normal, false, _Style, true);
	}

	protected override Rect GetUV()
	{
		// The generated texture covers the whole material, so the full 0–1 range is used here. The
		// atlas region is still applied through GetGlowUVs.
		return new Rect(0, 0, 1, 1);
	}

	protected override void DoDestroy()
	{
		base.DoDestroy();
		if (m_TextureCreator != null)
			m_TextureCreator.Destroy();
	}

	#region Private methods

	private void UpdateShadowTexture(Material _Material)
	{
		if (m_TextureCreator == null)
			m_TextureCreator = new ShadowTextureCreator();
		
		// Only starts when the node is active and enabled, since StartCoroutine needs an active
		// behaviour to run on.
		if (isActiveAndEnabled)
		{
			// The texture is one tenth of the node size: a 400x200 node gives 40x20.
			m_TextureCreator.CreateShadow(Sprite.Atlas.Texture, GetGlowUVs(), (int)(Rect.width * 0.1f), (int)(Rect.height * 0.1f), m_GlowRects,
				(_Texture) =>
				{
					_Material.SetTexture("_MainTex", _Texture);
				}, this);
			
		}
	}

	private Vector2[] GetGlowUVs()
	{
		Rect uv = base.GetUV();
		
		Vector2[] src = { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) };
		Vector2[] dst = new Vector2[src.Length];
		for (int i = 0; i < src.Length; i++)
		{
			// Maps the unit corners onto the sprite's atlas rect. For uv (0.25, 0.5, 0.5, 0.25),
			// corner (1,1) becomes (0.75, 0.75).
			dst[i] = new Vector2(src[i].x * uv.width + uv.x, src[i].y * uv.height + uv.y);
		}
		return dst;
	}

	private Shader LoadShader(UIMaterial _Material, bool _ForceBlendMode)
	{
		// Both parameters are ignored, and every material gets the same shader.
		return Shader.Find("UI/AlphaShadow");
	}
	
	private void SetupMainTex(Material _Material)
	{
		// A valid sprite is required because both the atlas texture and the UVs come from it.
		if (Sprite != null && Sprite.Valid)
		{
			UpdateShadowTexture(_Material);
		}
	}
	
	#endregion
}

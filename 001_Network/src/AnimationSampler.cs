/*
 * Plays an AnimationClip on a child object named "_Sampler" and hands each sampled transform to a
 * callback, so the parent itself is not animated. AttachSampler adds the component and stores its
 * settings. Start creates the child and samples the first frame, or the last when instant. Update
 * then samples by the time elapsed since Start. Once the clip length is reached, the child is
 * destroyed and Done turns true. Stop jumps to the end and removes the component.
 */
using UnityEngine;

public class AnimationSampler : MonoBehaviour
{
	public delegate void TransformSampleCallback(Transform _CurrPos);
	
	private TransformSampleCallback m_TransformCallback;
	private float m_StartTime;
	private GameObject _Sampler = null;
	private AnimationClip m_Clip;
	private bool m_Done;
	private bool m_Reverse;
	private bool m_Instant;
	private bool m_Started;

	public static AnimationSampler AttachSampler(Transform _Parent, TransformSampleCallback _Callback, AnimationClip _Clip, bool _Reverse = false, bool _Instant = false)
	{
		AnimationSampler sampler = _Parent.gameObject.AddComponent<AnimationSampler>();
		sampler.m_TransformCallback = _Callback;
		sampler.m_Clip = _Clip;
		sampler.m_Reverse = _Reverse;
		sampler.m_Instant = _Instant;
		return sampler;
	}
	
	public bool Done
	{
		get { return m_Done; }
	}
	
	private void Update()
	{
		float dt = (Time.time - m_StartTime);
		InnerUpdate(dt);
	}
	
	public void Start()
	{
		if (m_Started)
		{
			return;
		}
		m_Started = true;
		m_StartTime = Time.time;
		_Sampler = new GameObject("_Sampler");
		_Sampler.transform.parent = transform;
		Sample(m_Instant ? m_Clip.length : 0);
	}
		
	public void Stop()
	{
		if (!m_Started)
		{
			Start();
		}
		InnerUpdate(m_Clip.length);
		DestroyImmediate(this);
	}	
	
	private void InnerUpdate(float _Dt)
	{
		if (m_Done)
		{
			return;
		}
		if (m_Instant)
		{
			_Dt = m_Clip.length;
		}
		Sample(_Dt);
		if (_Dt >= m_Clip.length)
		{
			m_Done = true;
			DestroyImmediate(_Sampler);
		}
	}
	
	private void Sample(float _Dt)
	{
		_Dt = Mathf.Min(_Dt, m_Clip.length);
		if (m_Reverse)
		{
			_Dt = m_Clip.length - _Dt;
		}
		if (_Sampler != null)
		{
			// The child is detached and placed at the origin before sampling, so the pose handed
			// to the callback is not offset by the parent; it is reparented afterwards.
			_Sampler.transform.parent = null;
			_Sampler.transform.position = Vector3.zero;
			_Sampler.SampleAnimation(m_Clip, _Dt);
			if (m_TransformCallback != null)
			{
				m_TransformCallback(_Sampler.transform);
			}
			_Sampler.transform.parent = transform;
		}
	}		
}

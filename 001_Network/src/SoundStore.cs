using System;
using UnityEngine;

/// <summary>
/// The sound effects of one table, looked up by name and played through SoundManager. A looped
/// effect (the turn signal) plays until the next effect of this store starts or the store goes.
/// </summary>
public class SoundStore : MonoBehaviour
{
	[Serializable]
	public class SfxAsset
	{
		public string Name;
		public AudioClip[] Clips;
		public float Volume = 1f;

		public AudioClip RandomClip
		{
			get { return Clips != null && Clips.Length > 0 ? Clips[UnityEngine.Random.Range(0, Clips.Length)] : null; }
		}

		// A negative volume means the asset's own volume.
		public void PlayRandomSfx(float _Volume)
		{
			if (SoundManager.instance != null)
				SoundManager.instance.PlaySfx(RandomClip, _Volume < 0 ? Volume : _Volume);
		}
	}

	public SfxAsset[] m_SfxList = new SfxAsset[0];

	private AudioSource m_Loop;

	public void PlaySfx(string _Name, float _Volume = -1, bool loop = false)
	{
		StopLoop();

		SfxAsset asset = Array.Find(m_SfxList, item => item != null && item.Name == _Name);
		if (asset == null)
		{
			Print.LogWarning("Can't find sound effect: " + _Name);
			return;
		}

		if (!loop)
		{
			asset.PlayRandomSfx(_Volume);
			return;
		}

		if (SoundManager.instance == null)
			return;
		m_Loop = SoundManager.instance.GetSfxLoopSource(asset.RandomClip, _Volume);
		if (m_Loop != null)
		{
			m_Loop.volume = _Volume < 0 ? asset.Volume : _Volume;
			m_Loop.Play();
		}
	}

	private void StopLoop()
	{
		if (m_Loop == null)
			return;
		m_Loop.Stop();
		Destroy(m_Loop.gameObject);
		m_Loop = null;
	}

	private void OnDestroy()
	{
		StopLoop();
	}
}

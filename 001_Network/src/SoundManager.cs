/*
 * Runs the game's music, voice and effect audio through three child AudioSources created on Awake,
 * with volumes restored from player preferences and saved back on every change. Voice lines are
 * queued as callbacks that supply their clip only when their turn comes. Update plays them one at
 * a time; when a clip ends, StopVoice passes it to the optional finish callback before the next
 * entry is dequeued. One-shot effects use PlayClipAtPoint, named effects are looked up in
 * m_SfxList, and looping effects get their own child source.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Scripts/Managers/SoundManager")]
public class SoundManager : MonoBehaviour {
    /// <summary>
    /// Pairs the clip supplier with the callback to run once that clip stops.
    /// </summary>
    private class AudioClipDescr {
        public RequestVoiceClip Request;
        public FinishVoiceClip Finish;
    }
    public delegate AudioClip RequestVoiceClip();
    public delegate void FinishVoiceClip(AudioClip _Clip);
    public static SoundManager instance;
    public SoundStore.SfxAsset[] m_SfxList;
    private AudioSource m_Music;
    private AudioSource m_Voice;
	/// <summary>
	/// Entry whose clip is on m_Voice; StopVoice clears it.
	/// </summary>
	private AudioClipDescr m_VoiceDescr;
    private AudioSource m_Check;
    private Queue<AudioClipDescr> m_VoiceQueue = new Queue<AudioClipDescr>();
    private float m_EffectVol;
    private float m_VoiceVol;
    private float m_MusicVol;

    /// <summary>
    /// Sets the global listener volume. Music, voice and check sources ignore it because they are
    /// created with ignoreListenerVolume, so in effect it scales only effects and loop sources.
    /// </summary>
    public float EffectVol {
        get { return m_EffectVol; }
        set {
            m_EffectVol = value;
            AudioListener.volume = m_EffectVol;
            MutualPlayerPrefs.SetVolume(m_EffectVol);
        }
    }

    public float VoiceVol {
        get { return m_VoiceVol; }
        set {
            m_VoiceVol = value;
            m_Voice.volume = m_VoiceVol;
            PlayerPrefsController.SetFloat("m_VoiceVol", m_VoiceVol);
        }
    }

    public float MusicVol {
        get { return m_MusicVol; }
        set {
            m_MusicVol = value;
            m_Music.volume = m_MusicVol;
            PlayerPrefsController.SetFloat("m_MusicVol", m_MusicVol);
        }
    }

    /// <summary>
    /// The sources must exist before the setters run, because MusicVol and VoiceVol write to them.
    /// </summary>
    void Awake() {
        instance = this;
        m_Music = CreateAudioSource("Music");
        m_Voice = CreateAudioSource("Voice");
        m_Check = CreateAudioSource("Check");
        MusicVol = PlayerPrefsController.GetFloat("m_MusicVol", 0.5f);
        EffectVol = MutualPlayerPrefs.GetVolume(0.5f);
        VoiceVol = PlayerPrefsController.GetFloat("m_VoiceVol", 0.5f);
    }

    /// <summary>
    /// On any frame with nothing playing, this ends the current entry and starts the next one. If
    /// Request returned null, that entry is dropped on the next frame without its Finish call,
    /// because StopVoice calls Finish only when a clip is set.
    /// </summary>
    void Update() {
        if (!m_Voice.isPlaying || m_Voice.clip == null) {
            StopVoice();
            PlayVoice();
        }
    }

    void OnDestroy() {
        instance = null;
    }

    /// <summary>
    /// Finish is called for the current clip only; queued entries are discarded without their
    /// callbacks.
    /// </summary>
    public void StopAllVoicesAndCleanQueue() {
        StopVoice();
        m_VoiceQueue.Clear();
    }

	public void PlayVoice(RequestVoiceClip _Request, bool _StopAll = false) {
		PlayVoice(_Request, null, _StopAll);
	}

    /// <summary>
    /// Only enqueues, and playback starts from Update. With _StopAll the current clip is cut, but
    /// the queue is kept, so the new request still plays after earlier queued ones.
    /// </summary>
    public void PlayVoice(RequestVoiceClip _Request, FinishVoiceClip _Finish = null, bool _StopAll = false) {
        if (_StopAll) {
            StopVoice();
        }
        if (_Request != null) {
            m_VoiceQueue.Enqueue(new AudioClipDescr() {
                Request = _Request,
                Finish = _Finish
            });
        }
    }

    public void PlayVoiceByName(string _ClipName) {
    }
	
	/// <summary>
	/// The default negative volume means full volume, 1.
	/// </summary>
	public void PlaySfx(AudioClip _Sfx, float _Volume = -1) {
		if (_Sfx != null) {
			AudioSource.PlayClipAtPoint(_Sfx, Vector3.zero, _Volume < 0 ? 1 : _Volume);
		}
	}

    /// <summary>
    /// Returns a stopped source with the clip set to loop; the caller starts it, and nothing here
    /// keeps a reference. Unlike the other sources, it follows the listener volume.
    /// </summary>
    public AudioSource GetSfxLoopSource(AudioClip _Loop, float _Volume = -1) {
        if (_Loop == null) {
            Print.LogError("Can't play null loop!");
            return null;
        }
        AudioSource source = CreateAudioSource("loop", false);
        source.clip = _Loop;
        source.loop = true;
        return source;
    }

    /// <summary>
    /// Plays the first asset whose name matches and passes the volume through unchanged.
    /// </summary>
    public void PlayCommonSfx(string _Sfx, float _Volume = -1) {
        foreach (SoundStore.SfxAsset asset in m_SfxList) {
            if (asset.Name == _Sfx) {
                asset.PlayRandomSfx(_Volume);
                return;
            }
        }
        Print.LogWarning("Can't find sound effect: " + _Sfx);
    }

    public void PlayCheckSfx(string _Sfx, float _Volume) {
    }

    private AudioSource CreateAudioSource(string _Name, bool _IgnoreListenerVolume = true) {
        AudioSource source = Utility.CreateObject<AudioSource>(transform, _Name);
        source.playOnAwake = false;
        source.ignoreListenerVolume = _IgnoreListenerVolume;
        return source;
    }

    /// <summary>
    /// Finish gets the clip that was on the source, whether it ended on its own or was cut off.
    /// </summary>
    private void StopVoice() {
		if (m_Voice != null && m_Voice.clip != null) {
            AudioClip clip = m_Voice.clip;
            if (m_Voice.isPlaying) {
                m_Voice.Stop();
            }
            m_Voice.clip = null;
			if (m_VoiceDescr != null && m_VoiceDescr.Finish != null) {
				m_VoiceDescr.Finish(clip);
			}
        }
        m_VoiceDescr = null;
    }

    /// <summary>
    /// Dequeues before calling Request, so an entry whose Request is null is still used up.
    /// </summary>
    private void PlayVoice() {
        if (m_VoiceQueue.Count == 0) {
			return;
		}
		m_VoiceDescr = m_VoiceQueue.Dequeue();
		if (m_VoiceDescr.Request == null) {
			return;
		}
		m_Voice.clip = m_VoiceDescr.Request();
		if (m_Voice.clip == null) {
            return;
        }
        m_Voice.Play();
    }
}

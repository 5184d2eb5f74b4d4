using System;
using UnityEngine;

/// <summary>
/// One voice-input session over the SpeechKit plugin. SpeechManager creates it, moves Status
/// along the plugin's events (Recording, Procissing, back to Idle) and calls Success or Failed;
/// Remove destroys the session, after which SpeechManager's reference reads as null.
/// </summary>
public class Recognizer : MonoBehaviour
{
	public enum State
	{
		Idle,
		Recording,
		Procissing,
	}

	/// <summary>
	/// Longest recording in seconds.
	/// </summary>
	private const float MAX_RECORDING_TIME = 10f;

	public State Status { get; set; }

	public Action<string> Success { get; private set; }

	public Action<string> Failed { get; private set; }

	/// <summary>
	/// The Time.time at which the recording ends.
	/// </summary>
	public float RecTime { get; private set; }

	public float MaxTime
	{
		get { return MAX_RECORDING_TIME; }
	}

	public static Recognizer Instantiate(Action<string> _Success, Action<string> _Failed)
	{
		Recognizer recognizer = new GameObject("Recognizer").AddComponent<Recognizer>();
		recognizer.Success = _Success;
		recognizer.Failed = _Failed;
		recognizer.Status = State.Idle;
		return recognizer;
	}

	/// <summary>
	/// Called once permission is granted; the recording runs MaxTime seconds from now unless
	/// stopped earlier.
	/// </summary>
	public void StartRecognize()
	{
		RecTime = Time.time + MaxTime;
		Status = State.Recording;
		Print.Log("Recognizer: recording for " + MaxTime + " s");
	}

	/// <summary>
	/// Ends the recording; the text then comes through SpeechManager's success or failure.
	/// </summary>
	public void Stop()
	{
		if (Status == State.Recording)
		{
			RecTime = Time.time;
			Status = State.Procissing;
		}
	}

	/// <summary>
	/// Drops the session without calling back.
	/// </summary>
	public void Cancel()
	{
		Success = null;
		Failed = null;
		Remove();
	}

	public void Remove()
	{
		Status = State.Idle;
		Destroy(gameObject);
	}

	private void Update()
	{
		if (Status == State.Recording && Time.time >= RecTime)
		{
			Stop();
		}
	}
}

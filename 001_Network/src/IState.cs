using UnityEngine;

/// <summary>
/// Lifecycle contract for timed states; StartTime and StopTime are in seconds.
/// </summary>
public interface IState
{
	/// <summary>
	/// Shows whether the state has been initialized.
	/// </summary>
	bool IsInited { get; set; }

	/// <summary>
	/// Start of the state time in seconds.
	/// </summary>
	float StartTime { get; }

	/// <summary>
	/// Stop of the state time in seconds. 
	/// </summary>
	float StopTime { get; }

	/// <summary>
	/// Starts the state.
	/// </summary>
	void Start();

	/// <summary>
	/// Stops the state.
	/// </summary>
	void Stop();

	/// <summary>
	/// Update the specified _Time.
	/// </summary>
	/// <param name="_Time">Current time.</param>
	void Update(float _Time);
}

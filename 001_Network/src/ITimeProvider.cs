/*
 * Abstracts frame time and delta time, plus coroutine-style waits for a new frame or a duration.
 */
using System.Collections;
using UnityEngine;

public interface ITimeProvider
{
	float deltaTime { get; }

	float time { get; }

	IEnumerator WaitForNewFrame();

	IEnumerator WaitForSeconds(float _Duration);
}

/*
 * Server event view that can be removed, optionally immediately, with a settable Return callback.
 */
using System;

public interface IServerEventView
{
	void Remove(bool _Immediate = false);

	Action Return { get; set; }
}

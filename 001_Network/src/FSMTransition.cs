using System;

/// <summary>
/// One edge of an FSMGraph, from SrcState to DstState (the same state for a fixed pose). The graph
/// calls OnStart once, OnUpdate every frame until it returns true, then OnFinish; the argument is
/// the state the edge is travelled towards.
/// </summary>
public class FSMTransition
{
	public FSMTransition(Enum _From, Enum _To)
	{
		SrcState = _From;
		DstState = _To;
	}

	public Enum SrcState { get; private set; }

	public Enum DstState { get; private set; }

	public virtual void OnStart(Enum _Target) { }

	// True when the transition has finished.
	public virtual bool OnUpdate(Enum _Target)
	{
		return true;
	}

	public virtual void OnFinish(Enum _Target) { }

	// True when a double line is travelled from DstState back to SrcState.
	protected bool IsBackward(Enum _Target)
	{
		return !Equals(SrcState, DstState) && Equals(_Target, SrcState);
	}
}

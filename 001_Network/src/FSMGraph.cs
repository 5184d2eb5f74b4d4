using System;
using System.Collections.Generic;

/// <summary>
/// A graph of states joined by FSMTransition edges. Goto finds the shortest route from the current
/// state (or from the end of the edge being travelled) and Update walks it one edge at a time.
/// A self-loop edge is the state's pose: it runs when the route ends in that state, and Goto to the
/// current state runs the pose, or else the shortest cycle back to it.
/// </summary>
public class FSMGraph
{
	private class Edge
	{
		public FSMTransition Transition;
		public Enum From;
		public Enum To;
		// False: used only as the last edge of a route.
		public bool Transit;
	}

	private readonly List<Edge> m_Edges = new List<Edge>();
	private readonly Queue<Edge> m_Route = new Queue<Edge>();
	private Edge m_Current;
	private bool m_Started;
	private Enum m_State;

	public event Action<Enum> OnStartChangeState;
	public event Action<Enum> OnFinishChangeState;

	public Enum DestState { get; private set; }

	public bool IsChanging
	{
		get { return m_Current != null || m_Route.Count > 0; }
	}

	public void CreateSingleLine(FSMTransition _Transition, bool _Transit = true)
	{
		m_Edges.Add(new Edge() { Transition = _Transition, From = _Transition.SrcState, To = _Transition.DstState, Transit = _Transit });
	}

	// The same transition both ways; travelling it backward plays it reversed (IsBackward).
	public void CreateDoubleLine(FSMTransition _Transition)
	{
		CreateSingleLine(_Transition);
		m_Edges.Add(new Edge() { Transition = _Transition, From = _Transition.DstState, To = _Transition.SrcState, Transit = true });
	}

	public void Init(Enum _State)
	{
		m_State = _State;
		DestState = _State;
		m_Route.Clear();
		m_Current = null;
		m_Started = false;
	}

	public void Goto(Enum _Target)
	{
		Enum from = m_Current != null ? m_Current.To : m_State;
		DestState = _Target;
		m_Route.Clear();
		List<Edge> route = FindRoute(from, _Target);
		if (route == null)
		{
			Print.LogWarning("FSMGraph: no route from " + from + " to " + _Target);
			return;
		}
		foreach (Edge edge in route)
			m_Route.Enqueue(edge);
		if (OnStartChangeState != null)
			OnStartChangeState(_Target);
	}

	public void Update()
	{
		if (m_Current == null)
		{
			if (m_Route.Count == 0)
				return;
			m_Current = m_Route.Dequeue();
			m_Started = false;
		}

		Edge edge = m_Current;
		if (!m_Started)
		{
			m_Started = true;
			edge.Transition.OnStart(edge.To);
			// OnStart may have called Init or Goto.
			if (m_Current != edge)
				return;
		}

		if (!edge.Transition.OnUpdate(edge.To) || m_Current != edge)
			return;

		m_State = edge.To;
		m_Current = null;
		edge.Transition.OnFinish(edge.To);
		if (m_Current == null && m_Route.Count == 0 && OnFinishChangeState != null)
			OnFinishChangeState(m_State);
	}

	private Edge FindPose(Enum _State)
	{
		return m_Edges.Find(e => Equals(e.From, _State) && Equals(e.To, _State));
	}

	// Breadth-first search; null when the target cannot be reached.
	private List<Edge> FindRoute(Enum _From, Enum _To)
	{
		Edge pose = FindPose(_To);
		if (Equals(_From, _To) && pose != null)
			return new List<Edge>() { pose };

		Dictionary<Enum, Edge> cameBy = new Dictionary<Enum, Edge>();
		Queue<Enum> open = new Queue<Enum>();
		open.Enqueue(_From);
		Edge last = null;
		while (open.Count > 0 && last == null)
		{
			Enum state = open.Dequeue();
			foreach (Edge edge in m_Edges)
			{
				if (!Equals(edge.From, state) || Equals(edge.From, edge.To))
					continue;
				if (Equals(edge.To, _To))
				{
					last = edge;
					break;
				}
				if (!edge.Transit || Equals(edge.To, _From) || cameBy.ContainsKey(edge.To))
					continue;
				cameBy[edge.To] = edge;
				open.Enqueue(edge.To);
			}
		}
		if (last == null)
			return null;

		List<Edge> route = new List<Edge>() { last };
		Enum at = last.From;
		while (!Equals(at, _From))
		{
			Edge edge = cameBy[at];
			route.Insert(0, edge);
			at = edge.From;
		}
		if (pose != null)
			route.Add(pose);
		return route;
	}
}

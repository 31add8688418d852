using System.Collections.Generic;

namespace DALTETEC.Core.FSM
{
	// A state machine with no initial state: setting State runs the old state's exit, records the new state,
	// then runs its enter (setting the same state again re-runs both); Update runs the current state's exec.
	// Handlers get the game clock's total time.
	public class Object<TSelf, TState> where TSelf : Object<TSelf, TState>
	{
		public delegate void Function(TSelf self, float time);

		protected class StateFunctions
		{
			public Function enter;
			public Function exec;
			public Function exit;
		}

		protected Dictionary<TState, StateFunctions> states = new Dictionary<TState, StateFunctions>();
		protected TState currentState;
		protected bool hasState = false;

		public void AddState(TState state, Function enter, Function exec, Function exit)
		{
			StateFunctions functions = new StateFunctions();
			functions.enter = enter;
			functions.exec = exec;
			functions.exit = exit;
			states[state] = functions;
		}

		public TState State
		{
			get { return currentState; }
			set
			{
				StateFunctions functions;
				if (hasState && states.TryGetValue(currentState, out functions))
					functions.exit((TSelf)this, TimeManager.Instance.MasterSource.TotalTime);

				currentState = value;
				hasState = true;

				if (states.TryGetValue(value, out functions))
					functions.enter((TSelf)this, TimeManager.Instance.MasterSource.TotalTime);
			}
		}

		public void Update()
		{
			StateFunctions functions;
			if (hasState && states.TryGetValue(currentState, out functions))
				functions.exec((TSelf)this, TimeManager.Instance.MasterSource.TotalTime);
		}
	}
}

// Stands in for the SolidState state machine library (Solid.State): states configured with the
// triggers that move them to other states, entered and exited with the machine's context, a
// Transitioned event per move, and a state restored by its type name from saved data.
using System;
using System.Collections.Generic;

namespace Solid.State
{
	public interface ISolidState
	{
		void Entering(object context);
		void EnteringFromStorage(object context);
		void Exiting(object context);
	}

	public class TransitionedEventArgs : EventArgs
	{
		public TransitionedEventArgs(ISolidState sourceState, ISolidState targetState)
		{
			SourceState = sourceState;
			TargetState = targetState;
		}

		public ISolidState SourceState { get; private set; }
		public ISolidState TargetState { get; private set; }
	}

	public class SolidMachine<TTrigger>
	{
		public class StateConfiguration
		{
			readonly SolidMachine<TTrigger> machine;
			internal readonly ISolidState Instance;
			internal readonly Dictionary<TTrigger, Type> Transitions = new Dictionary<TTrigger, Type>();

			internal StateConfiguration(SolidMachine<TTrigger> machine, ISolidState instance)
			{
				this.machine = machine;
				Instance = instance;
			}

			public StateConfiguration IsInitialState()
			{
				machine.initial = this;
				return this;
			}

			public TriggerConfiguration On(TTrigger trigger)
			{
				return new TriggerConfiguration(this, trigger);
			}

			internal SolidMachine<TTrigger> Machine { get { return machine; } }
		}

		public class TriggerConfiguration
		{
			readonly StateConfiguration from;
			readonly TTrigger trigger;

			internal TriggerConfiguration(StateConfiguration from, TTrigger trigger)
			{
				this.from = from;
				this.trigger = trigger;
			}

			public StateConfiguration GoesTo<TState>() where TState : ISolidState
			{
				from.Machine.Configure(typeof(TState));
				from.Transitions[trigger] = typeof(TState);
				return from;
			}
		}

		readonly object context;
		readonly Dictionary<Type, StateConfiguration> states = new Dictionary<Type, StateConfiguration>();
		readonly Queue<TTrigger> pending = new Queue<TTrigger>();
		StateConfiguration initial;
		StateConfiguration current;
		Action<Type, TTrigger> invalidTrigger;
		bool transitioning;

		public SolidMachine(object context)
		{
			this.context = context;
		}

		public event EventHandler<TransitionedEventArgs> Transitioned;

		public ISolidState CurrentState
		{
			get { return current == null ? null : current.Instance; }
		}

		StateConfiguration Configure(Type type)
		{
			StateConfiguration config;
			if (!states.TryGetValue(type, out config))
			{
				config = new StateConfiguration(this, (ISolidState)Activator.CreateInstance(type, true));
				states[type] = config;
			}
			return config;
		}

		public StateConfiguration State<TState>() where TState : ISolidState
		{
			return Configure(typeof(TState));
		}

		// Where set, a trigger the current state has no transition for is reported here instead of
		// throwing.
		public void OnInvalidTrigger(Action<Type, TTrigger> handler)
		{
			invalidTrigger = handler;
		}

		// Enters the initial state (the first configured where none is marked).
		public void Start()
		{
			if (current != null)
			{
				return;
			}
			StateConfiguration first = initial;
			if (first == null)
			{
				foreach (StateConfiguration config in states.Values)
				{
					first = config;
					break;
				}
			}
			if (first != null)
			{
				MoveTo(first, false);
			}
		}

		public void Stop()
		{
			if (current != null)
			{
				current.Instance.Exiting(context);
				current = null;
			}
			pending.Clear();
		}

		// Moves from the current state along its transition for trigger. A trigger fired while a
		// move is under way runs after it.
		public void Trigger(TTrigger trigger)
		{
			pending.Enqueue(trigger);
			if (transitioning)
			{
				return;
			}
			while (pending.Count > 0 && current != null)
			{
				TTrigger next = pending.Dequeue();
				Type target;
				if (!current.Transitions.TryGetValue(next, out target))
				{
					if (invalidTrigger == null)
					{
						pending.Clear();
						throw new InvalidOperationException("Trigger " + next + " is not configured for state " + current.Instance.GetType().Name);
					}
					invalidTrigger(current.Instance.GetType(), next);
					continue;
				}
				MoveTo(states[target], true);
			}
			pending.Clear();
		}

		// Makes the state whose type's name (as Type.ToString gives it) is typeName current, entering
		// it from storage.
		public void SetStateFromStorage(string typeName)
		{
			foreach (StateConfiguration config in states.Values)
			{
				if (config.Instance.GetType().ToString() == typeName)
				{
					current = config;
					config.Instance.EnteringFromStorage(context);
					return;
				}
			}
		}

		void MoveTo(StateConfiguration target, bool exitCurrent)
		{
			transitioning = true;
			try
			{
				ISolidState source = CurrentState;
				if (exitCurrent && current != null)
				{
					current.Instance.Exiting(context);
				}
				current = target;
				target.Instance.Entering(context);
				EventHandler<TransitionedEventArgs> handler = Transitioned;
				if (handler != null)
				{
					handler(this, new TransitionedEventArgs(source, target.Instance));
				}
			}
			finally
			{
				transitioning = false;
			}
		}
	}
}

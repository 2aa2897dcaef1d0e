/*
 * Stand-in for the LiteFSM script library (ALVOFEN.LiteFSM / LiteFSMState): a small working state
 * machine. States are added with enter, update and exit callbacks; setting NextState switches at
 * the next Update, which then ticks the current state.
 */
using System;
using System.Collections.Generic;

namespace ALVOFEN
{
	public class LiteFSMState
	{
		public string Name { get; internal set; }
		public LiteFSM Performer { get; internal set; }
		/// <summary>Seconds spent in this state since it was entered.</summary>
		public float TickTime { get; internal set; }
		/// <summary>The time step of the current Update.</summary>
		public float DeltaTime { get; internal set; }
		internal Action<LiteFSMState> enter, update, exit;
	}

	public class LiteFSM
	{
		readonly Dictionary<string, LiteFSMState> mStates = new Dictionary<string, LiteFSMState>();
		string mNext;

		LiteFSMState CurrentState;

		public void Add(string name, Action<LiteFSMState> enter, Action<LiteFSMState> update, Action<LiteFSMState> exit)
		{
			mStates[name] = new LiteFSMState { Name = name, Performer = this, enter = enter, update = update, exit = exit };
		}

		/// <summary>The state to switch to at the next Update.</summary>
		public string NextState
		{
			get { return mNext; }
			set { mNext = value; }
		}

		public void Update(float deltaTime)
		{
			if (mNext != null) {
				var next = mStates[mNext];
				mNext = null;
				CurrentState?.exit?.Invoke(CurrentState);
				CurrentState = next;
				next.TickTime = 0f;
				next.DeltaTime = 0f;
				next.enter?.Invoke(next);
			}
			if (CurrentState == null) return;
			CurrentState.DeltaTime = deltaTime;
			CurrentState.TickTime += deltaTime;
			CurrentState.update?.Invoke(CurrentState);
		}
	}
}

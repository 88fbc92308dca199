/*
 * Runs a string-keyed finite state machine whose states hold optional start, progress and finish
 * callbacks. States are registered with add, transit finishes the current state and then starts
 * the target, and update calls the current state's progress callback once per call.
 */
using UnityEngine;
using System.Collections.Generic;

namespace DorroRa
{
	class FSM
	{
		public class State
		{
			public string id;

			public Handler start_handler;

			public Handler progress_handler;

			public Handler finish_handler;

			public void start()
			{
				if(start_handler != null)
					start_handler();
			}

			public void progress()
			{
				if(progress_handler != null)
					progress_handler();
			}

			public void finish()
			{
				if(finish_handler != null)
					finish_handler();
			}
		}

		public delegate void Handler();

		/// <summary>
		/// Null until the first transit to a registered id, and null again after a transit to an
		/// unregistered one.
		/// </summary>
		State current = null;

		Dictionary<string, State> states = new Dictionary<string, State>();

		public FSM()
		{
		}

		~FSM()
		{
			if(current != null) current.finish();
			current = null;
		}

		public string current_id()
		{
			if(current != null) return current.id;
			return string.Empty;
		}

		public void add(string id, FSM.Handler start, FSM.Handler progress, FSM.Handler finish)
		{
			State state = new State();

			state.id = id;

			state.start_handler = start;
			state.progress_handler = progress;
			state.finish_handler = finish;

			// Dictionary.Add throws ArgumentException on a duplicate id, so each id can be
			// registered only once.
			states.Add(id, state);
		}

		public void transit(string id, bool restart = false)
		{
			var prev = current;

			if(current != null)
				current.finish();
			current = null;

			State state;
			// An unregistered id returns here with the previous state already finished, leaving no
			// current state.
			if(states.TryGetValue(id, out state) == false)
				return;

			if(prev == state)
			{
				// Re-entering the current state keeps it current; its start callback runs again
				// only when restart is true.
				if(restart == true)
					state.start();
			}
			else
			{
				state.start();
			}
			current = state;
		}

		public void update()
		{
			if(current == null) return;
			current.progress();
		}
	}
}

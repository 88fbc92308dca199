/*
 * Runs queued commands one at a time, in the order they were requested. Each Dispatcher.update
 * call processes only the head command and removes it once it reports completion, so a later
 * command doesn't start until the earlier one finishes or times out. A command moves from Initial
 * to Processing on its first process call, which runs begin. It then runs update on each later
 * call until complete is called or its timeout passes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using System.Diagnostics;

namespace DorroRa
{
	public static class Dispatcher
	{
		public static void request(Command c)
		{
			Dispatcher.commands.Enqueue(c);
		}

        public static void update()
        {
            if (0 == Dispatcher.commands.Count)
            {
                return;
            }

            var current = Dispatcher.commands.Peek();
            if (null == current)
            {
                return;
            }

            // begin and the first update happen on separate update calls, and the head is removed
            // in the same call that completes it.
            current.process();
            if (current.completed)
            {
                Dispatcher.commands.Dequeue();
            }
        }
		
		///////////////////////////////////////////////////////////////			

		private static Queue<Command> commands = new Queue<Command>();

		///////////////////////////////////////////////////////////////		
		
		public class Command
		{
            enum State
            {
                Initial = 0,
                Processing,
                Completed
            }

            /// <summary>
            /// Seconds a command may stay in Processing, measured from restart_timeout; if a
            /// command never calls restart_timeout, the stopwatch never starts and this limit never
            /// applies.
            /// </summary>
            private const double MAX_TIMEOUT = 32.0;

			public virtual void begin() {}
			public virtual void update() {}
			public virtual void end() {}

            // methods
            protected void restart_timeout()
            {
                this.timeout_watch.Restart();
            }

            protected void complete()
            {
                // Acts only from Processing, so end runs at most once, even if complete is called
                // repeatedly or after the timeout.
                if (State.Processing != this.state)
                {
                    return;
                }

                this.state = State.Completed;
                this.end();
            }

            // properties
            public void process()
            {
                switch (this.state)
                {
                case State.Initial:
                    {
                        // The state is set before begin, so a complete call made inside begin
                        // takes effect.
                        this.state = State.Processing;
                        this.begin();
                        break;
                    }

                case State.Processing:
                    {
                        this.update();

                        var timeout = this.timeout_watch.Elapsed.TotalSeconds;
                        if (Dispatcher.Command.MAX_TIMEOUT < timeout)
                        {
                            this.complete();
                        }

                        break;
                    }
                }
            }

            public bool completed
            {
                get
                {
                    if (State.Completed == this.state)
                    {
                        return true;
                    }

                    return false;
                }
            }

            // attributes
            private State state
            {
                get
                {
                    return this._state;
                }

                set
                {
                    this._state = value;
                }
            }
            private Stopwatch timeout_watch = new Stopwatch();

            private State _state = State.Initial;
        }
	}
}

/*
 * Defines a closed set of states, each an id with a display name, as static readonly instances
 * behind a private constructor. An instance converts to its id through the implicit byte
 * conversion, and to its name through ToString or the string conversion. GetById maps an id back
 * by scanning Values and throws when nothing matches.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;

namespace postit.enums
{
    public class State
    {
        private readonly int id;

        [NotNull]
        private readonly string name;

        /// <summary>
        /// Private, so the seven fields below are the only instances.
        /// </summary>
        private State(int id, [NotNull] string name)
        {
            this.id = id;
            this.name = name;
        }

        public override string ToString()
        {
            return name;
        }

        [NotNull]
        public static implicit operator string([NotNull] State state)
        {
            #region Code Contracts

            if (state == null) throw new ArgumentNullException("state", "state != null");

            #endregion

            return state.name;
        }

        public static implicit operator byte([NotNull] State state)
        {
            #region Code Contracts
            
            if (state == null) throw new ArgumentNullException("state", "state != null");

            #endregion
            
            // Every shown id fits in a byte, so the cast returns it unchanged; for example, IDLE
            // gives 0x03.
            return (byte) state.id;
        }

        /// <exception cref="ArgumentException">Could not find a state with the given id.</exception>
        [NotNull]
        public static State GetById(int id)
        {
            // First match in Values wins. Unlike ErrorCode, State has no null-returning lookup.
            foreach (State state in Values)
            {
                if (state.id == id)
                {
                    return state;
                }
            }

            // Thrown for any id without an entry, including 0x06, which falls between ERROR (0x05)
            // and EXCEPTION (0x07).
            throw new ArgumentException(string.Format("Could not find a state with id {0:d}.", id));
        }

        /// <summary>
        /// A state must be yielded here for GetById to find it.
        /// </summary>
        [NotNull, ItemNotNull]
        public static IEnumerable<State> Values
        {
            get
            {
                yield return SETUP;
                yield return NW_INIT;
                yield return WAIT_PROCESS;
                yield return IDLE;
                yield return PROCESS_ACTIVE;
                yield return ERROR;
                yield return EXCEPTION;
            }
        }

        [NotNull]
        public static readonly State SETUP = new State(0x00, "Setup");

        [NotNull]
        public static readonly State NW_INIT = new State(0x01, "Network init");

        [NotNull]
        public static readonly State WAIT_PROCESS = new State(0x02, "Wait process");

        [NotNull]
        public static readonly State IDLE = new State(0x03, "Idle");

        [NotNull]
        public static readonly State PROCESS_ACTIVE = new State(0x04, "Process active");

        [NotNull]
        public static readonly State ERROR = new State(0x05, "Error");

        [NotNull]
        public static readonly State EXCEPTION = new State(0x07, "Exception");
    } // class State
} // namespace postit.enums

using System.Collections.Generic;

namespace Bee_Runner_3000
{
    /// <summary>
    /// Holds the registered states by name and a stack of the entered ones. Only the top state
    /// is updated.
    /// </summary>
    class StateManager
    {
        public Game1 m_currentGame;
        Dictionary<string, State> m_states = new Dictionary<string, State>();
        Stack<State> m_stack = new Stack<State>();

        public void AddState(State a_state)
        {
            m_states[a_state.m_sName] = a_state;
        }
        public void EnterState(string a_name)
        {
            m_stack.Push(m_states[a_name]);
            m_stack.Peek().EnterState();
        }
        public void PopState()
        {
            m_stack.Pop();
        }
        /// <summary>
        /// The time step is 60 per frame at 60 frames a second, the unit the states move in.
        /// </summary>
        public void Update(float fTimeStep)
        {
            if (m_stack.Count > 0)
            {
                m_stack.Peek().Update(fTimeStep);
            }
        }
    }
}

namespace Bee_Runner_3000
{
    /// <summary>
    /// A screen of the game. The StateManager updates the state on top of its stack.
    /// </summary>
    abstract class State
    {
        public string m_sName;

        public void SetStateName(string a_name)
        {
            m_sName = a_name;
        }
        public virtual void EnterState()
        {
        }
        public virtual void Initialise()
        {
        }
        public virtual void Update(float fTimeStep)
        {
        }
        /// <summary>
        /// Leaves this state for the named one.
        /// </summary>
        public virtual void GoToState(string a_state)
        {
            ExitState();
            Singleton<StateManager>.Instance.PopState();
            Singleton<StateManager>.Instance.EnterState(a_state);
        }
        /// <summary>
        /// By default a state takes its sprites with it when it leaves.
        /// </summary>
        public virtual void ExitState()
        {
            Singleton<SpriteManager>.Instance.ClearSprites();
        }
    }
}

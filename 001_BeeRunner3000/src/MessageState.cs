using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Bee_Runner_3000
{
    /// <summary>
    /// A state that shows one line of text over the sprites already there, and goes to the next
    /// state when Enter (or the pad's Start) goes down. "Menu" and "GameOver" are these.
    /// </summary>
    class MessageState : State
    {
        string m_sMessage, m_sNextState;
        Text m_text;
        bool m_bKeyDown;

        public MessageState(string a_name, string a_message, string a_next)
        {
            SetStateName(a_name);
            m_sMessage = a_message;
            m_sNextState = a_next;
        }
        public override void EnterState()
        {
            m_text = new Text();
            m_text.LoadFont(Singleton<StateManager>.Instance.m_currentGame, "font.png", 2600, 1200, 4, 13);
            m_text.DrawString(m_sMessage, 360 - m_sMessage.Length * 15, 330, 45);
            // Counted as held until it is seen up, so the press that led here moves no further.
            m_bKeyDown = true;
        }
        public override void Update(float fTimeStep)
        {
            bool bKeyDown = Keyboard.GetState().IsKeyDown(Keys.Enter) || GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.Start);
            if (bKeyDown && !m_bKeyDown)
            {
                GoToState(m_sNextState);
                return;
            }
            m_bKeyDown = bKeyDown;
        }
    }
}

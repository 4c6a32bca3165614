/*
 * An AnimatedSprite steps through the frames of its AnimData once Start has been called. Animate
 * adds fTimeStep / 60 to a timer, and when the timer reaches m_fSpeed it moves one frame on. At
 * the last frame it wraps to 0 if the animation loops and stays put if it doesn't. FrameUV then
 * finds that frame's cell in the sheet. The AnimData object is shared rather than copied, so
 * SetSpeed also changes any other sprite built with the same instance.
 */
using Microsoft.Xna.Framework;

namespace Bee_Runner_3000
{
    /// <summary>
    /// A sprite whose UV steps through the frames of its AnimData once started.
    /// </summary>
    class AnimatedSprite : Sprite
    {
        AnimData m_data;
        int m_iFrame;
        float m_fTimer;
        bool m_bPlaying;

        public AnimatedSprite(Game1 a_game, string a_texture, Rectangle a_dest, AnimData a_data)
            : base(a_game, a_texture, a_dest)
        {
            m_data = a_data;
            // Sprite's constructor set the UV to the whole sheet, so frame 0 is chosen here and
            // the sprite never shows the full sheet.
            SetUV(FrameUV());
        }
        public void Start()
        {
            m_bPlaying = true;
        }
        /// <summary>
        /// Sets how long each frame shows, so a smaller value runs faster.
        /// </summary>
        public void SetSpeed(float fSpeed)
        {
            m_data.m_fSpeed = fSpeed;
        }
        public void Animate(float fTimeStep)
        {
            if (!m_bPlaying)
            {
                return;
            }
            // Game1 passes 3600 × seconds, so a 1/60 s frame gives 60 and adds 1 here; with
            // m_fSpeed 5 the frame changes every 5 game frames.
            m_fTimer += fTimeStep / 60;
            if (m_fTimer >= m_data.m_fSpeed)
            {
                // The timer resets to 0 rather than subtracting m_fSpeed, so any time past the
                // threshold is dropped.
                m_fTimer = 0.0f;
                if (m_iFrame + 1 < m_data.m_iFrames)
                {
                    m_iFrame++;
                }
                else if (m_data.m_bLoop)
                {
                    m_iFrame = 0;
                }
                SetUV(FrameUV());
            }
        }
        Rectangle FrameUV()
        {
            // Example: a 400 px wide sheet with 100 px frames has 4 columns, so frame 5 is at
            // column 1, row 1, which is (100, frameHeight).
            int iColumns = m_data.m_iSheetWidth / m_data.m_iFrameWidth;
            return new Rectangle((m_iFrame % iColumns) * m_data.m_iFrameWidth, (m_iFrame / iColumns) * m_data.m_iFrameHeight, m_data.m_iFrameWidth, m_data.m_iFrameHeight);
        }
    }
}

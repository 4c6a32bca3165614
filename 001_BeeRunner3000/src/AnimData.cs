namespace Bee_Runner_3000
{
    /// <summary>
    /// The layout of an animation sheet: frames of one size laid out in rows, left to right.
    /// </summary>
    class AnimData
    {
        public float m_fSpeed;
        public bool m_bLoop;
        public int m_iFrames, m_iSheetWidth, m_iSheetHeight, m_iFrameWidth, m_iFrameHeight;

        /// <summary>
        /// fSpeed is how long each frame shows, in the states' time step divided by 60.
        /// </summary>
        public void CreateData(float fSpeed, bool bLoop, int iFrames, int iSheetWidth, int iSheetHeight, int iFrameWidth, int iFrameHeight)
        {
            m_fSpeed = fSpeed;
            m_bLoop = bLoop;
            m_iFrames = iFrames;
            m_iSheetWidth = iSheetWidth;
            m_iSheetHeight = iSheetHeight;
            m_iFrameWidth = iFrameWidth;
            m_iFrameHeight = iFrameHeight;
        }
    }
}

namespace Bee_Runner_3000
{
    /// <summary>
    /// One shared instance of T, made on first use.
    /// </summary>
    class Singleton<T> where T : new()
    {
        static T m_instance;

        public static T Instance
        {
            get
            {
                if (m_instance == null)
                {
                    m_instance = new T();
                }
                return m_instance;
            }
        }
    }
}

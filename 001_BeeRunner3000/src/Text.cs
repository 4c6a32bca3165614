using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Bee_Runner_3000
{
    /// <summary>
    /// Draws strings as glyph sprites cut from a font sheet. The glyphs go at the end of the
    /// sprite list, so they draw over the scene, until ClearString takes them out.
    /// </summary>
    class Text
    {
        // The glyphs in the sheet's order, row by row. Letters are drawn in one case.
        const string m_sGlyphs = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789+-!?.,:'\"()/%&*#";

        Game1 m_game;
        string m_sFont;
        int m_iGlyphWidth, m_iGlyphHeight, m_iColumns;
        List<Sprite> m_glyphs = new List<Sprite>();

        public Text()
        {
        }
        /// <summary>
        /// Uses the same font as the given text, with no string drawn.
        /// </summary>
        public Text(Text a_text)
        {
            m_game = a_text.m_game;
            m_sFont = a_text.m_sFont;
            m_iGlyphWidth = a_text.m_iGlyphWidth;
            m_iGlyphHeight = a_text.m_iGlyphHeight;
            m_iColumns = a_text.m_iColumns;
        }
        public void LoadFont(Game1 a_game, string a_font, int iWidth, int iHeight, int iRows, int iColumns)
        {
            m_game = a_game;
            m_sFont = a_font;
            m_iGlyphWidth = iWidth / iColumns;
            m_iGlyphHeight = iHeight / iRows;
            m_iColumns = iColumns;
        }
        /// <summary>
        /// Draws the string from x, y with glyphs iSize high. Characters the font lacks leave a gap.
        /// </summary>
        public void DrawString(string a_string, int x, int y, int iSize)
        {
            int iWidth = iSize * m_iGlyphWidth / m_iGlyphHeight;
            string sUpper = a_string.ToUpper();
            for (int i = 0; i < sUpper.Length; i++)
            {
                int iGlyph = m_sGlyphs.IndexOf(sUpper[i]);
                if (iGlyph >= 0)
                {
                    Sprite glyph = Singleton<SpriteManager>.Instance.CreateSprite(m_game, m_sFont,
                        new Rectangle(x + i * iWidth, y, iWidth, iSize),
                        new Rectangle((iGlyph % m_iColumns) * m_iGlyphWidth, (iGlyph / m_iColumns) * m_iGlyphHeight, m_iGlyphWidth, m_iGlyphHeight));
                    m_glyphs.Add(glyph);
                }
            }
        }
        public void ClearString()
        {
            foreach (Sprite glyph in m_glyphs)
            {
                Singleton<SpriteManager>.Instance.RemoveSprite(glyph);
            }
            m_glyphs.Clear();
        }
    }
}

/*
 * A Sprite is a texture plus a position, a size and a UV source rectangle, and Game1.Draw reads
 * all of these for each visible sprite. Textures live in a static cache keyed by file name. A file
 * is read from the content root the first time its name is used and reused after that. The copy
 * constructor takes the same texture object and never loads anything.
 */
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bee_Runner_3000
{
    /// <summary>
    /// A textured rectangle: where it is drawn, its size and the part of the texture it shows.
    /// </summary>
    class Sprite
    {
        // Each texture is loaded once and shared by every sprite that uses it.
        static Dictionary<string, Texture2D> m_textures = new Dictionary<string, Texture2D>();

        Texture2D m_texture;
        Vector2 m_pos, m_size;
        Rectangle m_uv;
        public bool Visibility = true;

        public Sprite(Game1 a_game, string a_texture, Rectangle a_dest)
        {
            // On a cache miss the raw file is read through TitleContainer from
            // Content.RootDirectory, not through the content pipeline.
            if (!m_textures.TryGetValue(a_texture, out m_texture))
            {
                using (Stream stream = TitleContainer.OpenStream(Path.Combine(a_game.Content.RootDirectory, a_texture)))
                {
                    m_texture = Texture2D.FromStream(a_game.GraphicsDevice, stream);
                }
                // The texture's Name is set to the file name so that GetTextureName can tell
                // sprites apart by file, as the tests do.
                m_texture.Name = a_texture;
                m_textures[a_texture] = m_texture;
            }
            m_pos = new Vector2(a_dest.X, a_dest.Y);
            m_size = new Vector2(a_dest.Width, a_dest.Height);
            // By default the sprite shows the whole image until SetUV picks out a part of it.
            m_uv = m_texture.Bounds;
        }
        /// <summary>
        /// Vector2 and Rectangle are structs, so moving or re-cutting the copy leaves the original
        /// unchanged. Only the texture object is shared between them.
        /// </summary>
        public Sprite(Sprite a_sprite)
        {
            m_texture = a_sprite.m_texture;
            m_pos = a_sprite.m_pos;
            m_size = a_sprite.m_size;
            m_uv = a_sprite.m_uv;
            Visibility = a_sprite.Visibility;
        }
        public void SetPos(float a_x, float a_y)
        {
            m_pos = new Vector2(a_x, a_y);
        }
        public Vector2 GetPos()
        {
            return m_pos;
        }
        public Vector2 GetSize()
        {
            return m_size;
        }
        public void Translate(float a_x, float a_y)
        {
            m_pos += new Vector2(a_x, a_y);
        }
        public void SetUV(Rectangle a_uv)
        {
            m_uv = a_uv;
        }
        public Rectangle GetUV()
        {
            return m_uv;
        }
        public Texture2D GetTexture()
        {
            return m_texture;
        }
        /// <summary>
        /// The UV is left as it was and the cache is not touched.
        /// </summary>
        public void SetTexture(Texture2D a_texture)
        {
            m_texture = a_texture;
        }
        /// <summary>
        /// This gives the file name only for textures loaded by the first constructor. A texture
        /// passed to SetTexture keeps its own Name.
        /// </summary>
        public string GetTextureName()
        {
            return m_texture.Name;
        }
    }
}

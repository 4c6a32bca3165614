/*
 * SpriteManager holds the single ordered list that Game1 draws. Order is draw order, so later
 * entries appear over earlier ones. Each CreateSprite overload builds a sprite, either from a
 * file, from a file plus a UV, or as a copy, and appends it. GetSprites returns the live list
 * itself, so changes made through it change what is drawn.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Bee_Runner_3000
{
    /// <summary>
    /// The ordered list of sprites that Game1 draws, first to last.
    /// </summary>
    class SpriteManager
    {
        List<Sprite> m_sprites = new List<Sprite>();

        public Sprite CreateSprite(Game1 a_game, string a_texture, Rectangle a_dest)
        {
            Sprite sprite = new Sprite(a_game, a_texture, a_dest);
            // Appending puts the new sprite over everything already in the list.
            AppendSprite(sprite);
            return sprite;
        }
        public Sprite CreateSprite(Game1 a_game, string a_texture, Rectangle a_dest, Rectangle a_uv)
        {
            // This replaces the whole-texture UV that the file constructor set.
            Sprite sprite = CreateSprite(a_game, a_texture, a_dest);
            sprite.SetUV(a_uv);
            return sprite;
        }
        /// <summary>
        /// Appends a copy of the given sprite.
        /// </summary>
        public Sprite CreateSprite(Sprite a_sprite)
        {
            Sprite sprite = new Sprite(a_sprite);
            AppendSprite(sprite);
            return sprite;
        }
        public void AppendSprite(Sprite a_sprite)
        {
            m_sprites.Add(a_sprite);
        }
        public void InsertSprite(Sprite a_sprite, int a_index)
        {
            // Index 0 is drawn first, beneath all other sprites. An index greater than Count makes
            // List.Insert throw.
            m_sprites.Insert(a_index, a_sprite);
        }
        public void RemoveSprite(Sprite a_sprite)
        {
            // Only the first matching reference is removed, and nothing happens if the sprite is
            // not in the list.
            m_sprites.Remove(a_sprite);
        }
        public List<Sprite> GetSprites()
        {
            return m_sprites;
        }
        public void ClearSprites()
        {
            // State.ExitState and Game1.LoadContent both call this, which leaves the list empty.
            m_sprites.Clear();
        }
    }
}

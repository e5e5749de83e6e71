// Stand-in for the maker's sprite atlas manager: one blank sprite per name.
using System.Collections.Generic;
using UnityEngine;

namespace BNB
{
    /// <summary>Sprites by name.</summary>
    public class SpriteManager : Alpha.Singleton<SpriteManager>
    {
        private readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

        /// <summary>The sprite of that name, made blank on first request.</summary>
        public Sprite GetSprite(string name)
        {
            if (!sprites.TryGetValue(name, out Sprite sprite))
            {
                sprite = new Sprite();
                sprite.name = name;
                sprites[name] = sprite;
            }
            return sprite;
        }
    }
}

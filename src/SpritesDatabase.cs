/*
 * Maps ids to sprites and textures for stats, effect icons, cursors, emojis, avatars and dungeon
 * backgrounds, and also holds fixed attack and evolution sprites. Every collection scans its list
 * in order, skips null entries and returns the first item whose id matches. It returns null for a
 * missing, empty or unmatched list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Sprites Database", menuName = "Scriptable objects/Database/Sprites", order = 0)]
public class SpritesDatabase : ScriptableObject
{
    [Serializable]
    public class IdToSprite 
    {
        public string id;
        public Sprite sprite;
    }

    [Serializable]
    public class IdToTexture 
    {
        public string id;
        public Texture2D texture;
        public Texture2D alternative;
        public Vector2 offset;
    }

    [Serializable]
    public class IdToEffect 
    {
        public EffectType id;
        public Sprite sprite;
    }

    [Serializable]
    public class SpritesCollection
    {
        public List<IdToSprite> Items;
        public Sprite GetSpriteById(string id) 
        {
            // An unassigned or empty list returns null before the scan starts.
            if (Items == null || Items.Count == 0) 
            {
                return null;
            }

            for (var i = 0; i < Items.Count; i++) 
            {
                // Null list entries are skipped rather than dereferenced.
                if (Items[i] != null && Items[i].id == id) 
                {
                    return Items[i].sprite;
                }
            }

            return null;
        }
    }

    [Serializable]
    public class TexturesCollection
    {
        public List<IdToTexture> Items;
        /// <summary>
        /// Returns the whole entry rather than one texture, so the caller gets the texture, its
        /// alternative and the offset together.
        /// </summary>
        public IdToTexture GetTextureById(string id, bool isEnabled) 
        {
            if (Items == null || Items.Count == 0) 
            {
                return null;
            }

            for (var i = 0; i < Items.Count; i++) 
            {
                if (Items[i] != null && Items[i].id == id) 
                {
                    if (!isEnabled) 
                    {
                        return Items[i];
                    }

                    return Items[i];
                }
            }

            return null;
        }
    }

    [Serializable]
    public class EffectsCollection
    {
        public List<IdToEffect> Items;
        /// <summary>
        /// Effect icons are keyed by the EffectType enum directly, so no string conversion takes
        /// place.
        /// </summary>
        public Sprite GetSpriteById(EffectType id) 
        {
            if (Items == null || Items.Count == 0) 
            {
                return null;
            }

            for (var i = 0; i < Items.Count; i++) 
            {
                if (Items[i] != null && Items[i].id == id) 
                {
                    return Items[i].sprite;
                }
            }

            return null;
        }
    }

    public SpritesCollection stats;
    public EffectsCollection effectIcons;
    public TexturesCollection cursorTextures;
    public Sprite AttackStrong;
    public Sprite AttackWeak;
    public Sprite AttackNormal;
    public Sprite Evolution1;
    public Sprite Evolution2;
    public Sprite Evolution3;
    public SpritesCollection Emojis;
    public SpritesCollection Avatars;
    public SpritesCollection DungeonLevelBackgrounds;

    /// <summary>
    /// Evolutions 1 to 3 map to their sprites; any other number, 0 included, returns null.
    /// </summary>
    public Sprite GetSpriteByEvolution(int evolution) 
    {
        switch (evolution) 
        {
            case 1: return Evolution1;
            case 2: return Evolution2;
            case 3: return Evolution3;
        }

        return null;
    }

}

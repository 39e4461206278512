/*
 * Holds named color and gradient lookup tables in one editor-created asset. Each palette is a list
 * of id/value pairs searched in order by string id, and integer ids are turned into their decimal
 * string first. A lookup that finds no entry falls back to white, or to a white gradient for the
 * particle palette. The multi-palette instead returns null when no skin matches.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "ColorDatabase", menuName = "Scriptable objects/Database/Colors", order = 0)]
public class ColorDatabase : ScriptableObject
{
    [Serializable]
    public class ColorIdPair 
    {
        public string id;
        public Color32 color = Color.white;
    }

    [Serializable]
    public class GradientIdPair 
    {
        public string id;
        public ParticleSystem.MinMaxGradient gradient;
    }
    
    [Serializable]
    public class Pallete
    {
        public List<ColorIdPair> items;

        /// <summary>
        /// Converts the number to its decimal string, so id 3 matches an entry whose id is "3".
        /// </summary>
        public Color32 GetColor(int id) 
        {
            return GetColor(id.ToString());
        }

        public Color32 GetColor(string id)
        {
            // Find returns the first match, so when ids are duplicated only the earliest entry
            // counts.
            var color = items.Find(i => i.id == id);
            return color == null ? Color.white : color.color;
        }
    }
    
    [Serializable]
    public class GradientPallete
    {
        public List<GradientIdPair> items;

        public ParticleSystem.MinMaxGradient GetGradient(int id) 
        {
            return GetGradient(id.ToString());
        }

        public ParticleSystem.MinMaxGradient GetGradient(string id)
        {
            var color = items.Find(i => i.id == id);
            return color == null ? new ParticleSystem.MinMaxGradient(Color.white) : color.gradient;
        }
    }    
    
    [Serializable]
    public class PalleteSkin {
        public string skinId;
        public Pallete pallete;
    }

    [Serializable]
    public class MultiPallete 
    {
        public List<PalleteSkin> variantions;
        /// <summary>
        /// Returns null when no variation has the skin id, so callers must handle a missing
        /// palette.
        /// </summary>
        public Pallete GetVariation(string id) 
        {
            return variantions.FirstOrDefault(find => find.skinId == id)?.pallete;
        }
    }

    public Pallete rarities;
    public Pallete raritiesSelected;
    public Pallete systemMessages;
    public Pallete ingameDamageMessages;
    public Pallete creatureTypeColors;
    public MultiPallete ChatItemPalletes;
    public Pallete lobbyTargetColors;
    public Pallete dungeonBannerColors;
    public GradientPallete PortalParticles;
    public Pallete PortalPointLights;

    /// <summary>
    /// Tile names are used directly as palette ids. An unknown tile yields white, widened from
    /// Color32 to Color.
    /// </summary>
    public Color GetDungeonColorByTile(string tile) 
    {
        return dungeonBannerColors.GetColor(tile);
    }
}

/*
 * Builds TextMeshPro rich-text strings. These include clickable link tags whose IDs carry a
 * creature_info or application_open payload in single quotes, plus color and bold wrappers and
 * damage text. The match helpers pull that payload back out of a link ID with lookaround regexes,
 * which is how TMP_LinkOpener decides what a clicked link does. Creature names come from
 * CombatManager for combat links and from GameManager.RoomManager for lobby links.
 */
using System.Text;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Serialization;
using Torvono.Combat;

public static class GameTextUtility {
    private static string CREATURE_PATTERN = "(creature_info:')([^\"]+)(')";
    /// <summary>
    /// The lookbehind and lookahead keep only the text between the quotes, lazily up to the first
    /// closing quote, so for the link ID "creature_info:'c42'" the match is "c42".
    /// </summary>
    private static string CREATURE_MATCH_PATTERN = @"(?<=creature_info:').*?(?=')";
    private static string APPLICATION_URL_MATCH_PATTERN = @"(?<=application_open:').*?(?=')";

    #region LinkTexts

    public static string GetCharacterLink(string creatureId) {
        var creature = CombatManager.GetCreatureById(creatureId);
        // ToHtmlStringRGBA gives eight hex digits without a '#', so the color tag adds it.
        var characterHtmlColor = ColorUtility.ToHtmlStringRGBA(creature.Metadata.CharacterTypeData.Color);
        StringBuilder sb = new StringBuilder();
        // Puts the creature ID between single quotes inside the link ID so GetCreatureId can
        // extract it when the link is clicked.
        sb.Append("<link=\"creature_info:'" + creatureId + "'\">");
        sb.Append("<u><b>");
        sb.Append("<color=#" + characterHtmlColor + ">");
        sb.Append(creature.Metadata.name);
        sb.Append("</color></b></u></link>");

        return sb.ToString();
    }
    
    public static string GetApplicationOpenLink(string url, string customTitle = "", string customColor = "")
    {
        StringBuilder sb = new StringBuilder();
        sb.Append("<link=\"application_open:'" + url + "'\">");
        sb.Append("<u><b>");
        // Falls back to 0645ad when no color is given, and customColor is expected as bare hex
        // digits because '#' is added here.
        sb.Append("<color=#" + (!string.IsNullOrEmpty(customColor) ? customColor : "0645ad") + ">");
        if (string.IsNullOrEmpty(customTitle))
        {
            sb.Append(url);
        }
        else
        {
            // customTitle is treated as a localization key, not as display text.
            sb.Append(GameManager.Localization.GetLocalizedValue(customTitle));
        }
        sb.Append("</color></b></u></link>");

        return sb.ToString();
    }

    public static string GetCharacterLinkLobby(string creatureId) {
        // Returns an empty string for an empty ID or for a creature not in the room, so callers
        // can append the result without checking.
        if (string.IsNullOrEmpty(creatureId)) return "";

        var creature = GameManager.RoomManager.GetCreatureById(creatureId);
        if (creature == null) return "";

        StringBuilder sb = new StringBuilder();
        sb.Append("<link=\"creature_info:'" + creatureId + "'\">");
        sb.Append(creature.User.CompactName);
        sb.Append("</link>");

        return sb.ToString();
    }

    public static string GetStringInColor(string text, Color color) {
        var htmlColor = ColorUtility.ToHtmlStringRGBA(color);
        return GetStringInColor(text, htmlColor);
    }

    public static string GetStringInColor(string text, string color) {
        // color must be a hex string without a leading '#', such as the output of
        // ToHtmlStringRGBA.
        return "<color=#" + color + ">" + text + "</color>";
    }

    public static string GetStringInBold(string text) {
        return "<b>" + text + "</b>";
    }

    /// <summary>
    /// A critical hit of 120 without type text gives "&lt;b&gt;120 critical damage&lt;/b&gt;". With
    /// withTypeText, the localized type name is added after the number and the text is wrapped in
    /// the type's color.
    /// </summary>
    public static string GetDamageType(string typeId, CreatureAttackLogDataItem logItem, bool withTypeText = false) {
        var type = Database.Characters.GetCharacterType(typeId);
        var typeColor = ColorUtility.ToHtmlStringRGBA(type.Color);
        StringBuilder sb = new StringBuilder();

        sb.Append("<b>");
        if (withTypeText) {
            sb.Append("<color=#" + typeColor + ">");
        }

        sb.Append(logItem.totalValue.ToString());
        if (logItem.isCritical) {
            sb.Append(" critical");
        }

        if (withTypeText) {
            sb.Append(" " + GameManager.Localization.GetLocalizedValue(typeId.ToString()));
        }

        sb.Append(" damage");

        if (withTypeText) {
            sb.Append("</color>");
        }

        sb.Append("</b>");

        return sb.ToString();
    }

    public static string GetCreatureId(string text) {
        return RegexMatch(text, CREATURE_MATCH_PATTERN);
    }
    public static string GetApplicationUrl(string text) {
        return RegexMatch(text, APPLICATION_URL_MATCH_PATTERN);
    }

    public static string GetCreatureLobbyId(string text) {
        // Uses the same pattern as GetCreatureId, so both return the same text for a given link
        // ID.
        return RegexMatch(text, CREATURE_MATCH_PATTERN);
    }

    #endregion


    public static string RegexReplace(string text, string replaceWith, string pattern) {
        return Regex.Replace(text, pattern, replaceWith);
    }

    public static string RegexMatch(string text, string pattern)
    {
        // Concatenating with "" yields the match's Value, which is an empty string when nothing
        // matches.
        return "" + Regex.Match(text, pattern);
    }
}

using System.Collections.Generic;

namespace Torvono.Lists {
    /// <summary>
    /// One row of the character grid: creatures, items, or neither for an empty row.
    /// </summary>
    public class CharacterGridListItemData {
        public List<CreatureMetadata> creatureMetas;
        public List<Item> itemsData;

        public CharacterGridListItemData() {
        }

        public CharacterGridListItemData(List<CreatureMetadata> creatures) {
            creatureMetas = creatures;
        }

        public CharacterGridListItemData(List<Item> items) {
            itemsData = items;
        }
    }
}

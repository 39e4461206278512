/*
 * Stores the last dungeon selection and a list of completion entries, and finds the entry for a
 * given difficulty and dungeon index pair.
 */
using System.Collections.Generic;
using System.Linq;
using Torvono.Stage;

[System.Serializable]
public class OpponentDataSave
{
    public int lastDungeonSelection = 0;
    public List<DungeonCompletionData> Items;

    public OpponentDataSave()
    {
        Items = new List<DungeonCompletionData>();
    }

    public DungeonCompletionData GetData(int difficultyIndex, int dungeonIndex)
    {
        if (Items == null)
        {
            Items = new List<DungeonCompletionData>();
        }

        // Returns the first matching entry, or the default value when there is no match; duplicate
        // matches after the first are ignored.
        return Items.FirstOrDefault(entry => entry.difficultyIndex == difficultyIndex && entry.dungeonIndex == dungeonIndex);
    }
}

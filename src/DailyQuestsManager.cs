/*
 * Tracks progress on daily tasks in a JSON settings file and resets that progress once a stored
 * refresh time has passed. Initialize makes sure every task in the database has an entry, clears
 * progress on a reset and re-raises notifications for finished but unclaimed tasks. The progress
 * and claim methods each load the whole container, change one entry and save it back. Initialize
 * must run before them because they expect the entries to exist.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

public class DailyQuestsManager : MonoBehaviour
{
    /// <summary>
    /// The key under which FileSaveManager stores the whole container.
    /// </summary>
    public const string DAILY_TASK_DATA = "DailyTaskData";
    [System.Serializable]
    public class DailyTaskMeta
    {
        public string id;
        public int target;
    }

    [System.Serializable]
    public class DailyTasksContainer
    {
        /// <summary>
        /// The reset deadline as a timestamp, where 0 means it has never been set.
        /// </summary>
        public long refreshesAt;
        public List<DailyTaskSaveData> items;

        /// <summary>
        /// Creates an empty list when the deserialized one is missing so callers can Add to it, and
        /// returns null for an unknown id.
        /// </summary>
        public DailyTaskSaveData GetItemById(string id)
        {
            if (items == null)
            {
                items = new List<DailyTaskSaveData>();
            }

            return items.FirstOrDefault((find) => find.id == id);
        }
    }
    [System.Serializable]
    public class DailyTaskSaveData
    {
        public string id;
        public int progress;
        public bool claimed;
    }

    public long GetResetTime()
    {
        // Unlike Initialize, this has no null check on the loaded container.
        return FileSaveManager.LoadSettings<DailyTasksContainer>(DAILY_TASK_DATA).refreshesAt;
    }

    public void Initialize()
    {
        DailyTasksContainer save = FileSaveManager.LoadSettings<DailyTasksContainer>(DAILY_TASK_DATA);

        if(save == null)
        {
            save = new DailyTasksContainer();
        }

        bool reset = false;
        // Resets when the deadline is unset or already passed; for example, refreshesAt = 0 is
        // replaced by the start of the next date and every existing entry is cleared.
        if(save.refreshesAt <= 0 ||
            TimeUtility.GetCurrentTimestamp() > save.refreshesAt)
        {
            save.refreshesAt = TimeUtility.StartOfNextDateTimestamp();
            reset = true;
        }

        for (var i = 0; i < Database.Sandbox.DailyTaskMetas.Count; i++)
        {
            var data = Database.Sandbox.DailyTaskMetas[i];
            var saveData = save.GetItemById(data.id);

            // New entries start at progress 0 and unclaimed, so the reset branch applies only to
            // entries loaded from the file.
            if (saveData == null)
            {
                // No data was yet saved
                saveData = new DailyTaskSaveData() { id = data.id };
                save.items.Add(saveData);
            }
            else
            {
                // Some value was already saved.
                if (reset)
                {
                    // reset values
                    saveData.progress = 0;
                    saveData.claimed = false;
                }

                // Runs on every Initialize, so a finished but unclaimed task gets its notification
                // added again after each launch.
                if(saveData.progress >= data.target && !saveData.claimed)
                {
                    NotificationRegistry.Instance.AddToSequence("daily_quest_completed", 1, 1, saveData.id);
                }
            }
        }

        // Saves unconditionally, which writes the new deadline and any new entries.
        FileSaveManager.SaveSettings(JsonUtility.ToJson(save), DAILY_TASK_DATA);
    }

    /// <summary>
    /// Marks the task claimed without checking its progress, and collects the reward even when the
    /// id has no entry.
    /// </summary>
    public void ClaimQuest(string id, UIReward reward)
    {
        DailyTasksContainer save = FileSaveManager.LoadSettings<DailyTasksContainer>(DAILY_TASK_DATA);

        DailyTaskSaveData data = save.GetItemById(id);

        if(data != null) 
        {
            data.claimed = true;
            NotificationRegistry.Instance.RemoveFromSequence("daily_quest_completed", 1, 1, data.id);
        }

        FileSaveManager.SaveSettings(JsonUtility.ToJson(save), DAILY_TASK_DATA);


        reward.Item.Collect("daily_quests", id);
        SaveManager.Save(GameManager.Data);
    }

    public void OnDailyLogin()
    {
        DailyTasksContainer save = FileSaveManager.LoadSettings<DailyTasksContainer>(DAILY_TASK_DATA);

        DailyTaskMeta meta = Database.Sandbox.GetDailyTaskMeta("daily_login");
        // Indexed without a null check, which relies on Initialize having created an entry for
        // this task.
        DailyTaskSaveData data = save.GetItemById("daily_login");

        // Progress stops at the target. With a target of 3, the call that moves progress from 2 to
        // 3 adds the notification, and later calls change nothing.
        if (data.progress < meta.target && !data.claimed)
        {
            data.progress++;

            if (data.progress >= meta.target)
            {
                NotificationRegistry.Instance.AddToSequence("daily_quest_completed", 1, 1, meta.id);
            }
        }

        FileSaveManager.SaveSettings(JsonUtility.ToJson(save), DAILY_TASK_DATA);
    }

    public void OnCompletedDungeon()
    {
        // Same pattern as OnDailyLogin, applied to the dungeon task;
        // ConnectionManager.CompleteDungeon calls it for every completion.
        DailyTasksContainer save = FileSaveManager.LoadSettings<DailyTasksContainer>(DAILY_TASK_DATA);

        DailyTaskMeta meta = Database.Sandbox.GetDailyTaskMeta("complete_dungeons");
        DailyTaskSaveData data = save.GetItemById("complete_dungeons");

        if (data.progress < meta.target && !data.claimed)
        {
            data.progress++;

            if (data.progress >= meta.target)
            {
                NotificationRegistry.Instance.AddToSequence("daily_quest_completed", 1, 1, meta.id);
            }
        }

        FileSaveManager.SaveSettings(JsonUtility.ToJson(save), DAILY_TASK_DATA);
    }

}

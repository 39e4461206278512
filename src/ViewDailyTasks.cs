/*
 * On opening, starts the reset countdown, creates one task item per configured id and shows how
 * many saved tasks are complete out of the items created.
 */
using System.Collections.Generic;
using static DailyQuestsManager;
using UnityEngine;

public class ViewDailyTasks : PopupView
{
    public SimpleUITimer resetsInTimer;
    public TMPro.TMP_Text completedTasks;
    
    public List<string> taskIDs;
    public DailyTaskItem task;
    public Transform taskParent;
    private List<DailyTaskItem> _tasks = new List<DailyTaskItem>();
    public override void OnOpen()
    {
        base.OnOpen();
        resetsInTimer.Initialize(GameManager.DailyQuestsManager.GetResetTime()+5);
        foreach (var current in taskIDs)
        {
            var item = Instantiate(task, taskParent);
            item.Init(current);
            _tasks.Add(item);
        }

        var old = FileSaveManager.LoadSettings<DailyTasksContainer>(DAILY_TASK_DATA);
        if (old != null)
        {
            var summ = _tasks.Count;
            // A saved task counts as complete once its progress reaches the target of the task
            // meta with the same id, giving text such as "2/5".
            var cmpl = old.items.FindAll(i => i.progress >= Database.Sandbox.DailyTaskMetas.Find(j => j.id == i.id).target).Count;
            completedTasks.SetText($"{cmpl}/{summ}");
        }
    }
}

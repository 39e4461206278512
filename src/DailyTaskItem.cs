using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One daily task: its progress toward the target from the saved quest data, and its reward, which
/// can be claimed once the target is reached.
/// </summary>
public class DailyTaskItem : MonoBehaviour
{
    public TMP_Text title;
    public TMP_Text progressText;
    public Slider progressSlider;
    public UIReward reward;
    public Item rewardItem;
    public UIButton claimButton;
    public GameObject claimed;

    private string _taskId;

    public void Init(string taskId)
    {
        _taskId = taskId;
        reward.Initialize(rewardItem);
        Refresh();
    }

    private void Refresh()
    {
        DailyQuestsManager.DailyTaskMeta meta = Database.Sandbox.GetDailyTaskMeta(_taskId);
        DailyQuestsManager.DailyTasksContainer save = FileSaveManager.LoadSettings<DailyQuestsManager.DailyTasksContainer>(DailyQuestsManager.DAILY_TASK_DATA);
        DailyQuestsManager.DailyTaskSaveData data = save?.GetItemById(_taskId);
        int progress = data != null ? Mathf.Min(data.progress, meta.target) : 0;
        bool isClaimed = data != null && data.claimed;

        // The task id is its localization key.
        title.SetText(GameManager.Localization.GetLocalizedValue(_taskId));
        progressText.SetText($"{progress}/{meta.target}");
        progressSlider.value = (float)progress / meta.target;

        claimed.SetActive(isClaimed);
        claimButton.gameObject.SetActive(!isClaimed);
        claimButton.SetInteractionState(progress >= meta.target);
    }

    public void OnClaim()
    {
        GameManager.DailyQuestsManager.ClaimQuest(_taskId, reward);
        Refresh();
    }
}

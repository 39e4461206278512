/*
 * When the view opens, reads every JSON file in the Combat folder under persistent data. It keeps
 * the replays with a positive timestamp, sorts them newest first, and spawns one list item for
 * each.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;
using System.IO;

public class ViewReplays : PopupView
{
    public Transform parent;
    public GameObject Prefab;

    public override void OnOpen()
    {
        base.OnOpen();
        string path = Application.persistentDataPath + "/Combat";
        // CreateDirectory returns the folder's info, creating the folder first if needed, so the
        // listing below never runs on a missing directory.
        DirectoryInfo dir = Directory.CreateDirectory(path);
        FileInfo[] info = dir.GetFiles();

        int fileCount = new DirectoryInfo(path).GetFiles().Length;
        List<CombatData> data = new List<CombatData>();

        for (int i = 0; i < fileCount; i++)
        {
            FileInfo f = info[i];

            if (f.FullName.Contains(".json"))
            {
                var cd = JsonUtility.FromJson<CombatData>(File.ReadAllText(f.FullName));
                // Entries with a zero or negative timestamp are left out of the list.
                if(cd.timestamp > 0)
                {
                    data.Add(cd);
                }
            }
        }

        data = data.OrderByDescending((find) => {
            return find.timestamp;

        }).ToList();
        
        for (int i = 0; i < data.Count; i++)
        {
            GameObject g = Instantiate(Prefab, parent);
            var item = g.GetComponent<ReplayListItem>();

            item.Initialize(data[i]);
        }

        // Moves the list back to its starting scroll position.
        parent.transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
    }
}

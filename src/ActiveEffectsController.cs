/*
 * Tracks visual effects attached to this object by string id. Add parents the effect object under
 * this transform and appends an entry, GetActiveEffectById returns the first entry whose id
 * matches or null, and OnRemoveEffect tears down the matching visuals before dropping every entry
 * with that id. The list is created lazily by whichever of OnEnable, Add or the lookup runs first.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActiveEffectsController : MonoBehaviour
{
    [System.Serializable]
    public class EffectToId
    {
        public string id;
        public GameObject visualData;

        public void UpdateVisual(GameObject fx)
        {
            visualData = fx;
        }
    }

    private List<EffectToId> EffectList;
    private void OnEnable()
    {
        if (EffectList == null)
        {
            EffectList = new List<EffectToId>();
        }
    }


    public EffectToId GetActiveEffectById(string id)
    {
        if (EffectList == null)
        {
            EffectList = new List<EffectToId>();
        }

        for(int i = 0; i < EffectList.Count; i++)
        {
            if(EffectList[i].id == id)
            {
                return EffectList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Uses the list without creating it, so OnEnable, Add or a lookup must have run first; every
    /// matching entry is handled, since Add does not reject duplicate ids.
    /// </summary>
    public void OnRemoveEffect(string uniqueId)
    {
        for(int i = 0; i < EffectList.Count; i++)
        {
            var entry = EffectList[i];

            // Entries without a visual are skipped here but are still removed below.
            if(entry.id == uniqueId && entry.visualData != null)
            {

                var vfxCtrl = entry.visualData.GetComponent<TorvonoVfxReferenceSystem>();

                if (vfxCtrl != null)
                {
                    vfxCtrl.Launch();
                }

                Destroy(entry.visualData);
            }
        }

        EffectList.RemoveAll(find =>
        {
            return find.id == uniqueId;
        });
    }

    public void Add(string uniqueId, GameObject fx)
    {
        if (string.IsNullOrEmpty(uniqueId))
        {
            return;
        }

        if (EffectList == null)
        {
            EffectList = new List<EffectToId>();
        }

        if (fx != null)
        {
            fx.gameObject.transform.SetParent(transform);
        }

        EffectList.Add(new EffectToId { 
            id = uniqueId, 
            visualData = fx,
        });
    }
}

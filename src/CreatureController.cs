/*
 * Loads and owns a creature's visible body. Init picks a body asset by evolution and loads it
 * through Addressables, and OnAssetLoaded instantiates it as a child. Re-initialising with
 * different metadata, Replace and OnDestroy each release the loaded asset, while Init with the
 * same metadata does nothing. In combat the new body grows in from above; on the main menu a TeamA
 * boss is shrunk instead.
 */
using UnityEngine;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement;
using UnityEngine.Events;
using Torvono.Combat;

public class CreatureController : MonoBehaviour
{
    /// <summary>
    /// Body is set only when the asynchronous load succeeds, so readiness means that load has
    /// finished.
    /// </summary>
    public bool CreatureIsReady { get { return Body != null; } }

    public BodyBehaviour Body { get; private set; }

    public CreatureMetadata MetaData { get; private set; }

    public CreatureGameData GameData { get; protected set; }

    AssetReference _bodyAssetReference;

    bool isForPhoto;

    bool usedAddressables;

    /// <summary>
    /// Holds a single callback; AddLoadedCallback overwrites any earlier one.
    /// </summary>
    UnityAction<GameObject> _onLoaded;

    public virtual void Init(CreatureMetadata data, int statusbarIndex)
    {
        // If this is the same metadata object as before, the body is already loaded or loading, so
        // nothing is repeated.
        if (ValidateInit(data))
            return;
        MetaData = data;

        // Without an id, a body id and a nonzero level, no asset is requested, and MetaData stays
        // set with no body.
        if (string.IsNullOrEmpty(data.id) || string.IsNullOrEmpty(data.BodyId) || data.level == 0)
            return;

        int bodyAssetCount = Database.Characters.GetCharacter(data.BodyId).bodyAssets.Count;
        usedAddressables = true;

        // Evolution is 1-based and clamped into the asset list: evolution 1 uses index 0, and
        // evolution 3 with 2 assets uses index 1.
        _bodyAssetReference = Database.Characters.GetCharacter(data.BodyId).bodyAssets[Mathf.Clamp(data.evolution - 1, 0, bodyAssetCount - 1)];

        AddressableAssets.LoadCharacter(_bodyAssetReference, OnAssetLoaded);
    }

    public void AddLoadedCallback(UnityAction<GameObject> onLoaded)
    {
        _onLoaded = onLoaded;
    }

    public void Replace(CreatureMetadata data)
    {
        if(usedAddressables)
            AddressableAssets.UnloadCharacter(_bodyAssetReference);
        // MetaData is cleared first so the ValidateInit call inside Init neither skips nor
        // destroys a second time.
        MetaData = null;
        Destroy(Body.gameObject);
        Init(data,-1);
    }

    /// <summary>
    /// Returns true when data is the current metadata; when other metadata was loaded, it first
    /// destroys that body and releases its asset.
    /// </summary>
    private bool ValidateInit(CreatureMetadata data)
    {
        if(MetaData!=null && MetaData != data)
        {
            Destroy(Body.gameObject);
            AddressableAssets.UnloadCharacter(_bodyAssetReference);
        }
            
        return MetaData == data;
    }

    void OnAssetLoaded(AsyncOperationHandle handle)
    {
        if (handle.Status == AsyncOperationStatus.Succeeded)
        {
            // instantiate the loaded assets
            GameObject go = GameObject.Instantiate((handle.Result as Body).prefab, transform);
            Body = go.GetComponent<BodyBehaviour>();
            Body.Init(MetaData, handle.Result as Body, null);
            Body.transform.localEulerAngles = new Vector3(0,0,0);
            if (_onLoaded != null)
                _onLoaded?.Invoke(Body.gameObject);


            //Custom hard code for bosses on main menu.
            if (CombatManager.Instance == null)
            {
                // Only on the main menu, where CombatManager has no instance, is a TeamA boss
                // shrunk to a quarter of its size.
                if (MetaData.Body.isBoss && GameData.Team == TeamType.TeamA)
                {
                    Body.transform.localScale = new Vector3(0.25f, 0.25f, 0.25f);
                }
            }
            

            // In combat the body starts 5 units up at zero scale and tweens to its resting
            // position and full scale over one second.
            if (isForPhoto == false && CombatManager.Instance != null)
            {
                Body.transform.localPosition = new Vector3(0, 5f, 0);
                Body.transform.localScale = Vector3.zero;
                LeanTween.scale(Body.gameObject, Vector3.one, 1f);
                LeanTween.moveLocal(Body.gameObject, Vector3.zero, 1f);
            }
        }
        else
        {
            Debug.LogError($"AssetReference {_bodyAssetReference.RuntimeKey} failed to load.");
        }
    }


    protected void SetExecutorParticleSize(CreatureMetadata meta, GameObject ob)
    {
        // Evolution 1 keeps scale 1, 2 gives 1.5 and 3 gives 2; any other value keeps 1.
        float scale = 1;
        switch (meta.evolution)
        {
            case 1:
                scale = 1;
                break;
            case 2:
                scale = 1.5f;
                break;
            case 3:
                scale = 2f;
                break;
        }
        ob.transform.localScale = new Vector3(scale, scale, scale);
    }

    private void OnDestroy()
    {
        if (usedAddressables)
            AddressableAssets.UnloadCharacter(_bodyAssetReference);
    }
}

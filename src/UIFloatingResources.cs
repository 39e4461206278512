/*
 * Animates resource icons flying across a UI canvas from a start point to a target.
 * RunFloatingResourceBunch packs a request into a FloatingAnimationConstructor, picks an icon
 * count from the amount, and schedules the icons 0.1 s apart with LeanTween. Each
 * RunSingleFloatingResource creates an icon, resolves its target and size, and hands everything to
 * UIFloatingResourceItem. GetPositionByObjectAndCamera turns positions from UI, gameplay or main
 * camera space into positions on the parent canvas, whose RectTransform is cached in Start.
 */
using System;
using UnityEngine;
using Torvono.Combat;

public class UIFloatingResources : MonoBehaviour {

    public GameObject PrefabResource;
    public GameObject PrefabResourceEmpty;
    public GameObject PrefabFloatingInventoryItem;

    /// <summary>
    /// Assigned in Start, so position conversions run before Start would find it null.
    /// </summary>
    private RectTransform parentRect;

    private const float globalScaleRes = 1f;
    private const float globalScale = 0.65f;

    public Transform mainParent;

    public RectTransform ParentRect {
        get {
            return parentRect;
        }
    }

    void Start() {
        parentRect = GetComponentInParent<Canvas>().GetComponent<RectTransform>();
    }

    /// <summary>
    /// Icon size used unless the end target supplies one through the size flags.
    /// </summary>
    private const float iconDefSize = 83.85f;

    public void RunFloatingResourceBunch(ItemType type, int amount, Transform startingPoint,
        JobTargetCamera startingPointCamera, GameObject finalTargetObj = null,
        Boolean isSpread = false, Boolean startSound = true) {
        FloatingAnimationConstructor constructor = new FloatingAnimationConstructor {
            _type = type,
            _amount = amount,
            _startPoint = startingPoint,
            _startCamera = startingPointCamera,
            _endPoint = finalTargetObj,
            _endCamera = JobTargetCamera.UI,
            _isSpread = isSpread,
            _startSound = startSound,
            _customEndPoint = false,
            hasAggresiveFinish = false
        };

        // Any non-null final target marks the end point as custom, so the icons fly to that object
        // instead of the registry target.
        if (constructor._endPoint != null) {
            constructor._customEndPoint = true;
        }

        RunFloatingResourceBunch(constructor);
    }

    /// <summary>
    /// Caps how many icons are spawned. Experience spawns 0, 1, 2 or 3 icons for amounts of at most
    /// 0, below 100, below 1000 and larger. Gold and Gem spawn one icon per unit up to 3, then 4, 5
    /// or 6 below 10, below 50 and larger, so 25 gold gives 5 icons. Other types spawn one icon per
    /// unit.
    /// </summary>
    private int GetAnimationAmount(FloatingAnimationConstructor template) {
        switch (template._type) {
            case ItemType.Experience: {
                if (template._amount <= 0) {
                    return 0;
                } else if (template._amount < 100) {
                    return 1;
                } else if (template._amount < 1000) {
                    return 2;
                } else {
                    return 3;
                }
            }
            case ItemType.Gold:
            case ItemType.Gem: {
                if (template._amount <= 3) {
                    return template._amount;
                } else if (template._amount < 10) {
                    return 4;
                } else if (template._amount < 50) {
                    return 5;
                } else {
                    return 6;
                }
            }
            default: {
                return template._amount;
            }
        }
    }

    public void RunFloatingResourceBunch(FloatingAnimationConstructor template) {
        int amount = GetAnimationAmount(template);
        // The start position is computed once and shared by every icon in the bunch.
        Vector3 resultPos = GetPositionByObjectAndCamera(template._startPoint, template.worldPoint, template._startCamera);

        for (int i = 0; i < amount; i++) {
            // The closure needs its own copy, because the for loop variable is a single variable
            // shared across iterations and would read as amount by the time the delayed calls run.
            int animationIndex = i;

            // Only the last icon plays the end sound and fires the end event.
            var invokeEndSound = animationIndex == amount - 1;
            var endSound = invokeEndSound;

            LeanTween.delayedCall(0.1f * animationIndex,
                () => { RunSingleFloatingResource(template, resultPos, endSound, animationIndex % 2 == 0, invokeEndSound); });
        }
    }

    public void RunSingleFloatingResource(FloatingAnimationConstructor template, Vector3 startingPosition, Boolean endSound, Boolean toRight, Boolean invokeEndEvent) {
        var go = Instantiate(PrefabResource);
        var item = go.GetComponent<UIFloatingResourceItem>();
        go.transform.SetParent(mainParent);
        go.transform.localScale = new Vector3(globalScaleRes, globalScaleRes, globalScaleRes);

        ObjectTargetItem targetItem = null;
        RuntimeAnimatorController animator = null;
        GameObject startSource = null;

        switch (template._type) {
            case ItemType.Gold:
            case ItemType.Gem:
            case ItemType.Experience: {
                // Gold, Gem and Experience look up their target by the type's name in the
                // registry, and the icon's source becomes that registry object.
                targetItem = ObjectTargetRegistry.Instance.GetTargetObjectById(template._type.ToString());
                startSource = targetItem.transform.gameObject;
                break;
            }
            default: {
                targetItem = null;
                // Other types use the start transform itself as the source.
                startSource = template._startPoint.gameObject;
                break;
            }
        }

        Vector3 targetPosition = Vector3.zero;
        GameObject endTarget = null;

        if (template._customEndPoint) {
            targetPosition =
                GetPositionByObjectAndCamera(template._endPoint.transform, template.worldPoint, template._endCamera);
            endTarget = template._endPoint.transform.gameObject;
        } else {
            if (targetItem != null) {
                targetPosition =
                    GetPositionByObjectAndCamera(targetItem.transform, template.worldPoint, targetItem.targetCamera);
            }

            // Without a custom end, the end target is the source object. For types outside the
            // registry, targetPosition stays zero.
            endTarget = startSource;
        }

        item.rectTr.anchoredPosition = startingPosition + template.offset;
        var sizeMod = iconDefSize;
        // The size is the end target's rect width when _scaleToTargetSize is set, or
        // customItemSize when _customSize is set. Either applies only if the end target has a
        // RectTransform, and otherwise iconDefSize is used.
        if (endTarget != null && endTarget.GetComponent<RectTransform>() != null) {
            if (template._scaleToTargetSize) {
                sizeMod = endTarget.GetComponent<RectTransform>().rect.width;
            }
            else if (template._customSize)
            {
                sizeMod = template.customItemSize;
            }
        }
        
        item.Initialize(template, animator, toRight, sizeMod, targetPosition, endTarget, template._isSpread, template._type, endSound, invokeEndEvent);
    }

    public Vector3 GetPositionByObjectAndCamera(Transform tr, Vector3 worldPoint, JobTargetCamera cam) {
        Vector2 position = new Vector2();

        switch (cam) {
            case JobTargetCamera.UI: {
                Transform transformTargetUi = tr;

                // For a target with a UIButton, its first child is measured instead of the button
                // itself.
                if (tr.GetComponent<UIButton>()) {
                    transformTargetUi = tr.transform.GetChild(0).transform;
                }
                else {
                    tr.transform.parent.GetComponent<UIButton>();
                }

                // Divides the world position by the canvas size times its scale to get a 0..1
                // fraction. For example, on a 1920-wide canvas at scale 0.5, x 480 gives 0.5,
                // which the return turns back into 960.
                position = transformTargetUi.position / (ParentRect.rect.size * ParentRect.transform.localScale);
                break;
            }
            case JobTargetCamera.Gameplay: {
                Vector3 pos = Vector3.zero;

                // A null transform falls back to worldPoint.
                if (tr != null) {
                    pos = tr.position;
                } else {
                    pos = worldPoint;
                }

                // The combat camera gives viewport coordinates from 0 to 1, and the cast drops z.
                position = (Vector2)CombatManager.Instance.mainCamera.camera.WorldToViewportPoint(pos);
                break;
            }
            case JobTargetCamera.Main: {
                Vector3 pos = Vector3.zero;

                if (tr != null) {
                    pos = tr.position;
                }
                else {
                    pos = worldPoint;
                }

                position = (Vector2) MainManager.Instance.MainCamera.WorldToViewportPoint(pos);
                break;
            }
        }


        // Scales the 0..1 fraction into canvas units, and a camera value not handled above leaves
        // the position at zero.
        return ParentRect.rect.size * position;
    }

    /// <summary>
    /// Passed by value, so each scheduled closure keeps its own copy, although reference fields
    /// such as transforms and callbacks still point to shared objects.
    /// </summary>
    public struct FloatingAnimationConstructor {
        public int _amount;
        public bool _isSpread;
        public bool _startSound;
        public Action finishCallback;
        public bool _useCustomSprite;
        public Sprite _customSprite;
        public bool _scaleToTargetSize;
        public bool hasAggresiveFinish;
        public Transform _startPoint;
        public Vector3 worldPoint;
        public JobTargetCamera _startCamera;
        public ItemType _type;
        public bool _customEndPoint;
        public GameObject _endPoint;
        public JobTargetCamera _endCamera;
        public bool _customSize;
        public float customItemSize;
        public Action onFinish;
        public Vector3 offset;
    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Takes creature portraits one at a time from a queue, and holds the one creature shown in the
/// turnable 3D view of the creature screens. It persists across scene loads.
/// </summary>
public class PhotoStudio : MonoBehaviour
{
    public static PhotoStudio Instance { get; private set; }

    /// <summary>
    /// A queued portrait; a request count set to 0 withdraws it.
    /// </summary>
    public class PhotoShootOperation
    {
        public CreatureMetadata data;
        public Action<Texture2D, string> callback;
        public bool waitingToBeProcessed = true;
        public int requests = 1;
    }

    public CreatureController modelPrefab;
    public Transform photoSpot;
    public Transform videoSpot;
    public int photoSize = 256;
    public int videoSize = 512;
    /// <summary>
    /// A body that has not loaded by then is photographed without it.
    /// </summary>
    public float photoTimeout = 2f;
    public float dragSpeed = 0.5f;

    private readonly Queue<PhotoShootOperation> _queue = new Queue<PhotoShootOperation>();
    private Texture2D _videoTexture;
    private CreatureController _video;
    private CreatureMetadata _videoData;
    private bool _isDragging;
    private Vector3 _lastPointer;

    public BodyBehaviour BodyVideo => _video != null ? _video.Body : null;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void Start()
    {
        StartCoroutine(ProcessQueue());
    }

    public PhotoShootOperation GetPhotoAsync(CreatureMetadata data, Action<Texture2D, string> callback)
    {
        PhotoShootOperation operation = new PhotoShootOperation() { data = data, callback = callback };
        _queue.Enqueue(operation);
        return operation;
    }

    private IEnumerator ProcessQueue()
    {
        while (true)
        {
            if (_queue.Count == 0)
            {
                yield return null;
                continue;
            }

            PhotoShootOperation operation = _queue.Dequeue();
            operation.waitingToBeProcessed = false;

            if (operation.requests <= 0)
            {
                continue;
            }

            CreatureController model = Instantiate(modelPrefab, photoSpot);
            model.Init(operation.data, -1);

            float waited = 0;
            while (!model.CreatureIsReady && waited < photoTimeout)
            {
                waited += Time.unscaledDeltaTime;
                yield return null;
            }

            Texture2D photo = new Texture2D(photoSize, photoSize, TextureFormat.ARGB32, false);
            photo.name = operation.data.id;

            Destroy(model.gameObject);

            if (operation.requests > 0)
            {
                operation.callback?.Invoke(photo, operation.data.id);
            }
        }
    }

    /// <summary>
    /// Shows the creature in the 3D view, with only the attribute parts the mask allows, and
    /// returns the view's texture.
    /// </summary>
    public Texture GetRenderer(CreatureMetadata data, bool[] showAttributes)
    {
        if (_videoTexture == null)
        {
            _videoTexture = new Texture2D(videoSize, videoSize, TextureFormat.ARGB32, false);
        }

        ClearVideo();

        _videoData = data;
        _video = Instantiate(modelPrefab, videoSpot);
        _video.AddLoadedCallback(body => ApplyMask(body.GetComponent<BodyBehaviour>(), showAttributes));
        _video.Init(data, -1);

        return _videoTexture;
    }

    private void ApplyMask(BodyBehaviour body, bool[] showAttributes)
    {
        for (int i = 0; i < body.attributes.Length; i++)
        {
            bool show = showAttributes == null || i >= showAttributes.Length || showAttributes[i];
            body.attributes[i].gameObject.SetActive(show);
        }
    }

    public void StopRenderer(CreatureMetadata data)
    {
        if (_videoData == data)
        {
            ClearVideo();
        }
    }

    private void ClearVideo()
    {
        if (_video != null)
        {
            Destroy(_video.gameObject);
        }

        _video = null;
        _videoData = null;
        _isDragging = false;
    }

    public void OnDragStarted()
    {
        _lastPointer = GlobalInputManager.GetScreenPosition();
    }

    public void ToggleDrag(bool on)
    {
        _isDragging = on;
    }

    /// <summary>
    /// While dragged, the shown creature turns with the pointer's sideways movement.
    /// </summary>
    private void Update()
    {
        if (!_isDragging || _video == null)
        {
            return;
        }

        Vector3 pointer = GlobalInputManager.GetScreenPosition();
        float delta = pointer.x - _lastPointer.x;
        _lastPointer = pointer;

        _video.transform.localEulerAngles += new Vector3(0, -delta * dragSpeed, 0);
    }
}

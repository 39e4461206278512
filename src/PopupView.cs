/*
 * Base behaviour for a popup's on-screen content. OnLoaded stores the owning controller and sets
 * the first canvas's sorting order from its layer. OnOpen plays the show animation and, when
 * background clicks close, adds a click catcher. OnClose fades out, then destroys this object;
 * Back and background clicks route to the controller.
 */
using System;
using UnityEngine;

public class PopupView : MonoBehaviour
{
	public PopupController controller;
	[SerializeField]
	private GameObject _content;
	[SerializeField]
	private CanvasGroup _canvasGroup;
	[SerializeField]
	private Canvas[] _canvas;
	public CanvasGroup CanvasGroup => _canvasGroup;
	[SerializeField]
	private bool backgroundIsClose;

	public T As<T>()
	{
		return (T)Convert.ChangeType(this, typeof(T));
	}

	public virtual void OnLoaded(PopupController controller)
	{
		this.controller = controller;
		// Needs at least one canvas assigned; a higher layer sorts in front.
		_canvas[0].sortingOrder = controller.CurrentLayer;
	}

	/// <summary>
	/// Used to close popups using the background.
	/// </summary>
	public void OnBackgroundClick()
	{
		if (backgroundIsClose)
		{
			Back();
		}
	}

	public virtual void OnOpen()
	{
		Animate(true);

		// Add transparent instance IF we are closing on background
		if (_canvasGroup != null && backgroundIsClose)
		{
			var instance = GameObject.Instantiate(Database.Prefabs.ClickCatcher);
			instance.transform.SetParent(_canvasGroup.transform, false);
			// Index 0 puts the catcher behind the group's other children, so clicks on the content
			// reach the content rather than the catcher.
			instance.transform.SetSiblingIndex(0);
		}
	}

	public virtual void OnClose()
	{
		Animate(false, () => Destroy(this.gameObject));
	}

	public void Animate(bool active, Action postAnimationAction = null)
	{
		if (active)
		{
			_canvasGroup.gameObject.SetActive(true);
			_content.transform.localScale = Vector3.one * 0.9f;
			_canvasGroup.alpha = 0;
		}

		// Cancelling first stops a half-run open tween from fighting a close. Both tweens take
		// 0.125 s of unscaled time, so they still run while the game is paused. On close the
		// content shrinks to 0.9 and the group fades to 0 before postAnimationAction runs.
		LeanTween.cancel(_content.gameObject);
		LeanTween.scale(_content.gameObject, active ? Vector3.one : Vector3.one * 0.9f, 0.125f).setIgnoreTimeScale(true).setEaseOutSine();

		LeanTween.cancel(_canvasGroup.gameObject);
		LeanTween.alphaCanvas(_canvasGroup, active ? 1 : 0, 0.125f).setIgnoreTimeScale(true).setEaseOutSine().setOnComplete(()=> postAnimationAction?.Invoke());
	}

	public virtual void Back()
	{
		controller.OnBack();
	}
}

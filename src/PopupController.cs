/*
 * Pairs a popup's scene object with a view instantiated from ViewPrefab on each open. OnOpen
 * records the layer, marks itself open, moves to the front of its siblings and replaces any
 * existing view. It then calls the view's OnLoaded before its OnOpen, so the view has its
 * controller and sorting order before it animates. OnClose hides the first child and destroys the
 * view; back requests go to GameManager.PopupBack.
 */
using System;
using UnityEngine;

public class PopupController : MonoBehaviour
{
	public PopupView ViewPrefab;
	[HideInInspector]
	public PopupView view;
	public const int baseLayer = 4;
	[SerializeField]
	private int _customPopupLayer;
	[SerializeField]
	public bool isOpen;
	/// <summary>
	/// Sorting order given to the view's canvas, e.g. custom layer 5 gives 9.
	/// </summary>
	public int CurrentLayer => baseLayer + _customPopupLayer;

	public virtual void OnOpen(PopupController previous = null, int layer = 0)
	{
		_customPopupLayer = layer;
		isOpen = true;
		transform.SetAsLastSibling();
		// Opened again while open: the earlier view goes, as a close would destroy it.
		if (view != null)
		{
			Destroy(view.gameObject);
		}
		view = GameObject.Instantiate(ViewPrefab, transform);
		view.OnLoaded(this);
		view?.OnOpen();
	}

	public T ViewInstance<T>()
	{
		if (view == null)
			return default;

		return view.As<T>();
	}

	public T As<T>()
	{
		return (T)System.Convert.ChangeType(this, typeof(T));
	}

	public virtual void OnClose()
	{
		isOpen = false;
		transform.GetChild(0).gameObject.SetActive(false);
	
		if (view != null)
		{
			Destroy(view.gameObject);
		}

		view = null;
	}

	public virtual void OnFocus()
	{

	}

	public void OnBack()
	{
		GameManager.PopupBack(this);
	}

	private string GetTitle() { return "Edit View"; }

	public void OpenView()
	{
	}
}

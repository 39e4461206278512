/*
 * Finds every PopupController under this object at Awake, inactive ones included, and opens,
 * closes and returns to them by type. Open picks the first popup of type T, places it one layer
 * above the previous popup and pushes that one on a history stack. GoBack closes a popup and pops
 * the stack to reopen or refocus the one before it. totalOpenWindows is raised and lowered as
 * popups open and close; CloseAll resets it and the history.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Popups : MonoBehaviour
{
	public int totalOpenWindows;

	public bool AnyPopupIsOpen => totalOpenWindows > 0;

	private List<PopupController> AllPopups { get; set; }
	private Stack<PopupController> popupHistory = new Stack<PopupController>();

	private void Awake()
	{
		if (AllPopups == null)
		{
			AllPopups = new List<PopupController>();
			AllPopups.AddRange(GetComponentsInChildren<PopupController>(true));
		}
	}

	public void CheckStack()
	{
		Debug.LogError(popupHistory.Peek().name);
	}

	public T Open<T>(PopupController previous = null, bool keepPreviousOpen = false)
	{
		int customLayer = 0;

		if (previous != null)
		{
			// The previous popup stops being counted even when keepPreviousOpen leaves it visible;
			// GoBack counts it again when popped. E.g. open A (count 1), open B from A (count
			// stays 1), GoBack from B (0, then 1 for A).
			totalOpenWindows--;

			if (!keepPreviousOpen)
			{
				previous.OnClose();
			}

		}

		if (previous != null)
		{
			popupHistory.Push(previous);
			// If A has custom layer 0, its CurrentLayer is 4, so B gets custom layer 5 and
			// CurrentLayer 9.
			customLayer = previous.CurrentLayer + 1;
		}
		
		for (int x = 0; x < AllPopups.Count; x++)
		{
			if (AllPopups[x] is T)
			{
				// A popup opened again while open is counted once.
				if (!AllPopups[x].isOpen)
				{
					totalOpenWindows++;
				}

				AllPopups[x].OnOpen(previous, customLayer);
				return (T)Convert.ChangeType(AllPopups[x], typeof(T));
			}
		}

		return default(T);
	}

	public void CloseAll(bool isStartup = false)
	{
		for (int x = 0; x < AllPopups.Count; x++)
		{
			if (AllPopups[x].isOpen)
			{
				AllPopups[x].OnClose();
			}
		}

		totalOpenWindows = 0;
		popupHistory.Clear();
	}

	public void GoBack(PopupController from)
	{
		bool wasFound = false;

		for (int x = 0; x < AllPopups.Count; x++)
		{
			if (AllPopups[x] == from && AllPopups[x].isOpen)
			{
				totalOpenWindows--;
				AllPopups[x].OnClose();
				wasFound = true;
			}
		}

		if (!wasFound)
		{
			Debug.LogError("did not close anything");
		}

		if (popupHistory.Count > 0)
		{
			totalOpenWindows++;
			var popup = popupHistory.Pop();

			if (!popup.isOpen)
			{
				// A popup reopened here gets custom layer 0 rather than the layer it had before.
				popup.OnOpen();
			}

			popup.OnFocus();
		}
	}

	public T Get<T>()
	{
		for (int x = 0; x < AllPopups.Count; x++)
		{
			if (AllPopups[x] is T)
			{
				return (T)Convert.ChangeType(AllPopups[x], typeof(T));
			}
		}

		return default(T);
	}
}

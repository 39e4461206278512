/*
 * Fills one grid row of slot components from a list of creatures or items, or clears the row. In a
 * couple row the first slot shows the right-hand decoration and the last slot shows the left-hand
 * one, and data fills only the slots between them; otherwise every slot takes data. Slots left
 * over once the list runs out are shown empty, and entries beyond the number of slots are not
 * shown.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterGridItem : MonoBehaviour
{
	public RectTransform contentOffset;
	public List<CharacterGridItemSubItem> SubItems;

	public void InitAsEmpty(bool isCoupleIndex)
	{
		if (isCoupleIndex)
		{
			// With only one sub item, both decoration calls hit slot 0 and the left decoration
			// wins.
			SubItems[0].InitAsDecorationRight();
			SubItems[SubItems.Count -1].InitAsDecorationLeft();
			for (int i = 1; i < SubItems.Count-1; i++)
			{
				SubItems[i].InitAsEmpty();
			}
		}
		else
        {
			for (int i = 0; i < SubItems.Count; i++)
			{
				SubItems[i].InitAsEmpty();
			}
		}

	}

	public void Initialize(List<CreatureMetadata> creatureMetas, bool isCoupleIndex)
	{
		if (isCoupleIndex)
		{
			SubItems[0].InitAsDecorationRight();
			SubItems[SubItems.Count -1].InitAsDecorationLeft();
			// creatureIndex trails i by one, so inner slot 1 takes entry 0. Example: five slots
			// and two creatures give right decoration, creature 0, creature 1, empty, left
			// decoration.
			int creatureIndex = 0;
			for (int i = 1; i < SubItems.Count-1; i++)
			{
				if (creatureMetas.Count-1 >= creatureIndex)
                {
					SubItems[i].Initialize(creatureMetas[creatureIndex]);
				}
				else
                {
					SubItems[i].InitAsEmpty();
				}
				creatureIndex++;
			}
		}
		else
        {
			for (int i = 0; i < SubItems.Count; i++)
			{
				if (creatureMetas.Count - 1 >= i)
				{
					SubItems[i].Initialize(creatureMetas[i]);
				}
				else
				{
					SubItems[i].InitAsEmpty();
				}
			}
		}
	}

    public void Initialize(List<Item> items, bool isCoupleIndex)
    {
        if (isCoupleIndex)
        {
            SubItems[0].InitAsDecorationRight();
            SubItems[SubItems.Count -1].InitAsDecorationLeft();
            int creatureIndex = 0;
            for (int i = 1; i < SubItems.Count-1; i++)
            {
                if (items.Count - 1 >= creatureIndex)
                {
                    SubItems[i].Initialize(items[creatureIndex]);
                }
                else
                {
                    SubItems[i].InitAsEmpty();
                }
                creatureIndex++;
            }
        }
        else
        {
            for (int i = 0; i < SubItems.Count; i++)
            {
                if (items.Count - 1 >= i)
                {
                    SubItems[i].Initialize(items[i]);
                }
                else
                {
                    SubItems[i].InitAsEmpty();
                }
            }
        }
    }

}

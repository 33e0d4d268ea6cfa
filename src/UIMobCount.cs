/*
 * Holds a mob count and writes it to its label on the next UpdateUI, but only after SetMobCount
 * has changed the value.
 */
using UnityEngine;

public class UIMobCount : MonoBehaviour
{
	[SerializeField]
	private UILabel mobCountLabel;

	private int mobCount;
	private bool isDirty;
    public void SetMobCount(int value)
    {
        if (mobCount != value)
        {
            mobCount = value;
            isDirty = true;
        }
    }

    public void UpdateUI()
    {
        if (isDirty)
        {
            mobCountLabel.text = mobCount.ToString();
            isDirty = false;
        }
    }

}

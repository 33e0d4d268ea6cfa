/*
 * Shows the round as current/final and rebuilds the label on UpdateUI after either value changes.
 */
using UnityEngine;

public class UIRound : MonoBehaviour
{
	[SerializeField]
	private UILabel currntRoundLabel;

	private int currentRound;
	private int finalRound;
	/// <summary>
	/// One flag serves both setters, so changing both at once needs only one rebuild.
	/// </summary>
	private bool isDirty;
    private readonly string roundNumberFormat = "{0}/[00C7FF]{1}[-]";

	public void SetCurrentRound(int value)
	{
		if (currentRound != value)
		{
            currentRound = value;
            isDirty = true;
		}
	}

	public void SetFinalRound(int value)
	{
		if (finalRound != value)
		{
			finalRound = value;
			isDirty = true;
		}
	}

    public void UpdateUI()
    {
        if (isDirty)
        {
			currntRoundLabel.text = string.Format(roundNumberFormat, currentRound, finalRound);
            isDirty = false;
        }
    }
}

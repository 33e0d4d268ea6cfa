/*
 * Formats elapsed seconds as minutes, seconds and hundredths on a label; for example, about
 * 125.678 gives minutes 2, seconds 5 and 67 hundredths, shown as 02:05.67.
 */
using UnityEngine;

public class UIGameTimer : MonoBehaviour {
	public const string format = "[6090FF]Time[-] {0:00}:{1:00}.{2:00}";

	private float time;
	private int minutes;
	private int seconds;
	private int milliSeconds;

	public UILabel label;

	public void SetTime(float time) {
		this.time = time;
		this.minutes = Mathf.FloorToInt(time / 60);
		this.seconds = Mathf.FloorToInt(time - minutes * 60);
		this.milliSeconds = Mathf.FloorToInt((time - minutes * 60 - seconds) * 100);

		var text = string.Format(format, minutes, seconds, milliSeconds);
        label.text = text;
	}
}

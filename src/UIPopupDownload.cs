/*
 * Shows a download progress bar with a counter, a looping frame animation and rotating game tips.
 * Tips come from AppManager at start and change on each background tap or after five seconds
 * without one. The frame animation starts each time the object is enabled, and callers drive the
 * bar through progress and SetDownloadCount.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class UIPopupDownload : UIPopupBase
{
    UIProgressBar ui_progress;
    UILabel ui_download;
    UILabel ui_count;

	UILabel ui_gametip; 
	UITexture ui_ani_image; 

	[SerializeField]
	private Texture[] ani_textures;
	private int ani_index = 0;

	[SerializeField]
	private List<ExportGameTip> gameTipList;
	private Coroutine gameTipRoutine;

	[SerializeField]
	private List<ExportGameTip> gameTipRandom = new List<ExportGameTip>();

    /// <summary>
    /// Reads and writes the progress bar's value directly; OnAwake starts it at 0.
    /// </summary>
    public float progress { get { return this.ui_progress.value; } set { this.ui_progress.value = value; } }

    #region MonoBehaviour Functions

	protected override void OnAwake()
	{
		Transform trans = this.transform;
        ui_progress = trans.FindChild("ui_progress").GetComponent<UIProgressBar>();
        ui_download = trans.FindChild("ui_progress/ui_download").GetComponent<UILabel>();
        ui_count = trans.FindChild("ui_progress/ui_count").GetComponent<UILabel>();
		ui_ani_image = trans.FindChild ("ui_progress/ui_ani_image").GetComponent<UITexture>();

		ui_gametip = trans.FindChild("ui_gametip").GetComponent<UILabel>();

        this.progress = 0f;
        ui_count.text = null;
	}	

    protected override void OnStart()
    {
		this.onClickBackground = OnClickBackground;
		this.gameTipList = Singleton<AppManager>.Instance.GetSystemGameTipList();

		OnClickBackground();
    }

    
    public override bool OnKeyBack()
    {		
        return true;
    }	

    public void OnEnable()
    {
		this.StartCoroutine(AniImageCoroutine());
    }

	private void OnClickBackground()
	{
		if(this.gameTipList == null || this.gameTipList.Count == 0)
		{
			return;
		}

		// Tips are taken from a shuffled copy of the list until it is empty and then refilled, so
		// each tip shows once per round before any repeats.
		if(this.gameTipRandom.Count == 0)
		{
			this.gameTipRandom.AddRange(this.gameTipList);
			this.gameTipRandom.Shuffle();
		}

		ui_gametip.text = this.gameTipRandom [0].Text;
		this.gameTipRandom.RemoveAt (0);

		// A tap restarts the wait, so the next automatic change comes five seconds after the
		// latest tip.
		if(this.gameTipRoutine != null)
		{
			this.StopCoroutine(this.gameTipRoutine);
		}

		this.gameTipRoutine = this.StartCoroutine(GameTipWaitCoroutine());
	}

	IEnumerator GameTipWaitCoroutine()
	{
		float wait = 5.0f;		
		yield return new WaitForSeconds (wait);

		OnClickBackground ();
	}
    #endregion MonoBehaviour Functions	

	IEnumerator DownloadTextCoroutine() {
		int index = 0;
		while (true)
		{
			// Cycles through zero to three dots, one step every 0.3 seconds.
			if(index == 1) ui_download.text = "Download.";
			else if(index == 2) ui_download.text = "Download..";
			else if(index == 3) ui_download.text = "Download...";
			else ui_download.text = "Download";
			index++;
			if (index > 3) index = 0;

			yield return new WaitForSeconds(0.3f);
		}
	}

	IEnumerator AniImageCoroutine() {
		if(ani_textures != null && ani_textures.Length > 0)
		{
			while (true)
			{				
				// ani_index is a field, so after a disable the animation resumes from the frame it
				// had reached.
				this.ui_ani_image.mainTexture = ani_textures [this.ani_index];

				this.ani_index++;
				if(this.ani_index >= ani_textures.Length)
				{
					this.ani_index = 0;
				}				
				yield return new WaitForSeconds(0.1f);
			}
		}
	}

    public void  SetDownloadCount(int current, int max)
    {
        // NGUI markup: [c] ignores the label's tint and the current count is drawn in the given
        // colour, e.g. "3 / 10" with only the 3 coloured.
        ui_count.text = string.Format("[c][C5E802FF]{0}[-][/c] / {1}", current, max);
    }
}

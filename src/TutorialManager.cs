/// <summary>
/// Scene code tells the tutorial about its events here; a true answer means the tutorial has
/// taken the event over and the caller skips its normal handling (the prologue instead of the
/// main screen, no event view on the main screen, the tutorial exit question before a saved game
/// is dropped).
/// The tutorial runs from tutorial_level 0 (the intro starts it) until TutorialLevel.MAX. While it
/// runs every event belongs to it and DataManager.IsTutorialMode is on, so the screens take their
/// tutorial branches, each of which moves tutorial_level on by one step; the step's answer that
/// brings it to MAX turns the mode off. The prologue is the step of level 0.
/// </summary>
public static class TutorialManager
{
	static TutorialManager()
	{
		AppManager.AddChangeDataEvent(eventType =>
		{
			ApiUserInfo userInfo = Singleton<AppManager>.Instance.userInfo;
			if (eventType == ApiChangeEventType.UserInfo && userInfo != null && userInfo.IsTutorialComplete())
			{
				Singleton<DataManager>.Instance.IsTutorialMode = false;
			}
		});
	}

	public static bool SetEventMessage(TutorialEvent tutorialEvent)
	{
		int level = Singleton<AppManager>.Instance.userInfo.tutorial_level;
		bool inTutorial = 0 <= level && level < TutorialLevel.MAX;
		Singleton<DataManager>.Instance.IsTutorialMode = inTutorial;

		if (tutorialEvent == TutorialEvent.Prologue)
		{
			// Only level 0 plays the prologue, and playing it completes that step.
			if (level != 0)
			{
				return false;
			}
			ApiManager apiManager = Singleton<ApiManager>.Instance;
			apiManager.StartCoroutine(apiManager.ApiTutorialLevel(1, null));
			return true;
		}

		return inTutorial;
	}
}

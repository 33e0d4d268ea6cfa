/// <summary>
/// Scene code tells the tutorial about its events here; a true answer means the tutorial has
/// taken the event over and the caller skips its normal handling (the prologue instead of the
/// main screen, no event view on the main screen, the tutorial exit question before a saved game
/// is dropped).
/// </summary>
public static class TutorialManager
{
	public static bool SetEventMessage(TutorialEvent tutorialEvent)
	{
		switch (tutorialEvent)
		{
		case TutorialEvent.Prologue:
			// The intro moves a new account from -1 to 0; the prologue belongs to that first
			// step, so only level 0 plays it, and playing it completes the step.
			if (Singleton<AppManager>.Instance.userInfo.tutorial_level != 0)
			{
				return false;
			}
			ApiManager apiManager = Singleton<ApiManager>.Instance;
			apiManager.StartCoroutine(apiManager.ApiTutorialLevel(1, null));
			return true;

		case TutorialEvent.GNBSceneLoad:
		case TutorialEvent.GameSceneLoad:
		case TutorialEvent.TutorialSave:
			// These belong to a tutorial step that is running.
			return Singleton<DataManager>.Instance.IsTutorialMode;
		}

		return false;
	}
}

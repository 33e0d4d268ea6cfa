/*
 * Runs the splash sequence as a three-step state machine. OnAwake hides every splash root, picks
 * the global one, collects its visible child widgets at zero alpha, and enters StartState.
 * StartState plays a full-screen logo movie, starts a background sign-in with the platform's game
 * service, shows the splash and moves to FadeState. FadeState moves straight on to ExitState,
 * which loads the Intro scene. The steps chain only through the assignments of CurrentState inside
 * each Enter coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Beebyte.Obfuscator;

public class LogoScene : StateMachineBase
{
    [Skip]
    enum State
    {
        StartState,
        FadeState,
        ExitState,
    }

    public Camera ui_camera;

    Transform trans_splash;
    List<UIWidget> splashList = new List<UIWidget>();

    AppManager appManager;
    NativeManager nativeManager;

    protected override void OnAwake()
    {
        Transform trans = transform;

        Transform trans_splash_line = trans.FindChild("ui_splash_line");

        Transform trans_splash_global = trans.FindChild("ui_splash_global");
        Transform trans_splash_china = trans.FindChild("ui_splash_china");

        // All three roots start hidden; only the one assigned to trans_splash is shown again
        // later, in StartStateEnter.
        trans_splash_line.gameObject.SetActive(false);
        trans_splash_global.gameObject.SetActive(false);
        trans_splash_china.gameObject.SetActive(false);

        trans_splash = trans_splash_global;
        for (int i = 0; i < trans_splash.childCount; i++) {
            UIWidget ui_widget = trans_splash.GetChild(i).GetComponent<UIWidget>();
            // Children that are inactive in the scene are left out of the list and keep their
            // alpha.
            if (ui_widget.gameObject.activeSelf) {
                ui_widget.alpha = 0f;
                splashList.Add(ui_widget);
            }
        }

        appManager = AppManager.Instance;
        nativeManager = NativeManager.Instance;

        FGSoundManager.Instance.StopAll();
        ui_camera.backgroundColor = Color.white;

        CurrentState = State.StartState;
    }

    void Start() {}

    


    [SkipRename]
    IEnumerator StartStateEnter() {
        bool is_move_google = Handheld.PlayFullScreenMovie("google_play_logo.mp4", Color.white, FullScreenMovieControlMode.Hidden);
        if (is_move_google == true) {
            // When the movie played, wait to the end of a frame before the sign-in calls and
            // before showing the splash.
            yield return new WaitForEndOfFrame();
        }

        // Only the Google and Apple push platforms trigger a sign-in, and only when not already
        // signed in; any other platform goes straight to showing the splash.
        if(nativeManager.GetPushPlatform() == PushPlatformType.push_google) {
            if (!nativeManager.GPGSIsAuthenticated()) {
                nativeManager.GPGSLogin(null, true);
            }
        } else if(nativeManager.GetPushPlatform() == PushPlatformType.push_apple) {
            if(!nativeManager.IsGameCenterLogIn()) {
                nativeManager.GameCenterAuthenticate(null, true);
            }
        }

        trans_splash.gameObject.SetActive(true);

        CurrentState = State.FadeState;
        yield break;
    }

    [SkipRename]
    IEnumerator FadeStateEnter() {
        CurrentState = State.ExitState;
        yield break;
    }

    [SkipRename]
    IEnumerator ExitStateEnter() {
        SceneHelper.LoadScene(SceneMode.Intro);
        yield break;
    }
}

/*
 * Shows a picture from a URL in the child UITexture named "profile". SetTexture destroys the
 * current picture. It then loads at once if AppManager reports the URL cached, or first waits
 * through DelayTimer. TextureSetting asks for a 128x128 image and applies it only while that
 * request is still the latest one.
 */
using System.Collections;
using UnityEngine;

public class UIFriendProfile : MonoBehaviour {

    private UITexture profile = null;

    private string texture_url;
    private WWW download_image;

    [SerializeField]
    private float timer = 1f;
    private float delay_time = 0.5f;

    void Awake () {
        Transform trans = transform;
        profile = trans.FindChild("profile").GetComponent<UITexture>();
    }

    public void OnDestroy()
    {
        download_image = null;

        if(profile.mainTexture != null)
        {
            Destroy(profile.mainTexture);
        }
        profile.mainTexture = null;
    }

    public void SetTexture (string _url) {
        texture_url = _url;

        OnDestroy();

        // Cancels a DelayTimer left by an earlier call, so only the newest URL gets loaded.
        StopAllCoroutines();

        if(_url == null)
        {
            return;
        }
        
        if (AppManager.IsCached(_url))
        {
            TextureSetting();
        }
        else
        {
            timer = 1f;
            StartCoroutine(DelayTimer());
        }
    }

    /// <summary>
    /// With timer reset to 1 and delay_time at 0.5, the loop waits twice (1, 0.5, 0) before
    /// loading.
    /// </summary>
    IEnumerator DelayTimer() {
        while (timer > 0f)
        {
            yield return new WaitForSeconds(delay_time);
            timer -= delay_time;
        }

        TextureSetting();
    }

    void TextureSetting () {
        
        download_image = Singleton<AppManager>.Instance.LoadFromCacheOrDownloadResizeImage(
                                    texture_url,128,128,(_www) =>
        {
            // OnDestroy nulls download_image on every SetTexture, so callbacks from earlier
            // requests fail this identity check and are only disposed.
            if (string.IsNullOrEmpty(_www.error) && (object)download_image == (object)_www)
            {
                profile.mainTexture = _www.texture;
            }
            _www.Dispose();
            _www = null;
        });
    }
}

/*
 * Plays game audio through six AudioSources that Init adds to this object, indexed by FGSoundPool:
 * three music slots, then one slot each for one-shot effects, a looping effect and voice. Sound
 * entries come from the ExportSoundData JSON and are kept in a dictionary by key. Their clips are
 * loaded from asset bundles on first lookup or, for skill sounds, when LoadSound runs. Each loaded
 * clip is renamed to its key, so a playing source can be mapped back to its entry by clip name.
 * Final volume is the entry's volume times the caller's factor times the category level, and every
 * play, stop and volume call indexes the pool that Init builds.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Candlelight;

public class FGSoundManager : Singleton<FGSoundManager>
{
    [SerializeField]
    private AudioSource[] _audioSourcePool = null;

    /// <summary>
    /// Set in Init and used by LoadAudioClipData to pull clips out of asset bundles.
    /// </summary>
    private AssetBundleManager assetManager;

    /// <summary>
    /// Entries by key. In both AddSoundData and LoadSound a later entry with the same key replaces
    /// the earlier one. Once an entry's clip is loaded, the clip's name equals its key.
    /// </summary>
    private Dictionary<string, ExportSoundData> _soundDictionary = new Dictionary<string, ExportSoundData>();

    /// <summary>
    /// Equals FGSoundPool.Max, which is 6, so every loop bounded by this count walks all sources,
    /// not only the three music slots.
    /// </summary>
    private int AudioBGMPoolCount = (int)FGSoundPool.Max;

    /// <summary>
    /// Order matters: the indices below Effect are the music slots that StopBGM, FadeBGMVolume and
    /// FadeToBGMVolume walk.
    /// </summary>
    private enum FGSoundPool
    {
        BGM_01,
        BGM_02,
        BGM_03,
        Effect,
        EffectLoop,
        Voice,
        Max,
    }


    [PropertyBackingField("SoundBGMVolume", typeof(RangeAttribute), 0f, 1f), SerializeField]
    private float _sound_bgm_volume = 1.0f;

    [PropertyBackingField("SoundEffectVolume", typeof(RangeAttribute), 0f, 1f), SerializeField]
    private float _sound_effect_volume = 1.0f;

    [PropertyBackingField("SoundVoiceVolume", typeof(RangeAttribute), 0f, 1f), SerializeField]
    private float _sound_voice_volume = 1.0f;

    public float SoundBGMVolume
    {
        get { return _sound_bgm_volume; }

        set
        {
            if (_sound_bgm_volume == value)
                return;

            _sound_bgm_volume = Mathf.Clamp(value, 0.0f, 1.0f);

            // An unchanged value skips this rescan. Each playing source whose clip maps to an
            // entry is reset to entry volume times the new level, e.g. entry 0.5 at level 0.8
            // gives 0.4. The per-call factor given when the source started is not reapplied.
            for(int i=0;i<AudioBGMPoolCount;i++)
            {
                if(_audioSourcePool[i].isPlaying)
                {
                    ExportSoundData exportSoundData = FindSoundData(_audioSourcePool[i].clip);
                    if(exportSoundData != null)
                    {
                        _audioSourcePool[i].volume = exportSoundData.volume * _sound_bgm_volume;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Stored only; it applies when an effect starts, so effects already playing keep their volume.
    /// </summary>
    public float SoundEffectVolume
    {
        get { return _sound_effect_volume; }

        set
        {
            _sound_effect_volume = Mathf.Clamp(value, 0.0f, 1.0f);
        }
    }

    /// <summary>
    /// Stored only; it is read when a voice starts.
    /// </summary>
    public float SoundVoiceVolume
    {
        get { return _sound_voice_volume; }

        set
        {
            _sound_voice_volume = Mathf.Clamp(value, 0.0f, 1.0f);
        }
    }

    /// <summary>
    /// Replaces any serialized pool with six new sources on this object, with playOnAwake off.
    /// Volumes load last because the BGM setter walks the pool. The initial field value 1.0 differs
    /// from the stored default 0.8, so that walk does run on a first launch.
    /// </summary>
    public override void Init()
    {
        assetManager = AssetBundleManager.Instance;

        gameObject.AddComponent<AudioListener>();

        _audioSourcePool = new AudioSource[AudioBGMPoolCount];
        for(int i=0;i< (int) FGSoundPool.Max;i++)
        {
            _audioSourcePool[i] = gameObject.AddComponent<AudioSource>();
            _audioSourcePool[i].playOnAwake = false;
        }

        LoadSoundVolume();
    }

	/// <summary>
	/// Holds the clips started this frame by PlayVoice, PlayEFT or PlayLoopEFT. LateUpdate empties
	/// it, so a second request for the same clip within one frame is dropped, whichever of the
	/// three calls makes it.
	/// </summary>
	private List<AudioClip> soundPlayList = new List<AudioClip>();
	public void LateUpdate()
	{
		soundPlayList.Clear();
	}

    /// <summary>
    /// Reads BGM from SoundVolume (default 0.8), effects from SoundEffectVolume (1) and voice from
    /// VoiceVolume (1), each through its clamping setter.
    /// </summary>
    public void LoadSoundVolume()
    {
        SoundBGMVolume = PlayerPrefs.GetFloat("SoundVolume", 0.8f);
        SoundEffectVolume = PlayerPrefs.GetFloat("SoundEffectVolume", 1f);
        SoundVoiceVolume = PlayerPrefs.GetFloat("VoiceVolume", 1f);
	}

    /// <summary>
    /// Writes the clamped fields under the same keys LoadSoundVolume reads.
    /// </summary>
    public void SaveSoundVolume()
    {
        PlayerPrefs.SetFloat("SoundVolume", _sound_bgm_volume);
        PlayerPrefs.SetFloat("SoundEffectVolume", _sound_effect_volume);
        PlayerPrefs.SetFloat("VoiceVolume", _sound_voice_volume);
    }

    public void ClearSoundData()
    {
        _soundDictionary.Clear();
    }

    public void AddSoundData(List<ExportSoundData> addSoundList)
    {
        foreach (var exportSoundData in addSoundList)
        {
            _soundDictionary[exportSoundData.key] = exportSoundData;
        }
    }

    /// <summary>
    /// With is_clear false, entries from earlier loads or from AddSoundData remain unless the JSON
    /// holds the same key. Only AssetDirSndSkill entries get their clips loaded here; the rest load
    /// on their first lookup by key.
    /// </summary>
    public void LoadSound(bool is_clear = false)
    {
        if (is_clear)
        {
            ClearSoundData();
		}

        string exportSoundDataString = ResourceHelper.LoadJsonData("ExportSoundData");

        List<ExportSoundData> exportSoundDatas =
            JsonHelper.DeserializeObject<List<ExportSoundData>>(exportSoundDataString);

        foreach (var exportSoundData in exportSoundDatas)
        {
			_soundDictionary[exportSoundData.key] = exportSoundData;

			if (exportSoundData.btype == ExportSoundData.BundleType.AssetDirSndSkill)
			{
				LoadAudioClipData(exportSoundData);
			}
		}
    }

    /// <summary>
    /// Loads only while audio_clip is null, so a loaded clip is kept and reused. Renaming the clip
    /// to the key is what lets GetPlayingID, Stop(string), the fades and FindSoundData(AudioClip)
    /// find the entry again. A failed load leaves audio_clip null, so the next lookup tries again.
    /// </summary>
    private void LoadAudioClipData(ExportSoundData exSoundData)
    {
        if (exSoundData.audio_clip == null)
        {
            exSoundData.audio_clip = assetManager.Load(exSoundData.bundle, exSoundData.fname) as AudioClip;
            if (exSoundData.audio_clip != null)
            {
                exSoundData.audio_clip.name = exSoundData.key;
            }
        }
    }

    /// <summary>
    /// Bypasses the dictionary: the clip comes from Resources under AppManager.ResSystemDataPath
    /// and keeps its asset name.
    /// </summary>
    public AudioClip LoadSystemSound(string soundName)
    {
        AudioClip audioClip = Resources.Load<AudioClip>(AppManager.ResSystemDataPath + soundName);
        return audioClip;
    }

    /// <summary>
    /// Returns the first idle source in index order across all six, or -1 when every source is
    /// busy. A music slot is picked unless all three are playing.
    /// </summary>
    private int GetReadyAudioPoolID()
    {
        for (int i = 0; i < AudioBGMPoolCount; i++)
        {
            if (!_audioSourcePool[i].isPlaying)
            {
                return i;
            }
        }

        return -1;
    }

    private AudioSource GetReadyAudioPool()
    {
        for (int i = 0; i < AudioBGMPoolCount; i++)
        {
            if (!_audioSourcePool[i].isPlaying)
            {
                return _audioSourcePool[i];
            }
        }

        return null;
    }

    private int GetAudioPoolID(AudioSource audioSource)
	{
		for (int i = 0; i < AudioBGMPoolCount; i++)
		{
			if (_audioSourcePool[i] == audioSource)
			{
				return i;
			}
		}

		return -1;
	}

	/// <summary>
	/// Returns null for ids outside 0..5, including the -1 returned by the lookups; callers treat
	/// null as nothing to do.
	/// </summary>
	private AudioSource GetAudioPool(int audio_id)
    {
        if(audio_id < 0 || audio_id >= AudioBGMPoolCount)
        {
            return null;
        }

        return _audioSourcePool[audio_id];
    }


    /// <summary>
    /// soundKey must not be null, because Trim runs before the empty check; a blank key returns
    /// null. A hit also tries to load the clip, so a caller can still get an entry whose audio_clip
    /// is null.
    /// </summary>
    private ExportSoundData FindSoundData(string soundKey)
    {
        var key = soundKey.Trim();
        if (string.IsNullOrEmpty(key))
        {
            return null;
        }

        if (_soundDictionary.ContainsKey(key))
        {
            ExportSoundData exportSoundData = _soundDictionary[key];
            LoadAudioClipData(exportSoundData);
            return exportSoundData;
        }

        return null;
    }

    /// <summary>
    /// Matches by clip name only and loads nothing. A clip that did not come through
    /// LoadAudioClipData keeps its asset name and finds nothing unless that name is also a key.
    /// </summary>
    private ExportSoundData FindSoundData(AudioClip audio_clip)
    {
        if(audio_clip == null)
        {
            return null;
        }

		if (_soundDictionary.ContainsKey(audio_clip.name))
		{
			return _soundDictionary[audio_clip.name];
		}

        return null;
    }

    public void PlayVoice(FGSoundDefine sound, float volume = 1.0f)
    {
        // The enum member's name serves as the dictionary key.
        ExportSoundData exSoundData = FindSoundData(sound.ToString());

        if (exSoundData != null)
        {
            // Passes entry volume times the caller's factor; the clip overload applies the voice
            // level.
            PlayVoice(exSoundData.audio_clip, exSoundData.volume * volume);
        }
    }

    public void PlayVoice(string soundKey, float volume = 1.0f)
    {
        ExportSoundData exSoundData = FindSoundData(soundKey);

        if (exSoundData != null)
        {
            PlayVoice(exSoundData.audio_clip, exSoundData.volume * volume);
        }

    }

    /// <summary>
    /// PlayOneShot on the shared Voice source lets voices overlap, while the per-frame list blocks
    /// a repeat of the same clip within one frame. A null clip is ignored.
    /// </summary>
    public void PlayVoice(AudioClip audio_clip, float volume = 1.0f)
    {
        if (audio_clip != null)
        {
			if (soundPlayList.Contains(audio_clip))
			{
				return;
			}

			int audio_id = (int)FGSoundPool.Voice;
            _audioSourcePool[audio_id].PlayOneShot(audio_clip, volume * _sound_voice_volume);

			soundPlayList.Add(audio_clip);
		}
    }

    public void PlayEFT(FGSoundDefine sound, float volume = 1.0f)
    {
        ExportSoundData exSoundData = FindSoundData(sound.ToString());

        if (exSoundData != null)
        {
            PlayEFT(exSoundData.audio_clip, exSoundData.volume * volume);
        }
    }

    public void PlayEFT(string soundKey, float volume = 1.0f)
    {
        ExportSoundData exSoundData = FindSoundData(soundKey);

        if (exSoundData != null)
        {
            PlayEFT(exSoundData.audio_clip, exSoundData.volume * volume);
        }
    }

    /// <summary>
    /// Works like the voice path but on the Effect source, scaled by the effect level, e.g. entry
    /// 0.5, factor 1 and effect level 0.6 give 0.3.
    /// </summary>
    public void PlayEFT(AudioClip audio_clip, float volume = 1.0f)
    {
        if (audio_clip != null)
        {
			if (soundPlayList.Contains(audio_clip))
			{
				return;
			}

            int audio_id = (int)FGSoundPool.Effect;

			_audioSourcePool[audio_id].PlayOneShot(audio_clip, volume * _sound_effect_volume) ;

			soundPlayList.Add(audio_clip);
		}
    }

    /// <summary>
    /// playTime defaults to 0 here, which stops the loop as soon as the coroutine's wait ends.
    /// </summary>
    public void PlayLoopEFT(FGSoundDefine sound, float playTime = 0, float volume = 1.0f)
    {
        PlayLoopEFT(sound.ToString(), playTime, volume);
    }

    /// <summary>
    /// The coroutine assigns and starts the source before its first yield, so the loop is already
    /// playing when the clip is recorded in the per-frame list.
    /// </summary>
    public void PlayLoopEFT(string soundKey, float playTime, float volume = 1.0f)
    {
        ExportSoundData exSoundData = FindSoundData(soundKey);

        if (exSoundData != null)
        {
			if (soundPlayList.Contains(exSoundData.audio_clip))
			{
				return;
			}

			StartCoroutine(PlayLoopEFT(exSoundData.audio_clip, playTime, exSoundData.volume * volume));

			soundPlayList.Add(exSoundData.audio_clip);
		}
    }

    public void StopLoopEFT()
    {
		int audio_id = (int)FGSoundPool.EffectLoop;

		_audioSourcePool[audio_id].Stop();
    }

    /// <summary>
    /// All loops share one source. Starting another replaces the clip, and each coroutine stops the
    /// source when its own wait ends, whatever is playing on it then. StopLoopEFT can end playback
    /// earlier.
    /// </summary>
    private IEnumerator PlayLoopEFT(AudioClip audio_clip, float playTime, float volume = 1.0f)
    {
		int audio_id = (int)FGSoundPool.EffectLoop;

		_audioSourcePool[audio_id].loop = true;
        _audioSourcePool[audio_id].clip = audio_clip;
        _audioSourcePool[audio_id].volume = volume * _sound_effect_volume;
        _audioSourcePool[audio_id].Play();

        yield return new WaitForSeconds(playTime);

		_audioSourcePool[audio_id].Stop();
	}

    public int LoadBGM(FGSoundDefine sound, bool loop = false, float volume = 1.0f, float delay = 0.0f)
    {
        return LoadBGM(sound.ToString(), loop, volume, delay);
    }

    /// <summary>
    /// Assigns clip, loop and volume (entry × factor × BGM level) to an idle source without playing
    /// it; delay is unused here. Returns the index to pass to PlayBGM(int), Stop, FadeVolume or
    /// PlayComplete, or -1 when the key is unknown or every source is busy. A source loaded but not
    /// yet played still counts as idle, so a later load can pick the same index and overwrite it.
    /// </summary>
    public int LoadBGM(string soundKey, bool loop = false, float volume = 1.0f, float delay = 0.0f)
    {
        int audio_id = -1;

        ExportSoundData exSoundData = FindSoundData(soundKey);

        if (exSoundData == null)
        {
            return audio_id;
        }

        audio_id = GetReadyAudioPoolID();

		if (audio_id < 0)
		{
			return audio_id;
		}

		_audioSourcePool[audio_id].loop = loop;
		_audioSourcePool[audio_id].clip = exSoundData.audio_clip;
		_audioSourcePool[audio_id].volume = exSoundData.volume * volume * _sound_bgm_volume;

		return audio_id;
	}

    /// <summary>
    /// Takes a raw clip, so no entry volume is applied and the clip keeps its own name. Playback
    /// starts after delay seconds.
    /// </summary>
    public int PlayBGM(AudioClip audio_clip, bool loop = false, float volume = 1.0f, float delay = 0.0f)
    {
        int audio_id = GetReadyAudioPoolID();

        if(audio_id > -1)
        {
            _audioSourcePool[audio_id].loop = loop;
            _audioSourcePool[audio_id].clip = audio_clip;

            _audioSourcePool[audio_id].volume = volume * _sound_bgm_volume;

            _audioSourcePool[audio_id].PlayDelayed(delay);
        }

        return audio_id;
    }

    /// <summary>
    /// Plays the clip assigned to that index; returns false for ids outside the pool.
    /// </summary>
    public bool PlayBGM(int audio_id)
    {
        AudioSource audioSource = GetAudioPool(audio_id);
        if (audioSource == null)
        {
            return false;
        }

        audioSource.Play();

        return true;
    }

    public int PlayBGM(FGSoundDefine sound, bool loop = false, float volume = 1.0f, float delay = 0.0f)
    {
        return PlayBGM(sound.ToString(), loop, volume, delay);
    }

    /// <summary>
    /// Runs LoadBGM, then PlayDelayed(delay); when LoadBGM returns -1, nothing plays.
    /// </summary>
    public int PlayBGM(string soundKey, bool loop = false, float volume = 1.0f, float delay = 0.0f)
    {
        int audio_id = LoadBGM(soundKey, loop, volume, delay);

        if (audio_id > -1)
        {
            _audioSourcePool[audio_id].PlayDelayed(delay);
        }

        return audio_id;
    }

    /// <summary>
    /// Returns the first playing source whose clip name equals the key. Clips played with
    /// PlayOneShot are not assigned to the source, so they are never found here.
    /// </summary>
    public int GetPlayingID(string soundKey)
    {
        for (int i = 0; i < AudioBGMPoolCount; i++)
        {
            if (_audioSourcePool[i].isPlaying && _audioSourcePool[i].clip != null)
            {
                if (_audioSourcePool[i].clip.name.Equals(soundKey))
                {
                    return i;
                }
            }
        }

        return -1;
    }

    public int GetPlayingID(FGSoundDefine sound)
    {
        return GetPlayingID(sound.ToString());
    }

    public bool IsPlaying(FGSoundDefine sound)
    {
        return GetPlayingID(sound) >= 0;
    }

    public bool IsPlaying(string soundKey)
    {
        return GetPlayingID(soundKey) >= 0;
    }

    public bool IsPlaying(int audio_id)
    {
        AudioSource audioSource = GetAudioPool(audio_id);
        if(audioSource != null)
        {
            return audioSource.isPlaying;
        }

        return false;
    }

    /// <summary>
    /// Ids outside 0..5, including -1, are ignored.
    /// </summary>
    public void Stop(int audio_id)
    {
        if (audio_id < 0 || AudioBGMPoolCount <= audio_id)
        {
            return;
        }

        _audioSourcePool[audio_id].Stop();
    }

    public void Stop(FGSoundDefine sound)
    {
        Stop(sound.ToString());
    }

    /// <summary>
    /// Stops only the first matching source in index order, so a key playing on two sources needs
    /// two calls.
    /// </summary>
    public void Stop(string soundKey)
    {
        for (int i = 0; i < AudioBGMPoolCount; i++)
        {
            if (_audioSourcePool[i].isPlaying && _audioSourcePool[i].clip != null)
            {
                if (_audioSourcePool[i].clip.name.Equals(soundKey))
                {
                    _audioSourcePool[i].Stop();
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Stops indices 0..2, the slots before Effect.
    /// </summary>
    public void StopBGM()
    {
		int count_bgm = (int)FGSoundPool.Effect;
		for (int i = 0; i < count_bgm; i++)
		{
			_audioSourcePool[i].Stop();
		}
	}

	public void StopAll()
	{
		for (int i = 0; i < AudioBGMPoolCount; i++)
		{
			_audioSourcePool[i].Stop();
		}
	}

	/// <summary>
	/// Pauses every source; ResumeAll reverses this with UnPause.
	/// </summary>
	public void PauseAll()
    {
        for (int i = 0; i < AudioBGMPoolCount; i++)
        {
            _audioSourcePool[i].Pause();
        }
    }

    public void ResumeAll()
    {
        for (int i = 0; i < AudioBGMPoolCount; i++)
        {
            _audioSourcePool[i].UnPause();
        }
    }

    public delegate void OnPlayComplete(int audio_id, AudioClip clip);

	/// <summary>
	/// Ids outside the pool are ignored. onPlayComplete must not be null. If the source is idle,
	/// the coroutine calls it before StartCoroutine returns.
	/// </summary>
	public void PlayComplete(int audio_id, OnPlayComplete onPlayComplete)
    {
        AudioSource audioSource = GetAudioPool(audio_id);
        if (audioSource == null)
        {
            return;
        }

        StartCoroutine(AudioPlayComplete(audio_id, onPlayComplete));
    }

    /// <summary>
    /// Sleeps for the remaining clip time and then checks again, e.g. length 10 at time 3 waits 7
    /// seconds. A looping source stays playing, so the callback comes only after it is stopped or
    /// its looping is turned off.
    /// </summary>
    private IEnumerator AudioPlayComplete(int audio_id, OnPlayComplete onPlayComplete)
    {
        AudioSource audioSource = _audioSourcePool[audio_id];
        while (audioSource.isPlaying)
        {
            float delay = audioSource.clip.length - audioSource.time;
                yield return new WaitForSeconds(delay);
        }

        onPlayComplete(audio_id, audioSource.clip);
    }

    public delegate void AudioCallback();

    /// <summary>
    /// Both ends are multiplied by the BGM level for every slot, effect and voice slots included.
    /// The volume jumps to from at once, before any delay. The tween id is this GameObject's name,
    /// which all six sources share.
    /// </summary>
    private void FadeVolume(AudioSource audioSource, float time, float from, float to, float delay = 0, Action callback = null)
    {
        from *= _sound_bgm_volume;
        to *= _sound_bgm_volume;

        audioSource.volume = from;
        var tweener = HOTween.To(audioSource, time, new TweenParms()
            .Prop("volume", to)
            .Delay(delay)
            .OnComplete( () => { if (callback != null) { callback(); } }));

        tweener.id = audioSource.name;

    }

    /// <summary>
    /// from and to are fractions of the entry's volume, e.g. 0 to 1 with entry 0.5 and BGM level
    /// 0.8 fades from 0 to 0.4. Idle sources are skipped.
    /// </summary>
    public void FadeVolume(int audio_id, float time, float from, float to, float delay = 0, Action callback = null)
    {
        AudioSource audioSource = GetAudioPool(audio_id);
        if (audioSource == null)
        {
            return;
        }

		if (!audioSource.isPlaying)
		{
			return;
		}

		ExportSoundData exportSoundData = FindSoundData(audioSource.clip.name);
		if (exportSoundData != null)
		{
			from *= exportSoundData.volume;
			to *= exportSoundData.volume;
		}

		FadeVolume(audioSource, time, from, to, delay, callback);
    }
    /// <summary>
    /// Starts from the source's current volume; only the target is scaled by the entry's volume.
    /// </summary>
    public void FadeToVolume(int audio_id, float time, float to, float delay = 0, Action callback = null)
    {
        AudioSource audioSource = GetAudioPool(audio_id);
        if (audioSource == null)
        {
            return;
        }

        if (!audioSource.isPlaying)
        {
            return;
        }

        ExportSoundData exportSoundData = FindSoundData(audioSource.clip.name);
        if (exportSoundData != null)
        {
            to *= exportSoundData.volume;
        }

        FadeVolume(audioSource, time, audioSource.volume, to, delay, callback);
    }
    /// <summary>
    /// An unknown or idle key gives -1, which GetAudioPool turns into a no-op.
    /// </summary>
    public void FadeToVolume(string name, float time, float to, float delay = 0, Action callback = null)
    {
        FadeToVolume(GetPlayingID(name), time, to, delay, callback);
    }

    /// <summary>
    /// Scales each playing music slot by its own entry, so slots holding different entries end at
    /// different levels.
    /// </summary>
    public void FadeBGMVolume(float time, float from, float to, float delay = 0)
    {
        int maxbgm = (int)FGSoundPool.Effect;


        for (int i=0; i< maxbgm; i++)
        {
			AudioSource audioSource = _audioSourcePool[i];
			if (audioSource == null)
			{
				continue;
			}

			if (!audioSource.isPlaying)
			{
				continue;
			}

			float sourceFrom = from;
			float sourceTo = to;

			ExportSoundData exportSoundData = FindSoundData(audioSource.clip.name);
			if (exportSoundData != null)
			{
				sourceFrom *= exportSoundData.volume;
				sourceTo *= exportSoundData.volume;
			}

			FadeVolume(audioSource, time, sourceFrom, sourceTo, delay);
        }
    }

    /// <summary>
    /// Uses the same per-slot scaling as FadeBGMVolume, but each slot starts from its current
    /// volume.
    /// </summary>
    public void FadeToBGMVolume(float time, float to, float delay = 0)
    {
		int maxbgm = (int)FGSoundPool.Effect;

		for (int i = 0; i < maxbgm; i++)
		{
			AudioSource audioSource = _audioSourcePool[i];
			if (audioSource == null)
			{
				continue;
			}

			if (!audioSource.isPlaying)
			{
				continue;
			}

			float sourceTo = to;

			ExportSoundData exportSoundData = FindSoundData(audioSource.clip.name);
			if (exportSoundData != null)
			{      
				sourceTo *= exportSoundData.volume;
			}

			FadeVolume(audioSource, time, audioSource.volume, sourceTo, delay);
		}
	}


    /// <summary>
    /// Fades all six sources to silence over time seconds, then restores the volume each had when
    /// the call began. audioId is copied on each pass so that each callback restores its own
    /// source.
    /// </summary>
    public void FadeAllAudioSource(float time = 1f)
    {
        for (int i = 0; i < AudioBGMPoolCount; i++)
        {
            int audioId = i;
            float backUpVolume = _audioSourcePool[audioId].volume;
            HOTween.To(_audioSourcePool[audioId], time, new TweenParms().Prop("volume", 0f)
                .OnComplete(() =>
                {
                    _audioSourcePool[audioId].volume = backUpVolume;
                }));
        }
    }

    public bool PlayOneChanel(FGSoundDefine sound, float volume = 1.0f)
    {
        return PlayOneChanel(sound.ToString(), volume);
    }

    /// <summary>
    /// Uses Play on the Voice source rather than PlayOneShot, so while that source is busy the
    /// request is dropped. The result only reports whether the key was found, not whether playback
    /// started. The entry volume is not applied.
    /// </summary>
    public bool PlayOneChanel(string soundKey, float volume = 1.0f)
    {
        ExportSoundData exportSoundData = FindSoundData(soundKey);
        if (exportSoundData != null)
        {
            int audio_id = (int)FGSoundPool.Voice;
            if (!_audioSourcePool[audio_id].isPlaying)
            {
                _audioSourcePool[audio_id].loop = false;
                _audioSourcePool[audio_id].clip = exportSoundData.audio_clip;
                _audioSourcePool[audio_id].volume = volume * _sound_voice_volume;
                _audioSourcePool[audio_id].Play();
            }

            return true;
        }

        return false;
    }
}

using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays sound effects and voices by id. A clip's key is AudioMasterKeys.Sound.BASE_PATH + id, or
/// AudioMasterKeys.Voice.BASE_PATH + id for voice ids ("v02002"); clips load through Resources once
/// and are cached. Sounds play on AudioSources of this object, which lives across scene loads.
/// </summary>
public class SoundManager : BakingCommon.Singleton<SoundManager>
{
    public AudioSource backgroundAudioSource;

    private readonly Dictionary<string, AudioClip> clipCache = new Dictionary<string, AudioClip>();
    private readonly List<AudioSource> sources = new List<AudioSource>();
    private AudioSource voiceSource;

    protected override void Awake()
    {
        base.Awake();
        DontDestroyOnLoad(gameObject);
    }

    public void Reset()
    {
        StopAllSounds();
        clipCache.Clear();
    }

    public AudioClip LoadSound(string id)
    {
        AudioClip clip;
        if (!clipCache.TryGetValue(id, out clip) || clip == null)
        {
            string basePath = id.StartsWith("v") ? AudioMasterKeys.Voice.BASE_PATH : AudioMasterKeys.Sound.BASE_PATH;
            clip = Resources.Load<AudioClip>(basePath + id);
            clipCache[id] = clip;
        }
        return clip;
    }

    public void LoadCacheList(string[] ids, Action onLoaded)
    {
        foreach (var id in ids)
        {
            LoadSound(id);
        }
        onLoaded?.Invoke();
    }

    /// <summary>
    /// Plays a sound after delay seconds. With allowOverlap false a sound of the same id that is
    /// still playing is stopped first; loop repeats the clip until it is stopped.
    /// </summary>
    public AudioSource PlaySound(string id, float delay = 0f, bool allowOverlap = true, bool loop = false, bool stopOthers = false)
    {
        if (stopOthers)
        {
            StopAllSounds();
        }
        else if (!allowOverlap)
        {
            foreach (var playing in sources)
            {
                if (playing.isPlaying && playing.clip != null && playing.clip.name == id)
                {
                    playing.Stop();
                }
            }
        }
        var source = GetFreeSource();
        return Play(source, id, delay, loop);
    }

    /// <summary>
    /// Voices share one source, so a new voice cuts the one still speaking unless allowOverlap.
    /// </summary>
    public AudioSource PlayVoice(string id, float delay = 0f, bool allowOverlap = false, bool loop = false)
    {
        if (voiceSource == null)
        {
            voiceSource = gameObject.AddComponent<AudioSource>();
        }
        var source = allowOverlap ? GetFreeSource() : voiceSource;
        source.Stop();
        return Play(source, id, delay, loop);
    }

    public AudioSource PlaySoundSource(string id, bool loop = false)
    {
        return Play(GetFreeSource(), id, 0f, loop);
    }

    public void StopAllSounds()
    {
        foreach (var source in sources)
        {
            source.Stop();
        }
        if (voiceSource != null)
        {
            voiceSource.Stop();
        }
        if (backgroundAudioSource != null)
        {
            backgroundAudioSource.Stop();
        }
    }

    private AudioSource Play(AudioSource source, string id, float delay, bool loop)
    {
        source.clip = LoadSound(id);
        if (source.clip != null)
        {
            source.clip.name = id;
        }
        source.loop = loop;
        // A source waiting out its delay counts as playing, so no other sound takes it meanwhile.
        source.PlayDelayed(delay);
        return source;
    }

    private AudioSource GetFreeSource()
    {
        foreach (var source in sources)
        {
            if (source != null && !source.isPlaying)
            {
                return source;
            }
        }
        var added = gameObject.AddComponent<AudioSource>();
        sources.Add(added);
        return added;
    }
}

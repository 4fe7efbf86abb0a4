/*
 * Plays sound effects and looping music from the clips the Title scene hands it, finding each clip
 * by name. Awake keeps only the instance equal to Singleton<SoundMan>.I and destroys any other.
 * The surviving instance then gets two AudioSources: a looping one for BGM and one for one-shot
 * SE.
 */
using UnityEngine;

/// <summary>
/// BGM と SE を鳴らすシングルトン。GameDataMan と同じくシーンを跨いで残る。
/// </summary>
public class SoundMan : Singleton<SoundMan>
{
    /// <summary>
    /// オプションの保存データ（Main.CallFinishAnimation が PlayerPrefs に保存する）
    /// </summary>
    public class OptionData
    {
        public int OsiraseCnt;
    }

    //シーンから渡される音（名前で引く）
    public AudioClip[] clips;

    AudioSource bgmSource;
    AudioSource seSource;

    void Awake()
    {
        // 二つ目は自分を消すので、最初の SoundMan だけが残る
        if (this != Singleton<SoundMan>.I)
        {
            Destroy(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);
        base.Awake();
        CreateSource();
    }

    //BGM用（ループ）と SE用の AudioSource を自分に付ける
    void CreateSource()
    {
        // The guard makes repeated calls, from Awake and from each play, add the sources only
        // once.
        if (bgmSource != null)
            return;
        bgmSource = gameObject.AddComponent<AudioSource>();
        bgmSource.loop = true;
        seSource = gameObject.AddComponent<AudioSource>();
        seSource.loop = false;
    }

    AudioClip GetClip(string _name)
    {
        if (clips != null)
        {
            foreach (AudioClip clip in clips)
            {
                if (clip != null && clip.name == _name)
                    return clip;
            }
        }
        Debug.LogWarning("登録していないサウンド : " + _name);
        return null;
    }

    /// <summary>
    /// SE を一回鳴らす
    /// </summary>
    public void PlaySE(string _name, float volume = 1)
    {
        AudioClip clip = GetClip(_name);
        // An unknown name has already logged a warning, so nothing plays.
        if (clip == null)
            return;
        CreateSource();
        seSource.PlayOneShot(clip, volume);
    }

    /// <summary>
    /// BGM をループで鳴らす。同じ曲が鳴っていれば最初からにはしない
    /// </summary>
    public void PlayBGM(string _name)
    {
        AudioClip clip = GetClip(_name);
        if (clip == null)
            return;
        CreateSource();
        // Asking for the clip that is already playing leaves it running rather than restarting it.
        if (bgmSource.clip == clip && bgmSource.isPlaying)
            return;
        bgmSource.clip = clip;
        bgmSource.loop = true;
        bgmSource.Play();
    }
}

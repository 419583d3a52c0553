/*
 * Central audio player, reached through the static Ins once Initilize has run. One-shot effects
 * all go through Play on the component's own AudioSource, so a new effect replaces one still
 * playing. Music and reward loops use separate serialized sources that start and stop
 * independently. Main music and gameplay music exclude each other: starting one stops the other.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(AudioSource))]
[RequireComponent(typeof(AudioListener))]
public class SoundManager : MonoBehaviour
{
    #region Klass
    [SerializeField] AudioSource mainMusicSource;
    [SerializeField] AudioSource gamePlaySource;
    [SerializeField] AudioSource rewardBackgroundSource;
    [SerializeField] AudioSource rewardBackgroundSource2;
    [SerializeField] AudioSource rewardBackgroundSource3;
    [SerializeField] AudioClip[] gameMusic;

    [SerializeField] AudioClip clickClip;
    [SerializeField] AudioClip openHintClip;
    [SerializeField] AudioClip openPopupClip;
    [SerializeField] AudioClip openRecieveHintClip;
    [SerializeField] AudioClip[] removeClip;
    [SerializeField] AudioClip compeletWordClip;
    [SerializeField] AudioClip compeletePackClip;
    [SerializeField] AudioClip openPurchaseMenuClip;
    [SerializeField] AudioClip sendCoinClip;
    [SerializeField] AudioClip coinRewardDoneClip;
    [SerializeField] AudioClip unlockPackClip;
    [SerializeField] AudioClip popupClick;

    [SerializeField] AudioClip[] keyboardSound;
    AudioListener listener;
    AudioSource source;
    AudioSource unlockSound;
    private static SoundManager instance;
    private int lastMusicIndex;
    #endregion
    #region Property
    public static SoundManager Ins
    {
        get
        {
            return instance;
        }
    }
    /// <summary>
    /// The getter reads the main music volume only. The setter writes both the main and gameplay
    /// sources and leaves the reward sources alone.
    /// </summary>
    public float MusicActivation
    {
        get
        {
            return mainMusicSource.volume;
        }
        set
        {
            mainMusicSource.volume = value;
            gamePlaySource.volume = value;
        }
    }
    #endregion
    #region CoreMehtod
    /// <summary>
    /// Ins stays null until this runs, because instance is set here rather than in Awake. The
    /// unlock clip gets its own added AudioSource, so other effects routed through Play do not cut
    /// it off. Playing and then stopping the table-complete source also stops gameplay music.
    /// </summary>
    public void Initilize()
    {
        listener = GetComponent<AudioListener>();
        source = GetComponent<AudioSource>();
        unlockSound = gameObject.AddComponent<AudioSource>();
        unlockSound.clip = unlockPackClip;
        listener.enabled = true;
        instance = this;
        PlayCompeleteTableMusic();
        StopCompeleteTable();
    }
    #endregion
    #region PlayerMethod
    /// <summary>
    /// Setting the clip and calling Play restarts the shared source from the beginning.
    /// </summary>
    void Play(AudioClip clip)
    {

        source.clip = clip;
        source.Play();
    }
    public void PlayClick()
    {
        Play(clickClip);
    }

    public void StopMainMusic()
    {
        mainMusicSource.Stop();
    }

    public void PlayMainMusic()
    {
        StopGamePlayMusic();
        mainMusicSource.Play();
    }

    /// <summary>
    /// Remembers the index so the overload without parameters restarts the same track.
    /// lastMusicIndex starts at 0, so that overload plays the first track if no index was ever
    /// given. An index outside gameMusic throws.
    /// </summary>
    public void PlayGamePlayMusic(int clipIndex)
    {
        StopMainMusic();
        gamePlaySource.clip = gameMusic[clipIndex];
        lastMusicIndex = clipIndex;
        gamePlaySource.Play();
    }
    public void PlayGamePlayMusic()
    {
        StopMainMusic();
        gamePlaySource.clip = gameMusic[lastMusicIndex];
        gamePlaySource.Play();
    }
    public void PlayOpenHint()
    {
        Play(openHintClip);
    }
    public void PlayOpenPopUp()
    {
        Play(openPopupClip);
    }
    public void PlayRecieveHint()
    {
        Play(openRecieveHintClip);
    }
    public void PlayClearGuessBar()
    {
        // The upper bound of the int Random.Range is exclusive, so any clip in the array can be
        // picked. An empty array makes the index 0, which is out of range.
        int clipIndex = Random.Range(0, removeClip.Length);
        Play(removeClip[clipIndex]);
    }
    public void PlayCompleteWord()
    {
        Play(compeletWordClip);
    }
    public void PlayKeyboardClick()
    {
        int keyIndex = Random.Range(0, keyboardSound.Length);
        Play(keyboardSound[keyIndex]);
    }
    void StopGamePlayMusic()
    {
        gamePlaySource.Stop();
    }
    /// <summary>
    /// Stops gameplay music but leaves main music running.
    /// </summary>
    public void PlayCompeleteTableMusic()
    {
        StopGamePlayMusic();
        rewardBackgroundSource3.Play();
    }
    public void StopCompeleteTable()
    {
        rewardBackgroundSource3.Stop();
    }
    public void PlaySendCoin()
    {
        Play(sendCoinClip);
    }
    public void PlayRewardBackSound()
    {
        rewardBackgroundSource.Play();
    }
    public void StopRewardBackSound()
    {
        rewardBackgroundSource.Stop();
    }
    public void PlayCoinRewardDone()
    {
        Play(coinRewardDoneClip);
    }
    public void PlayUnlockPack()
    {
        unlockSound.Play();
    }
    internal void PlayStarGift()
    {
        rewardBackgroundSource2.Play();
    }
    public void StopStarGift()
    {
        rewardBackgroundSource2.Stop();
    }
    public void PlayPopupClick()
    {
        Play(popupClick);
    }
    public void PlayCompletePack()
    {
        Play(compeletePackClip);
    }
    public void PlayPurchaseMenu()
    {
        Play(openPurchaseMenuClip);
    }
    #endregion
}

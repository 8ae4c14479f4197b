/*
 * Drives the frying effects and sound. The put-food particles, the smoke and a looping clip start
 * together and stop together, while the heat particles have only a start call. Start halts the
 * put-food and smoke systems and builds the audio source, so it must run before any of the play or
 * stop methods.
 */
using DG.Tweening;
using UnityEngine;

public class FryEffect : MonoBehaviour
{
    [SerializeField]
    ParticleSystem smokeEffct;
    [SerializeField]
    ParticleSystem hotEffct;
    [SerializeField]
    ParticleSystem putFoodEffct;

    AudioSource putFoodSound;
    // Use this for initialization
    void Start()
    {
        putFoodEffct.Stop();
        smokeEffct.Stop();

        // The AudioSource is added at runtime rather than serialized, so putFoodSound stays null
        // until Start has run.
        putFoodSound = gameObject.AddComponent<AudioSource>();

        putFoodSound.clip = SoundManager.Instance.LoadSound("05013");
        // Looping keeps the clip sounding until StopPutFoodEffect is called, however long the
        // put-food effect stays on.
        putFoodSound.loop = true;
    }

    /// <summary>
    /// 食物投放下去的特效
    /// </summary>
    public void PlayPutFoodEffect()
    {
        // The isPlaying guards make repeated calls harmless: a system that is already playing is
        // left alone instead of being told to play again.
        if (!putFoodEffct.isPlaying)
        {
            putFoodEffct.Play();
        }

        PlaySmokeEffct();
        if (!putFoodSound.isPlaying)
        {
            putFoodSound.Play();
        }
    }

    /// <summary>
    /// 食物投放下去的特效
    /// </summary>
    public void StopPutFoodEffect()
    {
        if (putFoodEffct.isPlaying)
        {
            putFoodEffct.Stop();
        }

        StopSmokeEffect();

        if (putFoodSound.isPlaying)
        {
            putFoodSound.Stop();
        }
    }

    /// <summary>
    /// 烟雾效果
    /// </summary>
    public void PlaySmokeEffct()
    {
        if (!smokeEffct.isPlaying)
        {
            smokeEffct.Play();
        }
    }

    /// <summary>
    /// 烟雾效果
    /// </summary>
    public void StopSmokeEffect()
    {
        if (smokeEffct.isPlaying)
        {
            smokeEffct.Stop();
        }
    }

    /// <summary>
    /// 高温效果
    /// </summary>
    public void PlayHotEffect()
    {
        if (!hotEffct.isPlaying)
        {
            hotEffct.Play();
        }
    }
}

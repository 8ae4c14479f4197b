/*
 * Drives a character that walks in along one waypoint path, answers clicks with an animation, a
 * sound and a particle burst, and carries a finished dessert out along a second path. Both walks
 * build a path from the children of a path transform, keyed by normalized cumulative distance, and
 * move the object by sampling that path each frame over a fixed time. Running coroutines are kept
 * in fields so that a new click or serve request stops the previous one before starting again. The
 * character and clothing animators get the same triggers so they stay in step, and the plate
 * animator joins them during serving.
 */
using BakingCommon;
using DG.Tweening;
using LDFW.Math;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

public class MiaoMiaoController : Singleton<MiaoMiaoController>, IPointerClickHandler
{
    /// <summary>
    /// Its children, in sibling order, are the waypoints of the entry walk in WelcomePlayAnimation;
    /// the serve path below is read the same way.
    /// </summary>
    public Transform miaoMiaoPreBakingPathTransform;
    public Transform miaoMiaoPostBakingPathTransform;

    public Transform helpPoint;     //帮助使用的空节点

    public ParticleSystem loveEffect;   //点击喵喵时播放的特效

    protected  Animator charAnimator;    //角色动画控制器
    protected Animator clotheAnimator;  //衣服动画控制器
    protected Animator plateAnimator;    //放甜点的盘子的动画控制器

    private IEnumerator serveDessertIEnumerator;    //上甜点的协程
    private IEnumerator playAnimation;  //点击时播放的动画;在本身还沉浸于上一个播放动画时将其顶掉最主要目的为了让特效与动画同步

    private Action onServeDessertFinished;  //上甜点结束后的回调

    private AudioSource clickSound;

    public void Awake()
    {
        base.Awake();
        charAnimator = transform.Find("Character").GetComponent<Animator>();
        clotheAnimator = transform.Find("Clothe").GetComponent<Animator>();
        plateAnimator = transform.Find("Plate").GetComponent<Animator>();
        // The plate stays hidden at zero scale until ServeDessertCoroutine sets it to full size.
        plateAnimator.transform.localScale = Vector3.zero;

        // A dedicated AudioSource lets Standby2 stop and replay the click sound without affecting
        // other audio; its clip is assigned in Start.
        clickSound = gameObject.AddComponent<AudioSource>();
        
    }

    public void Start()
    {
        clickSound.clip = SoundManager.Instance.LoadSound("02022");      
    }

    public void Standby()
    {
        charAnimator.SetTrigger("standby");
        clotheAnimator.SetTrigger("standby");
    }

    /// <summary>
    /// The sound starts half a second after the triggers and the particle effect four seconds after
    /// them, so both line up with the animation.
    /// </summary>
    public IEnumerator Standby2()
    {
        charAnimator.SetTrigger("standby2");
        clotheAnimator.SetTrigger("standby2");

        clickSound.Stop();
        clickSound.PlayDelayed(0.5f);
        yield return new WaitForSeconds(4);

        loveEffect.Play();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Stopping the effect and the earlier coroutine means a quick second click restarts the
        // timing from zero, instead of an older coroutine firing the effect at the wrong moment.
        if (loveEffect.isPlaying)
            loveEffect.Stop();
        if (playAnimation != null)
            StopCoroutine(playAnimation);
        playAnimation = Standby2();
        StartCoroutine(playAnimation);
    }

    public void ServeDessert(Transform resultDessert,Action endAction)
    {
        DebugLogger.Log($"ResultDessert = {resultDessert.name}, id = {resultDessert.gameObject.GetInstanceID()}");
        // The callback is kept in a field and invoked by the coroutine once the walk passes 60% of
        // its time.
        onServeDessertFinished = endAction;
        // A second call stops the running serve, so only one coroutine moves the object at a time.
        if (serveDessertIEnumerator != null)
            StopCoroutine(serveDessertIEnumerator);
        serveDessertIEnumerator = ServeDessertCoroutine(resultDessert);
        StartCoroutine(serveDessertIEnumerator);
    }

    private IEnumerator ServeDessertCoroutine(Transform resultDessert)
    {
        // With the collider off, clicks cannot reach OnPointerClick and interrupt the serve
        // animation.
        GetComponent<Collider>().enabled = false;
        transform.localEulerAngles = new Vector3(0, -13, 0);
        yield return new WaitForSeconds(0.5f);

        //镜头切到主流程相机
        (BaseCameraController.currentCameraController as KitchenScene.KitchenSceneMainCameraController).MoveToSceneGeneralCamera(0.5f);
        yield return null;

        Transform targetDessert = Singleton<KitchenScene.KitchenSceneDessertPositionController>.Instance.GenerateDessert(resultDessert);
        targetDessert.localScale = Vector3.one * 0.5f;
        yield return null;

        // Each key time is the distance walked up to that waypoint divided by the total length,
        // which keeps speed even across segments of different length; waypoints 2 and 6 units
        // apart give accTmp 0, 2, 8 and keys 0, 0.25, 1.
        int count = miaoMiaoPostBakingPathTransform.childCount;
        float[] tmp = new float[count];
        float[] accTmp = new float[count];
        tmp[0] = 0;
        for (int i = 1; i < count; ++i)
        {
            tmp[i] = (miaoMiaoPostBakingPathTransform.GetChild(i).position - miaoMiaoPostBakingPathTransform.GetChild(i - 1).position).magnitude;
            accTmp[i] = accTmp[i - 1] + tmp[i];
        }
        LDFWPath path = new LDFWPath();
        for (int i = 0; i < count - 1; ++i)
        {
            path.AddKeyFrame(miaoMiaoPostBakingPathTransform.GetChild(i).position, accTmp[i] / accTmp[count - 1]);
        }
        // The last key is set to exactly 1 instead of being computed from the distances.
        path.AddKeyFrame(miaoMiaoPostBakingPathTransform.GetChild(count - 1).position, 1);
        transform.position = path.Evaluate(0);

        // Parenting to helpPoint makes the dessert move with the character along the path.
        targetDessert.SetParent(helpPoint);
        targetDessert.localPosition = Vector3.zero;
        targetDessert.localScale = Vector3.one * 0.3f;
        targetDessert.localEulerAngles = new Vector3(90, 0, 0);



        float timeToScreen = 5;
        float timeRecord = 0;

        plateAnimator.transform.localScale = Vector3.one;

        charAnimator.SetTrigger("dish2");
        clotheAnimator.SetTrigger("dish2");
        plateAnimator.SetTrigger("dish2");
        SoundManager.Instance.PlayVoice("v02056");
        // The wait before walking is 2.5 seconds when the language is not "zh" and 1.5 seconds
        // otherwise.
        if (Talmenix.Uno.BasicEntryInternalExt.GetLanguage(Talmenix.Uno.LazyEasyAccess<Talmenix.Uno.BasicEntry>.Ins) != "zh")
        {
            yield return new WaitForSeconds(2.5f);
        }
        else
            yield return new WaitForSeconds(1.5f);

        charAnimator.SetTrigger("dish3");
        clotheAnimator.SetTrigger("dish3");
        plateAnimator.SetTrigger("dish3");

        SoundManager.Instance.PlaySound("11001", 0, true);
        // With timeToScreen at 5, this loop runs for 3 seconds and then fires the callback while 2
        // seconds of path remain. timeRecord carries over, so the second loop resumes from the
        // same point.
        while (timeRecord < timeToScreen * 0.6f)
        {
            transform.position = path.Evaluate(Mathf.Clamp(timeRecord / timeToScreen, 0, 1));
            // Aiming at a point 1% further along keeps the character facing its direction of
            // travel.
            transform.LookAt(path.Evaluate(Mathf.Clamp(timeRecord / timeToScreen + 0.01f, 0, 1)));
            yield return null;
            timeRecord += Time.deltaTime;
        }
        onServeDessertFinished();

        while (timeRecord < timeToScreen)
        {
            transform.position = path.Evaluate(Mathf.Clamp(timeRecord / timeToScreen, 0, 1));
            transform.LookAt(path.Evaluate(Mathf.Clamp(timeRecord / timeToScreen + 0.01f, 0, 1)));
            yield return null;
            timeRecord += Time.deltaTime;
        }
    }

    public IEnumerator WelcomePlayAnimation()
    {
        GetComponent<Collider>().enabled = false;
        transform.localScale = Vector3.zero;

        int count = miaoMiaoPreBakingPathTransform.childCount;
        float[] tmp = new float[count];
        float[] accTmp = new float[count];
        tmp[0] = 0;
        for (int i = 1; i < count; ++i)
        {
            tmp[i] = (miaoMiaoPreBakingPathTransform.GetChild(i).position - miaoMiaoPreBakingPathTransform.GetChild(i - 1).position).magnitude;
            accTmp[i] = accTmp[i - 1] + tmp[i];
        }
        LDFWPath path = new LDFWPath();
        for (int i = 0; i < count - 1; ++i)
        {
            path.AddKeyFrame(miaoMiaoPreBakingPathTransform.GetChild(i).position, accTmp[i] / accTmp[count - 1]);
        }
        path.AddKeyFrame(miaoMiaoPreBakingPathTransform.GetChild(count - 1).position, 1);
        transform.position = path.Evaluate(0);
        transform.localScale = Vector3.one;

        yield return null;

        charAnimator.SetTrigger("walk");
        clotheAnimator.SetTrigger("walk");

        SoundManager.Instance.PlayVoice("v02001");
        SoundManager.Instance.PlaySound("11001", 0, true);
        float timeToScreen = 4;
        float timeRecord = 0;
        // The entry walk takes 4 seconds, and the collider is enabled only after arrival, so
        // clicks are ignored until then.
        while (timeRecord < timeToScreen)
        {
            transform.position = path.Evaluate(Mathf.Clamp(timeRecord / timeToScreen, 0, 1));
            transform.LookAt(path.Evaluate(Mathf.Clamp(timeRecord / timeToScreen + 0.01f, 0, 1)));
            yield return null;
            timeRecord += Time.deltaTime;
        }

        charAnimator.SetTrigger("standby");
        clotheAnimator.SetTrigger("standby");

        GetComponent<Collider>().enabled = true;
    }
}

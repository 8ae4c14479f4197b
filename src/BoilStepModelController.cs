/*
 * Stages the boiling step's 3D props with DOTween: Awake hides the pot and the scoop, and later
 * calls slide them in along short local paths. InitModel moves the pot along its path from the
 * first waypoint to its scene position while growing it from 0.8 to full scale. The end of the
 * path starts the oven particles, and the end of the scale tween starts the boil sounds.
 * ResetBreakEgg spawns a fresh egg prefab under this object and tweens it into place. ResetStir
 * moves the scoop along its own path in the same way. HotEffect is started on its own, at a fixed
 * pose relative to whatever parent it was last given.
 */
using DG.Tweening;
using LDFW.Tweener;
using UnityEngine;

/// <summary>
/// 搅拌操作3D场景元素
/// </summary>
public class BoilStepModelController : MonoBehaviour
{
    /// <summary>
    /// 搅拌工具
    /// </summary>
    public Transform ScoopParent;
    /// <summary>
    /// 搅拌工具的原始坐标
    /// </summary>
    [HideInInspector]
    public Vector3 ScoopParentInitPos;

    /// <summary>
    /// 锅
    /// </summary>
    public Transform Boiler;

    public ParticleSystem ovenEffect;
    public ParticleSystem HotEffect;

    private Transform breakEggObj;
    /// <summary>
    /// Waypoints are in the parent's local space. Awake replaces the last one with the pot's placed
    /// position, so the path ends where the scene put the pot.
    /// </summary>
    private Vector3[] boilerLocalPath = new Vector3[]{
        new Vector3(0.3724f, 0.1f, 0.361f), new Vector3(0.399f, -0.095f, 0.23f), new Vector3(0.3092f, -0.095f, 0.0835f)
    };
    private Vector3[] scoopLocalPath = new Vector3[]{
        new Vector3(-0.115f, 0.114f, -0.215f), new Vector3(0.447f, -0.192f, -0.123f), new Vector3(0.459f, -0.445f, -0.141f)
    };

    void Awake()
    {
        ScoopParent.gameObject.SetActive(false);
        Boiler.gameObject.SetActive(false);

        // This reads the position before InitModel moves the pot to the first waypoint, so the
        // authored placement is kept as the landing point.
        boilerLocalPath[boilerLocalPath.Length - 1] = Boiler.localPosition;
    }

    /// <summary>
    /// 初始化煎锅3D模型
    /// </summary>
    public void InitModel(float durarion)
    {       
        Boiler.localPosition = boilerLocalPath[0];
        Boiler.localScale = Vector3.one * 0.8f;

        Boiler.gameObject.SetActive(true);

        // OutCubic slows the pot as it lands, and the oven effect starts only when the path
        // finishes.
        Boiler.DOLocalPath(boilerLocalPath, durarion, PathType.Linear, PathMode.Full3D)
            .SetEase(Ease.OutCubic).OnComplete(PlayEffect);
        // The scale tween is 0.2 s shorter than the path, so the sounds begin just before the pot
        // stops. For example, durarion 1 gives a 0.8 s scale tween.
        Boiler.DOScale(Vector3.one, durarion - 0.2f).OnComplete(PlayBoilSound);
    }    

    private void PlayBoilSound()
    {
        SoundManager.Instance.PlaySound("03001", 0, true);
        SoundManager.Instance.PlaySound("03002", 0.1f, true);
    }

    private void PlayEffect()
    {
        ovenEffect.Play();       
    }

    public void PlayHotEffet()
    {
        // The guard stops a running effect from being moved and restarted mid-play.
        if (!HotEffect.isPlaying)
        {
            HotEffect.transform.localPosition = new Vector3(0.02865f, -0.9367f, -0.0287f);
            HotEffect.transform.localEulerAngles = new Vector3(-89.981f, 0f, 55.132f);
            HotEffect.Play();
        }        
    }

    public void SetHotEffectParent(Transform parent)
    {
        HotEffect.transform.parent = parent;
    }
   
    /// <summary>
    /// 破蛋
    /// </summary>
    public KitchenScene.EggIngredientController ResetBreakEgg()
    {
        // A new instance is created on every call, and breakEggObj keeps only the latest one.
        breakEggObj = (UnityEngine.Object.Instantiate(Resources.Load("KitchenScene/MixerStep/eggBreak")) as GameObject).transform;
        breakEggObj.SetParent(transform);       

        // The egg is tweened from the first point to the second over 0.5 s.
        breakEggObj.gameObject.AddComponent<LDFWTweenPosition>().InitAutoDestroyComponent(
            new Vector3(-0.001f, -0.268f, -0.764f), new Vector3(0.42f, -0.268f, -0.276f), 0.5f);
        breakEggObj.localEulerAngles = new Vector3(0f, -45f, 0);

        var egg = breakEggObj.GetComponent<KitchenScene.EggIngredientController>();
        egg.ResetEffectBoilStep();
        egg.Reset(false, true);

        return egg;
    }  

    public LDFWTweenBase ResetStir()
    {
        // The scoop's position before this call is saved so a caller can restore it later.
        ScoopParentInitPos = ScoopParent.localPosition;
        ScoopParent.localPosition = new Vector3(0.459f, -0.410f, -0.141f);

        // The fixed pose from above becomes the path's end, and the scoop then jumps to the first
        // waypoint and travels to that pose in 1 s.
        scoopLocalPath[scoopLocalPath.Length - 1] = ScoopParent.localPosition;
        ScoopParent.localPosition = scoopLocalPath[0];

        ScoopParent.gameObject.SetActive(true);

        ScoopParent.DOLocalPath(scoopLocalPath, 1f, PathType.Linear, PathMode.Full3D)
            .SetEase(Ease.OutCubic);

        return null;        
    }
}

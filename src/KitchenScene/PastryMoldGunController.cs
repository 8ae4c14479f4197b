/*
 * Runs a pastry-mold gun. Awake swaps the endpoints of the body and hand tweens, turns the
 * animator off, empties the liquid level and leaves only the gun's own collider active.
 * SetTargetPastry enables the body and hand colliders and arms a hand-press handler. One press
 * starts two coroutines in parallel: one raises the target pastry's mold level over a second, and
 * the other plays a 1.5 s squeeze that tilts the gun, shows a spawned squeeze model and drains one
 * push's share of ingredient. Init sets how many pushes empty the gun, and currentPushCount counts
 * them across presses.
 */
using System.Collections;
using BakingCommon;
using KitchenScene;
using LDFW.Tweener;
using UnityEngine;
using UnityEngine.EventSystems;

namespace KitchenScene
{
public class PastryMoldGunController : MonoBehaviour
{
    public Transform gunBody;
    public Transform gunHand;
    public Transform gunEnd;

    public Transform ingredient;

    public LDFWTweenPosition gunPositionTweener;
    public LDFWTweenRotation gunRotationTweener;

    public SkinnedMeshRenderer ingredientSkinnedMeshRenderer;
    public SkinnedMeshRenderer gunEndSkinnedMeshRenderer;

    public Collider selfCollider;
    public Collider bodyCollider;
    public Collider handCollider;

    public BaseInputDetector handInputDetector;
    public BaseInputDetector bodyInputDetector;

    /// <summary>
    /// Number of squeezes that empty the gun; each squeeze lowers the level by 1/targetPushCount.
    /// </summary>
    public int targetPushCount = 0;
    public int currentPushCount = 0;

    private LDFWTweenPosition gunBobyPositionTweener;
    private LDFWTweenRotation gunBodyRotationTweener;
    private LDFWTweenPosition gunHandPositionTweener;

    private Animator animatorController;
    private float ingredientPercentage = 0.0f;

    public bool isPastryMoldingFinished;
    private IPastryMoldsPastry targetPastry;

    private Material ingredientMaterial;

    void Awake()
    {
        gunBobyPositionTweener = gunBody.GetComponent<LDFWTweenPosition>();
        gunBodyRotationTweener = gunBody.GetComponent<LDFWTweenRotation>();
        gunHandPositionTweener = gunHand.GetComponent<LDFWTweenPosition>();

        // SwitchGunBody swaps the hand tween again on every call, so the hand's direction
        // alternates with each open or close.
        gunBobyPositionTweener.SwitchFromAndTo();
        gunBodyRotationTweener.SwitchFromAndTo();
        gunHandPositionTweener.SwitchFromAndTo();

        animatorController = GetComponent<Animator>();
        // The animator stays off until the first squeeze enables it to fire onButtonPressed.
        animatorController.enabled = false;

        SetLiquidIngredientLevel(0.0f);

        selfCollider.enabled = true;
        bodyCollider.enabled = false;
        handCollider.enabled = false;

        // Renderer.material gives this renderer its own material instance, so SetIngredientColor
        // tints only this gun's ingredient.
        ingredientMaterial = gunBody.GetChild(0).GetComponent<SkinnedMeshRenderer>().material;
    }

    public void Init(int pushCount)
    {
        currentPushCount = 0;
        targetPushCount = pushCount;
    }

    public void SwitchGunBody(bool isOpen)
    {
        if (isOpen)
        {
            SoundManager.Instance.PlaySound("04008", 0, true, false, false);
            // Opening waits 0.5 s and then moves the hand over 0.5 s; closing plays at once with
            // the tween's existing timing.
            gunHandPositionTweener.startDelay = 0.5f;
            gunHandPositionTweener.duration = 0.5f;
            gunHandPositionTweener.SwitchFromAndTo();
            gunHandPositionTweener.PlayWithDelay();
        }
        else
        {
            SoundManager.Instance.PlaySound("04010", 0, true, false, false);
            gunHandPositionTweener.SwitchFromAndTo();
            gunHandPositionTweener.Play();
        }
    }

    public void SetLiquidIngredientLevel(float percentage)
    {
        ingredientPercentage = percentage;

        // Levels at or below 0.01 hide the mesh, and higher levels show it. The blend weight is
        // inverted: a level of 0.75 gives 100 - 75 = 25, so a full gun has weight 0 and an empty
        // one 100.
        if (percentage <= 0.01f)
        {
            ingredientSkinnedMeshRenderer.enabled = false;
        }
        else if (!ingredientSkinnedMeshRenderer.enabled)
        {
            ingredientSkinnedMeshRenderer.enabled = true;
        }

        ingredientSkinnedMeshRenderer.SetBlendShapeWeight(0, 100.0f - percentage * 100.0f);
    }

    public void SetGunEndLevel(float percentage)
    {
        // Same inverse mapping as the liquid level, but this renderer is never hidden.
        gunEndSkinnedMeshRenderer.SetBlendShapeWeight(0, 100.0f - percentage * 100.0f);
    }

    public float GetLiquidIngredientLevel()
    {
        return ingredientPercentage;
    }

    public void SetTargetPastry(IPastryMoldsPastry pastry)
    {
        isPastryMoldingFinished = false;
        targetPastry = pastry;
        // Input moves from the gun as a whole to its body and hand colliders.
        selfCollider.enabled = false;
        bodyCollider.enabled = true;
        handCollider.enabled = true;
        handInputDetector.InitActions(null, null, OnHandPointerDown, null, null, null);
    }

    public void OnHandPointerDown(PointerEventData eventData)
    {
        // Clearing the handlers makes one press run one squeeze; another squeeze needs
        // SetTargetPastry to re-arm it.
        handInputDetector.InitActions(null, null, null, null, null, null);
        StartCoroutine(PastryMoldCoroutine(1.0f));
        StartCoroutine(PlayPastryGunActionCoroutine(1.5f));
    }

    private IEnumerator PastryMoldCoroutine(float pastryMoldingTime)
    {
        float elapsedTime = 0.0f;

        // Reports elapsed / total each frame before adding deltaTime, so the last value passed
        // stays below 1; completion is signalled through isPastryMoldingFinished.
        while (elapsedTime < pastryMoldingTime)
        {
            targetPastry.SetPastryMoldsLevel(elapsedTime / pastryMoldingTime);
            yield return null;
            elapsedTime += Time.deltaTime;
        }

        isPastryMoldingFinished = true;
    }

    private IEnumerator PlayPastryGunActionCoroutine(float actionTime)
    {
        // Example: with targetPushCount 4 and currentPushCount 1, left is 1 - 1/4 = 0.75, the
        // count becomes 2, and right is 1 - 2/4 = 0.5, so this squeeze drains from 0.75 to 0.5.
        float leftIngredientPercentage = 1.0f - (float)currentPushCount / (float)targetPushCount;
        currentPushCount++;
        float rightIngredientPercentage = 1.0f - (float)currentPushCount / (float)targetPushCount;

        KitchenSceneMainCameraController mainController = BaseCameraController.currentCameraController as KitchenSceneMainCameraController;
          
        animatorController.enabled = true;
        animatorController.SetTrigger("onButtonPressed");

        var gunPosition = transform.localPosition;
        var gunRotate = transform.localEulerAngles;
        var targetPosition = Vector3.zero;
        var targetRotate = Vector3.zero;
        string pastryType = string.Empty;
        string sound = string.Empty;
 
         // Egg tart and cake share a resource path and sound and differ only in target position;
         // every other dessert uses a second path and position.
         if (GlobalGameState.currentDessertType == DessertType.EggTart )
        {
            targetPosition = new Vector3(-0.135f, 0.180f, 0.157f);
            targetRotate = new Vector3(0, 0, 300);
            pastryType = "KitchenScene/PastryMoldsStep/挤出奶油";
            sound = "04011";
        }
        else if (GlobalGameState.currentDessertType == DessertType.Cake)
        {
            targetPosition = new Vector3(-0.1331f, 0.316f, 0.153f);
            targetRotate = new Vector3(0, 0, 300);
            pastryType = "KitchenScene/PastryMoldsStep/挤出奶油";
            sound = "04011";
        }
        else
        {
            targetPosition = new Vector3(-0.153f, 0.170f, 0.175f);
            targetRotate = new Vector3(0, 0, 300);
            pastryType = "KitchenScene/PastryMoldsStep/挤出曲奇";
            sound = "04011";
        }
        // 生成模型
        var pastry = CommonFunctions.InstantiateResourceAtDefaultPosition(pastryType);
        // Parented under this gun child so the squeeze model follows the gun during its tween.
        pastry.SetParent(transform.Find("help_naiyouqiang").transform);
        pastry.localPosition = new Vector3(0.228f, 0.101f, 0.002f);
        pastry.localEulerAngles = new Vector3(18.076f, 92.513f, -83.644f);
        pastry.localScale = new Vector3(1, 1, 1);
        pastry.gameObject.SetActive(true);


        //播放挤出音效
        SoundManager.Instance.PlaySound(sound, 0.0f, true, false, false);

        // 挤压动画
        gunPositionTweener.Init(transform.localPosition, targetPosition, actionTime * 0.25f, 0f, true);
        // Each tween lasts a quarter of actionTime, 0.375 s for the 1.5 s passed in, so the gun
        // reaches its pose within the first half.
        gunRotationTweener.Init(transform.localEulerAngles, targetRotate, actionTime * 0.25f, 0f, true);

        float time = 0f;
        // The first half uses t from 0 to 0.5, so in the example the level goes from 0.75 to 0.625
        // while the squeeze model is shown.
        while (time < actionTime * 0.5f)
        {
            SetLiquidIngredientLevel(Mathf.Lerp(leftIngredientPercentage, rightIngredientPercentage, time / actionTime));
            SetGunEndLevel(Mathf.Lerp(leftIngredientPercentage, rightIngredientPercentage, time / actionTime));
            yield return null;
            time += Time.deltaTime;
        }

        // The squeeze model is removed at the midpoint, as the gun tweens back toward its starting
        // pose.
        Destroy(pastry.gameObject);
        // 挤压结束后恢复原模型位置
        gunPositionTweener.PlayReverse();
        gunRotationTweener.PlayReverse();


        // Continues t from 0.5 up to 1, taking the example level from 0.625 toward 0.5.
        float time2 = actionTime * 0.5f;
        while (time2 < actionTime)
        {
            SetLiquidIngredientLevel(Mathf.Lerp(leftIngredientPercentage, rightIngredientPercentage, time2 / actionTime));
            SetGunEndLevel(Mathf.Lerp(leftIngredientPercentage, rightIngredientPercentage, time2 / actionTime));
            yield return null;
            time2 += Time.deltaTime;
        }

    }

    public void SetIngredientColor(Color color)
    {
        ingredientMaterial.SetColor("_Color", color);
    }
}
}

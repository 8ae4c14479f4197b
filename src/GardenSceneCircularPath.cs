using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Empty MonoBehaviour; Start and Update do nothing.
/// </summary>
public class GardenSceneCircularPath : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}

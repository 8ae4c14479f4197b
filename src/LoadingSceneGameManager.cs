/*
 * Runs the loading screen between scenes: it shows the garden or the normal loading objects to
 * match the scene being loaded, frees memory, waits until the scene loader finishes, then destroys
 * itself.
 */
using System;
using System.Collections;
using Talmenix.Uno;
using UnityEngine;

public class LoadingSceneGameManager : BakingCommon.Singleton<LoadingSceneGameManager>
{
	public Transform loadingModel;

	public GameObject[] normalLoadingObjects;

	public GameObject[] gardenLoadingObjects;

	private void Awake()
	{
		if (BakingCommon.Singleton<SoundManager>.Instance != null)
		{
			BakingCommon.Singleton<SoundManager>.Instance.StopAllSounds();
		}
		base.StartCoroutine(this.GameProcessCoroutine());
	}

	protected IEnumerator GameProcessCoroutine()
	{
        // Keeps this object alive through the scene switch so that the coroutine can go on
        // polling.
        UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
        bool isGardenScene = UnoSceneLoader.NextSceneName.Equals(Extensions.ToStringScene(SceneType.Garden));
        foreach (GameObject gardenObject in this.gardenLoadingObjects)
        {
            gardenObject.SetActive(isGardenScene);
        }
        foreach (GameObject normalObject in this.normalLoadingObjects)
        {
            normalObject.SetActive(!isGardenScene);
        }
        Time.timeScale = 1f;
        Resources.UnloadUnusedAssets();
        GC.Collect();

        // Polls every 0.1 seconds; after that it waits another 0.1, plus 0.5 more when the next
        // scene is the welcome scene, before removing the loading screen.
        while (UnoSceneLoader.IsLoading)
        {
            yield return new WaitForSeconds(0.1f);
        }
        yield return new WaitForSeconds(0.1f);

        if (UnoSceneLoader.NextSceneName.Equals(Extensions.ToStringScene(SceneType.Welcome)))
        {
            yield return new WaitForSeconds(0.5f);
        }
        base.gameObject.SetActive(false);
        UnityEngine.Object.DestroyImmediate(base.gameObject);
    }
}

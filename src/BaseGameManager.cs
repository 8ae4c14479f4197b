/*
 * Base for scene managers that set up shared state in Awake and run a game-flow coroutine that a
 * subclass supplies. Awake loads the language and player prefs, creates a SoundManager if none
 * exists, and counts locked desserts before publishing itself as CurrentGameManager.
 * StartGameProcess restarts the subclass's GameProcessCoroutine, and the background sound methods
 * act on backgroundAudioSource.
 */
using System.Collections;
using Talmenix.Uno;
using UnityEngine;
using XLua;

[LuaCallCSharp]
public abstract class BaseGameManager : MonoBehaviour
{
	#region 字段

	protected static BaseGameManager _currentGM;

	#endregion
	
	#region 其他字段

	protected    IEnumerator      gameProcessIEnumerator;
	public bool[] dessertUnlockStatus;
	public int    lockedDessertCount;

	public AudioSource backgroundAudioSource;

	#endregion

	#region 属性

	public static BaseGameManager CurrentGameManager
	{
		get => _currentGM; // 每一个BaseGameManager的Awake方法内部都会赋值
		protected set => _currentGM = value;
	}

	#endregion

	protected void Awake()
	{
		GlobalGameState.currentLanguage = BasicEntryInternalExt.GetLanguage(LazyEasyAccess<BasicEntry>.Ins);

		PlayerPrefsManager.InitPlayerPrefs();

		if (SoundManager.Instance == null)
		{
			var soundManagerGO = new GameObject("SoundManagerGO");
			soundManagerGO.AddComponent<SoundManager>().Reset();
		}

		dessertUnlockStatus = PlayerPrefsManager.GetDessertUnlockStatus();
		lockedDessertCount  = 0;
		// Counts false entries: the array [true,false,false] gives 2.
		for (var i = 0; i < dessertUnlockStatus.Length; ++i)
		{
			if (!dessertUnlockStatus[i])
			{
				++lockedDessertCount;
			}
		}

		CurrentGameManager = this;
	}

	public void StartGameProcess()
	{
		// 确保协程只启动一次
		if (gameProcessIEnumerator != null)
		{
			StopCoroutine(gameProcessIEnumerator);
		}

		// Calling again restarts the flow from its beginning instead of resuming it.
		gameProcessIEnumerator = GameProcessCoroutine();
		StartCoroutine(gameProcessIEnumerator);
	}

	protected abstract IEnumerator GameProcessCoroutine();

	protected abstract void CreateBackgroundSound();

	public virtual void PauseBackgroundSound()
	{
		// With no source assigned, this only logs and returns.
		if (backgroundAudioSource == null) 
		{
			DebugLogger.Log("backgroundAudioSource is null", null);
			return;
		}
		backgroundAudioSource.Pause();
	}

	public virtual void ResumeBackgroundSound()
	{
		if (backgroundAudioSource == null) 
		{
			DebugLogger.Log("backgroundAudioSource is null", null);
			return;
		}
		backgroundAudioSource.UnPause();
	}
}

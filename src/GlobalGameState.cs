/// <summary>
/// Holds process-wide flags and settings shared through static fields; Reset clears only the two
/// cooking flags and leaves the rest untouched.
/// </summary>
public static class GlobalGameState
{
  public static bool isCurrentlyCooking = false;
  public static bool isFirstEnteringBakingSceneSinceStartOfGame = true;
  public static bool isCookingPushedDessert = false;
  public static DessertType currentDessertType = DessertType.EggTart;
  public static bool shouldShowAd = false;
  public static int stencilMaskValue = 10;
  public static string dessertResultName = "[DessertResult]";
  /// <summary>
  /// Controllers reload their countdown from this value, so a change applies at their next restart.
  /// </summary>
  public static float indicationCountDownStartValue = 3f;
  public static string currentLanguage = "zh";
  public static float kitchenSceneBGMVolume = 0.6f;
  public static float gardenSceneBGMVolume = 0.6f;
  public static float welcomeSceneBGMVolume = 1f;

  public static void Reset()
  {
    GlobalGameState.isCurrentlyCooking = false;
    GlobalGameState.isCookingPushedDessert = false;
  }
}

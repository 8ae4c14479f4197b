using System;
using Talmenix.Cake;
using UnityEngine;
using UnityEngine.SceneManagement;

// The start: does the Unity player's part at launch. It registers the first scene with what it holds
// for the start-up flow, loads it, runs frames until the maker's welcome page has ended and the scene
// is running, then saves PlayerPrefs and exits.
public static class Program
{
    public static int Main()
    {
        SceneManager.RegisterScene("甜品屋", () =>
        {
            new GameObject("AppInit").AddComponent<AppInit>();
            new GameObject("EventSystemRecovery").AddComponent<EventSystemRecovery>();
            var back = new GameObject("BackKey");
            back.AddComponent<GoogleChannelBack>();
            back.AddComponent<BackButtonController>();
        });
        SceneManager.LoadScene("甜品屋");
        Engine.Step();
        bool ended = Engine.RunUntil(() => GameObject.Find("BBProductWelcomePage") == null, 10f);
        Engine.RunFor(0.5f);
        Debug.Log("Scene running: " + SceneManager.GetActiveScene().name);
        PlayerPrefs.Save();
        return ended ? 0 : 1;
    }
}

using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Baking.Tests
{
    /// <summary>
    /// Base of every test: a fresh stand-in engine, with PlayerPrefs in a file of its own.
    /// </summary>
    public abstract class EngineTest : IDisposable
    {
        protected readonly string prefsPath = Path.Combine(Path.GetTempPath(), "baking-prefs-" + Guid.NewGuid().ToString("N") + ".txt");

        protected EngineTest()
        {
            Engine.Reset();
            PlayerPrefs.FilePath = prefsPath;
            PlayerPrefs.DeleteAll();
            GlobalGameState.isFirstEnteringBakingSceneSinceStartOfGame = true;
            GlobalGameState.isCurrentlyCooking = false;
            GlobalGameState.isCookingPushedDessert = false;
            GlobalGameState.currentDessertType = DessertType.EggTart;
        }

        public void Dispose()
        {
            Engine.Reset();
            File.Delete(prefsPath);
        }
    }
}

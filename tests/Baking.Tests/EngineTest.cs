using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Baking.Tests
{
    /// <summary>
    /// Base of every test: a fresh stand-in engine, with PlayerPrefs in a file of its own. A test fails when the
    /// engine logged an exception during it.
    /// </summary>
    public abstract class EngineTest : IDisposable
    {
        protected readonly string prefsPath = Path.Combine(Path.GetTempPath(), "baking-prefs-" + Guid.NewGuid().ToString("N") + ".txt");
        private readonly List<Exception> loggedExceptions = new List<Exception>();

        protected EngineTest()
        {
            Debug.ExceptionLogged += loggedExceptions.Add;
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
            Debug.ExceptionLogged -= loggedExceptions.Add;
            File.Delete(prefsPath);
            Assert.True(loggedExceptions.Count == 0, "The engine logged an exception: " + string.Join("\n", loggedExceptions));
        }
    }
}

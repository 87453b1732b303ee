using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class GameCoreTests
    {
        static readonly List<string> order = new List<string>();

        static class Loader
        {
            public static IEnumerator Load()
            {
                order.Add("load start");
                yield return null;
                yield return null;
                order.Add("load end");
            }
        }

        static class User
        {
            public static IEnumerator Use()
            {
                order.Add("use");
                yield break;
            }
        }

        [Fact]
        public void StartupRunsAStepAfterTheTypeItDependsOnAndReportsFinished()
        {
            order.Clear();
            // Added first, but it waits for every initializer of Loader.
            SVStartupManager.AddInitializer(User.Use, typeof(Loader));
            SVStartupManager.AddInitializer(Loader.Load);
            bool completeCalled = false;
            SVStartupManager.CallWhenComplete(() => completeCalled = true);

            for (int frame = 0; frame < 100 && !SVStartupManager.Finished; frame++)
            {
                HostLoop.RunFrame();
            }

            Assert.True(SVStartupManager.Finished);
            Assert.True(completeCalled);
            Assert.Equal(new[] { "load start", "load end", "use" }, order);
            Object.Destroy(Object.FindObjectOfType<SVStartupManager>().gameObject);
            HostLoop.RunFrame();
        }
    }
}

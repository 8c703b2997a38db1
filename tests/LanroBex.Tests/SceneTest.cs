using System.Linq;
using UnityEngine;
using UnityStandIn;
using Xunit;

// The host keeps one scene, as Unity does: tests run one at a time, each on a new scene.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LanroBex.Tests
{
    /// <summary>Base of every test: a new empty scene in edit mode.</summary>
    public abstract class SceneTest
    {
        protected SceneTest() { Host.NewScene(); }

        /// <summary>Builds an inactive object with a component, as a scene holds it before play.</summary>
        protected static T Make<T>(string name = null) where T : Component
        {
            var go = new GameObject(name ?? typeof(T).Name);
            go.SetActive(false);
            return go.AddComponent<T>();
        }

        protected static bool Logged(LogType type, string part) => Host.Logs.Any(l => l.type == type && l.message.Contains(part));
    }
}

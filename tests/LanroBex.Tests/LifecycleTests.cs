using LanroBex.GameTools;
using UnityEngine;
using UnityStandIn;
using Xunit;

namespace LanroBex.Tests
{
    /// <summary>The host's lifecycle that the example and every job rest on, through real components.</summary>
    public class LifecycleTests : SceneTest
    {
        [Fact]
        public void ObjectBuiltInactiveWakesOnActivationAndStartsBeforeItsFirstUpdate()
        {
            var fps = Make<FPSController>("Player");
            fps.cameraPivot = new GameObject("Pivot").transform;
            fps.mainCamera = fps.cameraPivot.gameObject.AddComponent<Camera>();
            Host.EnterPlayMode();
            Assert.Equal(CursorLockMode.None, Cursor.lockState);

            fps.gameObject.SetActive(true);
            Assert.Equal(CursorLockMode.None, Cursor.lockState);
            Host.Frame();
            Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
            Assert.NotNull(fps.GetComponent<CharacterController>());
        }
    }
}

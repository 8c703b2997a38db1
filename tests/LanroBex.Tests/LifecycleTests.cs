using LanroBex.GameTools;
using LanroBex.LightBeamSystem;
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

        [Fact]
        public void EditModeRunsOnlyExecuteAlwaysComponents()
        {
            var sphere = new GameObject("Sphere").AddComponent<SphereLightSystem>();
            var timer = new GameObject("Timer").AddComponent<TimerEventManager>();
            int fired = 0;
            timer.timedEvents.Add(new TimerEventManager.TimedEvent { delay = 0f });
            timer.timedEvents[0].onTimedEvent.AddListener(() => fired++);

            Host.Frames(3);
            Assert.NotNull(sphere.GetComponent<MeshRenderer>().sharedMaterial);
            Assert.Equal(0, fired);

            Host.EnterPlayMode();
            Host.Frames(2);
            Assert.Equal(1, fired);
        }

        [Fact]
        public void CoroutinesWaitScaledTimeAndStopWhenTheObjectIsDeactivated()
        {
            var timer = Make<TimerEventManager>();
            int early = 0, late = 0;
            timer.timedEvents.Add(new TimerEventManager.TimedEvent { delay = 0.5f });
            timer.timedEvents.Add(new TimerEventManager.TimedEvent { delay = 2f });
            timer.timedEvents[0].onTimedEvent.AddListener(() => early++);
            timer.timedEvents[1].onTimedEvent.AddListener(() => late++);
            Host.EnterPlayMode();
            timer.gameObject.SetActive(true);

            Time.timeScale = 0.5f;
            Host.PlayFor(0.9f, 0.1f);
            Assert.Equal(0, early);
            Host.PlayFor(0.2f, 0.1f);
            Assert.Equal(1, early);

            timer.gameObject.SetActive(false);
            timer.gameObject.SetActive(true);
            Host.PlayFor(10f, 0.1f);
            Assert.Equal(0, late);
        }

        [Fact]
        public void DestroyTakesEffectAtTheEndOfTheFrame()
        {
            var rotator = Make<ObjectMoverRotator>();
            Host.EnterPlayMode();
            rotator.gameObject.SetActive(true);
            Object.Destroy(rotator.gameObject);
            Assert.True(rotator != null);
            Host.Frame();
            Assert.True(rotator == null);
        }
    }
}

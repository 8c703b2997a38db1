/*
 * These tests drive the player controller, the mouse-look camera, the cursor lock, the chase
 * camera, the key events and the quit manager through Host's simulated keys, mouse deltas, mouse
 * buttons and InputActions, then step frames or seconds and check transforms, cursor state, logs
 * and scene loads. The helpers Player, Chase and Keys build the scene each group of tests needs.
 * Every test sets its fields and actions before calling Play, which enters play mode and only then
 * activates the object, so those settings are in place before the first frame. Worked numbers in
 * the asserts come from the sensitivities and input scales traced next to them.
 */
using System.Collections.Generic;
using System.Linq;
using LanroBex.GameTools;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityStandIn;
using Xunit;

namespace LanroBex.Tests
{
    /// <summary>The player controller, cameras and input tools, driven by keys, mouse and actions.</summary>
    public class PlayerInputTests : SceneTest
    {
        /// <summary>
        /// Passes when the absolute difference is at most the tolerance (0.01 by default), and the
        /// failure message shows both values.
        /// </summary>
        static void Near(float expected, float actual, float tolerance = 0.01f)
            => Assert.True(Mathf.Abs(expected - actual) <= tolerance, $"expected {expected}, got {actual}");
        /// <summary>
        /// Compares the distance between the two vectors, with a default tolerance of 0.05.
        /// </summary>
        static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.05f)
            => Assert.True((expected - actual).magnitude <= tolerance, $"expected {expected}, got {actual}");
        // Pressed for one frame, released the next.
        static void Tap(KeyCode key) { Host.Press(key); Host.Frame(); Host.Release(key); Host.Frame(); }
        static void Play<T>(T component) where T : Component { Host.EnterPlayMode(); component.gameObject.SetActive(true); }

        // ---- FPSController ------------------------------------------------------------------
        // A player standing on a 100 m floor whose top is y = 0; the capsule (height 2) has its foot there.
        static FPSController Player(bool withPivot = true)
        {
            // The floor is centred at y -0.5 with a height of 1, so its top is at y 0.
            var floor = new GameObject("Floor").AddComponent<BoxCollider>();
            floor.transform.position = new Vector3(0f, -0.5f, 0f);
            floor.size = new Vector3(100f, 1f, 100f);
            var fps = Make<FPSController>();
            // With the capsule's centre at y 1 and a height of 2, its foot touches y 0; the
            // standing-height checks expect y to be 1.
            fps.transform.position = Vector3.up;
            var pivot = new GameObject("Pivot").transform;
            pivot.SetParent(fps.transform, false);
            // This is the pivot's rest position; the head-bob checks expect it to come back here.
            pivot.localPosition = new Vector3(0f, 1.6f, 0f);
            // Without a pivot, cameraPivot stays unset while the child object still exists; the
            // no-pivot test depends on this.
            if (withPivot) fps.cameraPivot = pivot;
            fps.mainCamera = new GameObject("Camera").AddComponent<Camera>();
            fps.mainCamera.transform.SetParent(pivot, false);
            return fps;
        }

        [Fact]
        public void FpsControllerWalksRunsJumpsCrouchesAndLooksWithKeysAndMouse()
        {
            var fps = Player();
            var cc = fps.GetComponent<CharacterController>();
            Play(fps);
            Host.Frame();
            // One frame after activation the cursor is locked and hidden, and the capsule is
            // grounded on the floor.
            Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
            Assert.False(Cursor.visible);
            Assert.True(cc.isGrounded);

            // W and D together: 5 m/s along the diagonal, no faster; the head bobs meanwhile.
            Host.Press(KeyCode.W); Host.Press(KeyCode.D);
            Host.PlayFor(0.5f);
            Assert.NotEqual(new Vector3(0f, 1.6f, 0f), fps.cameraPivot.localPosition);
            // DeltaAngle turns the 0..360 euler angle into -180..180, so a small roll to the left
            // reads as a small negative value.
            float roll = Mathf.DeltaAngle(0f, fps.cameraPivot.localEulerAngles.z);
            Assert.True(roll != 0f && Mathf.Abs(roll) <= fps.headBobRollAmplitude, $"roll {roll}");
            Host.PlayFor(0.5f);
            // One second at 5 m/s along the diagonal covers 5 m, or 5/√2 ≈ 3.54 on each axis; y
            // stays at standing height.
            Near(new Vector3(3.54f, 1f, 3.54f), fps.transform.position);
            Host.Release(KeyCode.W); Host.Release(KeyCode.D);
            Host.PlayFor(1f);
            // One second after the keys are released, the head bob has returned the pivot to rest
            // within 0.01.
            Near(new Vector3(0f, 1.6f, 0f), fps.cameraPivot.localPosition, 0.01f);

            Host.Press(KeyCode.W); Host.Press(KeyCode.LeftShift);
            Host.PlayFor(0.5f);
            Host.Release(KeyCode.W); Host.Release(KeyCode.LeftShift);
            // Running for 0.5 s moves z from 3.54 to 7.54, 4 m in all, so running is 8 m/s.
            Near(7.54f, fps.transform.position.z);

            var wall = new GameObject("Wall").AddComponent<BoxCollider>();   // its face at z = 10
            (wall.transform.position, wall.size) = (new Vector3(0f, 1f, 10.5f), new Vector3(20f, 4f, 1f));
            Host.Press(KeyCode.W); Host.PlayFor(1f); Host.Release(KeyCode.W);
            Near(9.5f, fps.transform.position.z);                            // stopped at the wall, radius 0.5

            // Jump, try again in the air (ignored), land back on the floor by the time one jump lasts.
            Tap(KeyCode.Space);
            Host.PlayFor(0.5f);
            // More than 1 m above standing height, and airborne.
            Assert.True(fps.transform.position.y > 2f && !cc.isGrounded);
            Tap(KeyCode.Space);
            // The second tap came while airborne, and the capsule still lands by this point, so
            // that tap did not start another jump.
            Host.PlayFor(0.6f);
            Assert.True(cc.isGrounded);
            Near(1f, fps.transform.position.y);

            Tap(KeyCode.C); Host.PlayFor(1f);                                // crouched: the capsule settles lower
            // Crouching halves the capsule height, from 2 to 1.
            Assert.Equal(1f, cc.height);
            Tap(KeyCode.C); Host.PlayFor(1f);                                // standing again: back on the floor
            Assert.Equal(2f, cc.height);
            Assert.True(cc.isGrounded);
            Near(1f, fps.transform.position.y);

            // Mouse X of 10 (100 px at the Input Manager's 0.1) times sensitivity 2 turns the body 20 degrees;
            // a big upward move clamps the pivot's pitch at -85.
            Host.SetMouseDelta(new Vector2(100f, 0f)); Host.Frame();
            Near(20f, fps.transform.eulerAngles.y);
            Host.SetMouseDelta(new Vector2(0f, 1000f)); Host.Frame();
            Near(-85f, Mathf.DeltaAngle(0f, fps.cameraPivot.localEulerAngles.x));
            // Pitch goes only to the pivot; the body's own x angle stays at 0.
            Near(0f, fps.transform.eulerAngles.x);
        }

        [Fact]
        public void FpsControllerMovesRunsJumpsCrouchesAndLooksThroughActions()
        {
            var fps = Player();
            fps.useNewInputSystem = true;
            fps.moveAction = new InputAction("Move"); fps.jumpAction = new InputAction("Jump");
            fps.crouchAction = new InputAction("Crouch"); fps.runAction = new InputAction("Run");
            var cc = fps.GetComponent<CharacterController>();
            Play(fps);
            Host.Frame();

            Host.Perform(fps.moveAction, new Vector2(0f, 1f)); Host.Perform(fps.runAction);
            Host.PlayFor(0.5f);
            // The new Player starts at z 0; 0.5 s of running forward reaches z 4, the same 8 m/s
            // as Shift on the keyboard.
            Near(4f, fps.transform.position.z);
            Host.Release(fps.moveAction); Host.Release(fps.runAction);

            // Holding jump jumps once: triggered is true on the frame it performed only.
            Host.Perform(fps.jumpAction);
            // The jump action stays performed for all of these frames.
            Host.PlayFor(0.3f);
            Assert.True(fps.transform.position.y > 1.5f);
            Host.PlayFor(1f);
            Assert.True(cc.isGrounded);
            // After landing, the jump action is still held, yet the capsule stays on the floor, so
            // holding it does not jump again.
            Near(1f, fps.transform.position.y);

            // One frame of the crouch action is enough to drop the height to 1.
            Host.Perform(fps.crouchAction); Host.Frame();
            Assert.Equal(1f, cc.height);

            // Mouse.current.delta is raw pixels, scaled by 0.02: 50 px at sensitivity 2 is 2 degrees.
            Host.SetMouseDelta(new Vector2(50f, 0f)); Host.Frame();
            Near(2f, fps.transform.eulerAngles.y);
        }

        [Fact]
        public void FpsControllerWithoutPivotLogsAndDisablesItselfAndItsActions()
        {
            var fps = Player(withPivot: false);
            fps.useNewInputSystem = true;
            fps.moveAction = new InputAction("Move");
            Play(fps);
            // The action is already enabled at activation; the pivot check happens by the first
            // frame, which logs the error and disables both the component and its action.
            Assert.True(fps.moveAction.enabled);
            Host.Frame();
            Assert.True(Logged(LogType.Error, "CameraPivot and/or MainCamera not assigned"));
            Assert.False(fps.enabled);
            Assert.False(fps.moveAction.enabled);
        }

        // ---- MouseLookCamera ----------------------------------------------------------------
        [Fact]
        public void MouseLookTurnsOnlyWhileRightButtonIsHeldAndClamps()
        {
            var look = Make<MouseLookCamera>();
            Play(look);
            Host.SetMouseDelta(new Vector2(100f, 0f)); Host.Frame();
            // The mouse moves without the right button held, so the rotation does not change.
            Assert.Equal(Quaternion.identity, look.transform.localRotation);

            // Axis 5 and 2 (x0.1) at sensitivity 2: yaw 10, pitch -4.
            Host.SetMouseButton(1, true); Host.SetMouseDelta(new Vector2(50f, 20f)); Host.Frame();
            Near(10f, look.transform.localEulerAngles.y);
            Near(-4f, Mathf.DeltaAngle(0f, look.transform.localEulerAngles.x));
            // Yaw would gain 1000 × 0.1 × 2 = 200 and pitch would rise by the same amount; the
            // clamps stop them at 80 and 45.
            Host.SetMouseDelta(new Vector2(1000f, -1000f)); Host.Frame();
            Near(80f, look.transform.localEulerAngles.y);
            Near(45f, look.transform.localEulerAngles.x);

            // With the button released, these two frames of -500 are ignored and yaw stays at 80.
            Host.SetMouseButton(1, false); Host.SetMouseDelta(new Vector2(-500f, 0f)); Host.Frame();
            Host.SetMouseDelta(new Vector2(-500f, 0f)); Host.Frame();
            Near(80f, look.transform.localEulerAngles.y);

            look.unlimitedHorizontalRotation = true;
            Host.SetMouseButton(1, true); Host.SetMouseDelta(new Vector2(600f, 0f)); Host.Frame();
            // Without the horizontal clamp, 600 × 0.1 × 2 = 120 is added to 80, giving 200.
            Near(200f, look.transform.localEulerAngles.y);
        }

        [Fact]
        public void MouseLookThroughActionsTurnsWhileRightClickActionIsHeld()
        {
            var look = Make<MouseLookCamera>();
            look.useNewInputSystem = true;
            look.lookAction = new InputAction("Look"); look.rightClickAction = new InputAction("RightClick");
            Play(look);
            // The look value is set, but without the right-click action nothing turns.
            Host.Perform(look.lookAction, new Vector2(3f, 1f)); Host.Frame();
            Assert.Equal(Quaternion.identity, look.transform.localRotation);
            Host.Perform(look.rightClickAction); Host.Frame();
            // The action values are not scaled by 0.1: 3 × 2 gives a yaw of 6, and 1 × 2 gives a
            // pitch of -2.
            Near(6f, look.transform.localEulerAngles.y);
            Near(-2f, Mathf.DeltaAngle(0f, look.transform.localEulerAngles.x));
            // Once right click is released, the same look value no longer turns the camera.
            Host.Release(look.rightClickAction); Host.Frame();
            Near(6f, look.transform.localEulerAngles.y);
        }

        // ---- MouseLockToggle ----------------------------------------------------------------
        [Fact]
        public void MouseLockToggleLocksOnTheChosenButtonAndUnlocksOnTheKey()
        {
            var toggle = Make<MouseLockToggle>();
            Play(toggle);
            // The left button (0) does not lock; the right button (1) does.
            Host.SetMouseButton(0, true); Host.Frame();
            Assert.Equal(CursorLockMode.None, Cursor.lockState);
            Host.SetMouseButton(1, true); Host.Frame();
            Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
            Assert.False(Cursor.visible);
            // Escape unlocks the cursor and shows it again.
            Tap(KeyCode.Escape);
            Assert.Equal(CursorLockMode.None, Cursor.lockState);
            Assert.True(Cursor.visible);

            toggle.enableMouseLock = false;
            // Releasing and then pressing the right button again is a fresh press, and it does not
            // lock now that enableMouseLock is off.
            Host.SetMouseButton(1, false); Host.Frame();
            Host.SetMouseButton(1, true); Host.Frame();
            Assert.Equal(CursorLockMode.None, Cursor.lockState);
        }

        [Fact]
        public void MouseLockToggleFollowsItsActions()
        {
            var toggle = Make<MouseLockToggle>();
            toggle.useNewInputSystem = true;
            toggle.lockAction = new InputAction("Lock"); toggle.unlockAction = new InputAction("Unlock");
            Play(toggle);
            Host.Perform(toggle.lockAction); Host.Frame();
            Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
            Host.Perform(toggle.unlockAction); Host.Frame();
            Assert.Equal(CursorLockMode.None, Cursor.lockState);
            Assert.True(Cursor.visible);
        }

        // ---- VehicleChaseCamera -------------------------------------------------------------
        // A car on layer 8 with its own box; the camera with two views: 10 m back and 3 up, 4 back and 1 up.
        static VehicleChaseCamera Chase(out Transform car)
        {
            car = new GameObject("Car").transform;
            car.gameObject.layer = 8;
            // The car's own collider, a 2 × 1 × 4 box on layer 8, sits at the origin around the
            // target.
            car.gameObject.AddComponent<BoxCollider>().size = new Vector3(2f, 1f, 4f);
            var cam = Make<VehicleChaseCamera>();
            // This starting spot is where view 0 places the camera behind a car facing +z.
            cam.transform.position = new Vector3(0f, 3f, -10f);
            // View 0 keeps the camera 10 m behind and 3 m up; view 1 keeps it 4 m behind and 1 m
            // up.
            cam.views = new[] { new VehicleChaseCamera.ViewPreset { distance = 10f, height = 3f }, new VehicleChaseCamera.ViewPreset { distance = 4f, height = 1f } };
            return cam;
        }

        [Fact]
        public void ChaseCameraFollowsTheYawAndBlendsBetweenWrappingViews()
        {
            var cam = Chase(out var car);
            cam.target = car;
            Play(cam);
            car.rotation = Quaternion.Euler(0f, 90f, 0f);
            Host.PlayFor(3f);
            // With the car turned to face +x, view 0 puts the camera 10 m behind it on -x, facing
            // the same yaw of 90.
            Near(new Vector3(-10f, 3f, 0f), cam.transform.position);
            Near(90f, cam.transform.eulerAngles.y, 0.5f);

            // The blend starts from where the camera is, so the first frame hardly moves it.
            var before = cam.transform.position;
            // One frame of V switches to the next view, view 1.
            Host.Press(KeyCode.V); Host.Frame(); Host.Release(KeyCode.V);
            Assert.True((cam.transform.position - before).magnitude < 0.1f);
            Host.PlayFor(3f);
            Near(new Vector3(-4f, 1f, 0f), cam.transform.position);
            // From the last view, the next one wraps around to view 0.
            Tap(KeyCode.V);
            Host.PlayFor(3f);
            Near(new Vector3(-10f, 3f, 0f), cam.transform.position);
            // B goes back one view, and from view 0 it wraps around to view 1.
            Tap(KeyCode.B);
            Host.PlayFor(3f);
            Near(new Vector3(-4f, 1f, 0f), cam.transform.position);
        }

        [Fact]
        public void ChaseCameraIsPulledInFrontOfAWallAndReturnsWhenItIsGone()
        {
            var cam = Chase(out var car);
            cam.target = car;
            var wall = new GameObject("Wall").AddComponent<BoxCollider>();
            // The wall is centred at z -6 and is 0.5 m thick, so its faces are at -6.25 and -5.75,
            // between the car and the camera's usual spot at z -10.
            wall.transform.position = new Vector3(0f, 2f, -6f);
            wall.size = new Vector3(10f, 10f, 0.5f);
            Play(cam);
            Host.Frame();
            float z = cam.transform.position.z;
            // After one frame the camera is already on the car's side of the wall, closer than the
            // wall's near face at -5.75.
            Assert.True(z > -5.75f && z < -4f, $"z {z}");

            wall.gameObject.SetActive(false);
            Host.PlayFor(1f);
            // With the wall gone, one second is enough to return to the full view 0 position.
            Near(new Vector3(0f, 3f, -10f), cam.transform.position);
        }

        [Fact]
        public void ChaseCameraFindsItsTargetByTagSwitchesByActionAndDrawsGizmosWhenAsked()
        {
            var cam = Chase(out var car);
            car.gameObject.tag = "Player";
            cam.autoFindTarget = true;
            cam.useNewInputSystem = true;
            cam.nextViewAction = new InputAction("Next"); cam.prevViewAction = new InputAction("Prev");
            Play(cam);
            Host.Frame();
            // With autoFindTarget set, the object tagged Player becomes the target by the first
            // frame.
            Assert.Same(car, cam.target);

            Host.Perform(cam.nextViewAction); Host.Frame(); Host.Release(cam.nextViewAction);
            Host.PlayFor(3f);
            // With the car unrotated, view 1 sits 4 m behind and 1 m up: (0, 1, -4).
            Near(new Vector3(0f, 1f, -4f), cam.transform.position);

            Host.DrawGizmos(cam.gameObject);
            // No gizmos are drawn until drawCollisionGizmos is turned on.
            Assert.Empty(Gizmos.drawn);
            cam.drawCollisionGizmos = true;
            Host.DrawGizmos(cam.gameObject);
            Assert.Equal(new[] { "Line", "WireSphere", "WireSphere", "WireSphere" }, Gizmos.drawn.Select(d => d.shape));
            // The line's second point b is the camera's own position.
            Near(cam.transform.position, Gizmos.drawn[0].b);
        }

        // ---- KeysEvent ----------------------------------------------------------------------
        static KeysEvent Keys(List<string> log)
        {
            var keys = Make<KeysEvent>();
            // Each event appends its word to log, so the order of the words shows the order in
            // which the events were raised.
            UnityEvent Logs(string what) { var e = new UnityEvent(); e.AddListener(() => log.Add(what)); return e; }
            keys.onKeyDownEvent = Logs("down"); keys.onKeypressEvent = Logs("held"); keys.onKeyUpEvent = Logs("up");
            keys.onToggleOnEvent = Logs("on"); keys.onToggleOffEvent = Logs("off");
            return keys;
        }

        [Fact]
        public void KeysEventRaisesDownHeldAndUpInOrderOrTogglesOnAndOff()
        {
            var log = new List<string>();
            var keys = Keys(log);
            Play(keys);
            // The first held frame raises down and then held, and the second raises held again.
            Host.Press(KeyCode.Space); Host.Frames(2);
            // The first frame after release raises up, and the second raises nothing.
            Host.Release(KeyCode.Space); Host.Frames(2);
            Assert.Equal(new[] { "down", "held", "held", "up" }, log);  // one "held" a frame

            log.Clear();
            keys.useToggle = true;
            Tap(KeyCode.Space);
            Tap(KeyCode.Space);
            // In toggle mode, each press raises down and then, alternately, on or off; held and up
            // are not raised.
            Assert.Equal(new[] { "down", "on", "down", "off" }, log);
        }

        [Fact]
        public void KeysEventRaisesItsEventsFromTheThreeActions()
        {
            var log = new List<string>();
            var keys = Keys(log);
            keys.useNewInputSystem = true;
            keys.keyDownEvent = new InputAction("Down"); keys.keypressEvent = new InputAction("Held"); keys.keyUpEvent = new InputAction("Up");
            Play(keys);
            // Down and held are performed in the same frame, and down is raised first; up comes on
            // the next frame.
            Host.Perform(keys.keyDownEvent); Host.Perform(keys.keypressEvent); Host.Frame();
            Host.Perform(keys.keyUpEvent); Host.Frame();
            Assert.Equal(new[] { "down", "held", "up" }, log);
        }

        // ---- QuitGameManager ----------------------------------------------------------------
        [Fact]
        public void QuitGameManagerQuitsAndLoadsTheMenuFromKeysOrSkipsAnEmptyName()
        {
            // MainMenu is registered as a build scene, so loading the menu by name has a scene to
            // load.
            Host.BuildScenes.Add("MainMenu");
            var quit = Make<QuitGameManager>();
            quit.debugLogs = true;
            Play(quit);
            Tap(KeyCode.M);
            // M loads the menu scene without asking to quit.
            Assert.Equal(new[] { "MainMenu" }, Host.LoadedScenes);
            Assert.False(Host.QuitRequested);
            Tap(KeyCode.Escape);
            Assert.True(Host.QuitRequested);

            quit.menuSceneName = "";
            Tap(KeyCode.M);
            // With an empty name, M loads nothing more, and a warning is logged.
            Assert.Single(Host.LoadedScenes);
            Assert.True(Logged(LogType.Warning, "Menu scene name is empty"));
        }

        [Fact]
        public void QuitGameManagerQuitsAndLoadsTheMenuFromActions()
        {
            Host.BuildScenes.Add("MainMenu");
            var quit = Make<QuitGameManager>();
            quit.useNewInputSystem = true;
            quit.quitAction = new InputAction("Quit"); quit.returnToMenuAction = new InputAction("Menu");
            Play(quit);
            Host.Perform(quit.returnToMenuAction); Host.Frame();
            Assert.Equal(new[] { "MainMenu" }, Host.LoadedScenes);
            // The quit action is checked after the menu action has already loaded its scene; the
            // quit request comes from this frame.
            Host.Perform(quit.quitAction); Host.Frame();
            Assert.True(Host.QuitRequested);
        }
    }
}

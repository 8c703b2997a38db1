/*
 * Tests gameplay and UI components in a scene host. Each component is made with Make, configured,
 * and usually activated after Host.EnterPlayMode. It is then driven with Host frames, key presses,
 * mouse position and pointer enter/exit calls. Topics are the minimap's camera, layout, icons,
 * zoom, rescans and fog handling; tooltips; the startup splash sequence; timed events;
 * tag-filtered trigger events; the object group switcher with spawn points; and the mover/rotator.
 * Near compares vectors by distance, and Tagged creates a named, tagged object at a position.
 */
using System.Collections.Generic;
using System.Linq;
using LanroBex.GameTools;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

namespace LanroBex.Tests
{
    /// <summary>Minimap, tooltip, splash, timers, trigger events, group switcher, mover.</summary>
    public class GameplayUITests : SceneTest
    {
        /// <summary>
        /// Comparing by distance lets small float error pass. Vector2 arguments convert implicitly
        /// to Vector3 with z = 0.
        /// </summary>
        static void Near(Vector3 expected, Vector3 actual, float tol = 1e-3f)
            => Assert.True((expected - actual).magnitude < tol, $"expected {expected}, got {actual}");

        /// <summary>
        /// The initializer sets the tag and the transform's position in one expression. Tags other
        /// than built-in ones must first be registered with Host.AddTag.
        /// </summary>
        static GameObject Tagged(string name, string tag, Vector3 position)
            => new GameObject(name) { tag = tag, transform = { position = position } };

        [Fact]
        public void Minimap_FollowsTarget_LaysOutFrame_PlacesIcons_Zooms_Rescans_AndHidesFogOnlyForItself()
        {
            // Both tags are registered before Tagged uses them.
            Host.AddTag("Enemy"); Host.AddTag("Pickup");
            var player = Tagged("Hero", "Player", new Vector3(10, 0, 10));
            player.transform.rotation = Quaternion.Euler(0, 90, 0);                 // facing +X
            var near = Tagged("Near", "Enemy", new Vector3(10, 0, 20));              // 10 ahead on Z
            var far = Tagged("Far", "Enemy", new Vector3(10, 0, -40));               // 50 behind on Z
            var edge = Tagged("Edge", "Pickup", new Vector3(40, 0, 10));             // 30 along +X
            var main = new GameObject("Main") { tag = "MainCamera" }.AddComponent<Camera>();
            var icon = new GameObject("Icon", typeof(RectTransform), typeof(Image));
            RenderSettings.fog = true;

            var map = Make<RuntimeMinimapGenerator>();
            map.targetToFollow = player.transform;
            // Besides the real tags, the list holds an empty string and an unregistered tag;
            // neither produces an icon.
            map.trackedTags = new List<string> { "Enemy", "Pickup", "Player", "", "NoSuchTag" };
            map.iconPrefab = icon;
            map.minimapMask = new Sprite();
            map.enableZoom = true; map.zoomStep = 5f;
            map.rescanInterval = 0.5f;
            Host.EnterPlayMode();
            map.gameObject.SetActive(true);
            var seen = new List<(string cam, bool fog)>();
            // Each camera is logged with the fog state at the moment it is about to render.
            Camera.onPreCull += c => seen.Add((c.name, RenderSettings.fog));
            Host.Frame(0.1f);

            // Camera: above the target at the height, looking down, the target's forward up on screen.
            var cam = map.GetComponentInChildren<Camera>();
            // The camera sits 30 units above the target.
            Near(new Vector3(10, 30, 10), cam.transform.position);
            Near(Vector3.down, cam.transform.forward);
            // The target faces +X, so world +X is the map's up.
            Near(Vector3.right, cam.transform.up);
            Assert.True(cam.orthographic);
            // The camera renders into a texture that the RawImage displays.
            Assert.Same(cam.targetTexture, map.GetComponentInChildren<RawImage>().texture);

            // Fog is off only while the minimap camera renders, and restored after.
            Assert.Equal(new[] { ("MinimapCamera", false), ("Main", true) }, seen);
            // After the frame, fog is back on for the rest of the scene.
            Assert.True(RenderSettings.fog);

            // Frame at the bottom-right screen corner, 150 px; the map inside is padded by the 6 px border.
            var frame = (RectTransform)map.transform.Find("MinimapCanvas/MinimapFrame");
            var inner = (RectTransform)frame.Find("MinimapClip/MinimapUI");
            // The frame's pivot sits at the bottom-right corner of a 1920×1080 screen.
            Near(new Vector3(1920, 0), frame.position);
            Assert.Equal(new Vector2(150, 150), frame.rect.size);
            var corners = new Vector3[4];
            inner.GetWorldCorners(corners);
            // The 6 px border makes the inner map run from (1776, 6) to (1914, 144): 138 px
            // across, so 69 px from centre to edge.
            Near(new Vector3(1920 - 144, 6), corners[0]);
            Near(new Vector3(1914, 144), corners[2]);

            // Icons: player centred; 10 ahead (left on a map turned to +X) at 10/20 of the 69 px half-size;
            // 30 out clamped to the edge; 50 out hidden. The undefined and empty tags are skipped.
            var icons = inner.Find("IconContainer").Cast<RectTransform>().ToArray();
            Assert.Equal(4, icons.Length);
            Near(Vector2.zero, icons[0].anchoredPosition);
            // 10 units out of a 20-unit range is half of 69, i.e. 34.5 px. It appears on the left
            // because +Z is to the left of a +X-facing map.
            Near(new Vector2(-34.5f, 0), icons[1].anchoredPosition);
            Assert.False(icons[2].gameObject.activeSelf);
            // The pickup is 30 units straight ahead, beyond the range, so it is clamped to the top
            // edge at 69 and stays visible.
            Near(new Vector2(0, 69), icons[3].anchoredPosition);
            Assert.True(icons[3].gameObject.activeSelf);

            // Zoom in three times: 20 -> 15 -> 10, then held at the range's minimum.
            for (int i = 0; i < 3; i++) { Host.Press(KeyCode.Equals); Host.Frame(0.1f); Host.Release(KeyCode.Equals); Host.Frame(0.1f); }
            // Each press is followed by a release frame. The third step would go below 10, so it
            // is held there.
            Assert.Equal(10f, cam.orthographicSize);

            // Rescan: a destroyed target loses its icon, a new tagged one gains one.
            Object.Destroy(near);
            Tagged("Late", "Pickup", new Vector3(10, 0, 5));
            // 0.6 s exceeds the 0.5 s rescan interval, so at least one rescan happens.
            Host.PlayFor(0.6f, 0.1f);
            // The destroyed enemy drops out and the late pickup joins, so the count stays at four.
            Assert.Equal(4, inner.Find("IconContainer").childCount);

            // Another anchor, no border: top-left corner, the map fills the whole frame.
            map.anchor = MinimapAnchor.TopLeft; map.showBorder = false;
            // This call applies the anchor and border changes made at runtime.
            map.UpdateMinimapDisplaySettings();
            Near(new Vector3(0, 1080), frame.position);
            // Without the border, the inner map takes the full 150 px of the frame.
            Assert.Equal(new Vector2(150, 150), inner.rect.size);
        }

        [Fact]
        public void Minimap_WithoutIconPrefab_ReportsIt_AndStillBuildsInEditMode()
        {
            Host.AddTag("Enemy");
            Tagged("Crate", "Enemy", Vector3.one);
            // Play mode is never entered; the map builds in edit mode.
            var map = Make<RuntimeMinimapGenerator>();
            map.targetToFollow = Tagged("Hero", "Player", Vector3.zero).transform;
            map.trackedTags.Add("Enemy");
            map.gameObject.SetActive(true);
            Host.Frame();

            Assert.True(Logged(LogType.Warning, "Player icon cannot be created"));
            Assert.True(Logged(LogType.Log, "No iconPrefab assigned"));
            Assert.NotNull(map.GetComponentInChildren<RawImage>().texture);
            // Even with warnings, a render texture is made, but no icons are created.
            Assert.Equal(0, map.transform.Find("MinimapCanvas/MinimapFrame/MinimapClip/MinimapUI/IconContainer").childCount);
        }

        [Fact]
        public void Tooltip_SpawnsUnderCanvasAtMousePlusOffset_Follows_AndGoesOnExit()
        {
            var canvas = new GameObject("Canvas").AddComponent<Canvas>();
            var tip = new GameObject("Tip", typeof(RectTransform), typeof(Image), typeof(CanvasGroup));
            // The tooltip prefab carries a Text child that receives tooltipText.
            new GameObject("Label", typeof(RectTransform), typeof(Text)).transform.SetParent(tip.transform, false);
            var bare = new GameObject("Bare", typeof(RectTransform), typeof(Image));   // no Text: a mistake
            UITooltip Button(string name, GameObject prefab, string text)
            {
                var go = new GameObject(name, typeof(RectTransform), typeof(Image));
                go.transform.SetParent(canvas.transform, false);
                var t = go.AddComponent<UITooltip>();
                t.tooltipPrefab = prefab; t.tooltipText = text;
                return t;
            }
            var save = Button("Save", tip, "Save the game");
            var load = Button("Load", bare, "Load a game");
            Host.EnterPlayMode();
            Host.SetMousePosition(new Vector3(100, 200));
            Host.Frame();

            Host.PointerEnter(save.gameObject);
            // The tooltip is spawned under the canvas and named after its button plus "_Tooltip".
            var shown = (RectTransform)canvas.transform.Find("Save_Tooltip");
            Assert.Equal("Save the game", shown.GetComponentInChildren<Text>().text);
            // The tooltip sits at the mouse plus an offset: (100, 200) plus (60, -20) gives (160,
            // 180).
            Near(new Vector3(160, 180), shown.position);
            Near(new Vector2(160 - 960, 180 - 540), shown.anchoredPosition);   // the canvas covers the 1920x1080 screen
            // With blocksRaycasts off, the tooltip does not intercept pointer events meant for the
            // button under it.
            Assert.False(shown.GetComponent<CanvasGroup>().blocksRaycasts);

            Host.SetMousePosition(new Vector3(300, 400));
            Host.Frame();
            // It follows the mouse with the same offset.
            Near(new Vector3(360, 380), shown.position);

            Host.PointerExit(save.gameObject);
            Host.Frame();
            // Unity's overloaded == treats a destroyed object as null; a plain reference check
            // would not.
            Assert.True(shown == null);

            Host.PointerEnter(load.gameObject);
            // A prefab without Text only warns; the tooltip is still spawned.
            Assert.True(Logged(LogType.Warning, "No Text component found"));
            Assert.NotNull(canvas.transform.Find("Load_Tooltip"));
            load.gameObject.SetActive(false); Host.Frame();                  // hidden while hovered: no exit comes
            Assert.Null(canvas.transform.Find("Load_Tooltip"));
        }

        [Fact]
        public void Splash_FadesLogoAndMessages_FadesMusic_ThenLoadsSceneOrEnablesObject()
        {
            // The scene is added to the build list so loading it can succeed.
            Host.BuildScenes.Add("Menu");
            StartupSplash Splash(string scene, params (string text, float hold)[] messages)
            {
                var s = Make<StartupSplash>();
                s.displayText = new GameObject("Text", typeof(RectTransform)).AddComponent<TextMeshProUGUI>();
                s.textGroup = s.displayText.gameObject.AddComponent<CanvasGroup>();
                s.fadeDuration = 0.5f;
                s.useSceneLoading = true; s.sceneToLoad = scene;
                foreach (var (text, hold) in messages) s.introSequence.Add(new StartupSplash.IntroText { message = text, displayTime = hold });
                return s;
            }
            var a = Splash("Menu", ("Hello", 1f), ("World", 0.5f));
            a.fadeLogo = true;
            a.logoGroup = new GameObject("Logo").AddComponent<CanvasGroup>();
            a.logoGroup.gameObject.SetActive(false);
            a.introMusic = a.gameObject.AddComponent<AudioSource>();
            a.introMusic.clip = AudioClip.Create("theme", 441000, 1, 44100, false);
            a.introMusic.volume = 0.8f;
            a.fadeOutDuration = 1f;
            var b = Splash("", ("Only", 0.25f));                     // scene loading on, but no scene named
            b.objectToEnableAfterSplash = new GameObject("Game");
            b.objectToEnableAfterSplash.SetActive(false);

            Host.EnterPlayMode();
            a.gameObject.SetActive(true); b.gameObject.SetActive(true);
            var log = new List<(float t, float logo, string text, float alpha, float vol, bool playing)>();
            float loadedAt = -1;
            // 56 frames of 0.125 s cover 7 s, more than the 5.5 s sequence.
            for (int i = 0; i < 56; i++)
            {
                Host.Frame(0.125f);
                log.Add((Time.time, a.logoGroup.alpha, a.displayText.text, a.textGroup.alpha, a.introMusic.volume, a.introMusic.isPlaying));
                // Marks the first frame on which a scene has been loaded.
                if (loadedAt < 0 && Host.LoadedScenes.Count > 0) loadedAt = Time.time;
            }

            // The logo is full before the first message shows, which is held at full for its time.
            float logoFull = log.First(l => l.logo == 1).t;
            // Text only becomes visible after the logo has reached full alpha.
            Assert.True(log.Where(l => l.alpha > 0).All(l => l.t > logoFull));
            var held = log.Where(l => l.text == "Hello" && l.alpha == 1).ToArray();
            // The 1 s hold is measured at frame resolution, so it falls between 1 and 1.25 s.
            Assert.InRange(held.Last().t - held.First().t, 1f, 1.25f);
            Assert.Contains(log, l => l.text == "World" && l.alpha == 1);
            Assert.Contains(log, l => l.alpha > 0 && l.alpha < 1);
            // The sequence lasts fades and holds: logo 0.5, Hello 2, World 1.5, logo 0.5, music 1 = 5.5 s.
            Assert.InRange(loadedAt, 5.5f, 6f);
            Assert.Equal(new[] { "Menu" }, Host.LoadedScenes);
            Assert.Equal(0f, log.Last().logo);
            Assert.Equal(0.8f, log.First().vol);
            // The music fades somewhere between its start volume and zero before the load happens.
            Assert.Contains(log, l => l.t < loadedAt && l.vol > 0 && l.vol < 0.8f);
            // At load time the music is silent and stopped.
            Assert.Equal((0f, false), (log.First(l => l.t == loadedAt).vol, log.First(l => l.t == loadedAt).playing));
            // With an empty scene name, the splash enables its object instead of loading a scene.
            Assert.True(b.objectToEnableAfterSplash.activeSelf);
        }

        [Fact]
        public void Timers_FireOnceEach_AtTheirDelaysFromStart()
        {
            var timers = Make<TimerEventManager>();
            var fired = new List<(int id, float at)>();
            foreach (var (id, delay) in new[] { (1, 0.5f), (2, 2f), (3, 1f) })
            {
                var e = new TimerEventManager.TimedEvent { delay = delay };
                e.onTimedEvent.AddListener(() => fired.Add((id, Time.time)));
                timers.timedEvents.Add(e);
            }
            // A timed event with no UnityEvent must not break the others.
            timers.timedEvents.Add(new TimerEventManager.TimedEvent { delay = 0.25f, onTimedEvent = null });   // nothing wired
            Host.EnterPlayMode();
            Host.Frame(0.25f);
            timers.gameObject.SetActive(true);       // Start comes with the next frame, at t = 0.5
            Host.PlayFor(3f, 0.25f);

            // Delays count from Start at 0.5 s: 0.5 → 1, 1 → 1.5, 2 → 2.5. Events fire in time
            // order, not list order, and each fires only once in 3 s.
            Assert.Equal(new[] { (1, 1f), (3, 1.5f), (2, 2.5f) }, fired);
        }

        [Fact]
        public void EnterCollider_RaisesEnterStayExit_ForTheTaggedObjectOnly()
        {
            Host.AddTag("Enemy");
            var zone = Make<EnterCollider>();
            // A 4-unit trigger box spans -2..2 on each axis, so x = 1 is inside and x = 10 is
            // outside.
            zone.gameObject.AddComponent<BoxCollider>().isTrigger = true;
            zone.gameObject.GetComponent<BoxCollider>().size = new Vector3(4, 4, 4);
            zone.tagObject = "Player";
            int enter = 0, stay = 0, exit = 0;
            zone.OnEnter.AddListener(() => enter++);
            zone.OnStay.AddListener(() => stay++);
            zone.OnExit.AddListener(() => exit++);
            var hero = Tagged("Hero", "Player", new Vector3(10, 0, 0));
            // Trigger messages need a Rigidbody on one of the two colliders.
            hero.AddComponent<BoxCollider>(); hero.AddComponent<Rigidbody>();
            Tagged("Goblin", "Enemy", Vector3.zero).AddComponent<CharacterController>();   // inside all along
            Host.EnterPlayMode();
            zone.gameObject.SetActive(true);
            Host.Frames(2);

            hero.transform.position = new Vector3(1, 0, 0);
            // Over four frames inside, enter fires on the first and stay on the remaining three.
            Host.Frames(4);
            hero.transform.position = new Vector3(10, 0, 0);
            Host.Frames(2);

            // The goblin inside the zone adds nothing, because its tag is not the one watched.
            Assert.Equal((1, 3, 1), (enter, stay, exit));
        }

        [Fact]
        public void Switcher_SwitchesGroups_RevertsToSpawnPointOrSwitchedInObject()
        {
            var sw = Make<EventGroupObjectSwitcher>();
            GameObject Obj(string n, Vector3 p, bool on) { var g = new GameObject(n) { transform = { position = p } }; g.SetActive(on); return g; }
            var car = Obj("Car", new Vector3(5, 0, 5), false);
            var carHud = Obj("CarHud", Vector3.zero, false);
            var walker = Obj("Walker", Vector3.zero, true);
            var walkerHud = Obj("WalkerHud", Vector3.zero, true);
            sw.objectsToActivate.AddRange(new[] { car, carHud });
            sw.objectsToDeactivate.AddRange(new[] { walker, walkerHud });
            var spawns = new[] { new Vector3(0, 0, 100), new Vector3(0, 0, 200) }
                .Select((p, i) => Obj("Spawn" + i, p, true).transform).ToArray();
            spawns[1].rotation = Quaternion.Euler(0, 45, 0);
            sw.spawnPointsRevertSwitch = spawns;
            // Fresh events are assigned so the counters below can attach to them.
            sw.onSwitchComplete = new UnityEvent(); sw.onRevertComplete = new UnityEvent();
            int switched = 0, reverted = 0;
            sw.onSwitchComplete.AddListener(() => switched++);
            sw.onRevertComplete.AddListener(() => reverted++);
            Host.EnterPlayMode();
            sw.gameObject.SetActive(true);

            void Switch() { sw.SwitchObjects(); Assert.True(car.activeSelf && carHud.activeSelf && !walker.activeSelf && !walkerHud.activeSelf); }
            void Revert(int index, Vector3 at)
            {
                sw.RevertSwitch(index);
                Assert.True(!car.activeSelf && !carHud.activeSelf && walker.activeSelf && walkerHud.activeSelf);
                Near(at, walker.transform.position);
            }
            // With spawn points off, the walker is moved to where the car was, at (5, 0, 5).
            Switch(); Revert(0, new Vector3(5, 0, 5));                // no spawn points: to the car's place
            sw.useSpawnPoints = true;
            // A valid index gives that spawn's position and its facing.
            Switch(); Revert(1, spawns[1].position);
            Near(spawns[1].forward, walker.transform.forward);
            // Out-of-range index 7 falls back to the first spawn.
            Switch(); Revert(7, spawns[0].position);                  // invalid index: the first
            sw.randomizeSpawnPoint = true;
            // Once randomized, the index is ignored; the walker only has to land on one of the
            // spawns.
            Switch(); sw.RevertSwitch(0);
            Assert.Contains(walker.transform.position, spawns.Select(s => s.position));
            // Each of the four switches and four reverts raises its event once.
            Assert.Equal((4, 4), (switched, reverted));
        }

        [Fact]
        public void MoverRotator_TurnsAtDegreesPerSecond_AndBobsAroundItsStart()
        {
            var spinner = Make<ObjectMoverRotator>();
            spinner.transform.localPosition = new Vector3(1, 2, 3);
            spinner.bobbingAmplitude = 0.5f; spinner.bobbingSpeed = 3f;
            var still = Make<ObjectMoverRotator>();                   // rotation off, speed left set
            still.enableRotation = false; still.enableBobbing = false;
            Host.EnterPlayMode();
            spinner.gameObject.SetActive(true); still.gameObject.SetActive(true);
            Host.Frame(0.1f);                                         // Start keeps the start position
            var heights = new List<float>();
            // Ten more frames of 0.1 s, sampling the height after each.
            for (int i = 0; i < 10; i++) { Host.Frame(0.1f); heights.Add(spinner.transform.localPosition.y); }

            // 11 frames of 0.1 s is 1.1 s, and at 90 deg/s that gives 99°.
            Near(Quaternion.Euler(0, 99, 0) * Vector3.forward, spinner.transform.forward);   // 1.1 s at 90 deg/s
            // A 0.5 amplitude around the starting y of 2 keeps every sample within 1.5..2.5.
            Assert.All(heights, y => Assert.InRange(y, 1.5f, 2.5f));
            Assert.True(heights.Max() - heights.Min() > 0.3f);       // 3 rad/s over 1 s swings at least 0.38, whatever the random phase
            // Bobbing moves only y; x and z stay at the start position.
            Near(new Vector3(1, 0, 3), Vector3.Scale(spinner.transform.localPosition, new Vector3(1, 0, 1)));
            // With both features off, the object's rotation and position are left untouched.
            Assert.Equal(Quaternion.identity, still.transform.rotation);
            Assert.Equal(Vector3.zero, still.transform.localPosition);
        }
    }
}

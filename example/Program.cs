// The start: does the host's part as the Unity player would. It builds a small scene from the
// real components with their fields set as in the inspector, plays frames with a few key presses
// in play mode, prints what the components computed, then an inspector with a button clicked.
using System;
using LanroBex.GameTools;
using LanroBex.LightBeamSystem;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;

static class Program
{
    static void Main()
    {
        Host.NewScene();

        // A sun cycle over Paris on 21 June, its directional light, clock HUD and day/night audio.
        var sunGo = new GameObject("Sun");
        sunGo.SetActive(false);
        var sun = sunGo.AddComponent<Light>();
        sun.type = LightType.Directional;
        var cycle = sunGo.AddComponent<GeoSunCyclePro>();
        cycle.sunLight = sun;
        cycle.timeOfDayHours = 5.5f;
        cycle.dayLengthSeconds = 240f;

        var canvas = new GameObject("HUD Canvas").AddComponent<Canvas>();
        var hudGo = new GameObject("Clock", typeof(RectTransform));
        hudGo.SetActive(false);
        hudGo.transform.SetParent(canvas.transform, false);
        var clockText = new GameObject("Time").AddComponent<TextMeshProUGUI>();
        clockText.transform.SetParent(hudGo.transform, false);
        var hud = hudGo.AddComponent<SunClockHUDGeo>();
        hud.cycle = cycle;
        hud.targetText = clockText;
        hud.prefix = "Paris ";

        var audioGo = new GameObject("Ambience");
        audioGo.SetActive(false);
        var audio = audioGo.AddComponent<DayNightAudioGeo>();
        audio.cycle = cycle;
        audio.dayLoop = AudioClip.Create("birds", 44100 * 30, 2, 44100, false);
        audio.nightLoop = AudioClip.Create("crickets", 44100 * 30, 2, 44100, false);

        // A player with the FPS controller on a floor, its camera on a pivot.
        var floor = new GameObject("Floor").AddComponent<BoxCollider>();
        floor.size = new Vector3(100f, 1f, 100f);
        floor.transform.position = new Vector3(0f, -0.5f, 0f);
        var player = new GameObject("Player");
        player.SetActive(false);
        player.transform.position = new Vector3(0f, 1f, 0f);
        var fps = player.AddComponent<FPSController>();
        var pivot = new GameObject("Pivot").transform;
        pivot.SetParent(player.transform, false);
        pivot.localPosition = new Vector3(0f, 0.6f, 0f);
        var cam = pivot.gameObject.AddComponent<Camera>();
        cam.tag = "MainCamera";
        fps.cameraPivot = pivot;
        fps.mainCamera = cam;

        // A sphere light with its mesh built from the inspector button.
        var sphere = new GameObject("Sphere Light").AddComponent<SphereLightSystem>();
        sphere.GenerateMesh();

        Host.EnterPlayMode();
        foreach (var go in new[] { sunGo, hudGo, audioGo, player }) go.SetActive(true);

        Host.Frame();
        Report("dawn", cycle, hud, audio, fps);
        Host.Press(KeyCode.W);
        Host.PlayFor(1f);
        Host.Release(KeyCode.W);
        Host.Press(KeyCode.Space);
        Host.Frame();
        Host.Release(KeyCode.Space);
        Host.SetAxis("Mouse X", 15f);
        Host.Frame();
        Host.SetAxis("Mouse X", 0f);
        Host.PlayFor(30f);
        Report("after a walk, a jump and 30 s (3 in-game hours)", cycle, hud, audio, fps);

        var mesh = sphere.GetComponent<MeshFilter>().sharedMesh;
        Console.WriteLine($"Sphere light mesh: {mesh.vertexCount} vertices, {mesh.triangles.Length} indices");
        Console.WriteLine($"Cursor: {Cursor.lockState}, visible {Cursor.visible}");

        // The editor's inspector for a sample component, and one of its buttons clicked.
        var sample = new GameObject("Sample").AddComponent<EditorExampleFull>();
        var inspector = new Inspector(sample);
        Console.WriteLine("--- Inspector of EditorExampleFull");
        foreach (var line in inspector.Draw()) Console.WriteLine(line);
        inspector.Click("Afficher un message");
        Console.WriteLine($"Clicked \"Afficher un message\": logged \"{Host.Logs[^1].message}\"");
    }

    static void Report(string moment, GeoSunCyclePro cycle, SunClockHUDGeo hud, DayNightAudioGeo audio, FPSController fps)
    {
        var sun = cycle.sunLight.transform;
        Console.WriteLine($"--- {moment}");
        Console.WriteLine($"Sun: hour {cycle.timeOfDayHours:F2}, elevation {Math.Asin(-sun.forward.y) * 180.0 / Math.PI:F1}, rotation {sun.eulerAngles}, intensity {cycle.sunLight.intensity:F2}, day {cycle.IsDayNow()}");
        Console.WriteLine($"Clock HUD: \"{hud.targetText.text}\"");
        Console.WriteLine($"Audio: day loop playing {audio.daySource != null && audio.daySource.isPlaying} (volume {audio.daySource?.volume:F2}), night loop playing {audio.nightSource != null && audio.nightSource.isPlaying} (volume {audio.nightSource?.volume:F2})");
        Console.WriteLine($"Player: position {fps.transform.position}, yaw {fps.transform.eulerAngles.y:F1}, grounded {fps.GetComponent<CharacterController>().isGrounded}");
    }
}

using System;
using System.Collections.Generic;
using LanroBex.GameTools;
using UnityEngine;
using UnityEngine.Events;
using UnityStandIn;
using Xunit;

namespace LanroBex.Tests
{
    /// <summary>The sun cycle, its preset, clock HUD and day/night audio (J11-J16).</summary>
    public class EnvironmentTests : SceneTest
    {
        /// <summary>A directional sun and a cycle on Paris, 21 June (UTC+1, DST on), events as the inspector makes them.</summary>
        static GeoSunCyclePro Cycle(float hours, out Light sun)
        {
            sun = Make<Light>("Sun");
            sun.type = LightType.Directional;
            var cycle = Make<GeoSunCyclePro>();
            cycle.timeOfDayHours = hours;
            cycle.onDayBegan = new UnityEvent(); cycle.onNightBegan = new UnityEvent();
            cycle.onHourChanged = new UnityEvent<int>(); cycle.onMinuteChanged = new UnityEvent<int, int>();
            cycle.onFormattedTime = new UnityEvent<string>();
            sun.gameObject.SetActive(true);
            return cycle;
        }

        /// <summary>Azimuth (from north, clockwise) and elevation of the sun, read off the light's rotation.</summary>
        static (float az, float el) AzEl(Transform t)
        {
            var toSun = -t.forward;
            return (Mathf.Repeat((float)Math.Atan2(toSun.x, toSun.z) * Mathf.Rad2Deg, 360f), (float)Math.Asin(toSun.y) * Mathf.Rad2Deg);
        }

        static void Near(float expected, float actual, float tolerance = 0.5f) => Assert.InRange(actual, expected - tolerance, expected + tolerance);

        [Fact]
        public void J11_SunFromPlaceDateAndTime()
        {
            var cycle = Cycle(14f, out var sun);
            cycle.colorByElevation = new Gradient { colorKeys = new[] { new GradientColorKey(new Color(0f, 0f, 1f), 0f), new GradientColorKey(Color.white, 1f) } };
            cycle.reflectionIntensity = 0.7f;
            cycle.gameObject.SetActive(true); // edit mode: the cycle runs in the editor

            var (az, el) = AzEl(sun.transform);
            Near(185f, az); Near(64.5f, el);                       // Paris 14:00 summer time: due south, high
            Assert.Same(sun, RenderSettings.sun);                   // the directional light was found
            float e01 = 0.951f;                                     // elevation mapped to 0..1
            Near(2f * e01, sun.intensity, 0.01f);                   // linear curve times maxSunIntensity 2
            Near(e01, sun.color.r, 0.01f); Near(1f, sun.color.b, 0.01f);
            Near(0.05f + 0.95f * e01, RenderSettings.ambientIntensity, 0.01f);
            Assert.Equal(0.7f, RenderSettings.reflectionIntensity);

            cycle.month = 12; cycle.timeOfDayHours = 12f; cycle.daylightSavingTime = false;
            Host.Frame();
            (az, el) = AzEl(sun.transform);
            Near(167.9f, az); Near(16.8f, el);                      // Paris winter noon: low, a little east of south

            cycle.latitude = -33.87f; cycle.longitude = 151.21f; cycle.utcOffsetMinutes = 600; cycle.month = 6;
            Host.Frame();
            (az, el) = AzEl(sun.transform);
            Near(358.6f, az); Near(32.7f, el);                      // Sydney winter noon: the sun is north

            cycle.day = 31; Host.Frame();                           // no 31 June: the last day is taken
            var rot31 = sun.transform.rotation;
            cycle.day = 30; Host.Frame();
            Assert.Equal(rot31, sun.transform.rotation);

            cycle.useSystemDate = true; Host.Frame();
            var rotNow = sun.transform.rotation;
            cycle.useSystemDate = false; (cycle.year, cycle.month, cycle.day) = (DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
            Host.Frame();
            Assert.Equal(rotNow, sun.transform.rotation);
        }
    }
}

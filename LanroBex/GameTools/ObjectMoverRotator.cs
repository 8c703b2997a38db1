/*
 * Spins this object and bobs it up and down each frame, each motion behind its own switch. Start
 * caches the local position and a random timer, and Update rotates by speed times frame time and
 * sets height from a sine of the advancing timer.
 */
using LanroBex.EditorTools;
using UnityEngine;

namespace LanroBex.GameTools
{
    [AddComponentMenu("LanroBex/Game Tools/Animation/🔄 Object Mover & Rotator", 27)]
    public class ObjectMoverRotator : MonoBehaviour
    {
        [StyledBox(
            "🔄 Object Mover & Rotator",
            "logo",
            "#008B8B",
            false,
            false,
            "#FFFFFF",
            TextAnchor.MiddleCenter,
            36f,
            32f,
            16
        )]
        public string headerDummy;

        [Separator("🔃 Rotation", "#44AAFF", TextAnchor.MiddleLeft, 12)]
        [Tooltip("Enable rotation.")]
        public bool enableRotation = true;

        [ShowIf("enableRotation", true)]
        [Tooltip("Rotation speed in degrees per second.")]
        public Vector3 rotationSpeed = new Vector3(0f, 90f, 0f);

        [Separator("⬆️ Bobbing (Up/Down)", "#FFA500", TextAnchor.MiddleLeft, 12)]
        [Tooltip("Enable bobbing (up/down movement).")]
        public bool enableBobbing = true;

        [ShowIf("enableBobbing", true)]
        [Tooltip("Amplitude of the bobbing (distance in units).")]
        public float bobbingAmplitude = 0.25f;

        [ShowIf("enableBobbing", true)]
        [Tooltip("Speed of bobbing (oscillation per second).")]
        public float bobbingSpeed = 1f;

        [Separator("⚓💪TEAM NORA & LEON")]
        [StyledBox(
            "(c) LanroBex",
            backgroundColor: "#CCCCCC",
            height: 36f,
            textColor: "#000000",
            fontSize: 10
        )]
        [HideInInspector]
        public string teamDummy1;

        /// <summary>
        /// Bobbing offsets from this cached point, so other changes to local position are
        /// overwritten each frame while bobbing is on.
        /// </summary>
        private Vector3 startPosition;
        private float bobbingTimer;

        void Start()
        {
            startPosition = transform.localPosition;
            // A random phase between 0 and 10 radians keeps copies started together from bobbing
            // in step.
            bobbingTimer = Random.Range(0f, 10f);
        }

        void Update()
        {
            // Rotation
            if (enableRotation)
            {
                // At the default 90 degrees per second about local Y, one full turn takes 4
                // seconds.
                transform.Rotate(rotationSpeed * Time.deltaTime, Space.Self);
            }

            // Bobbing (Up/Down)
            if (enableBobbing)
            {
                bobbingTimer += Time.deltaTime * bobbingSpeed;
                // The offset spans ±bobbingAmplitude; at speed 1 a full cycle takes about 6.28
                // seconds, with amplitude 0.25 giving a 0.5 unit total travel.
                float newY = Mathf.Sin(bobbingTimer) * bobbingAmplitude;
                transform.localPosition = startPosition + new Vector3(0f, newY, 0f);
            }
        }
    }
}

using LanroBex.EditorTools;
using UnityEngine;

namespace LanroBex.Tests
{
    /// <summary>Test component for the attributes no file uses yet: ShowIfEnum, Dropdown, MultiSelectionDropdown, the two-argument Button.</summary>
    public class InspectorSample : MonoBehaviour
    {
        public enum Mode { Simple, Expert }
        public Mode mode;
        [ShowIfEnum("mode", Mode.Expert)] public float expertValue = 1f;
        [Dropdown("Levels")] public string level = "Medium";
        [MultiSelectionDropdown("Levels")] public int levelsMask;
        [Dropdown("NoSuchMethod")] public string broken;

        string[] Levels() => new[] { "Easy", "Medium", "Hard" };
        [Button("Reset the level", "ResetLevel")] void NotCalled() => level = "Wrong";
        void ResetLevel() => level = "Medium";
    }
}

// Stand-in for Unity's Gizmos: nothing is drawn; each call is recorded with the colour and matrix
// in force, so a test can read what the scene view would show.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Gizmos
    {
        /// <summary>One recorded draw call: the shape's name, its two vector arguments (centre/size,
        /// from/to, centre/(radius,0,0)), and the colour and matrix in force.</summary>
        public readonly struct Draw
        {
            public readonly string shape; public readonly Vector3 a, b; public readonly Color color; public readonly Matrix4x4 matrix;
            internal Draw(string shape, Vector3 a, Vector3 b) { this.shape = shape; this.a = a; this.b = b; color = Gizmos.color; matrix = Gizmos.matrix; }
        }
        static readonly List<Draw> s_Drawn = new List<Draw>();
        public static IReadOnlyList<Draw> drawn => s_Drawn;

        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        internal static void Clear() { s_Drawn.Clear(); color = Color.white; matrix = Matrix4x4.identity; }

        public static void DrawLine(Vector3 from, Vector3 to) => s_Drawn.Add(new Draw("Line", from, to));
        public static void DrawCube(Vector3 center, Vector3 size) => s_Drawn.Add(new Draw("Cube", center, size));
        public static void DrawWireCube(Vector3 center, Vector3 size) => s_Drawn.Add(new Draw("WireCube", center, size));
        public static void DrawWireSphere(Vector3 center, float radius) => s_Drawn.Add(new Draw("WireSphere", center, new Vector3(radius, 0f, 0f)));
    }
}

using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Shared table flags, input layers and angle helpers. Angles are bearings in degrees measured
/// clockwise from +Y, so a bearing b points along (sin b, cos b).
/// </summary>
public static class mt {

    public static bool IsKicked;
    public static bool IsMotion;
    public static bool IsOpened;
    public static bool IsFirstMove;

    /// <summary>
    /// True from the press a Button took until the button is released.
    /// </summary>
    public static bool isMouseTry;

    static List<int> layers = new List<int> { 0 };

    /// <summary>
    /// A window that registers a higher layer takes the input away from the layers below it.
    /// </summary>
    public static void RegisterLayer(int layer) {
        if (!layers.Contains(layer)) {
            layers.Add(layer);
        }
    }

    public static void UnRegisterLayer(int layer) {
        if (layer != 0) {
            layers.Remove(layer);
        }
    }

    public static bool GetActiveLayer(int layer) {
        return layers.Max() == layer;
    }

    /// <summary>
    /// Bearing of a - b. Mode 0 gives 0..360, mode 1 gives -180..180.
    /// </summary>
    public static float Angle2(Vector2 a, Vector2 b, int mode = 0) {
        Vector2 d = a - b;
        float angle = Mathf.Atan2(d.x, d.y) * Mathf.Rad2Deg;
        if (mode == 0 && angle < 0) {
            angle += 360f;
        }
        return angle;
    }

    /// <summary>
    /// Unit vector of a bearing, in either mode of Angle2.
    /// </summary>
    public static Vector2 Angle2Vector(float angle, int mode = 0) {
        return new Vector2(Mathf.Sin(angle * Mathf.Deg2Rad), Mathf.Cos(angle * Mathf.Deg2Rad));
    }

    /// <summary>
    /// Angle from v1 to v2 in the table plane, positive counterclockwise; n is the contact normal,
    /// which lies in the same plane.
    /// </summary>
    public static float AngleSigned(Vector2 v1, Vector2 v2, Vector2 n) {
        return Mathf.Atan2(v1.x * v2.y - v1.y * v2.x, Vector2.Dot(v1, v2)) * Mathf.Rad2Deg;
    }
}

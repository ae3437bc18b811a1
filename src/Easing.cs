/*
 * Static easing curves that map progress t, meant to lie in 0..1, to eased progress, plus lerps
 * that behave the same at any frame rate.
 */
using UnityEngine;

public class Easing {

    public static float linear(float t){return t;}
    public static float easeInQuad(float t){return t * t;}
    /// <summary>
    /// Each ease-out mirrors its ease-in as 1 - f(1 - t).
    /// </summary>
    public static float easeOutQuad(float t){ return 1 - easeInQuad(1-t);}
    /// <summary>
    /// In-out curves run the ease-in at double speed over the first half, halved, and mirror it in
    /// the second half; easeInOutQuad(0.25) = 0.5²/2 = 0.125, and t = 0.5 gives 0.5 from either
    /// side.
    /// </summary>
    public static float easeInOutQuad(float t){
        if (t < 0.5f) return easeInQuad(t*2)/2;
        return 1 - easeInQuad((1-t)*2)/2;
    }
    public static float easeInCubic(float t){return t * t * t;}
    public static float easeOutCubic(float t){ return 1 - easeInCubic(1-t);}
    public static float easeInOutCubic(float t){
        if (t < 0.5f) return easeInCubic(t*2)/2;
        return 1 - easeInCubic((1-t)*2)/2;
    }
    public static float easeInQuar(float t){ return t*t*t*t; }
    public static float easeOutQuar(float t){ return 1 - easeInQuar(1-t); }
    public static float easeInOutQuar(float t) {
        if (t < 0.5f) return easeInQuar(t*2)/2;
        return 1 - easeInQuar((1-t)*2)/2;
    }
    public static float easeInQuin(float t) { return t*t*t*t*t; }
    public static float easeOutQuin(float t) { return 1 - easeInQuin(1-t); }
    public static float easeInOutQuin(float t) {
        if (t < 0.5f) return easeInQuin(t*2)/2;
        return 1 - easeInQuin((1-t)*2) / 2;
    }

    /// <summary>
    /// smoothing is the fraction of the distance left after one second, so the step 1 -
    /// smoothing^dt compounds the same at any frame rate: smoothing 0.01 with dt 0.5 moves 90%, and
    /// two such frames leave 1%, as one 1-second frame would.
    /// </summary>
    public static Vector3 CorrectedLerp(Vector3 source, Vector3 target, float smoothing, float dt) {
        return Vector3.Lerp(source, target, 1 - Mathf.Pow(smoothing, dt));
    }

    public static Color CorrectedLerp(Color source, Color target, float smoothing, float dt) {
        return Color.Lerp(source, target, 1 - Mathf.Pow(smoothing, dt));
    }
}

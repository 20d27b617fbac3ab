// Stand-in for the Mathfx helper script: only the Hermite interpolation the game uses.
public static class Mathfx {
    /// <summary>Eases from start to end as value goes from 0 to 1 (smooth start and stop).</summary>
    public static float Hermite(float start, float end, float value) {
        float t = value * value * (3.0f - 2.0f * value);
        return start + (end - start) * t;
    }
}

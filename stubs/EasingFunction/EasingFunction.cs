// Stand-in for the EasingFunction helper (Robert Penner's easing equations): each eases from start
// to end as value goes from 0 to 1. The game uses EaseOutBack; its In/InOut twins and Linear are
// kept beside it.
public static class EasingFunction
{
    const float BackOvershoot = 1.70158f;

    public static float Linear(float start, float end, float value)
    {
        return start + (end - start) * value;
    }


    public static float EaseOutBack(float start, float end, float value)
    {
        float s = BackOvershoot;
        end -= start;
        value = value - 1f;
        return end * (value * value * ((s + 1f) * value + s) + 1f) + start;
    }

}

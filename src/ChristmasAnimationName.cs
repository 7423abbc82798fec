// 猫咪动画的名称
public class ChristmasAnimationName
{
    /// <summary>
    /// State names passed to Animator.Play; each must match an Animator state name.
    /// </summary>
    public static string beStroke = "be_stroke";
    public static string exhaleAndRubHands = "exhale_and_rub_hands";
    public static string normal = "normal";
}

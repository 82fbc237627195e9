/// <summary>The polygon tutorial's notice that the graphics settings were lowered for the device.</summary>
public class TutorialGraphicsOptimize : ElementAnimator
{
}

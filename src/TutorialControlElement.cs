/// <summary>The polygon tutorial's hint on the driving and firing controls.</summary>
public class TutorialControlElement : ElementAnimator
{
}

/// <summary>The hand that points at the next button of the tutorial.</summary>
public class TutorialHand : ElementAnimator
{
}

/// <summary>An animator that only fades: its object keeps its place.</summary>
public class EasyHideAnimator : ElementAnimator
{
}

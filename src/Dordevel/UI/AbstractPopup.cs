namespace Dordevel.UI
{
    /// <summary>A popup shows over the current screen; the back step closes it first.</summary>
    public class AbstractPopup : AbstractScreen
    {
    }
}

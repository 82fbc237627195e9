namespace Dordevel.UI
{
    /// <summary>A panel shows beside the screens (the bars) and is not a step of the way back.</summary>
    public class AbstractPanel : AbstractScreen
    {
    }
}

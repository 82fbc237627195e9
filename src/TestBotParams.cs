/*
 * Formats a bot test setup as a single line, "name: …, diff: …, str: …, min: …, max: …, addit: …",
 * reading TankObject.PlayerParams and BotStrenghtParams, so both must be set.
 */
using System.Text;

public class TestBotParams
{
    public MapActiveObject TankObject;
    public int Strenght;
    public float Diffculty;
    public BotStrenght BotStrenghtParams;

    public override string ToString()
    {
        var sb = new StringBuilder();
        sb.Append("name: ");
        sb.Append(TankObject.PlayerParams.Name);
        sb.Append(", diff: ");
        sb.Append(Diffculty);
        sb.Append(", str: ");
        sb.Append(Strenght);
        sb.Append(", min: ");
        sb.Append(BotStrenghtParams.Min);
        sb.Append(", max: ");
        sb.Append(BotStrenghtParams.Max);
        sb.Append(", addit: ");
        sb.Append(BotStrenghtParams.AdditionValue);
        
        return sb.ToString();
    }
}

// Stand-in for the sign-in service: signs in when the GAME_PLAYER_ID setting names a player id, and otherwise reports not signed in.
using System;

public static class GameCenterManager
{
    public static string PlayerID { get; private set; }
    public static bool Autorized { get; private set; }

    public static void Authenticate(Action onDone)
    {
        var id = Environment.GetEnvironmentVariable("GAME_PLAYER_ID");
        Autorized = !string.IsNullOrEmpty(id);
        PlayerID = Autorized ? id : null;
        UnityEngine.Debug.Log(Autorized ? "Signed in as " + id : "Not signed in");
        onDone?.Invoke();
    }
}

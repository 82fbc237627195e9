// Stand-in for the MasterAudio plugin: the namespace that the game imports.
namespace DarkTonic.MasterAudio
{
    public static class MasterAudio { }
}

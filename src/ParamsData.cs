/*
 * Init runs its body once; the _loaded flag makes later calls return immediately.
 */
using Dordevel;

public static class ParamsData
{
    private static bool _loaded = false;

    public static void Init()
    {
        if (_loaded) return;
        _loaded = true;
    }
}

/*
 * Asset holding icon lists for bonus types and for other named parameters. Init loads it from
 * Resources and publishes both lists through static properties.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

[CreateAssetMenu(fileName = "Assets/Resources/BonusIconsList", menuName = "GameConfigs/Base/BonusIconsList", order = 1)]
public class BonusIconsList : ScriptableObject
{
    private static BonusIconsList _current;

    public List<BonusParamIcon>     paramIcons;
    public List<OtherParamIcon>     otherParamIcons;

    public static List<BonusParamIcon> BonusParams { get; private set; }
    public static List<OtherParamIcon> OtherParams { get; private set; }
    
    /// <summary>
    /// Returns the first entry with a matching key, or null if none. BonusParams is set only by
    /// Init, so Init must run first.
    /// </summary>
    public static BonusParamIcon GetIcon(Bonus.BonusType paramType)
    {
        return BonusParams.FirstOrDefault(x => x.Key == paramType);
    }

    public static OtherParamIcon GetIcon(string paramName)
    {
        return OtherParams.FirstOrDefault(x => x.Name == paramName);
    }

    public static void Init()
    {
        // The asset is loaded from Resources only on the first call.
        if (_current != null)
            return;

        _current = Resources.Load<BonusIconsList>("BonusIconsList");
        BonusParams = _current.paramIcons;
        OtherParams = _current.otherParamIcons;
    }

}

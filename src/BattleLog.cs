/*
 * Shows kill lines in the battle log through static Show methods backed by the one registered
 * scene instance. Init pairs IconTypes with IconSprites by index, registers the instance and seeds
 * a pool with the inspector template field. Each message takes the pool's next inactive field, or
 * clones the template when that field is still showing.
 */
using System.Collections.Generic;
using UnityEngine;

public class BattleLog : MonoBehaviour
{
    [SerializeField]
    private BattleLogField logField;
    [SerializeField]
    private IconType[] IconTypes;
    [SerializeField]
    private Sprite[] IconSprites;
    /// <summary>
    /// The template field itself is the first pooled entry.
    /// </summary>
    private ListIteratorBehaivor<BattleLogField> fields;
    private Dictionary<IconType, Sprite> icons;

    private BattleLogField GetField()
    {
        // If the returned field is still active and enabled, a clone of the template under the
        // same parent is added to the list and used instead.
        BattleLogField field = fields.nextInactive;
        if (field.isActiveAndEnabled)
        {
            field = Instantiate(logField, logField.transform.parent);
            fields.list.Add(field);
        }
        return field;
    }

    private static BattleLog instance;

    public void Init()
    {
        fields = new ListIteratorBehaivor<BattleLogField>();
        fields.list.Add(logField);
        logField.Hide();
        icons = new Dictionary<IconType, Sprite>();
        // Pairing stops at the shorter array, and a repeated IconType makes Dictionary.Add throw.
        for (int i = 0; i < IconTypes.Length && i < IconSprites.Length; i++)
        {
            icons.Add(IconTypes[i], IconSprites[i]);
        }

        instance = this;
    }

    private void ShowField(string rightText = "", Sprite icon = null, string leftText = "", float hideDelay = 5f)
    {
        GetField().Show(rightText, icon, leftText, hideDelay);
    }

    private void OnDestroy()
    {
        instance = null;
    }

    public enum IconType
    {
        Kill
    }

    /// <summary>
    /// With no registered instance, whether before Init or after destruction, the call does
    /// nothing.
    /// </summary>
    public static void Show(string rightText = "", Sprite icon = null, string leftText = "", float hideDelay = 5f)
    {
        if (instance == null)
        {
            return;
        }

        instance.ShowField(rightText, icon, leftText, hideDelay);
    }

    public static void Show(DestroybleObject sender = null, IconType icon = IconType.Kill, DestroybleObject target = null, float hideDelay = 5f)
    {
        if (instance == null)
        {
            return;
        }

        MapActiveObject mapActiveObject = sender as MapActiveObject;
        // The sender name stays empty when the sender is not a MapActiveObject or is the target
        // itself, so a self-kill shows only the target's name.
        string senderText = mapActiveObject == null || sender == target ? string.Empty : mapActiveObject.Name;
        MapActiveObject targetTankOject = target as MapActiveObject;
        string targetText = targetTankOject == null ? string.Empty : targetTankOject.Name;

        // The target name goes on the right and the sender on the left; an icon type missing from
        // the map throws KeyNotFoundException.
        Show(targetText, instance.icons[icon], senderText, hideDelay);
    }
}

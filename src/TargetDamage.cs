/*
 * Static entry point for floating damage text. Init registers the instance, initializes every
 * child element and hands them to a ListIterator that Show draws from. Show does nothing before
 * Init or after destruction.
 */
using UnityEngine;
using UnityEngine.UI;

public class TargetDamage : MonoBehaviour
{
    private ListIterator<TargetDamageElement> _elementsIterator;

    private static TargetDamage _instance;

    public void Init()
    {
        _instance = this;
        var list = Utils.GetListOf<TargetDamageElement>(transform, false);
        for (int i = 0; i < list.Count; i++)
            list[i].Init();

        _elementsIterator = new ListIterator<TargetDamageElement>(list);
    }

    void OnDestroy()
    {
        _instance = null;
        _elementsIterator = null;
    }

    public static void Show(string text, Vector3 position, float scaleKoef = 1f)
    {
        if (_instance == null)
            return;

        _instance._elementsIterator.next.Show(text, position, scaleKoef);
    }
}

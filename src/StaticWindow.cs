/*
 * A singleton window per subclass T: Instance finds one in the scene or creates it from a prefab
 * named after the type. It then starts hidden, through its animator or by deactivation. Open and
 * Hide go through the same animator when there is one.
 */
using UnityEngine;

/// <summary>A window made once from its view, Resources/Prefab/Hungar/&lt;name&gt;, shown with its IElementAnimator when it has one.</summary>
public class StaticWindow<T> : MonoBehaviour where T : StaticWindow<T>
{
    protected static T instance;
    protected IElementAnimator animator;

    protected static T Instance
    {
        get
        {
            if (instance == null)
            {
                // An instance already in the scene is preferred over creating one from the prefab.
                instance = FindObjectOfType<T>();
                if (instance == null)
                    instance = Instantiate(Resources.Load<GameObject>("Prefab/Hungar/" + typeof(T).Name)).GetComponentInChildren<T>(true);
                instance.animator = instance.GetComponent<IElementAnimator>();
                if (instance.animator != null) instance.animator.Init(false);
                else instance.gameObject.SetActive(false);
            }
            return instance;
        }
    }

    public static bool IsShown
    {
        // Reads the field, not Instance, so checking whether a window is shown never creates it.
        get { return instance != null && instance.gameObject.activeSelf; }
    }

    protected void Open()
    {
        // Moving to last sibling draws the window above its siblings.
        transform.SetAsLastSibling();
        if (animator != null) animator.Show();
        else gameObject.SetActive(true);
    }

    public virtual void Hide()
    {
        if (animator != null) animator.Hide(null);
        else gameObject.SetActive(false);
    }
}

/*
 * Fills in the clan's name and owner and its member count, shown against a cap of 50, and hides
 * itself when there is no clan to show.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>The name, owner and members of the shown clan.</summary>
public class ClanNameField : MonoBehaviour
{
    public Text Name;
    public Text Owner;
    public Text Members;

    public void Show(ClanWindow.ClanSnapshot clan)
    {
        if (clan == null)
        {
            Hide();
            return;
        }
        Name.text = clan.Name;
        Owner.text = clan.Owner;
        Members.text = clan.Members + "/50";
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}

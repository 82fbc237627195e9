/*
 * Shop screen that lists either camouflages or decals in one reused pool of element views, and
 * moves a selector onto the equipped one. Init keeps the first child element as a template.
 * Refresh fills the pool from the chosen catalog sorted by SortOrder, cloning the template as
 * needed and hiding leftovers. Hiding moves the camera back to center and refreshes the current
 * tank from the equipped tank's data.
 */
using System.Linq;
using UnityEngine;
using Dordevel.UI;

public class CamouflagesShopWindow : AbstractScreen
{
    public enum PlaceType { Camouflage, Decal }

    [SerializeField] private Transform elementsParent;
    [SerializeField] private Transform elementSelector;
    [SerializeField] private Transform elementSelector2;
    [SerializeField] private Transform tabsParent;

    private System.Collections.Generic.List<CamouflagesShopElement> elements;

    private AnimatedButton[] tabs;

    public PlaceType Place;

    public override void Init()
    {
        HungarCamera.MovePositionStatic(HungarCamera.CameraPositionType.Top);

        elements = new System.Collections.Generic.List<CamouflagesShopElement>();
        var camouflage = elementsParent.GetComponentInChildren<CamouflagesShopElement>();
        elements.Add(camouflage);

        CamouflagesShopElement.window = this;

        tabs = tabsParent.GetComponentsInChildren<AnimatedButton>();

		base.Init();
    }

    public override void Show(object[] args = null)
    {
        Refresh();

        base.Show(args);
    }

    private void RefreshTabs()
    {
    }

    public void Show(PlaceType place)
    {
        Place = place;
        Refresh();
    }

    public void Show(int placeIndex)
    {
        // Casts straight to the enum: 0 is Camouflage and 1 is Decal. Any other value matches no
        // case, so only RefreshTabs runs.
        Place = (PlaceType)placeIndex;
        Refresh();
    }

    public void Refresh()
    {
        switch (Place)
        {
            case PlaceType.Camouflage:
                ShowCamouflage();
                break;
            case PlaceType.Decal:
                ShowDecals();
                break;
        }

        RefreshTabs();
    }

    private void ShowCamouflage()
    {
        var catalog = CamouflageList.Camouflages.Values.OrderBy((x) => x.SortOrder).ToArray();
        int index = 0;

        for (int i = 0; i < catalog.Length; i++)
        {
            var element = GetElement(index++);
            element.Show(catalog[i]);

            // EquipedCards slot 0 holds the camouflage ID; selecting inside the loop means the
            // last match keeps the selector.
            if (StaticData.PlayerParams.EquipedCards[0] == catalog[i].ID)
                SelectElement(element);
        }

        while (index < elements.Count)
            elements[index++].Hide();
    }

    private void ShowDecals()
    {
        var catalog = DecalsList.Decals.Values.OrderBy((x) => x.SortOrder).ToArray();
        CamouflagesShopElement selected = null;
        int cardIndex = 1;
        int index = 0;

        for (int i = 0; i < catalog.Length; i++)
        {
            var element = GetElement(index++);
            element.Show(catalog[i]);

            // Decals read slot 1. If nothing matches, the selector is left where it was.
            if (StaticData.PlayerParams.EquipedCards[cardIndex] == catalog[i].ID)
                selected = element;
        }
        
        if (selected != null)
            SelectElement(selected);

        // Extra elements are hidden, not destroyed: after 5 camouflages and then 2 decals,
        // elements 2 to 4 are hidden and kept for reuse.
        while (index < elements.Count)
            elements[index++].Hide();
    }

    public void SelectElement(CamouflagesShopElement element)
    {
        elementSelector.parent = element.transform;
        elementSelector.localPosition = Vector3.zero;
    }

    private CamouflagesShopElement GetElement(int index)
    {
        if (elements.Count > index)
            return elements[index];

        // Instantiate copies children, so a selector sitting on the template is moved off before
        // cloning and put back after, which keeps a single selector.
        bool selectorOnTemplate = elementSelector.parent == elements[0].transform;

        if (selectorOnTemplate)
            elementSelector.parent = elements[0].transform.parent;

        var element = Instantiate(elements[0], elementsParent);
        elements.Add(element);

        if (selectorOnTemplate)
            elementSelector.parent = elements[0].transform;

        return element;
    }

    public override void Hide(System.Action onHideCallback)
    {
        HungarCamera.MovePositionStatic(HungarCamera.CameraPositionType.Center);
        TankShopWindow.CurrentTank.Refresh(StaticData.TanksEquipment[StaticData.PlayerParams.TankID]);

        base.Hide(onHideCallback);
    }
}

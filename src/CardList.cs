/*
 * Asset listing every card plus one frame sprite per rarity. Init loads it once from Resources,
 * stores the cards sorted by ID in the static Cards list and maps each rarity to its frame sprite.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

[CreateAssetMenuAttribute(fileName = "Assets/Resources/CardList", menuName = "GameConfigs/Base/CardList", order = 1)]
public class CardList : ScriptableObject
{
    private static CardList _current;

    public List<Card> items;

    public Sprite SimpleCardField;
    public Sprite RareCardField;
    public Sprite EpicCardField;
    public Sprite LegendaryCardField;

    public static List<int> ArmorCards = new List<int>() { 28, 17, 15 };

    public static List<Card> Cards { get; private set; }

    public static Dictionary<Card.CardRare, Sprite> CardFields;

    public static void Init()
    {
        if (_current != null)
            return;

        _current = Resources.Load<CardList>("CardList");
        // Because of this sort, BonusManager's Cards[id] lookup finds the card with that ID only
        // when IDs run from 0 without gaps.
        Cards = _current.items.OrderBy(x => x.ID).ToList();

        CardFields = new Dictionary<Card.CardRare, Sprite>();
        CardFields.Add(Card.CardRare.Simple, _current.SimpleCardField);
        CardFields.Add(Card.CardRare.Rare, _current.RareCardField);
        CardFields.Add(Card.CardRare.Epic, _current.EpicCardField);
        CardFields.Add(Card.CardRare.Legendary, _current.LegendaryCardField);
    }

    public static List<string> GetCardNames()
    {
        Init();

        return Cards.Select(card => card.Name).ToList();
    }

    /// <summary>The card of that name, or null when no card has it.</summary>
    public static Card GetCard(string name)
    {
        Init();
        return Cards.FirstOrDefault(x => x.Name == name);
    }
}

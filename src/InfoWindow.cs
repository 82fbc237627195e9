using Dordevel.UI;
using UnityEngine.UI;

/// <summary>Explains a currency: what silver or gold is for, with a way to the shop.</summary>
public class InfoWindow : StaticWindow<InfoWindow>
{
    public Text Title;
    public Text Message;
    public Image Icon;

    private PlayerInfo.Param param;

    public static void ShowSilverStatic()
    {
        Instance.Show(PlayerInfo.Param.Money);
    }

    public static void ShowGoldStatic()
    {
        Instance.Show(PlayerInfo.Param.PremiumMoney);
    }

    private void Show(PlayerInfo.Param shown)
    {
        param = shown;
        Title.text = Localizator.s(shown == PlayerInfo.Param.Money ? "silver" : "gold");
        Message.text = Localizator.s(shown == PlayerInfo.Param.Money ? "silver_info" : "gold_info");
        Icon.sprite = PlayerInfo.ParamIcon.ContainsKey(shown) ? PlayerInfo.ParamIcon[shown] : null;
        Open();
    }

    /// <summary>The shop button: the currency shop on the currency's tab.</summary>
    public void ToShop()
    {
        Hide();
        ScreenController.Show<ShopWindow>(new object[] { param == PlayerInfo.Param.Money ? ShopWindow.ShopType.Money : ShopWindow.ShopType.Gold });
    }
}

/*
 * Screen where the player picks a display name and a country flag. Init and Show fill in defaults
 * when nothing is stored: the region comes from the system language, and the name comes from the
 * signed-in social user or the name generator. Accept stores the typed name, returns to the
 * previous screen, shows the top bar, logs the result and saves. It then sends player info if the
 * tutorial is finished.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerNameWindow : Dordevel.UI.AbstractScreen
{
  public FlagsMenu FlagsMenu;
  public Image FlagImage;
  public Text WarningText;
  public InputField InputField;
  public AnimatedButton Button;

  public override void Init()
  {
    base.Init();

    if(string.IsNullOrEmpty(StaticData.PlayerParams.Name))
    {
      CheckPlayerRegion();
      // The social user name is used only when signed in and non-empty; otherwise a generated name
      // is stored.
      StaticData.PlayerParams.Name = (GameCenterManager.Autorized && !string.IsNullOrEmpty(UnityEngine.Social.localUser.userName)) ? UnityEngine.Social.localUser.userName : NameGenerator.GetName();
    }
  }

  public override void Show(object[] args = null)
  {
    FlagsMenu.Init(false);
    FlagsMenu.InstantHide();

    CheckPlayerRegion();
    FlagImage.sprite = CountryFlagsList.GetFlag(StaticData.PlayerParams.Region);
    
    if(!string.IsNullOrEmpty(StaticData.PlayerParams.Name))
    {
      InputField.text = StaticData.PlayerParams.Name;
    }
    else
    {
      InputField.text = (GameCenterManager.Autorized && !string.IsNullOrEmpty(UnityEngine.Social.localUser.userName)) ? UnityEngine.Social.localUser.userName : NameGenerator.GetName();
    }

    CheckInputLenght();
    
    base.Show(args);
  }

  private void CheckPlayerRegion()
  {
    if(string.IsNullOrEmpty(StaticData.PlayerParams.Region))
    {
      string country = CountryFlagsList.GetCountryByLang(Application.systemLanguage).ToLower();
      // If the country from the system language has no flag, the region falls back to ru under
      // Russian localization and to us for any other language.
      if(CountryFlagsList.GetFlag(country) != null)
      {
        StaticData.PlayerParams.Region = country;
      }
      else
      {
        StaticData.PlayerParams.Region = (Localizator.GetLanguage() == SystemLanguage.Russian) ? "ru" : "us";
      }
    }
  }

  public void CheckInputLenght()
  {
    // At least three characters are needed: "Bob" enables the button, while "Al" disables it and
    // shows the warning.
    bool inputIsRight = InputField.text.Length > 2;
    WarningText.gameObject.SetActive(!inputIsRight);
    Button.interactable = inputIsRight;
  }
  
  public void ShowFlagMenu()
  {
    Amplitude.Instance.logEvent("name_window", new System.Collections.Generic.Dictionary<string, object>()
    {
      { "show_flag_menu", 1 },
    });

    FlagsMenu.Show(this);
  }
  
  public void Accept()
  {
    // Must be read before the next line overwrites the name; an empty stored name is logged as
    // coming from the tutorial.
    bool fromTutor = string.IsNullOrEmpty(StaticData.PlayerParams.Name);
    StaticData.PlayerParams.Name = InputField.text;
    
    Dordevel.UI.ScreenController.GoBack();
    Dordevel.UI.ScreenController.Show<HungarTopBar>();

    Amplitude.Instance.logEvent("name_window_result", new System.Collections.Generic.Dictionary<string, object>()
    {
      { "from", fromTutor ? "tutor" : "stats" },
      { "name", StaticData.PlayerParams.Name },
      { "country", StaticData.PlayerParams.Region }
    });
    AmplitudeParams.RefreshName();

    StaticData.Save();

    // Player info is sent only once the last tutorial step has been reached.
    if (HungarTutorial.GetStep() >= HungarTutorial.LastStep)
    {
      DataBaseManager.SendPlayerInfo();
    }
  }
  
  public void RefreshFlag()
  {
    FlagImage.sprite = CountryFlagsList.GetFlag(StaticData.PlayerParams.Region);
  }

  /// <summary>
  /// Empty override, so the back action does nothing on this screen.
  /// </summary>
  public override void OnBackPressed()
  {
  }

  public void InputFieldClick()
  {
    Amplitude.Instance.logEvent("name_window", new System.Collections.Generic.Dictionary<string, object>()
    {
      { "input_field_select", 1 },
    });
  }
}

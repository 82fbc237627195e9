/*
 * Drives the loading screen. LoadScene localizes the tip texts, shows the screen and starts
 * LoadCoroutine. LoadCoroutine positions the bar for tutorial or normal mode and loads
 * StaticData.CurrentScene asynchronously while ProgressCoroutine fills the bar. SceneLoaded hides
 * the screen again.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;

public class LoadLevel : MonoBehaviour
{
    public Image loadingBar;
    public RectTransform LoadingBarTransform;
    public float AnchoredPositionDown;
    public float AnchoredPositionUp;
    public GameObject TutorInfo;
    public Text[] TutorInfoTexts;
    public string[] TutorInfoTextsString;
    public GameObject OfflineWarning;
    private AsyncOperation loading;
    private float _lastTime;

    public void LoadScene()
    {
        // Each text is paired by index with TutorInfoTextsString, which must be at least as long
        // as TutorInfoTexts.
        for (int i = 0; i < TutorInfoTexts.Length; i++)
        {
            TutorInfoTexts[i].text = Localizator.s(TutorInfoTextsString[i]);
        }
        gameObject.SetActive(true);
        StaticController.ReturnCamera();
        _lastTime = Time.realtimeSinceStartup;
        StartCoroutine(LoadCoroutine());
    }

    IEnumerator LoadCoroutine()
    {
        int tutorStep = HungarTutorial.GetStep();
        Vector3 loadingBarPosition = LoadingBarTransform.anchoredPosition;
        // Players still in the tutorial see tips with the bar raised and no offline warning.
        // Others see the bar lowered and the warning when DataBasePing reports offline.
        if (tutorStep < HungarTutorial.LastStep)
        {
            TutorInfo.SetActive(true);
            loadingBarPosition.y = AnchoredPositionUp;
            OfflineWarning.SetActive(false);
        }
        else
        {
            TutorInfo.SetActive(false);
            loadingBarPosition.y = AnchoredPositionDown;
            OfflineWarning.SetActive(!DataBasePing.IsOnline);
        }
        LoadingBarTransform.anchoredPosition = loadingBarPosition;
        loading = SceneManager.LoadSceneAsync(StaticData.CurrentScene);
        yield return ProgressCoroutine();
    }

    IEnumerator ProgressCoroutine()
    {
        while (!loading.isDone)
        {
            // Async scene loads report progress only up to 0.9 until activation, so 0.9 fills the
            // bar (0.9 / 0.9 = 1). Below that the raw value is shown, so 0.45 gives 0.45.
            if (loading.progress >= 0.9f)
            {
                loadingBar.fillAmount = loading.progress / 0.9f;
            }
            else
            {
                loadingBar.fillAmount = loading.progress;
            }
            yield return null;
        }
        yield return loading;
    }

    /// <summary>
    /// Maps the current operation's progress into the first tenth of the bar, so 0.45 gives 0.045,
    /// then runs LoadCoroutine.
    /// </summary>
    IEnumerator UnloadCoroutine()
    {
        while (!loading.isDone)
        {
            if (loading.progress >= 0.9f)
            {
                loadingBar.fillAmount = 0.1f * (loading.progress / 0.9f);
            }
            else
            {
                loadingBar.fillAmount = 0.1f * loading.progress;
            }
            yield return null;
        }
        yield return LoadCoroutine();
    }

    void OnLevelLoaded()
    {
    }

    void RotateCircle()
    {
        _lastTime = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// Hides the loading screen object, which was shown by LoadScene.
    /// </summary>
    public void SceneLoaded()
    {
        OnLevelLoaded();
        gameObject.SetActive(false);
    }
}

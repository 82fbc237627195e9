/*
 * Graphics quality settings screen, and the code that applies its choices. Each QualityField maps
 * an integer slider index to a value in its Rate list. SetSetting clamps the index and writes that
 * value to Unity's screen resolution, LOD bias, shadow resolution, shadow distance or texture
 * limit. Choices persist in PlayerPrefs under "Quality_" plus the type name, with the field's
 * Recomended index as the fallback. On first static use the window is found in the scene or loaded
 * from Resources, and default indices are derived from video memory. QualityInit then records the
 * screen size, builds the resolution steps, applies saved or adjusted values and hides the window.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;
using DG.Tweening;

public class QualityWindow : MonoBehaviour 
{
    /// <summary>
    /// One adjustable setting. Rate holds the values chosen by slider index, and Recomended is the
    /// index used when nothing is saved. Load has no body.
    /// </summary>
    [System.Serializable]
    public class QualityField
    {
        public enum QualityType
        {
            Resolution,
            TextureQuality,
            QualityDistance,
            ShadowResolution,
            ShadowDistance
        }

        public QualityType Type;
        public Text ScrollName;
        public Slider Scroll;
        /// <summary>
        /// For Resolution this list is replaced by InitResolution. Only the number of entries set
        /// in the inspector matters there.
        /// </summary>
        public List<float> Rate;
        public int Recomended;

        public void Load()
        {
        }
    }

    public QualityField[] QualitySettings;

    /// <summary>
    /// Set in Awake or by GenerateWindow, and cleared in OnDestroy. The static methods depend on
    /// it.
    /// </summary>
    private static QualityWindow instance;
    /// <summary>
    /// Read from Screen only while it is still the default zero vector. Later calls keep the size
    /// from the first init, so the resolution steps do not shrink after the resolution itself is
    /// changed.
    /// </summary>
    private static Vector2 ScreenSize;
    /// <summary>
    /// Resolution widths in ascending order by index. SetSetting reads it directly.
    /// </summary>
    private static float[] ScreenRates;

    Action _onClose;

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// CheckInstance must come first because instance may be null. ScreenSize must be set before
    /// Init because InitResolution reads it. The window is always hidden at the end.
    /// </summary>
    public static void QualityInit(bool hungar)
    {
        CheckInstance();

        if (ScreenSize == default(Vector2))
        {
            ScreenSize.x = Screen.width;
            ScreenSize.y = Screen.height;
        }

        instance.Init(hungar);
        Hide();
    }

    public void Init(bool hungar)
    {
        InitResolution();

        // In this mode the stored or recommended indices are adjusted before use. Resolution 3 or
        // more gives 3, 2 stays 2, and 1 or less gives 1, so 0 becomes 1. TextureQuality and
        // QualityDistance are raised to at least 2. The shadow settings are raised to at least 0.
        // Adjusted values are applied but not saved.
        if (hungar)
        {
            for (int i = 0; i < QualitySettings.Length; i++)
            {
                int recomendedQuality = PlayerPrefs.GetInt("Quality_" + QualitySettings[i].Type, QualitySettings[i].Recomended);
                int hungarQuality = 3;

                switch (QualitySettings[i].Type)
                {
                    case QualityField.QualityType.Resolution:
                        if (recomendedQuality >= 3)
                        {
                            hungarQuality = 3;
                        }
                        else if (recomendedQuality == 2)
                        {
                            hungarQuality = 2;
                        }
                        else if (recomendedQuality <= 1)
                        {
                            hungarQuality = 1;
                        }
                        break;
                    case QualityField.QualityType.TextureQuality:
                        hungarQuality = recomendedQuality > 2 ? recomendedQuality : 2;
                        break;
                    case QualityField.QualityType.QualityDistance:
                        hungarQuality = recomendedQuality > 2 ? recomendedQuality : 2;
                        break;
                    case QualityField.QualityType.ShadowDistance:
                        hungarQuality = recomendedQuality > 0 ? recomendedQuality : 0;
                        break;
                    case QualityField.QualityType.ShadowResolution:
                        hungarQuality = recomendedQuality > 0 ? recomendedQuality : 0;
                        break;
                }
                SetSetting(QualitySettings[i].Type, hungarQuality);
            }
        }
        else
        {
            // Stored indices, or the recommended ones when nothing is saved, are applied
            // unchanged.
            for (int i = 0; i < QualitySettings.Length; i++)
            {
                SetSetting(QualitySettings[i].Type, PlayerPrefs.GetInt("Quality_" + QualitySettings[i].Type, QualitySettings[i].Recomended));
            }
        }
    }

    /// <summary>
    /// Builds evenly spaced widths for the first Resolution field. The step is one count-th of the
    /// width, unless that would put the lowest width under 480. For example, a width of 1920 with 4
    /// entries gives a step of 0.25 and [480, 960, 1440, 1920].
    /// </summary>
    private void InitResolution()
    {
        for (int i = 0; i < QualitySettings.Length; i++)
        {
            if (QualitySettings[i].Type == QualityField.QualityType.Resolution)
            {
                int count = QualitySettings[i].Rate.Count;
                ScreenRates = new float[count];
                float rate = 1f / count;
                // For a width of 1280 with 4 entries, 320 is below 480. The step becomes (1 -
                // 480/1280)/3 ≈ 0.208, giving about [480, 747, 1013, 1280]. The lowest entry is
                // exactly 480.
                if (ScreenSize.x * rate < 480)
                {
                    rate = (1f - 480f / ScreenSize.x) / (count - 1);
                }
                for (int j = 0; j < count; j++)
                {
                    // j = 0 is the full width and is stored at the last index, so index 0 is the
                    // smallest resolution.
                    ScreenRates[count - j - 1] = (ScreenSize.x * (1f - rate * j));
                }

                // Rate is replaced so its count matches ScreenRates, which SetSetting clamps
                // against.
                QualitySettings[i].Rate = ScreenRates.ToList();

                break;
            }
        }
    }

    /// <summary>
    /// Sets the recommended index of each field from SystemInfo.graphicsMemorySize in megabytes.
    /// When FirstLevelLoad.Crash is set, stricter thresholds are used. For Resolution these are 0
    /// up to 256, 1 up to 512, 2 up to 1024 and 3 above. Otherwise most settings only drop at 128
    /// MB or 256 MB.
    /// </summary>
    private void CheckReckomended()
    {
        int videoMemory = SystemInfo.graphicsMemorySize;
        for (int i = 0; i < QualitySettings.Length; i++)
        {
            switch (QualitySettings[i].Type)
            {
                case QualityField.QualityType.Resolution:
                    if (FirstLevelLoad.Crash)
                    {
                        if (videoMemory <= 256)
                        {
                            QualitySettings[i].Recomended = 0;
                        }
                        else if (videoMemory <= 512)
                        {
                            QualitySettings[i].Recomended = 1;
                        }
                        else if (videoMemory <= 1024)
                        {
                            QualitySettings[i].Recomended = 2;
                        }
                        else
                        {
                            QualitySettings[i].Recomended = 3;
                        }
                    }
                    else
                    {
                        if (videoMemory <= 128)
                        {
                            QualitySettings[i].Recomended = 2;
                        }
                        else
                        {
                            QualitySettings[i].Recomended = 3;
                        }
                    }
                    break;
                case QualityField.QualityType.TextureQuality:
                    if (FirstLevelLoad.Crash)
                    {
                        if (videoMemory <= 128)
                        {
                            QualitySettings[i].Recomended = 0;
                        }
                        else if (videoMemory <= 256)
                        {
                            QualitySettings[i].Recomended = 2;
                        }
                        else
                        {
                            QualitySettings[i].Recomended = 3;
                        }
                    }
                    else
                    {
                        if (videoMemory <= 128)
                        {
                            QualitySettings[i].Recomended = 2;
                        }
                        else
                        {
                            QualitySettings[i].Recomended = 3;
                        }
                    }
                    break;
                case QualityField.QualityType.QualityDistance:
                    if (FirstLevelLoad.Crash)
                    {
                        if (videoMemory <= 128)
                        {
                            QualitySettings[i].Recomended = 0;
                        }
                        else if (videoMemory <= 256)
                        {
                            QualitySettings[i].Recomended = 1;
                        }
                        else if (videoMemory <= 1024)
                        {
                            QualitySettings[i].Recomended = 2;
                        }
                        else
                        {
                            QualitySettings[i].Recomended = 3;
                        }
                    }
                    else
                    {
                        if (videoMemory <= 128)
                        {
                            QualitySettings[i].Recomended = 1;
                        }
                        else if (videoMemory <= 256)
                        {
                            QualitySettings[i].Recomended = 2;
                        }
                        else
                        {
                            QualitySettings[i].Recomended = 3;
                        }
                    }
                    break;
                case QualityField.QualityType.ShadowDistance:
                    if (FirstLevelLoad.Crash)
                    {
                        if (videoMemory <= 128)
                        {
                            QualitySettings[i].Recomended = 0;
                        }
                        else if (videoMemory <= 256)
                        {
                            QualitySettings[i].Recomended = 1;
                        }
                        else if (videoMemory <= 1024)
                        {
                            QualitySettings[i].Recomended = 2;
                        }
                        else
                        {
                            QualitySettings[i].Recomended = 3;
                        }
                    }
                    else
                    {
                        if (videoMemory <= 128)
                        {
                            QualitySettings[i].Recomended = 1;
                        }
                        else if (videoMemory <= 256)
                        {
                            QualitySettings[i].Recomended = 2;
                        }
                        else
                        {
                            QualitySettings[i].Recomended = 3;
                        }
                    }
                    break;
                case QualityField.QualityType.ShadowResolution:
                    if (FirstLevelLoad.Crash)
                    {
                        if (videoMemory <= 128)
                        {
                            QualitySettings[i].Recomended = 0;
                        }
                        else if (videoMemory <= 256)
                        {
                            QualitySettings[i].Recomended = 1;
                        }
                        else if (videoMemory <= 1024)
                        {
                            QualitySettings[i].Recomended = 2;
                        }
                        else
                        {
                            QualitySettings[i].Recomended = 3;
                        }
                    }
                    else
                    {
                        if (videoMemory <= 128)
                        {
                            QualitySettings[i].Recomended = 1;
                        }
                        else if (videoMemory <= 256)
                        {
                            QualitySettings[i].Recomended = 2;
                        }
                        else
                        {
                            QualitySettings[i].Recomended = 3;
                        }
                    }
                    break;
            }
            // Only in crash mode are the recommendations written to PlayerPrefs, which replaces
            // the player's saved choices. Otherwise they act only as fallback defaults.
            if (FirstLevelLoad.Crash)
            {
                PlayerPrefs.SetInt("Quality_" + QualitySettings[i].Type, QualitySettings[i].Recomended);
            }
        }
        // The flag is cleared here, so crash thresholds apply to a single evaluation.
        FirstLevelLoad.Crash = false;
    }

    /// <summary>
    /// Recommendations are computed only when instance was null, which is on first use or after the
    /// window was destroyed.
    /// </summary>
    private static void CheckInstance()
    {
        if (instance == null)
        {
            GenerateWindow();
            instance.CheckReckomended();
        }
    }

    /// <summary>
    /// A window already in the scene is preferred. The Resources prefab is instantiated only when
    /// none is found.
    /// </summary>
    private static void GenerateWindow()
    {
        instance = FindObjectOfType<QualityWindow>();
        if (instance == null)
        {
            instance = Instantiate(Resources.Load("Prefab/Hungar/QualityWindow") as GameObject).GetComponent<QualityWindow>();
        }
    }

    private void OnDestroy()
    {
        instance = null;
    }

    /// <summary>
    /// Assumes instance is set. Call it only after QualityInit, Show or SetSettingStatic has
    /// created the window.
    /// </summary>
    public static void Hide()
    {
        instance.gameObject.SetActive(false);
    }
    
    public static void Show(Action onClose = null)
    {
        CheckInstance();
        // Stores the callback that Back invokes when the window closes.
        instance._onClose = onClose;
        instance.gameObject.SetActive(true);
        instance.ShowQualitySettings();
    }

    private void ShowQualitySettings()
    {
        for (int i = 0; i < QualitySettings.Length; i++)
        {
            // Removing listeners first stops repeated Show calls from stacking duplicate handlers.
            QualitySettings[i].Scroll.onValueChanged.RemoveAllListeners();
            // The value is set before the new listener is added, so filling the slider does not
            // apply or save anything.
            QualitySettings[i].Scroll.value = PlayerPrefs.GetInt("Quality_" + QualitySettings[i].Type, QualitySettings[i].Recomended);
            // Copies the loop index so each lambda captures its own field, not the shared loop
            // variable.
            int fieldIndex = i;
            // Every slider change is applied at once and saved as a truncated int.
            QualitySettings[i].Scroll.onValueChanged.AddListener(val =>
            {
                SetSetting(QualitySettings[fieldIndex].Type, (int)val);
                PlayerPrefs.SetInt("Quality_" + QualitySettings[fieldIndex].Type, (int)val);
            });
            QualitySettings[i].ScrollName.text = Localizator.s(QualitySettings[i].Type.ToString());
            // After each change the Resolution slider disables itself for one second through a
            // DOTween delayed call. This limits how often the screen resolution is reset.
            if (QualitySettings[i].Type == QualityField.QualityType.Resolution)
            {
                QualitySettings[fieldIndex].Scroll.interactable = true;
                QualitySettings[i].Scroll.onValueChanged.AddListener(val =>
                {
                    QualitySettings[fieldIndex].Scroll.interactable = false;
                    DOVirtual.DelayedCall(1f, () => QualitySettings[fieldIndex].Scroll.interactable = true);
                });
            }
        }
    }

	/// <summary>
	/// Falls back to 0 rather than to the field's Recomended index.
	/// </summary>
	public int GetSetting (QualityField.QualityType type)
    {
        return PlayerPrefs.GetInt("Quality_" + type, 0);
    }

    /// <summary>
    /// Types with no field return without doing anything. The index is clamped to the Rate range,
    /// so 7 with 4 entries becomes 3 and -2 becomes 0.
    /// </summary>
    public void SetSetting(QualityField.QualityType type, int index)
    {
        var field = QualitySettings.FirstOrDefault(x => x.Type == type);
        if (field == null)
            return;
        if (index < 0)
        {
            index = 0;
        }
        else if (index >= field.Rate.Count)
        {
            index = field.Rate.Count - 1;
        }

        switch (type)
        {
            case QualityField.QualityType.Resolution:
                // Width comes from ScreenRates, and height keeps the current aspect ratio, in
                // fullscreen. For example, width 960 on a 1920x1080 screen gives height 540.
                Screen.SetResolution((int)ScreenRates[index], (int)(ScreenRates[index] * Screen.height / Screen.width), true);
                break;
            case QualityField.QualityType.QualityDistance:
                UnityEngine.QualitySettings.lodBias = field.Rate[index];
                break;
            case QualityField.QualityType.ShadowResolution:
                // The Rate value is truncated and cast to the ShadowResolution enum by its integer
                // value.
                UnityEngine.QualitySettings.shadowResolution = (ShadowResolution)(int)field.Rate[index];
                break;
            case QualityField.QualityType.ShadowDistance:
                UnityEngine.QualitySettings.shadowDistance = field.Rate[index];
                break;
            case QualityField.QualityType.TextureQuality:
                // masterTextureLimit skips that many top mip levels, so 0 is full texture
                // resolution and higher values are lower quality.
                UnityEngine.QualitySettings.masterTextureLimit = (int)field.Rate[index];
                break;
        }
    }

    /// <summary>
    /// Creates and hides the window when needed, then applies the setting. It saves the index as
    /// given: SetSetting clamps only the value it applies.
    /// </summary>
    public static void SetSettingStatic (QualityField.QualityType type, int index)
    {
        if (instance == null)
        {
            CheckInstance();
            Hide();
        }

        instance.SetSetting(type, index);
        PlayerPrefs.SetInt("Quality_" + type, index);
    }

    /// <summary>
    /// Hides the window, then calls the callback stored by Show, if there is one.
    /// </summary>
    public void Back()
    {
        Hide();
        if(_onClose != null)
        {
            _onClose();
        }
    }
}

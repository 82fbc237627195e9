/*
 * Drives the startup sequence. Awake resets the time scale, initialises the popup and saved
 * preferences, then starts authorization. Database setup and then Game Center authentication run
 * as chained callbacks. On failure, the popup lets the player retry or continue. Both paths end in
 * LoadSaves, which loads saved preferences, then static data, then the next scene.
 */
using UnityEngine;
using System.Collections;
using System.Security.Cryptography;
using System.Text;
using Dordevel;
using System.Collections.Generic;
using UnityEngine.UI;
public class FirstLevelLoad : MonoBehaviour
{

    public Text LoadingNote;
    public static bool ShowCrashPopup;

    [SerializeField]
    private AutorizationErrorWindow connectingErrorPopup;

    public static bool Crash = false;

	private void Awake()
	{
		Time.timeScale = 1;
        connectingErrorPopup.Init();
        LoadingNote.text = Localizator.s("LoadSceneNote0");

        Dordevel.SavePrefs.Init();

        // Called last so that the popup and prefs are ready before any callback uses them.
        Autorization();
    }

    public void Autorization()
    {
        DataBaseManager.InitDataBase(()=>
        {
            GameCenterManager.Authenticate(()=>
            {
                if (GameCenterManager.Autorized)
                {
                    LoadSaves();
                }
                else
                {
                    // The first callback retries the whole chain, database init included; the
                    // second continues to LoadSaves without authorization.
                    connectingErrorPopup.Show(() =>
                    {
                        Autorization();
                    },()=> 
                    {
                        LoadSaves();
                    });
                }
            });
        });

    }

	public void LoadSaves()
	{
        DataBasePing.GameCenterAutorized();
        LoadingNote.text = Localizator.s("LoadSceneNote1");
        StartCoroutine(SavePrefs.Load(() =>
        {
            StartCoroutine(Init());
        }, true));
	}

    private IEnumerator Init()
    {
        LoadingNote.text = Localizator.s("LoadSceneNote2");
        // Scene loading waits until the static data coroutine finishes.
        yield return StaticData.Init(true);

        StaticController.LoadLevel.LoadScene();
    }

    /// <summary>
    /// Logs a freshly generated key and IV in hex, then the serialized value, its encrypted bytes,
    /// the decrypted bytes and the deserialized long, so the SavePrefs round trip can be checked.
    /// </summary>
    void Test(long num)
    {
        RijndaelManaged rm = new RijndaelManaged();
        rm.GenerateKey();
        rm.GenerateIV();

        Debug.Log(SavePrefs.ConvertToHex(rm.Key));
        Debug.Log(SavePrefs.ConvertToHex(rm.IV));
        byte[] value = SavePrefs.SerializeToBytes(num);
        StringBuilder sb = new StringBuilder();
        foreach (var item in value)
        {
            sb.Append(item.ToString("x2"));
            sb.Append(' ');
        }
        Debug.Log(sb);

        sb = new StringBuilder();
        byte[] enc = SavePrefs.EncryptByRijndael(value);
        foreach (var item in enc)
        {
            sb.Append(item.ToString("x2"));
            sb.Append(' ');
        }
        Debug.Log(sb);

        sb = new StringBuilder();
        byte[] dec = SavePrefs.DecryptByRijndael(enc);
        foreach (var item in dec)
        {
            sb.Append(item.ToString("x2"));
            sb.Append(' ');
        }

        Debug.Log(sb);

        Debug.Log("result:" + SavePrefs.DeserializeFromBytes<long>(dec));
    }
}

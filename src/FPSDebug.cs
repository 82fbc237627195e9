using UnityEngine;

public class FPSDebug : MonoBehaviour
{
    // Отключаем самих себя при старте
    private void Start()
    {
        gameObject.SetActive(false);
    }
}

using UnityEngine;

public class EmptyBehaviour : MonoBehaviour
{
    // Метод Start не нужен, так как этот класс бездействует
}

/*
 * Each LateUpdate, in edit mode too, copies the main camera's forward and up onto this object.
 */
using UnityEngine;


[ExecuteInEditMode]
public class Billboard : MonoBehaviour
{
  void LateUpdate()
  {
    transform.LookAt(transform.position + Camera.main.transform.rotation * Vector3.forward, Camera.main.transform.rotation * Vector3.up);
  }
}

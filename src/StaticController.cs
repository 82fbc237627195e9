/*
 * Builds on demand one persistent root that owns the shared explosion, bullet and collectable
 * controllers, the level loader and the main camera, all made from Resources prefabs and exposed
 * through static members. Load may be called repeatedly and builds only what is missing. The root
 * comes first because the others are parented to it and survive scene loads with it. ReturnCamera
 * and PlaceCamera move the single camera between that root and a given mount point.
 */
using UnityEngine;

public class StaticController : MonoBehaviour
{
    private static StaticController _instantiate;

    public static ExplosionController ExplosionController;
    public static BulletController BulletController;
    public static CollectableItemsController CollectableItemsController;
    public static LoadLevel LoadLevel;

    public static Camera Camera { get; private set; }
    public static AmplifyColorEffect CameraColorCorrection { get; private set; }
    public static UnityStandardAssets.ImageEffects.BlurOptimized CameraBlur { get; private set; }

    /// <summary>
    /// Each part is created only when its static field is null; the controllers are then parented
    /// under the root and asked to Load themselves.
    /// </summary>
    public static void Load()
    {
        if (_instantiate == null)
        {
            _instantiate = ((GameObject)Instantiate(Resources.Load("Prefab/Game/StaticController"))).GetComponent<StaticController>();
            DontDestroyOnLoad(_instantiate.gameObject);
        }

        if (LoadLevel == null)
        {
            LoadLevel = ((GameObject)Instantiate(Resources.Load("Prefab/LoadLevel"))).GetComponent<LoadLevel>();
            LoadLevel.transform.SetParent(_instantiate.transform);
        }

        if (Camera == null)
        {
            Camera = ((GameObject)Instantiate(Resources.Load("Prefab/Camera"))).GetComponent<Camera>();
            CameraColorCorrection = Camera.GetComponent<AmplifyColorEffect>();
            CameraBlur = Camera.GetComponent<UnityStandardAssets.ImageEffects.BlurOptimized>();
            // The new camera is parented to the root, set to a 75 degree field of view and has its
            // blur turned off.
            ReturnCamera();
        }

        if (ExplosionController == null)
        {
            ExplosionController = ((GameObject)Instantiate(Resources.Load("Prefab/Game/ExplosionController"))).GetComponent<ExplosionController>();
            ExplosionController.transform.SetParent(_instantiate.transform);
            ExplosionController.Load();
        }

        if (BulletController == null)
        {
            BulletController = ((GameObject) Instantiate(Resources.Load("Prefab/Game/BulletController"))).GetComponent<BulletController>();
            BulletController.transform.SetParent(_instantiate.transform);
            BulletController.Load();
        }

        if (CollectableItemsController == null)
        {
            CollectableItemsController = ((GameObject)Instantiate(Resources.Load("Prefab/Game/CollectableItemsController"))).GetComponent<CollectableItemsController>();
            CollectableItemsController.transform.SetParent(_instantiate.transform);
            CollectableItemsController.Load();
        }
    }

    /// <summary>
    /// Requires Load to have created the root and the camera first.
    /// </summary>
    public static void ReturnCamera()
    {
        Camera.transform.SetParent(_instantiate.transform);
        Camera.fieldOfView = 75f;
        if (CameraBlur != null)
        {
            CameraBlur.blurSize = 0f;
            CameraBlur.enabled = false;
        }
    }

    /// <summary>
    /// Attaches the camera to position with zero local offset and rotation, activates it and turns
    /// blur off. It then applies colorCorrect as the lookup texture, and null clears it.
    /// </summary>
    public static void PlaceCamera(Transform position, Texture2D colorCorrect = null)
    {
        if (CameraBlur != null)
        {
            CameraBlur.blurSize = 0f;
            CameraBlur.enabled = false;
        }

        Transform cameraTransform = Camera.transform;
        cameraTransform.SetParent(position);
        cameraTransform.localPosition = Vector3.zero;
        cameraTransform.localEulerAngles = Vector3.zero;
        Camera.gameObject.SetActive(true);

        SetColorCorrection(colorCorrect);
    }

    private static void SetColorCorrection(Texture2D colorCorrect)
    {
        if (colorCorrect == null)
        {
            CameraColorCorrection.LutTexture = null;
        }
        else
        {
            CameraColorCorrection.LutTexture = colorCorrect;
        }
    }

    /// <summary>
    /// Hides the three controllers, whose static fields Load must already have filled.
    /// </summary>
    public static void Hide()
    {
        ExplosionController.Hide();
        BulletController.Hide();
        CollectableItemsController.Hide();
    }
}

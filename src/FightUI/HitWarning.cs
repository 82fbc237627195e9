/*
 * Flashes screen-edge indicators that show where a hit came from, relative to the camera. A single
 * instance is created on demand: either a scene copy registers itself in Awake, or CheckInstance
 * loads the prefab from Resources and attaches it under the HUD root. A hit direction is projected
 * onto the camera's forward and right axes. At most one vertical edge (top or bottom) and one
 * horizontal edge (left or right) flash, each with a peak alpha equal to the size of its
 * projection.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

namespace FightUI
{
    public class HitWarning : MonoBehaviour
    {
        [SerializeField]
        private Image top;
        [SerializeField]
        private Image bottom;
        [SerializeField]
        private Image left;
        [SerializeField]
        private Image right;

        private Sequence topTween;
        private Sequence bottomTween;
        private Sequence leftTween;
        private Sequence rightTween;

        private Transform cameraTransform;

        private Color showColor = Color.white;
        private Color hideColor = new Color(1f, 1f, 1f, 0f);

        static HitWarning instance;

        /// <summary>
        /// Called before every static entry point, so a missing instance is rebuilt from the
        /// prefab, including after OnDestroy has cleared it.
        /// </summary>
        static void CheckInstance()
        {
            if (instance != null)
                return;

            GameObject newInstanceObject = Instantiate(Resources.Load<GameObject>("Prefab/Game/FightUI/HitWarning"));
            newInstanceObject.transform.parent = FightUI.MainTransform;
            instance = newInstanceObject.GetComponent<HitWarning>();
            instance.Init();
        }

        void Awake()
        {
            if (instance == null)
            {
                instance = this;
                instance.Init();
            }
        }

        void OnDestroy()
        {
            instance = null;
        }

        public static void ShowHitByPoint(Vector3 point)
        {
            CheckInstance();

            instance.HitByPoint(point);
        }

        public static void ShowHitByDirection(Vector3 direction)
        {
            CheckInstance();

            instance.HitByDirection(direction);
        }

        /// <summary>
        /// Stops any running flashes, makes all four edges transparent and caches the camera
        /// transform that HitByDirection measures against.
        /// </summary>
        public void Init()
        {
            if (topTween != null)
                topTween.Kill();
            if (bottomTween != null)
                bottomTween.Kill();
            if (leftTween != null)
                leftTween.Kill();
            if (rightTween != null)
                rightTween.Kill();

            top.color = hideColor;
            bottom.color = hideColor;
            left.color = hideColor;
            right.color = hideColor;

            cameraTransform = StaticController.Camera.transform;
        }

        /// <summary>
        /// One flash lasts 0.7 s: 0.13 s to reach the peak alpha, 0.22 s held, then 0.35 s fading
        /// back to transparent.
        /// </summary>
        private Sequence InitSequence(Image target, float value)
        {
            Sequence result = DOTween.Sequence();
            Color color = new Color(showColor.r, showColor.g, showColor.b, value);

            result.Append(target.DOColor(color, 0.13f));
            result.AppendInterval(0.22f);
            result.Append(target.DOColor(hideColor, 0.35f));
            result.Play();

            return result;
        }

        private void HitByPoint(Vector3 point)
        {
            // The direction runs from the hit point toward the camera. A point straight ahead
            // therefore gives a direction opposite to the camera's forward axis, which lights the
            // top edge.
            HitByDirection(cameraTransform.position - point);
        }

        /// <summary>
        /// The direction is not normalised, so the alpha grows with its length. For a unit
        /// direction 45° between back and right, both projections are about 0.71, so the bottom and
        /// left edges flash at about 0.71 alpha.
        /// </summary>
        private void HitByDirection(Vector3 direction)
        {
            float forwardCamera = Vector3.Dot(cameraTransform.forward, direction);
            float rightCamera = Vector3.Dot(cameraTransform.right, direction);

            if (forwardCamera < 0)
            {
                // The edge's previous flash is killed first, so a new hit restarts it instead of
                // two tweens driving the same colour.
                topTween.Kill();
                topTween = InitSequence(top, -forwardCamera);
            }
            else if (forwardCamera > 0)
            {
                bottomTween.Kill();
                bottomTween = InitSequence(bottom, forwardCamera);
            }

            if (rightCamera > 0)
            {
                leftTween.Kill();
                leftTween = InitSequence(left, rightCamera);
            }
            else if (rightCamera < 0)
            {
                rightTween.Kill();
                rightTween = InitSequence(right, -rightCamera);
            }
        }
    }
}

/*
 * Places an aiming cursor image on screen where a ray along the target transform's forward
 * direction meets geometry, and scales the cursor by distance. Init caches the Image and FightUI
 * and hides the object. Show binds the target, sprite and color, resets a five-slot ring buffer
 * and activates the cursor. LateUpdate then calls Refresh every frame while Active. Show must run
 * before Refresh because Show allocates the buffers.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FightUI
{
    public class WeaponCursorObject : MonoBehaviour
    {
        private const int _LerpCount = 5;

        private const float _MaxSize = 1f;
        private const float _MinSize = 0.6f;
        private const float _MinDistance = 100f;
        private const float _MaxDistance = 500f;

        private const int _RaycastMask = 18689;

        private Image _image;
        private Transform _target;
        private FightUI _fightUI;

        private Vector2[] _positionPull;
        private float[] _distancePull;
        private int _lastPullElement;
        private float _distanceSum;
        private Vector2 _positionSum;

        public bool Active { get; private set; }
        /// <summary>
        /// Mean of the five buffered distances; slots not yet filled since Show count as zero.
        /// </summary>
        public float Distance { get { return _distanceSum / _LerpCount; } }

        public void Init(FightUI fightUi)
        {
            if (_image == null)
            {
                _image = GetComponent<Image>();
            }

            _fightUI = fightUi;

            gameObject.SetActive(false);
            Active = false;
        }

        public void Show(Transform target, Sprite sprite, Color color)
        {
            _target = target;
            _image.sprite = sprite;
            _image.color = color;

            _positionPull = new Vector2[_LerpCount];
            _distancePull = new float[_LerpCount];
            _lastPullElement = 0;
            _distanceSum = 0;
            _positionSum = default(Vector2);

            Active = true;
            Refresh();
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            Active = false;
            gameObject.SetActive(false);
        }
        public void Refresh()
        {
            RaycastHit hit;
            // 1000 is used when neither ray hits, which places the cursor 1000 units ahead; a
            // Utils.TCPRaycast hit takes priority and sets the distance to 0.
            var distance = 1000f;
            if (Utils.TCPRaycast(_target.position, _target.forward, out hit, 50, _RaycastMask))
            {
                distance = 0;
            }
            else if (Physics.Raycast(_target.position, _target.forward, out hit, distance, _RaycastMask))
            {
                distance = hit.distance;
            }


            var position = _fightUI.GetScreenPosition(_target.position + _target.forward * distance);

            // Ring buffer update: subtract the sample being overwritten and add the new one, so
            // both sums always cover exactly the last five samples. Right after Show the other
            // slots are zero, so the first frame's anchoredPosition is one fifth of the real
            // position.
            _distanceSum -= _distancePull[_lastPullElement];
            _distanceSum += distance;
            _distancePull[_lastPullElement] = distance;
            _positionSum -= _positionPull[_lastPullElement];
            _positionSum += position;
            _positionPull[_lastPullElement] = position;

            _lastPullElement = (_lastPullElement + 1) % _LerpCount;

            _image.rectTransform.anchoredPosition = _positionSum / _LerpCount;

            // Maps mean distance 100..500 linearly to scale 1..0.6 and clamps to that range. Mean
            // 300 gives 1 - 0.4 * 0.5 = 0.8; mean 0 gives 1.1, clamped to 1; mean 1000 gives 0.1,
            // clamped to 0.6.
            var scale = _MaxSize - (_MaxSize - _MinSize) * ((_distanceSum / _LerpCount - _MinDistance) / (_MaxDistance - _MinDistance));
            if (scale < _MinSize)
            {
                scale = _MinSize;
            }
            else if (scale > _MaxSize)
            {
                scale = _MaxSize;
            }
            _image.transform.localScale = new Vector3(scale, scale, scale);
        }

        private void LateUpdate()
        {
            if (Active)
            {
                Refresh();
            }
        }
    }
}

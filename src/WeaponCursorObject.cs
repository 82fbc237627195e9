/*
 * Places an image where the target transform's forward ray meets the scene, and smooths its
 * position and size over the last five samples. Init caches the Image and FightUI and must come
 * before Show, which resets the sample buffers. LateUpdate then calls Refresh every frame while
 * Active.
 */
using UnityEngine;
using UnityEngine.UI;

public class WeaponCursorObject : MonoBehaviour
{
	const int _LerpCount = 5;

	const float _MaxSize = 1f;
	const float _MinSize = 0.6f;
	const float _MinDistance = 100f;
	const float _MaxDistance = 500f;

	Image _image;
	
	public bool Active { get; private set; }

	Transform _target;

	FightUI _fightUI;

	Vector2[] _positionPull;
	float[] _distancePull;

	int _lastPullElement;

	float _distanceSum;
	public float Distance { get { return _distanceSum / _LerpCount; } }
	
	Vector2 _positionSum;
	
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
		// The buffers start zeroed, so the first four averages are pulled toward zero.
		_positionPull = new Vector2[_LerpCount];
		_distancePull = new float[_LerpCount];
		_lastPullElement = 0;
		_distanceSum = 0;
		_positionSum = new Vector2();
		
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
		var distance = 1000f;
		// When Utils.TCPRaycast reports a hit within 50, the distance is zero. Otherwise a physics
		// ray of up to 1000 units sets it, and a miss keeps 1000.
		if (Utils.TCPRaycast(_target.position, _target.forward, out hit, 50f, 18689))
		{
			distance = 0f;
		}
		else if (Physics.Raycast(_target.position, _target.forward, out hit, distance, 18689))
		{
			distance = hit.distance;
		}
		var screenPosition = _fightUI.GetScreenPosition(_target.position + _target.forward * distance);

		// Ring buffer: subtract the oldest sample and add the new one, so both sums always cover
		// the last five.
		_distanceSum -= _distancePull[_lastPullElement];
		_distanceSum += distance;
		_distancePull[_lastPullElement] = distance;
		_positionSum -= _positionPull[_lastPullElement];		
		_positionSum += screenPosition;
		_positionPull[_lastPullElement] = screenPosition;
		_lastPullElement = (_lastPullElement + 1) % _LerpCount;
		
		_image.rectTransform.anchoredPosition = _positionSum / _LerpCount;
		// Example: an average of 300 gives 1 - 0.4 * (200 / 400) = 0.8. At or below 100 the scale
		// is 1, and at or above 500 it is 0.6.
		var newScale = _MaxSize - (_MaxSize - _MinSize) * ((_distanceSum / _LerpCount - _MinDistance) / (_MaxDistance - _MinDistance));
		if (newScale < _MinSize)
		{
			newScale = _MinSize;
		}
		else if (newScale > _MaxSize)
		{
			newScale = _MaxSize;
		}
		_image.transform.localScale = new Vector3(newScale, newScale, newScale);
	}

	void LateUpdate()
	{
		if (!Active)
		{
			return;
		}

		Refresh();
	}
}

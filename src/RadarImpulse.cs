/*
 * A pulsing marker that scales up, loops its colour between full and 60% alpha, and scrolls its
 * mask texture until it is hidden. ShowImpulse places it at a point or attaches it to a target,
 * choosing a colour from the mission's target lists. Both Explosion.Show overrides redirect here,
 * skipping the base sound and damage and reusing the damage argument as the display time.
 * FixedUpdate moves the marker with its target and hides it once the target's MapActiveObject goes
 * inactive.
 */
using UnityEngine;
using DG.Tweening;

public class RadarImpulse : Explosion 
{
	public MeshRenderer MeshRenderer;
	public Color DefaultColor;
	public Color TargetColor;
    public Color SecondaryTargetColor;
    public Color FriendlyTargetColor;
	public Vector2 TextureOffset;

	private Tween _showTween;
	private Transform _targetTransform;
	private Material _currentMaterial;
	private bool _initialized;
	private Sequence _colorSequence;
	private Vector2 _currentOffset;
	private bool _followTarget;
	private Color _baseColor;
	private Color _fadeColor;

	private MapActiveObject _targetMapActiveObject;

	public bool isActive { get; private set; }

	public void Init()
	{
		if (_initialized)
		{
			return;
		}
		// A per-instance copy of the material, so colour and offset changes leave other renderers
		// sharing it untouched; the flag limits this to one copy.
		_currentMaterial = new Material(MeshRenderer.sharedMaterial);
		MeshRenderer.material = _currentMaterial;

		_initialized = true;
	}

    public void ShowImpulse(Vector3 position, float time)
	{
		_followTarget = false;
		transform.position = position;
		_baseColor = DefaultColor;
		Show(time);
	}

	public void ShowImpulse(Transform target, float time)
	{
		_followTarget = true;
		_targetTransform = target;
		_targetMapActiveObject = _targetTransform.GetComponent<MapActiveObject>();

		if (_targetMapActiveObject != null)
		{
			transform.position = _targetMapActiveObject.center;
		}
		else
		{
            transform.position = _targetTransform.position;
		}
        _baseColor = CheckColor();
		Show(time);
	}

	private void Show(float time)
	{
		Init();
		_currentMaterial.SetColor("_Color", _baseColor);
		_fadeColor = _baseColor;
		// The fade colour keeps the hue with 60% of the base alpha, so an alpha of 1 fades to 0.6.
		_fadeColor.a *= 0.6f;
		_currentOffset = Vector2.zero;
		transform.localScale = Vector3.zero;
		transform.eulerAngles = Vector3.zero;
		gameObject.SetActive(true);
		if (_showTween != null)
		{
			_showTween.Kill();
		}
		// The old scale tween is killed first so that a reshow restarts from zero scale instead of
		// competing with it.
		_showTween = transform.DOScale(1, 1);
		_showTween.Play();

		if (_colorSequence != null)
		{
			_colorSequence.Kill();
		}
		// An endless yoyo loop that tweens to the base colour, then to the fade colour, half a
		// second each, until the next Show kills it.
		_colorSequence = DOTween.Sequence().SetLoops(-1, LoopType.Yoyo);
		_colorSequence.Append(DOTween.To(
			()=> _currentMaterial.GetColor ("_Color")
			, x=> _currentMaterial.SetColor ("_Color", x)
			, _baseColor
			, 0.5f));
		_colorSequence.Append(DOTween.To(
			() => _currentMaterial.GetColor("_Color")
			, x => _currentMaterial.SetColor("_Color", x)
			, _fadeColor
			, 0.5f));

		_colorSequence.Play();

		isActive = true;

		CancelInvoke("Hide");
		// A time of -1 means no automatic hide; the impulse stays until Hide is called or its
		// target goes inactive.
		if (time != -1)
		{
			Invoke("Hide", time);
		}
	}

    /// <summary>
    /// Main targets are checked before secondary ones, so an object in both lists gets the main
    /// colour; anything in neither gets DefaultColor.
    /// </summary>
    private Color CheckColor()
    {
        for (int l = 0; l < GameController.instance.WorldMissionController.Targets.Length; l++)
        {
            for (int p = 0; p < GameController.instance.WorldMissionController.Targets[l].Target.Length; p++)
            {
                if (GameController.instance.WorldMissionController.Targets[l].Target[p].transform == _targetTransform)
                {
                    return GameController.instance.WorldMissionController.Targets[l].Target[p].faction == DestroybleObject.Faction.Friend ? FriendlyTargetColor : TargetColor;
                }
            }
        }
        for (int l = 0; l < GameController.instance.WorldMissionController.SecondaryTargets.Length; l++)
        {
            for (int p = 0; p < GameController.instance.WorldMissionController.SecondaryTargets[l].Target.Length; p++)
            {
                if (GameController.instance.WorldMissionController.SecondaryTargets[l].Target[p].transform == _targetTransform)
                {
                    return SecondaryTargetColor;
                }
            }
        }
        return DefaultColor;
    }

	public override void Hide()
	{
		// Scales down over one second and only then deactivates, so isActive stays true and the
		// marker keeps following and scrolling while it shrinks.
		_showTween.Kill();
		_showTween = transform.DOScale(0, 1).OnComplete(() =>
		{
			gameObject.SetActive(false);
			isActive = false;
		});
		_showTween.Play();
	}

	void FixedUpdate()
	{
		if(isActive)
		{
			_currentOffset += TextureOffset;
			_currentMaterial.SetTextureOffset("_Mask", _currentOffset);

			if (_followTarget)
			{
				if (_targetMapActiveObject != null)
				{
					transform.position = _targetMapActiveObject.center;
				}
				else
				{
					transform.position = _targetTransform.position;
				}
			}

			// Clearing the target first stops this branch from calling Hide again on every later
			// physics step.
			if (_targetMapActiveObject != null && !_targetMapActiveObject.isActive)
			{
				_followTarget = false;
				_targetMapActiveObject = null;
				Hide();
			}
		}		
	}

	public override void Show(Vector3 position, float damage, DestroybleObject.Faction faction, float explosionRange = 0, float explosionForce = 0, DestroybleObject sender = null, Weapon.WeaponType weaponType = Weapon.WeaponType.None)
	{
		// The damage slot carries the display time, so passing -1 shows the marker with no
		// automatic hide.
		ShowImpulse(position, damage);
	}

	public override void Show(Transform target, float damage, DestroybleObject.Faction faction, float explosionRange = 0, float explosionForce = 0, bool follow = false, DestroybleObject sender = null, Weapon.WeaponType weaponType = Weapon.WeaponType.None)
	{
		ShowImpulse(target, damage);
	}
}

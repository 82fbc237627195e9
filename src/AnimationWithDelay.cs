/*
 * While Active, adds up frame time and plays the attached Animation each time delay seconds pass,
 * then restarts the count; Show sets a new delay and starts counting from zero.
 */
using UnityEngine;

public class AnimationWithDelay : MonoBehaviour
{
	private Animation animation;
	private float currentTime = 0f;
	[SerializeField] private float delay = 10f;
	public bool Active = false;

	private void Awake()
	{
		animation = GetComponent<Animation>();
	}

	private void Update()
	{
		if (!Active)
			return;

		currentTime += Time.deltaTime;

		if (currentTime >= delay)
		{
			animation.Play();
			currentTime = 0f;
		}
	}

	public void Show(float delay)
	{
		this.delay = delay;
		currentTime = 0f;
		Active = true;
	}

	public void Hide()
	{
		Active = false;
	}
}

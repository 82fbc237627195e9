/*
 * Popup showing a bought tank's icon, animated through a BasePopup on the same object; Init sets
 * that up hidden and is run lazily by Show.
 */
using UnityEngine;
using UnityEngine.UI;

public class TankShopBoughtPopup : MonoBehaviour
{
	public Image TankIcon;
	private BasePopup animator;
	private bool initialized;
	
	/// <summary>
	/// Handlers set before Init are dropped, since no animator exists yet.
	/// </summary>
	public System.Action OnShow
	{
		set
		{
			if (animator != null)
				animator.OnShow = value;
		}
	}
	
	public System.Action OnHide
	{
		set
		{
			if (animator != null)
				animator.OnHide = value;
		}
	}
	
	public void Init()
	{
		if (initialized)
			return;
		animator = GetComponent<BasePopup>();
		animator.Init(false);
		animator.InstantHide();
		initialized = true;
	}
	
	public void Show(Sprite tankIcon, bool selfHide = false, float selfHideDelay = 1f)
	{
		Init();
		TankIcon.sprite = tankIcon;
		if (animator != null)
		{
			if (selfHide)
			{
				// With selfHide, Hide runs selfHideDelay seconds after OnShow fires.
				animator.OnShow = () => { Timer.StartTimer(selfHideDelay, Hide); };
			}
			animator.Show();
		}
		else
		{
			gameObject.SetActive(true);
		}
	}
	
	public void Hide()
	{
		if (animator != null)
		{
			animator.Hide();
		}
		else
		{
			gameObject.SetActive(false);
		}
	}
}

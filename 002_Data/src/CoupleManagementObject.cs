using System;
using UnityEngine;

/// <summary>
/// Follows a couple that went out together: once both have arrived where they were sent, it
/// destroys its object, which runs onDestroy.
/// </summary>
public class CoupleManagementObject : MonoBehaviour
{
	public Action onDestroy;

	public AvatarControl Female { get; set; }
	public AvatarControl Male { get; set; }

	private bool femaleArrived;
	private bool maleArrived;

	public void Initialize(AvatarControl female, AvatarControl male)
	{
		Female = female;
		Male = male;
		female.onArrivedTarget = _ => femaleArrived = true;
		male.onArrivedTarget = _ => maleArrived = true;
	}

	void Update()
	{
		if (femaleArrived && maleArrived)
		{
			Destroy(gameObject);
		}
	}

	void OnDestroy()
	{
		if (onDestroy != null)
		{
			onDestroy();
		}
	}
}

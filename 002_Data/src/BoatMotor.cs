/*
 * Copies direction into the animator every frame while enabled and sets the move flag on enable
 * and clears it on disable; it starts disabled.
 */
using UnityEngine;

public class BoatMotor : MonoBehaviour
{
	public float direction = 0f;

	Animator animator;

	void Awake()
	{
		animator = GetComponent<Animator>();
		enabled = false;
	}

	void Update()
	{
		animator.SetFloat("direction", direction);
	}

	void OnEnable()
	{
		animator.SetBool("move", true);
	}

	void OnDisable()
	{
		animator.SetBool("move", false);
	}
}

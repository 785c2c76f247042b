/*
 * Holds title and talk tween references; only StartTalking acts, activating the talk object's
 * GameObject when one is set.
 */
using DG.Tweening;
using UnityEngine;

public class NpcTitle : MonoBehaviour
{
	private DOTweenAnimation title;

	private DOTweenAnimation talk;

	private float distance;

	private Material mat;

	private Transform target;

	private void Awake()
	{
	}

	private void Update()
	{
	}

	private void StartTalking()
	{
		if (talk)
		{
			talk.gameObject.SetActive(value: true);
		}
	}
}

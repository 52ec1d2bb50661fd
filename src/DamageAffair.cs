/*
 * Unity component whose Start and Update callbacks are empty.
 */
using UnityEngine;

public class DamageAffair : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}
}

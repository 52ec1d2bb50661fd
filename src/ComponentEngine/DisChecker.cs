/*
 * Adds a trigger sphere to its game object and reports units crossing it to a callback. After Init
 * sets the radius, centre and callback, an enter-checker reports arrivals with true and an
 * exit-checker reports departures with false. Each report carries the unit that DomeSceneCore
 * resolves from the other object.
 */
using UnityEngine;
namespace ComponentEngine
{
	public class DisChecker : MonoBehaviour
	{
		private bool checkEnter;
		private SphereCollider spCollider;
		private DomeChangeEvent unitChangeEvent;

		private void Awake()
		{
			spCollider = gameObject.AddComponent<SphereCollider>();
			spCollider.isTrigger = true;
			gameObject.layer = 1;
		}

		/// <summary>
		/// Must run after Awake, which creates the collider this method configures.
		/// </summary>
		public void Init(bool enter, float radius, Vector3 center, DomeChangeEvent changeEvent)
		{
			checkEnter = enter;
			spCollider.center = center; 
			spCollider.radius = radius;
			unitChangeEvent = changeEvent;
		}

		private void OnTriggerEnter(Collider other)
		{
			if (!checkEnter) return;
			if (other.gameObject == null) return;

			if (unitChangeEvent != null)
			{
                unitChangeEvent(true, DomeSceneCore.Instance.GetUnitByGameObject( other.gameObject));
			}
		}

		private void OnTriggerExit(Collider other)
		{
			if (checkEnter) return;
			if (other.gameObject == null) return;
			if (unitChangeEvent != null)
			{
                unitChangeEvent(false, DomeSceneCore.Instance.GetUnitByGameObject(other.gameObject));
			}
		}
	}
}

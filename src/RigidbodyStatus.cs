using System.Collections;
using UnityEngine;

public class RigidbodyStatus : MonoBehaviour
{
	public GUIText label;

	private int AliveCount;

	/// <summary>
	/// The body list is captured once, after 2 seconds. Bodies created later are never counted, and
	/// a destroyed one counts as asleep.
	/// </summary>
	IEnumerator Start()
	{
		yield return new WaitForSeconds(2);

		Rigidbody[] bodys = Object.FindObjectsOfType<Rigidbody>();
		while (true)
		{
			// Count the number of alive rigidbodies
			AliveCount = 0;
			for (int i= 0; i < bodys.Length; i++) if (bodys[i] != null && !bodys[i].IsSleeping()) { AliveCount++; }
			// Shows awake bodies over total bodies, for example "3/10", refreshed every 5 seconds.
			label.text = AliveCount + "/" + bodys.Length;
			yield return new WaitForSeconds(5);
		}
	}	
}

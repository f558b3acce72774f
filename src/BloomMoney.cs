/*
 * Bursts coins outward either on a direct doBloomMoney call or once after isOn is set, when the
 * next FixedUpdate spawns them and clears the flag; each coin is pushed by an explosion from just
 * below this object.
 */
using UnityEngine;

public class BloomMoney : MonoBehaviour
{
	public GameObject goMoney;

	public bool isOn;

	public float BaseForce = 50f;

	public float BaseRadius = 3f;

	public float BaseModifier = 0.05f;

	public float RandomMaxZ = 0.4f;

	public float RandomMaxForce = 20f;

	public BloomMoney()
	{
	}

	private void Start()
	{
	}

	private void FixedUpdate()
	{
		if (this.isOn)
		{
			this.doBloomMoney();
			this.isOn = false;
		}
	}

	public void doBloomMoney()
	{
		Vector3[] offsetDirs = new Vector3[]
		{
			Vector3.left,
			Vector3.right,
			Vector3.forward,
			Vector3.back
		};
		Vector3[] sideDirs = new Vector3[]
		{
			Vector3.forward,
			Vector3.back,
			Vector3.left,
			Vector3.right
		};
		// Both arrays hold four entries, so four coins spawn; each sits half a unit out along one
		// axis and is nudged along the perpendicular by a random 0.1 to RandomMaxZ.
		for (int i = 0; i < 10 && i < offsetDirs.Length; i++)
		{
			GameObject coin = Object.Instantiate(this.goMoney, base.transform.position + offsetDirs[i] * 0.5f + sideDirs[i] * Random.Range(0.1f, this.RandomMaxZ), Quaternion.Euler(90f, 0f, 0f));
			Rigidbody coinBody = coin.GetComponent<Rigidbody>();
			// Force varies by up to half of RandomMaxForce either way: the defaults give 40 to 60.
			float force = this.BaseForce + (Random.Range(0f, 1f) - 0.5f) * this.RandomMaxForce;
			coinBody.AddExplosionForce(force, base.transform.position - Vector3.up, this.BaseRadius, this.BaseModifier);
		}
	}
}

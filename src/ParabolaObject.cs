using UnityEngine;
using System.Collections;

public class ParabolaObject : MonoBehaviour
{
	public Transform target;

	private float distanceToTarget;

	public float g = 9.81f;

	public float speed = 0.8f;

	public float V0 = 8f;

	public float MaxH = 2f;

	private bool isMove = true;

	public ParabolaObject()
	{
	}

	private void Start()
	{
		if (this.target != null)
		{
			this.isMove = true;
			// Only the Bezier version is started here.
			base.StartCoroutine(this.doProjectileMove2(this.MaxH));
		}
	}

	private IEnumerator doProjectileMove()
	{
		this.distanceToTarget = Vector3.Distance(this.target.position, base.transform.position);
		while (this.isMove)
		{
			Vector3 position = this.target.transform.position;
			base.transform.LookAt(position);
			// Pitches up to 45 degrees in proportion to the distance left, then clamps to 42.
			float num = Mathf.Min(1f, Vector3.Distance(base.transform.position, position) / this.distanceToTarget) * 45f;
			base.transform.rotation = base.transform.rotation * Quaternion.Euler(Mathf.Clamp(-num, -42f, 42f), 0f, 0f);
			float num2 = Vector3.Distance(base.transform.position, this.target.transform.position);
			print("currentDist" + num2);
			if (num2 < 0.5f)
			{
				this.isMove = false;
			}
			base.transform.Translate(Vector3.forward * Mathf.Min(this.speed * Time.deltaTime, num2));
			yield return null;
		}
		yield break;
	}

	/// <summary>
	/// Quadratic Bezier: P0 at T=0 and P2 at T=1. With P1 raised MaxH above the midpoint, the peak
	/// is MaxH/2 above it.
	/// </summary>
	private Vector3 caclFormulaPos(Vector3 P0, Vector3 P1, Vector3 P2, float T)
	{
		float num = 1f - T;
		return P0 * (num * num) + P1 * 2f * T * num + P2 * (T * T);
	}

	/// <summary>
	/// Draws the straight chord and both legs to the raised control point.
	/// </summary>
	public void OnDrawGizmos()
	{
		if (this.target == null)
		{
			return;
		}
		Vector3 position = base.transform.position;
		Vector3 position2 = this.target.transform.position;
		Vector3 vector = position2 - position;
		Vector3 a = position + vector * 0.5f;
		a.y += this.MaxH;
		Gizmos.color = Color.green;
		Gizmos.DrawLine(position, position2);
		Gizmos.color = Color.red;
		Gizmos.DrawLine(position, a);
		Gizmos.color = Color.blue;
		Gizmos.DrawLine(a, position2);
	}

	private IEnumerator doProjectileMove2(float MaxH)
	{
		Vector3 P = base.transform.position;
		Vector3 target = this.target.transform.position;
		Vector3 Direction = target - P;
		Vector3 P2 = P + Direction * 0.5f;
		P2.y += MaxH;
		float T = 0f;
		while (this.isMove)
		{
			Vector3 vector = this.caclFormulaPos(P, P2, target, T);
			base.transform.position = vector;
			// The target is fixed at start. T steps 0.02 every 0.05 s, about 2.5 s whatever the
			// distance.
			if (T >= 1f)
			{
				this.isMove = false;
			}
			T += 0.02f;
			yield return new WaitForSeconds(0.05f);
		}
		yield break;
	}
}

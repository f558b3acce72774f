/*
 * Moves the object to the target along a quadratic Bezier arc whose control point sits midway
 * between the ends, raised by MaxH. Start launches the move only when a target is assigned, isMove
 * ends the movement coroutines, and OnDrawGizmos draws the same chord and control legs.
 */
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
			base.StartCoroutine(this.doProjectileMove2(this.MaxH));
		}
	}

	private IEnumerator doProjectileMove()
	{
		this.distanceToTarget = Vector3.Distance(this.target.position, base.transform.position);
		while (this.isMove)
		{
			Vector3 targetPos = this.target.transform.position;
			base.transform.LookAt(targetPos);
			// Pitch shrinks from 45 degrees toward 0 as the remaining distance falls relative to
			// the starting distance, so the path noses up early and levels out; the clamp keeps it
			// within 42.
			float pitch = Mathf.Min(1f, Vector3.Distance(base.transform.position, targetPos) / this.distanceToTarget) * 45f;
			base.transform.rotation = base.transform.rotation * Quaternion.Euler(Mathf.Clamp(-pitch, -42f, 42f), 0f, 0f);
			float currentDist = Vector3.Distance(base.transform.position, this.target.transform.position);
			print("currentDist" + currentDist);
			if (currentDist < 0.5f)
			{
				this.isMove = false;
			}
			base.transform.Translate(Vector3.forward * Mathf.Min(this.speed * Time.deltaTime, currentDist));
			yield return null;
		}
		yield break;
	}

	private Vector3 calcFormulaPos(Vector3 P0, Vector3 P1, Vector3 P2, float T)
	{
		float oneMinusT = 1f - T;
		// T = 0 gives P0 and T = 1 gives P2; with both ends at the same height, T = 0.5 lies
		// MaxH/2 above them, so the default MaxH of 2 peaks 1 unit up.
		return P0 * (oneMinusT * oneMinusT) + P1 * 2f * T * oneMinusT + P2 * (T * T);
	}

	public void OnDrawGizmos()
	{
		if (this.target == null)
		{
			return;
		}
		Vector3 startPos = base.transform.position;
		Vector3 endPos = this.target.transform.position;
		Vector3 chord = endPos - startPos;
		Vector3 controlPos = startPos + chord * 0.5f;
		controlPos.y += this.MaxH;
		Gizmos.color = Color.green;
		Gizmos.DrawLine(startPos, endPos);
		Gizmos.color = Color.red;
		Gizmos.DrawLine(startPos, controlPos);
		Gizmos.color = Color.blue;
		Gizmos.DrawLine(controlPos, endPos);
	}

	private IEnumerator doProjectileMove2(float MaxH)
	{
		// Both ends are read once, so the arc ends where the target stood at the start even if it
		// moves.
		Vector3 startPos = base.transform.position;
		Vector3 endPos = this.target.transform.position;
		Vector3 Direction = endPos - startPos;
		Vector3 controlPos = startPos + Direction * 0.5f;
		controlPos.y += MaxH;
		float T = 0f;
		while (this.isMove)
		{
			base.transform.position = this.calcFormulaPos(startPos, controlPos, endPos, T);
			if (T >= 1f)
			{
				this.isMove = false;
			}
			// Steps of 0.02 every 0.05 seconds take about 50 steps, roughly 2.5 seconds, to reach
			// T = 1.
			T += 0.02f;
			yield return new WaitForSeconds(0.05f);
		}
		yield break;
	}
}

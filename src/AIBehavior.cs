/*
 * Computes a steering force for one AI controller from whichever behaviors are switched on:
 * obstacle avoidance, evade or flee, separation, seek and arrive. CalculateForce chooses the
 * combination method. WEIGHTED_AVERAGE adds the weighted forces without limit. PRIORITIZED adds
 * them in that same order until a total magnitude of 1 is used up. Any other method gives zero.
 * The flags, TargetAgent and TargetPos are set from outside, for example by AIAgent's targeting.
 */
using UnityEngine;

public class AIBehavior
{
	public enum EMETHOD
	{
		WEIGHTED_AVERAGE,
		PRIORITIZED,
		DITHERED
	}

	/// <summary>
	/// Reset to zero by each CalculateForce call. CalculatePrioritized builds its result into it in
	/// place.
	/// </summary>
	protected Vector3 SteeringForce = Vector3.zero;

	public AIBehavior.EMETHOD SummingMethod = AIBehavior.EMETHOD.PRIORITIZED;

	public AIController Instigator
	{
		get;
		set;
	}

	public AIController TargetAgent
	{
		get;
		set;
	}

	public Vector3 TargetPos
	{
		get;
		set;
	}

	public bool SeekOn
	{
		get;
		set;
	}

	public bool EvadeOn
	{
		get;
		set;
	}

	public bool ArriveOn
	{
		get;
		set;
	}

	public bool SeparationOn
	{
		get;
		set;
	}

	public bool ObstacleAvoidanceOn
	{
		get;
		set;
	}

	public AIBehavior(AIController aCtl)
	{
		this.Instigator = aCtl;
		this.TargetAgent = null;
		this.TargetPos = Vector3.zero;
		this.SteeringForce = Vector3.zero;
		this.SeekOn = false;
		this.EvadeOn = false;
		this.ArriveOn = false;
		this.SeparationOn = false;
		this.ObstacleAvoidanceOn = false;
	}

	/// <summary>
	/// Adds ForceToAdd within a remaining magnitude budget of 1. For example, with a running total
	/// of magnitude 0.6 and a force of magnitude 0.7, only the force's direction times 0.4 is
	/// added. It returns false only when the budget was already spent, which stops the lower
	/// priorities.
	/// </summary>
	public bool AccumulateForce(ref Vector3 RunningTot, Vector3 ForceToAdd)
	{
		float magnitude = RunningTot.magnitude;
		float remaining = 1f - magnitude;
		if (remaining <= 0f)
		{
			return false;
		}
		float addMagnitude = ForceToAdd.magnitude;
		if (addMagnitude < remaining)
		{
			RunningTot += ForceToAdd;
		}
		else
		{
			addMagnitude = remaining;
			RunningTot += ForceToAdd.normalized * addMagnitude;
		}
		return true;
	}

	public Vector3 CalculateForce()
	{
		this.SteeringForce = Vector3.zero;
		switch (this.SummingMethod)
		{
		case AIBehavior.EMETHOD.WEIGHTED_AVERAGE:
			this.SteeringForce = this.CalculateWeightedSum();
			break;
		case AIBehavior.EMETHOD.PRIORITIZED:
			this.SteeringForce = this.CalculatePrioritized();
			break;
		default:
			this.SteeringForce = Vector3.zero;
			break;
		}
		return this.SteeringForce;
	}

	public Vector3 CalculateWeightedSum()
	{
		Vector3 sum = Vector3.zero;
		// Obstacle avoidance contributes a zero force in both summing methods.
		if (this.ObstacleAvoidanceOn)
		{
			sum += Vector3.zero;
		}
		if (this.EvadeOn)
		{
			if (null != this.TargetAgent)
			{
				sum += this.doEvade(this.TargetAgent) * 0.01f;
			}
			else
			{
				sum += this.doFlee(this.TargetPos) * 1f;
			}
		}
		if (this.SeparationOn)
		{
			sum += this.doSeparation(this.TargetAgent) * 10f;
		}
		if (this.SeekOn)
		{
			sum += this.doSeek(this.TargetPos) * 0.5f;
		}
		if (this.ArriveOn)
		{
			sum += this.doArrive(this.TargetPos) * 1f;
		}
		return sum;
	}

	/// <summary>
	/// Declaration order is priority order: an earlier behavior that uses up the budget keeps later
	/// ones from adding anything.
	/// </summary>
	public Vector3 CalculatePrioritized()
	{
		Vector3 force = Vector3.zero;
		if (this.ObstacleAvoidanceOn)
		{
			force = Vector3.zero;
			if (!this.AccumulateForce(ref this.SteeringForce, force))
			{
				return this.SteeringForce;
			}
		}
		if (this.EvadeOn)
		{
			if (null != this.TargetAgent)
			{
				force = this.doEvade(this.TargetAgent) * 0.01f;
			}
			else
			{
				force = this.doFlee(this.TargetPos) * 1f;
			}
			if (!this.AccumulateForce(ref this.SteeringForce, force))
			{
				return this.SteeringForce;
			}
		}
		if (this.SeparationOn)
		{
			force = this.doSeparation(this.TargetAgent) * 10f;
			if (!this.AccumulateForce(ref this.SteeringForce, force))
			{
				return this.SteeringForce;
			}
		}
		if (this.SeekOn)
		{
			force = this.doSeek(this.TargetPos) * 0.5f;
			if (!this.AccumulateForce(ref this.SteeringForce, force))
			{
				return this.SteeringForce;
			}
		}
		if (this.ArriveOn)
		{
			force = this.doArrive(this.TargetPos) * 1f;
			if (!this.AccumulateForce(ref this.SteeringForce, force))
			{
				return this.SteeringForce;
			}
		}
		return this.SteeringForce;
	}

	protected Vector3 doSeek(Vector3 target)
	{
		float maxSpeed = this.Instigator.MovementComponent.ModifiedMaxSpeed;
		Vector3 desiredVelocity = (target - this.Instigator.Location).normalized * maxSpeed;
		return desiredVelocity - this.Instigator.MovementComponent.Velocity;
	}

	/// <summary>
	/// Desired speed is the 2D distance divided by 0.3, capped at max speed. For example, a
	/// distance of 0.6 gives 2. A zero distance returns zero and avoids the division.
	/// </summary>
	protected Vector3 doArrive(Vector3 target)
	{
		float maxSpeed = this.Instigator.MovementComponent.ModifiedMaxSpeed;
		Vector3 toTarget = target - this.Instigator.Location;
		float dist = Vector3Extensions.Size2D(toTarget);
		if (dist > 0f)
		{
			float deceleration = 1f;
			float speed = dist / (deceleration * 0.3f);
			speed = Mathf.Min(speed, maxSpeed);
			Vector3 desiredVelocity = toTarget * speed / dist;
			return desiredVelocity - this.Instigator.MovementComponent.Velocity;
		}
		return Vector3.zero;
	}

	protected Vector3 doFlee(Vector3 target)
	{
		float maxSpeed = this.Instigator.MovementComponent.ModifiedMaxSpeed;
		// The flee direction is normalized, so the desired velocity is max speed away from the point.
		Vector3 desiredVelocity = (this.Instigator.Location - target).normalized * maxSpeed;
		return desiredVelocity - this.Instigator.MovementComponent.Velocity;
	}

	protected Vector3 doEvade(AIController target)
	{
		float maxSpeed = this.Instigator.MovementComponent.ModifiedMaxSpeed;
		float targetMaxSpeed = target.MovementComponent.ModifiedMaxSpeed;
		Vector3 toTarget = target.Location - this.Instigator.Location;
		// Pursuers farther than 100 units, compared as squared length 10000, are ignored.
		if (toTarget.sqrMagnitude > 10000f)
		{
			return Vector3.zero;
		}
		// Flees from where the target will be after distance / (sum of both max speeds) seconds.
		float lookAheadTime = toTarget.magnitude / (maxSpeed + targetMaxSpeed);
		return this.doFlee(target.Location + target.MovementComponent.Velocity * lookAheadTime);
	}

	/// <summary>
	/// Returns a push away from the target whose magnitude is the inverse of the distance, only
	/// inside Separation_MaxRange measured in 2D (range 1 for non-agents). For example, 0.5 units
	/// apart gives magnitude 2, then 20 after the callers' weight of 10.
	/// </summary>
	protected Vector3 doSeparation(AIController target)
	{
		Vector3 force = Vector3.zero;
		if (null != target && target != this.Instigator)
		{
			AIAgent agent = this.Instigator as AIAgent;
			float maxRange = (!(null != agent)) ? 1f : agent.GParamPtr.Separation_MaxRange;
			Vector3 away = this.Instigator.Location - target.Location;
			float range = 1f * maxRange;
			if (Vector3Extensions.SizeSquared2D(away) < range * range)
			{
				force += away.normalized / away.magnitude;
			}
		}
		return force;
	}
}

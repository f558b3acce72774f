using UnityEngine;

public class AIBehavior
{
	/// <summary>
	/// DITHERED has no branch in CalculateForce and yields zero force.
	/// </summary>
	public enum EMETHOD
	{
		WEIGHTED_AVERAGE,
		PRIORITIZED,
		DITHERED
	}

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
	/// Adds a force without letting the running total exceed magnitude 1; e.g. total 0.7 plus a
	/// force of 0.5 adds only 0.3 along that force. Returns false once no budget is left.
	/// </summary>
	public bool AccumulateForce(ref Vector3 RunningTot, Vector3 ForceToAdd)
	{
		float magnitude = RunningTot.magnitude;
		float num = 1f - magnitude;
		if (num <= 0f)
		{
			return false;
		}
		float magnitude2 = ForceToAdd.magnitude;
		if (magnitude2 < num)
		{
			RunningTot += ForceToAdd;
		}
		else
		{
			magnitude2 = num;
			RunningTot += ForceToAdd.normalized * magnitude2;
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
		Vector3 vector = Vector3.zero;
		if (this.ObstacleAvoidanceOn)
		{
			vector += Vector3.zero;
		}
		if (this.EvadeOn)
		{
			if (null != this.TargetAgent)
			{
				vector += this.doEvade(this.TargetAgent) * 0.01f;
			}
			else
			{
				vector += this.doFlee(this.TargetPos) * 1f;
			}
		}
		if (this.SeparationOn)
		{
			vector += this.doSeparation(this.TargetAgent) * 10f;
		}
		if (this.SeekOn)
		{
			vector += this.doSeek(this.TargetPos) * 0.5f;
		}
		if (this.ArriveOn)
		{
			vector += this.doArrive(this.TargetPos) * 1f;
		}
		return vector;
	}

	/// <summary>
	/// Behaviors are applied in priority order; once the budget of 1 is used up, the lower-priority
	/// ones are skipped.
	/// </summary>
	public Vector3 CalculatePrioritized()
	{
		Vector3 vector = Vector3.zero;
		if (this.ObstacleAvoidanceOn)
		{
			vector = Vector3.zero;
			if (!this.AccumulateForce(ref this.SteeringForce, vector))
			{
				return this.SteeringForce;
			}
		}
		if (this.EvadeOn)
		{
			if (null != this.TargetAgent)
			{
				vector = this.doEvade(this.TargetAgent) * 0.01f;
			}
			else
			{
				vector = this.doFlee(this.TargetPos) * 1f;
			}
			if (!this.AccumulateForce(ref this.SteeringForce, vector))
			{
				return this.SteeringForce;
			}
		}
		if (this.SeparationOn)
		{
			vector = this.doSeparation(this.TargetAgent) * 10f;
			if (!this.AccumulateForce(ref this.SteeringForce, vector))
			{
				return this.SteeringForce;
			}
		}
		if (this.SeekOn)
		{
			vector = this.doSeek(this.TargetPos) * 0.5f;
			if (!this.AccumulateForce(ref this.SteeringForce, vector))
			{
				return this.SteeringForce;
			}
		}
		if (this.ArriveOn)
		{
			vector = this.doArrive(this.TargetPos) * 1f;
			if (!this.AccumulateForce(ref this.SteeringForce, vector))
			{
				return this.SteeringForce;
			}
		}
		return this.SteeringForce;
	}

	protected Vector3 doSeek(Vector3 target)
	{
		float num = this.Instigator.MovementComponent.ModifiedMaxSpeed;
		Vector3 b = (target - this.Instigator.Location).normalized * num;
		return b - this.Instigator.MovementComponent.Velocity;
	}

	protected Vector3 doArrive(Vector3 target)
	{
		float num = this.Instigator.MovementComponent.ModifiedMaxSpeed;
		Vector3 a = target - this.Instigator.Location;
		float num2 = Vector3Extensions.Size2D(a);
		if (num2 > 0f)
		{
			float num3 = 1f;
			// Desired speed is distance divided by 0.3, capped at max speed, so the bot slows
			// within 0.3 * max speed of the target.
			float num4 = num2 / (num3 * 0.3f);
			num4 = Mathf.Min(num4, num);
			Vector3 b = a * num4 / num2;
			return b - this.Instigator.MovementComponent.Velocity;
		}
		return Vector3.zero;
	}

	protected Vector3 doFlee(Vector3 target)
	{
		float num = this.Instigator.MovementComponent.ModifiedMaxSpeed;
		// The flee direction is normalized, so the desired velocity is max speed away from the point.
		Vector3 b = (this.Instigator.Location - target).normalized * num;
		return b - this.Instigator.MovementComponent.Velocity;
	}

	protected Vector3 doEvade(AIController target)
	{
		float num = this.Instigator.MovementComponent.ModifiedMaxSpeed;
		float num2 = target.MovementComponent.ModifiedMaxSpeed;
		Vector3 vector = target.Location - this.Instigator.Location;
		// Ignores pursuers more than 100 units away (100 squared is 10000).
		if (vector.sqrMagnitude > 10000f)
		{
			return Vector3.zero;
		}
		float num3 = vector.magnitude / (num + num2);
		return this.doFlee(target.Location + target.MovementComponent.Velocity * num3);
	}

	protected Vector3 doSeparation(AIController target)
	{
		Vector3 a = Vector3.zero;
		if (null != target && target != this.Instigator)
		{
			AIAgent aIAgent = this.Instigator as AIAgent;
			float num = (!(null != aIAgent)) ? 1f : aIAgent.GParamPtr.Separation_MaxRange;
			Vector3 a2 = this.Instigator.Location - target.Location;
			float num2 = 1f * num;
			if (Vector3Extensions.SizeSquared2D(a2) < num2 * num2)
			{
				// Normalized vector divided by distance gives a push of 1/distance; e.g. 0.5 units
				// away gives a push of 2.
				a += a2.normalized / a2.magnitude;
			}
		}
		return a;
	}
}

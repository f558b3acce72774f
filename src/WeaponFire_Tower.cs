/*
 * Fires projectiles for a tower weapon through the WeaponProjectileComponent on the same
 * GameObject, which InitializeComponent looks up and which must be set before ProjectileFire.
 * ProjectileFire picks pellet or single-shot fire from IsPelletFire, both spawning per muzzle, and
 * OnDrawGizmos draws the pellet fan.
 */
using UnityEngine;

public class WeaponFire_Tower : WeaponFireComponent
{
	protected WeaponProjectileComponent ProjectileComponent;

	public WeaponFire_Tower()
	{
	}

	public override void InitializeComponent()
	{
		this.ProjectileComponent = base.gameObject.GetComponent<WeaponProjectileComponent>();
	}

	public override void InstantFire()
	{
	}

	public override Vector3 GetMuzzleRotate(int idx)
	{
		return Vector3.forward;
	}

	protected void projectileFireShotgun()
	{
		float maxDegree = 1f;
		// maxDegree is 1, so each pellet offset is scaled by PelletSpreadMultiplier alone.
		float spreadMultiplier = maxDegree * this.PelletSpreadMultiplier;
		for (int i = 0; i < this.MuzzleTrans.Length; i++)
		{
			Vector3 aimStartTrace = this.GetAimStartTrace(i);
			foreach (Vector3 pelletOffset in this.PelletOffset)
			{
				Vector3 adjustedAim = this.GetAdjustedAim(i, pelletOffset * spreadMultiplier);
				// The rotation maps the world +x axis onto the aim, so each projectile's own right
				// axis points along its flight.
				Quaternion aimRot = Quaternion.FromToRotation(Vector3.right, adjustedAim);
				GameObject spawnedProjectile = this.ProjectileComponent.SpawnProjectile(aimStartTrace, adjustedAim, aimRot);
				if (null != spawnedProjectile)
				{
				}
			}
		}
	}

	protected void projectileFirearms()
	{
		for (int i = 0; i < this.MuzzleTrans.Length; i++)
		{
			Vector3 aimStartTrace = this.GetAimStartTrace(i);
			Vector3 aimRotate = this.GetAimRotate(i, true);
			Quaternion aimRot = Quaternion.FromToRotation(Vector3.right, aimRotate);
			GameObject spawnedProjectile = this.ProjectileComponent.SpawnProjectile(aimStartTrace, aimRotate, aimRot);
			if (null != spawnedProjectile)
			{
			}
		}
	}

	public override void ProjectileFire()
	{
		if (this.IsPelletFire)
		{
			this.projectileFireShotgun();
		}
		else
		{
			this.projectileFirearms();
		}
	}

	public void OnDrawGizmos()
	{
		if (this.IsPelletFire)
		{
			for (int i = 0; i < this.MuzzleTrans.Length; i++)
			{
				Vector3 aimStartTrace = this.GetAimStartTrace(i);
				foreach (Vector3 pelletOffset in this.PelletOffset)
				{
					// The gizmo lines use the raw offsets without PelletSpreadMultiplier and reach
					// MaxFireRange along each pellet's direction.
					Vector3 adjustedAim = this.GetAdjustedAim(i, pelletOffset);
					Vector3 endTrace = aimStartTrace + adjustedAim.normalized * this.MaxFireRange;
					Gizmos.DrawLine(aimStartTrace, endTrace);
				}
			}
		}
	}
}

/*
 * Scales the object between MinScale and MaxScale in proportion to its height clamped to
 * MinY..MaxY, so y = 3 with the defaults gives ratio 0.5 and scale 1.5. Once y reaches MinY or
 * below, scaling stops for good.
 */
using UnityEngine;

public class AutoFollowYAxisUpdateScaling : MonoBehaviour
{
	private bool bPauseAI;

	public float MinY = 1f;

	public float MaxY = 5f;

	public float MinScale = 1f;

	public float MaxScale = 2f;

	public AutoFollowYAxisUpdateScaling()
	{
	}

	private void Awake()
	{
		this.bPauseAI = false;
	}

	private void Update()
	{
		if (!this.bPauseAI)
		{
			float clampedY = base.transform.position.y;
			clampedY = Mathf.Max(this.MinY, clampedY);
			clampedY = Mathf.Min(this.MaxY, clampedY);
			float heightRatio = (clampedY - this.MinY) / (this.MaxY - this.MinY);
			base.transform.localScale = Vector3.one * (this.MinScale + heightRatio * (this.MaxScale - this.MinScale));
			this.bPauseAI = (base.transform.position.y <= this.MinY);
		}
	}
}

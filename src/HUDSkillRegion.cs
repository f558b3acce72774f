/*
 * Mirrors a player's skill charge in the HUD. BindPlayer subscribes to the controller's
 * skill-point notification and takes the skill's icon. Each notification feeds
 * SetCurrentSkillPoint, which fills the radial bar and fades the icon in. At full charge it
 * recolors the bar and enables the scale tween, and the fire button forwards to the game manager.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUDSkillRegion : MonoBehaviour
{
	public        Button    SkillFire;
	public        Image     SkillIcon;
	public        ProgressBar.ProgressRadialBehaviour SkillExprFilled;
	
	protected AIController currPlayer;
	protected SkillComponent currSkill;

	protected TweenScale twScale;
	
	void Awake()
	{
		SkillFire.onClick.AddListener(
			delegate
			{
				MonoSingleton<GameManager>.Instance.ToggleSkillFire();
			});
		
		twScale = GetComponent<TweenScale>();
		twScale.enabled = false;
	}
	
	public void UnbindPlayer()
	{
		if (null != currPlayer) 
		{
			currPlayer.OnNotify_SkillPointChanged -= onNotifyChangedSkillPoint;
			currPlayer = null;
			currSkill = null;
		}
	}

	public void BindPlayer(AIPlayer newPlayer)
	{
		UnbindPlayer();
		currPlayer = newPlayer;
		currPlayer.OnNotify_SkillPointChanged += onNotifyChangedSkillPoint;
		currSkill = currPlayer.GetComponent<SkillComponent>();
		
		if (null != currSkill)
		{
			SkillIcon.overrideSprite = currSkill.overSprite;
		}

		SetCurrentSkillPoint(0.0f);
	}
	
	// call by controller notify
	protected void onNotifyChangedSkillPoint(AIController thisCtl, int Value)
	{
		SetCurrentSkillPoint(Value);
	}
	
	/// <summary>
	/// Percent runs from 0 to 100. At 50 the icon alpha lerps halfway, to about 0.63, and because
	/// Lerp clamps, values past 100 keep alpha at 1.
	/// </summary>
	public void SetCurrentSkillPoint(float Percent)
	{
		Color CanColor = new Color(0.0f, 0.4627451f, 1.0f);
		
		SkillExprFilled.Value = Percent;
		
		Color iconColor = SkillIcon.color;
		iconColor.a = Mathf.Lerp(0.2509804f, 1.0f, Percent * 0.01f);
		SkillIcon.color = iconColor;

		if (Percent >= 100.0f)
		{
			SkillExprFilled.gameObject.GetComponent<Image>().color = CanColor;
			twScale.enabled = true;
		}
		else
		{
			SkillExprFilled.gameObject.GetComponent<Image>().color = Color.green;
			twScale.enabled = false;
		}
		
	}
}

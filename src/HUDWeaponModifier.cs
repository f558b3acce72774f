/*
 * Drives a panel of three upgrade slots for the player's current weapon. BindPlayer subscribes to
 * the pawn's add, remove and change weapon events. Each added weapon is bound into a per-HUD
 * TManufacturerManager, which supplies the TManufacturer_WeaponModifier for the current weapon.
 * refreshView fills the slots from that modifier and the shared props table, checkAndShow reports
 * whether any slot is affordable, and OnClicked buys the clicked upgrade and deducts its price.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUDWeaponModifier : MonoBehaviour
{
	protected TManufacturerManager currManufacturerManager;
	protected TManufacturer_WeaponModifier currWeaponModifier;
	
	protected AIController currPlayer;
	protected Weapon currWeapon;
	
	public Image WeaponIcon;
	public HUDManufacturer[] hudList;
	
	// Use this for initialization
	void Awake()
	{
		// Every added weapon is bound into this manager, and UnbindPlayer clears those bindings
		// with RemoveAllBind.
		currManufacturerManager = new TManufacturerManager();
		currWeaponModifier = null;
	}
	
	public void Start() 
	{
		// hudList needs at least three entries. Each listener passes its own slot's object so
		// OnClicked can map the click back to a slot index, and the panel then starts hidden.
		hudList[0].GO.GetComponent<Button>().onClick.AddListener(
			delegate{
				OnClicked(hudList[0].GO);
			});

		 hudList[1].GO.GetComponent<Button>().onClick.AddListener(
			 delegate{
				OnClicked(hudList[1].GO);
			});

		 hudList[2].GO.GetComponent<Button>().onClick.AddListener(
			 delegate{
				OnClicked(hudList[2].GO);
			});

		gameObject.SetActive(false);
	}
	
	#region
	public void BindPlayer(AIPlayer newPlayer)
	{
		UnbindPlayer();
		currPlayer = newPlayer;

		newPlayer.ControllPawn.OnNotify_AddWeapon += onNotifyAddWeapon;
		newPlayer.ControllPawn.OnNotify_RemoveWeapon += onNotifyRemoveWeapon;
		newPlayer.ControllPawn.OnNotify_ChangedWeapon += onNotifyChangedWeapon;
		
		currWeapon = newPlayer.ControllPawn.CurrWeapon;
		// The modifier is looked up now, so a later setShowOrNO(true) has data without waiting for
		// a weapon change event.
		currWeaponModifier = currManufacturerManager.GetWeaponModifier(currWeapon);
	}
	
	public void UnbindPlayer()
	{
		if (null != currPlayer) 
		{
			currPlayer.ControllPawn.OnNotify_AddWeapon -= onNotifyAddWeapon;
			currPlayer.ControllPawn.OnNotify_RemoveWeapon -= onNotifyRemoveWeapon;
			currPlayer.ControllPawn.OnNotify_ChangedWeapon -= onNotifyChangedWeapon;
			
			currPlayer = null;
			currWeapon = null;
			currWeaponModifier = null;
			currManufacturerManager.RemoveAllBind();
		}
	}
	
	/// <summary>
	/// Every added weapon gets a binding in the manager, but the modifier and view are refreshed
	/// only when it is the pawn's first weapon.
	/// </summary>
	protected void onNotifyAddWeapon(ACharacter thisPawn, Weapon thisWeapon)
	{
		currManufacturerManager.BindWeapon(thisWeapon);
		
		// 为一个武器时刷新GUI
		if (thisPawn.WeaponNums == 1)
		{
			currWeaponModifier = currManufacturerManager.GetWeaponModifier(thisWeapon);
			refreshView();
		}
	}
	
	protected void onNotifyRemoveWeapon(ACharacter thisPawn, Weapon thisWeapon)
	{
		currManufacturerManager.UnbindWeapon(thisWeapon);
		// State is cleared only when the removed weapon is the one shown; removing any other
		// weapon leaves the panel as it is.
		if (currWeapon == thisWeapon)
		{
			currWeapon = null;
			currWeaponModifier = null;
		}
	}
	
	protected void onNotifyChangedWeapon(ACharacter thisPawn, Weapon oldWeapon, Weapon newWeapon) 
	{
		currWeapon = newWeapon;
		currWeaponModifier = currManufacturerManager.GetWeaponModifier(newWeapon);
		// The view is redrawn only while visible, because setShowOrNO redraws it before showing.
		if (gameObject.activeInHierarchy)
		{
			refreshView();
		}
	}
	#endregion
	
	#region
	[System.Serializable]
	public class HUDManufacturer
	{
		public GameObject  GO;
		public Image       Icon;
		public Text        Count;
		public Text        Symbol;
		public Text        Money;
		public Text        PropInfo;
		public Image       Locked;
		public Image       MaskGray;
	}
	
	protected void refreshView()
	{
		if (currWeaponModifier == null) {return;}

		for (int ix = 0; ix < 3; ++ix)
		{
			// The same index from AllUplvlMap reads both the modifier's AllProps and the shared
			// PropsTable.
			int UP_Index = currWeaponModifier.AllUplvlMap[ix];
			if (UP_Index == -1) // 未解锁
			{
				hudList[ix].Locked.gameObject.SetActive(true);
				hudList[ix].MaskGray.gameObject.SetActive(true);
				hudList[ix].Icon.gameObject.SetActive(false);
				hudList[ix].Count.gameObject.SetActive(false);
				hudList[ix].Money.gameObject.SetActive(false);
				hudList[ix].Symbol.gameObject.SetActive(false);
				hudList[ix].PropInfo.gameObject.SetActive(false);
				hudList[ix].GO.name = string.Empty;
			}
			else
			{
				hudList[ix].Locked.gameObject.SetActive(false);
				hudList[ix].MaskGray.gameObject.SetActive(false);
				hudList[ix].Icon.gameObject.SetActive(true);
				hudList[ix].Count.gameObject.SetActive(true);
				hudList[ix].Money.gameObject.SetActive(true);
				hudList[ix].Symbol.gameObject.SetActive(true);
				hudList[ix].PropInfo.gameObject.SetActive(true);
				
				TManufacturer_TPropertys TableData = Singleton<TManufacturer_DataTable>.Instance.PropsTable[UP_Index];
				TManufacturer_TPropertys myData = currWeaponModifier.AllProps[UP_Index];
				// Texts and icon are rewritten only when the slot object's name differs from the
				// prop ID. The locked branch clears the name, so a slot leaving that state is
				// always rewritten.
				if (hudList[ix].GO.name != myData.ID.ToString())
				{
					// The table count minus the remaining count gives the number taken: a table
					// count of 5 with 3 remaining shows "(2/5)".
					int TakenCount = TableData.Count - myData.Count;
					hudList[ix].Count.text = string.Format("({0}/{1})", TakenCount, TableData.Count);
					hudList[ix].Money.text = myData.Price.ToString();
					hudList[ix].PropInfo.text = getShowContent(myData);
					if (0 < myData.ICON.Length)
					{
						hudList[ix].Icon.overrideSprite = 
							Resources.Load<Sprite>("Icons/" + myData.ICON);
					}
					else
					{
						hudList[ix].Icon.overrideSprite = null;
					}
				}
				// For an unlocked slot, the gray mask comes back whenever the player's money is
				// below the price.
				if (MonoSingleton<GameManager>.Instance.thisPlayer.CurrentMoneys < myData.Price)
				{
					hudList[ix].MaskGray.gameObject.SetActive(true);
				}
			}
		}
	}
	
	public void ToggleRefresh()
	{
		if (gameObject.activeInHierarchy)
		{
			refreshView();
		}
	}
	
	public void setShowOrNO(bool isShow)
	{
		if (isShow)
		{
			refreshView();
		}
		gameObject.SetActive(isShow);
	}
	
	/// <summary>
	/// Returns false when there is no player or modifier. Otherwise it returns true as soon as one
	/// slot's price fits the player's money, and the scan stops at the first -1 slot, so slots
	/// after it are not checked.
	/// </summary>
	public bool checkAndShow()
	{
		if (null == currPlayer || currWeaponModifier == null) {return false;}
		
		int CurrMoneys = MonoSingleton<GameManager>.Instance.thisPlayer.CurrentMoneys;
		bool canAfford = false;
		for (int ix = 0; ix < 3; ++ix)
		{
			int UP_Index = currWeaponModifier.AllUplvlMap[ix];
			if (UP_Index == -1)
			{
				break;
			}
			
			TManufacturer_TPropertys myData = currWeaponModifier.AllProps[UP_Index];
			if (myData.Price <= CurrMoneys)
			{
				canAfford = true;
				break;
			}
		}
		return canAfford;
	}
	
	private string getShowContent(TManufacturer_TPropertys data)
	{
		string ShowContent = string.Empty;
		// Quality 0 to 3 picks a rich-text color for the description, and any other quality gives
		// an empty string.
		switch (data.Quality)
		{
			case 0: ShowContent += "<color=#00ff00>" + data.Descr + "</color>"; break;
			case 1: ShowContent += "<color=#1e90ff>" + data.Descr + "</color>"; break;
			case 2: ShowContent += "<color=#a020f0>" + data.Descr + "</color>"; break;
			case 3: ShowContent += "<color=#ff6100>" + data.Descr + "</color>"; break;
		}
		return ShowContent;
	}

	public void OnClicked(GameObject sender)
	{
		if (currWeaponModifier == null) {return;}
		
		// Both values stay -1 when the sender matches no slot, and SingleId is -1 for a locked
		// slot, so the guard below returns in either case.
		int SlotIndex = -1; int SingleId = -1;
		for (int ix = 0; ix < 3; ++ix )
		{
			if (sender == hudList[ix].GO)
			{
				SlotIndex = ix;
				SingleId = currWeaponModifier.AllUplvlMap[ix];
				break;
			}
		}
		
		// 请求数据异常检查
		if (0 > SlotIndex || 0 > SingleId) {return;}

		TManufacturer_TPropertys myData = currWeaponModifier.AllProps[SingleId];
		if (MonoSingleton<GameManager>.Instance.thisPlayer.CurrentMoneys >= myData.Price)
		{
			// The price is saved before TryRemove, ApplyShuffle and ApplyModify run, so the amount
			// deducted is the price read at click time, whatever those calls change.
			int       BakCost = myData.Price;

			Singleton<GameAnalyticsReport>.Instance.doWeaponModifierReport(string.Empty + myData.Name);

			// 下发升级请求
			currWeaponModifier.TryRemove(SlotIndex, SingleId);
			currWeaponModifier.ApplyShuffle();
			currWeaponModifier.ApplyModify(MonoSingleton<GameManager>.Instance.thisPlayer, myData.ID);

			// 返回 -> 通知金钱变化
			MonoSingleton<GameManager>.Instance.thisPlayer.CurrentMoneys -= BakCost;
			// The broadcast follows the deduction, so listeners read the reduced balance.
			Messenger.Broadcast(MessageTypes.PlayerUpdateMoney);
		}
	}
	#endregion
}

using UnityEngine;
using System.Collections.Generic;

/**
 * 武器生产商类
 * 这里主要有几大功能
 * 1. 负责解析所有武器的弹药属性数据
 * 2. 根据加载的需求创建弹药属性数据
 * 3. 随机弹药属性数据内容
 * 4. 可以刷新弹药属性数据内容
 * 
 */
public class TManufacturer_WeaponModifier
{
	public Dictionary<int, TManufacturer_TPropertys> AllProps;
	public TManufacturer_TElems AllElems;

	// 这个数组的装载比较严谨的话，需要有个攻击力的判定，这个就是弹药本身属性之一
	// 这个放是默认，这样也可以给玩家我这个猜想，除非有个属性是优势属性
	public int[] AllUplvlMap;            // 只允许存放3个属性显示图标标示
	public List<int> AllUpProps;         // 要求shuffle的备份，所有属性随机就可以了
	public bool bShouldConstraint = true;

	/// <summary>
	/// Called after the offer in slot index is bought; nothing changes unless id still sits in that
	/// slot.
	/// </summary>
	public void TryRemove(int index, int id)
	{
		if (0 < AllUpProps.Count && id == AllUplvlMap [index]) {
			if (0 < AllProps [id].Count) {
				// 每次减少都要还价
				AllProps [id].Count--;
				// Each purchase lowers the remaining count and raises the price by Premium, e.g.
				// 200 plus 100 gives 300 for the next buy.
				AllProps [id].Price += AllProps [id].Premium;
			}
			// A property whose count reaches zero leaves the shuffle pool, so it is never offered
			// again.
			if (0 == AllProps [id].Count) {
				AllUpProps.Remove (id);
			}
		}
	}

	/// 刷新方法并装载数据
	public void ApplyShuffle()
	{
		MathUtility.RandomShuffle<int>(ref AllUpProps);

		// At most three offers; slots beyond the pool size are set to -1, meaning empty.
		int Count = Mathf.Min(AllUpProps.Count, 3);
		for (int i = 0; i < Count; i++) {
			AllUplvlMap [i] = AllUpProps [i];
		}

		for (int j = Count; j < 3; ++j) {
			AllUplvlMap [j] = -1;
		}
	}
		
	/// <summary>
	/// eCtl控制的控制权操作
	/// 操作武器属性
	/// </summary>
	public void ApplyModify(AIController eCtl, int eWA)
	{
		eCtl.ModifyWeaponBullet(eWA);
	}

	// 这个主要是装载所需要的数据
	public void BuildAllProperties(string key, bool isInfiniteSpareAmmo)
	{
		// Per-weapon copies are made so that price and count changes never touch the shared table.
		AllProps = new Dictionary<int, TManufacturer_TPropertys>();
		AllElems = Singleton<TManufacturer_DataTable>.Instance.ElemsMap[key];
		AllUplvlMap = new int[3];
		AllUpProps = new List <int> ();

		// 从弹药升级数据库map出来
		for (int i = 0; i < AllElems.AllProps.Count; i++) {
			int tid = AllElems.AllProps [i];
			AllUpProps.Add (tid);

			TManufacturer_TPropertys AllOriginProp = Singleton<TManufacturer_DataTable>.Instance.PropsTable [tid];
			// 这个属性永久记录问题需抠出来，也可以减少静态类和实例类的顺序问题
			TManufacturer_TPropertys newInst = new TManufacturer_TPropertys();
			newInst.ID = AllOriginProp.ID;
			newInst.Price = AllOriginProp.Price;
			newInst.Premium = AllOriginProp.Premium;
			newInst.Quality = AllOriginProp.Quality;
			newInst.Count = AllOriginProp.Count;
			newInst.ICON = AllOriginProp.ICON;
			newInst.Name = AllOriginProp.Name;
			newInst.Descr = AllOriginProp.Descr;

			AllProps.Add (tid, newInst);
		}

		if (bShouldConstraint) {
			ApplyShuffle ();
			// Rotates the shuffled pool until its head costs 300 or less, judged on table prices;
			// if no entry is that cheap the pool is rotated once round and left as shuffled.
			for (int n = 0; n < AllUpProps.Count; ++n) {
				int HeaderPropID = AllUpProps [0];
				TManufacturer_TPropertys HeaderProps = Singleton<TManufacturer_DataTable>.Instance.PropsTable [HeaderPropID];
				if (GlobalConst.MONEY_CONSTRAINT >= HeaderProps.Price) {
					break;
				} else {
					AllUpProps.RemoveAt (0);
					AllUpProps.Add (HeaderPropID);
				}
			}

			// Slots past a pool of fewer than three stay empty (-1), as ApplyShuffle left them.
			for (int j = 0; j < Mathf.Min(AllUpProps.Count, 3); ++j) {
				AllUplvlMap [j] = AllUpProps [j];
			}
		}
	}
}

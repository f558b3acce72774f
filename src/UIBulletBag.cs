/*
 * Draws a magazine as a column of bullet icons, gray for spent and white for loaded, capped at 30
 * icons. initByNum builds the column. useBullets grays icons for negative amounts and hands
 * positive amounts to refreshBullets, while getConsumeByNum converts real rounds to icons. Above
 * 30 rounds, allNums and usedNums hold the real counts and the icons are scaled to them.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UIBulletBag:MonoBehaviour{
  public GameObject top;
  public GameObject[] bullets;
  private int usedBullet;
  private List<GameObject> goList=new List<GameObject>();

  // Use this for initialization
  void Start () {
  }
	private float allNums;
	private float usedNums;
  // Update is called once per frame
 void Update () {
  
  }

	public void initByNum(int allNum,int usedNum, int type = 0) {
    foreach(GameObject go in goList) {
      GameObject.Destroy(go);
    }
    goList.Clear();

		if (allNum > 30)
		{
			allNums = allNum;
			usedNums = usedNum;
			// For example, 90 rounds with 10 used gives ceil(30*10/90) = 4 gray icons out of 30.
			usedNum = Mathf.CeilToInt(30 * usedNums / allNums);
			allNum = 30;
		}
		else
		{
			allNums = 0;
			usedNums = 0;
		}

    for(int i=0; i<allNum; i++) {
      GameObject go=GameObject.Instantiate(bullets[type]);
      go.transform.SetParent(this.transform,false);
      go.transform.localPosition=new Vector3(0,-88+8*i,0);
      goList.Add(go);
      // Icons stack upward 8 units apart, and the top usedNum icons are gray.
      if(allNum-usedNum<=i) {
        go.GetComponent<Image>().color=Color.gray;
				go.GetComponent<Image>().alphaHitTestMinimumThreshold = 0.3f;
      }
    }
		top.transform.localPosition = new Vector3(0, -88 + 8 * allNum + 4, 0);
    usedBullet=usedNum;
  }

  public void useBullets(int amount) {
		if (amount < 0)
		{
			int need = getConsumeByNum(Mathf.Abs(amount));
			if (need == 0)
			{
				return;
			}
			usedBullet += need;
			if (goList.Count - usedBullet >= 0)
			{
				for (int ix = 0; ix < need; ++ix)
				{
					// With 30 icons, usedBullet going from 4 to 6 grays indices 24 and 25, just
					// below the icons already gray.
					GameObject go = goList[goList.Count - usedBullet + ix];
					go.GetComponent<Image>().color = Color.gray;
					go.GetComponent<Image>().alphaHitTestMinimumThreshold = 0.3f;
				}
			}
		}
		else
		{
			if (amount > 0)
			{
				int need = Mathf.Abs(amount);
				refreshBullets(need);
			}
		}
  }

  public void refreshBullets(int loadedCount) {
		if (allNums > 0)
		{
			usedNums = allNums - loadedCount;
			// A positive amount from useBullets arrives here as the loaded count, not a delta. For
			// example, 60 of 90 rounds becomes 20 icons and sets usedNums to 30.
			loadedCount = Mathf.CeilToInt(30 * loadedCount / allNums);
		}
    if(goList.Count<loadedCount) {
      return;
    }

    for(int i=goList.Count-usedBullet; i<loadedCount; i++) {
      GameObject go=goList[i];
      go.GetComponent<Image>().color=Color.white;
			go.GetComponent<Image>().alphaHitTestMinimumThreshold = 1f;
    }
    usedBullet=goList.Count-loadedCount;
  }

  public int getConsumeByNum(int spentCount) {
		if (allNums > 0)
		{
			usedNums += spentCount;
			// This adds to usedNums, so call it once per spend. At 90 rounds with usedNums 10 and
			// 4 gray icons, spending 2 gives ceil(4) - 4 = 0, and useBullets returns early.
			return Mathf.CeilToInt(30 * usedNums / allNums) - usedBullet;
		}
		else
		{
			return spentCount;
		}
  }
}

/*
 * A three-slot character picker. Each StartSelect shuffles hudPawnIDS, so that slot i shows the
 * pawn object at index hudPawnIDS[i] of its own GPawns array. A click on a slot raises
 * OnNotify_Select with that pawn ID and the restart flag stored by the last StartSelect.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HUDCharacterSelect : MonoBehaviour
{
    #region Definition
    public delegate void ENotify_Select(int PawnID, bool isRestart);
    #endregion

    #region Fields
    [Serializable]
    public class HUDRoleInfo
    {
        public GameObject   GO;
        public GameObject[] GPawns;
    }

    [SerializeField]
    protected HUDRoleInfo[] hudList;

    [SerializeField]
    protected List<int> hudPawnIDS;

    protected bool isRestart;
    #endregion

    #region Events

    public event ENotify_Select OnNotify_Select;

    #endregion

    #region Processor
    public void Start()
    {
        // Only the first three entries of hudList are wired, and every other loop here also
        // assumes exactly three slots.
        hudList[0].GO.GetComponent<Button>().onClick.AddListener(() => OnClicked(hudList[0].GO));
        hudList[1].GO.GetComponent<Button>().onClick.AddListener(() => OnClicked(hudList[1].GO));
        hudList[2].GO.GetComponent<Button>().onClick.AddListener(() => OnClicked(hudList[2].GO));
    }

    public void StartSelect(bool restart)
    {
        MathUtility.RandomShuffle(ref hudPawnIDS);
        refreshView();
        isRestart = restart;
    }

    protected void refreshView()
    {
        for(int indx = 0; 3 > indx; indx++)
        {
            foreach(GameObject pawn in hudList[indx].GPawns)
            {
                pawn.SetActive(false);
            }
            // Each hudPawnIDS value is used as an index into GPawns. So the list needs at least
            // three entries, and every value must be below the GPawns length.
            hudList[indx].GPawns[hudPawnIDS[indx]].SetActive(true);
        }
    }

    public void OnClicked(GameObject sender)
    {
        int indx = -1;
        for(int i = 0; 3 > i; i++)
        {
            if (sender == hudList[i].GO)
            {
                indx = i;
                break;
            }
        }
        // A sender that is not one of the three slot objects is ignored.
        if (0 > indx)
        {
            return;
        }
        if (null != OnNotify_Select)
        {
            OnNotify_Select(hudPawnIDS[indx], isRestart);
        }
    }
    #endregion
}

/*
 * Runs the same countdown and game-over flow as UIPanel_ModeDota, with a character picker in
 * front. hudSelect's selection notification hides the picker and runs the start or restart
 * countdown with the chosen pawn ID. That ID is broadcast with GameStart or GameRestart before
 * GameReady. StartMain skips the picker for the first two plays, and the restart button opens it
 * in restart mode.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

// UIPanel_ModeFreeAll
public class UIPanel_ModeFreeAll : MonoBehaviour
{
	// Over
	public Text    TextBestScore;
	public Text    TextCurrentScore;
	
	public Image   imgNewRecord;
	
	public GameObject goUIOver;
	public Button    BtnRestart;
	public Button    BtnRating;
	public Text      textKilled;
	public Text      textSurvival;


	public HUDCharacterSelect hudSelect;
	public GameObject goUISelect;

	// Timed
	public GameObject goUITimed;
	public Image[]    imgTimeNums ;		// imgTimeNums.Length 3.

	public void Start()
	{
		// Every selection, for a new game or a restart, comes back through doHUDSelect.
		hudSelect.OnNotify_Select += doHUDSelect;
	}

	protected void doHUDSelect(int PawnID, bool isRestart)
	{
		goUISelect.SetActive(false);
		if (!isRestart)
		{
			StartCoroutine(doStartSeq(PawnID));
		}
		else
		{
			StartCoroutine(doRestartSeq(PawnID));
		}
	}

	// restart flags
	public void StartMain(int TotalPlay)
	{
		goUIOver.SetActive (false);
		// A TotalPlay above 2 opens the picker, while 0 to 2 start at once with pawn ID -1.
		if (2 < TotalPlay)
		{
			goUISelect.SetActive(true);
			hudSelect.StartSelect(false);
		}
		else
		{
			goUISelect.SetActive (false);
			StartCoroutine(doStartSeq(-1));
		}
	}

	protected IEnumerator doStartSeq(int PawnID)
	{
		goUITimed.SetActive (true);
		for (int ix = 0; ix < imgTimeNums.Length; ++ix)
		{
			imgTimeNums[ix].gameObject.SetActive(true);
			yield return new WaitForSeconds(1.0f);
			imgTimeNums[ix].gameObject.SetActive(false);
		}
		goUITimed.SetActive (false);
		string inName = PlayerPrefs.GetString("PreviousName");
		Messenger<string, int>.Broadcast(MessageTypes.GameStart, inName, PawnID);
		Messenger.Broadcast(MessageTypes.GameReady);
		this.gameObject.SetActive(false);
	}

	public void StartOver(bool isNewRecord, int currScore, int bestScore, int killNums, TimeSpan survivalTime)
	{
		this.gameObject.SetActive(true);
		goUIOver.SetActive(true);
		imgNewRecord.gameObject.SetActive(false);
		BtnRating.gameObject.SetActive(false);
		// Unlike the other mode, this leaves Time.timeScale alone. The rating button appears once
		// BegunPlayCount reaches 1.
		if (MonoSingleton<GameManager>.Instance.thisGMode.BegunPlayCount >= 1)
		{
			BtnRating.gameObject.SetActive(true);
		}

		TextCurrentScore.text = string.Empty + currScore;
		TextBestScore.text = "BEST: " + bestScore;
		if (isNewRecord)
		{
			imgNewRecord.gameObject.SetActive(true);
			Singleton<GameAnalyticsReport>.Instance.doNewRecordReport();
		}

		textKilled.text   = " x " + killNums;
		textSurvival.text = " ";

		if (survivalTime.TotalHours >= 1.0d)
		{
			// 3725 s shows as " 01 : 02 : 05", and the hour field is added only from one hour on.
			textSurvival.text += string.Format("{0:D2} : ", ((int)survivalTime.TotalHours % 60));
		}
		textSurvival.text += string.Format("{0:D2} : ", ((int)survivalTime.TotalMinutes % 60));
		textSurvival.text += string.Format("{0:D2}", ((int)survivalTime.TotalSeconds % 60));
	}

	public void OnBtnRestart()
	{
		// Restart hides the results and goes back through the picker, so the countdown runs only
		// after a pawn is chosen.
		goUIOver.SetActive (false);
		StartMatch ();
	}

	public void OnBtnRating()
	{
		// The action is reported to analytics before the external store page is opened.
		Singleton<GameAnalyticsReport>.Instance.doOpenURLReport();
		Application.OpenURL ("https://play.google.com/store/apps/details?id=com.privifen.shooter");
	}

	public void StartMatch()
	{
		goUISelect.SetActive(true);
		hudSelect.StartSelect (true);
	}

	protected IEnumerator doRestartSeq(int PawnID)
	{
		goUITimed.SetActive (true);
		for (int ix = 0; ix < imgTimeNums.Length; ++ix)
		{
			imgTimeNums[ix].gameObject.SetActive(true);
			yield return new WaitForSeconds(1.0f);
			imgTimeNums[ix].gameObject.SetActive(false);
		}
		goUITimed.SetActive (false);
		Messenger<int>.Broadcast(MessageTypes.GameRestart, PawnID);
		Messenger.Broadcast(MessageTypes.GameReady);

		this.gameObject.SetActive(false);
	}
}

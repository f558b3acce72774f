/*
 * Runs the pre-match countdown and the game-over screen. StartMain and StartMatch each start a
 * coroutine that shows every imgTimeNums image for one second in turn. It then broadcasts
 * GameStart (saved name, -1) or GameRestart (-1), followed by GameReady, and hides the panel.
 * StartOver pauses time and fills in the scores, kills and survival time, and the restart button
 * loads the menu scene.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

// UIPanel_ModeDota
public class UIPanel_ModeDota : MonoEnhance
{
	// Over
	public Text    TextBestScore;
	public Text    TextCurrentScore;
	
	public Image   imgNewRecord;
	
	public GameObject goUIOver;
	public Button    BtnRestart;
	public Text      textKilled;
	public Text      textSurvival;


	// Timed
	public GameObject goUITimed;
	public Image[]    imgTimeNums ;		// imgTimeNums.Length 3.

	public void StartMain()
	{
		// StartCoroutine needs this object to be active, and unlike StartMatch, this method does
		// not activate it.
		goUIOver.SetActive (false);

		// Timed
		StartCoroutine(doStartSeq());

	}

	protected IEnumerator doStartSeq()
	{
		goUITimed.SetActive (true);
		for (int ix = 0; ix < imgTimeNums.Length; ++ix)
		{
			imgTimeNums[ix].gameObject.SetActive(true);
			// WaitForSeconds uses scaled time, so this countdown does not advance while
			// Time.timeScale is 0, which is what StartOver sets.
			yield return new WaitForSeconds(1.0f);
			imgTimeNums[ix].gameObject.SetActive(false);
		}
		goUITimed.SetActive (false);
		string inName = PlayerPrefs.GetString("PreviousName");
		Messenger<string, int>.Broadcast(MessageTypes.GameStart, inName, -1);
		Messenger.Broadcast(MessageTypes.GameReady);
		this.gameObject.SetActive(false);
	}

	public void StartOver(bool isNewRecord, int currScore, int bestScore, int killNums, TimeSpan survivalTime)
	{
		Time.timeScale = 0;
		this.gameObject.SetActive(true);
		goUIOver.gameObject.SetActive(true);
		imgNewRecord.gameObject.SetActive(false);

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
			// 3725 s shows as "01 : 02 : 05" after the leading space, and the hour field appears
			// only from one hour on.
			textSurvival.text += string.Format("{0:D2} : ", ((int)survivalTime.TotalHours % 60));
		}
		textSurvival.text += string.Format("{0:D2} : ", ((int)survivalTime.TotalMinutes % 60));
		textSurvival.text += string.Format("{0:D2}", ((int)survivalTime.TotalSeconds % 60));
	}

	public void OnBtnRestart()
	{
		SceneManager.LoadScene ("MenuScene");
	}

	public void StartMatch()
	{
		this.gameObject.SetActive (true);
		StartCoroutine (doRestartSeq ());
	}

	protected IEnumerator doRestartSeq()
	{
		goUITimed.SetActive (true);
		for (int ix = 0; ix < imgTimeNums.Length; ++ix)
		{
			imgTimeNums[ix].gameObject.SetActive(true);
			yield return new WaitForSeconds(1.0f);
			imgTimeNums[ix].gameObject.SetActive(false);
		}
		goUITimed.SetActive (false);
		Messenger<int>.Broadcast(MessageTypes.GameRestart, -1);
		Messenger.Broadcast(MessageTypes.GameReady);

		this.gameObject.SetActive(false);
	}
}

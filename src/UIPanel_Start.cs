/*
 * Runs the start screen: it restores the saved player name, and each mode button, given a name of
 * at least two characters, records the mode for analytics, saves the name and loads that mode's
 * scene.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class UIPanel_Start : MonoBehaviour
{

    [SerializeField]
    protected Image gameTitle;
    protected InputField inName;
    public Button BtnStart;
 
    public UIPanel_Start()
	{
	}

    void Awake()
    {
        // Takes the first InputField under this object, so Start and both mode buttons need one to
        // exist.
        inName = GetComponentInChildren<InputField>();
     
      
        // Restores normal time scale in case an earlier scene left it changed.
        Time.timeScale = 1f;
    }


    public void Update()
    {

        //如果在Android端按返回鍵退出遊戲
        if (Application.platform == RuntimePlatform.Android &&
            Input.GetKeyDown(KeyCode.Escape))
        {
            Singleton<GameAnalyticsReport>.Instance.doExitGameReport();
            Application.Quit();
        }
    }

    public void Start()
    {
        gameObject.SetActive(true);
        inName.gameObject.SetActive(true);
        BtnStart.gameObject.SetActive(true);

        var previousName = PlayerPrefs.GetString("PreviousName");
        if (previousName.Length > 0)
        {
            inName.text = previousName;
        }
    }
    

    public void doBtnModeFree()
    {
        if (inName.text.Length >= 2)
        {
            Singleton<GameAnalyticsReport>.Instance.SetCurrMode("F");
            PlayerPrefs.SetString("PreviousName", inName.text);

            // Range(0, 100) returns 0 to 99, so 51 to 99 (49 values) loads the ice map and 0 to 50
            // (51 values) the desert map.
            if (50 < UnityEngine.Random.Range(0, 100))
            {
                SceneManager.LoadScene("Map_FreeAll_ICE");
            }
            else
            {
                SceneManager.LoadScene("Map_FreeAll_Desert");
            }
        }
    }
    public void doBtnModeDota()
    {
        if (inName.text.Length >= 2)
        {
            Singleton<GameAnalyticsReport>.Instance.SetCurrMode("D");
            PlayerPrefs.SetString("PreviousName", inName.text);
            SceneManager.LoadScene("Map_Dota");
        }

    }





}

/*
 * Awake calls InitReport on the GameAnalyticsReport singleton; Start loads MenuScene unless a
 * GameObject named MenuScene exists.
 */
using UnityEngine;

public class LoaderScript : MonoBehaviour {
	void Awake()
    {
        Singleton<GameAnalyticsReport>.Instance.InitReport();
	}
	// Use this for initialization
	void Start () {
		if (GameObject.Find("MenuScene") == null) {
			UnityEngine.SceneManagement.SceneManager.LoadScene ("MenuScene");
		}
	}
}

using UnityEngine;

public class SoundManager : MonoSingleton<SoundManager> {

	public AudioSource audioSource;
	public AudioClip[] hitSound; // 弹道击中效果声音
	public AudioClip[] shootSound; // 射击声音

	// Use this for initialization
	void Start () {
	}
	
	public void playShootAudio(int i, Transform t) {
		
		// Index i must be within shootSound or this throws.
		if (audioSource != null && shootSound[i] != null) {
			GameObject go = Instantiate (audioSource.gameObject, Vector3.zero, Quaternion.identity) as GameObject;
            go.transform.parent = t;
			go.GetComponent<AudioSource> ().clip = shootSound [i];
			go.GetComponent<AudioSource> ().Play ();
			// The copy is destroyed after the clip length, so each sound gets its own short-lived
			// source.
			Destroy (go.gameObject, shootSound [i].length);
		}
	}
	public void playHitSound(int i, Transform t) {
		
		if (audioSource != null && hitSound[i] != null) {
			GameObject go = Instantiate (audioSource.gameObject, Vector3.zero, Quaternion.identity) as GameObject;
            go.transform.parent = t;
			go.GetComponent<AudioSource> ().clip = hitSound [i];
			go.GetComponent<AudioSource> ().Play ();
			Destroy (go.gameObject, hitSound[i].length);
		}
	}
}

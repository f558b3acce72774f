/*
 * Plays shoot and hit clips by cloning audioSource's GameObject under a given parent, setting the
 * clip by index, playing it and destroying the clone after the clip's length, so overlapping
 * sounds each get their own source.
 */
using UnityEngine;

public class SoundManager : MonoSingleton<SoundManager> {

	public AudioSource audioSource;
	public AudioClip[] hitSound; // 弹道击中效果声音
	public AudioClip[] shootSound; // 射击声音

	// Use this for initialization
	void Start () {
	}
	
	public void playShootAudio(int clipIndex, Transform parent) {
		
		// clipIndex must be within shootSound or this throws.
		if (audioSource != null && shootSound[clipIndex] != null) {
			GameObject soundObject = Instantiate (audioSource.gameObject, Vector3.zero, Quaternion.identity);
            // Assigning parent keeps the world position, so the clone stays at the world origin
            // and moves with parent afterwards.
            soundObject.transform.parent = parent;
			soundObject.GetComponent<AudioSource> ().clip = shootSound [clipIndex];
			soundObject.GetComponent<AudioSource> ().Play ();
			Destroy (soundObject, shootSound [clipIndex].length);
		}
	}
	public void playHitSound(int clipIndex, Transform parent) {
		
		if (audioSource != null && hitSound[clipIndex] != null) {
			GameObject soundObject = Instantiate (audioSource.gameObject, Vector3.zero, Quaternion.identity);
            soundObject.transform.parent = parent;
			soundObject.GetComponent<AudioSource> ().clip = hitSound [clipIndex];
			soundObject.GetComponent<AudioSource> ().Play ();
			Destroy (soundObject, hitSound[clipIndex].length);
		}
	}
}

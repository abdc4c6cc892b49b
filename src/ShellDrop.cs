/*
 * Plays a random clip and spawns a short-lived effect each time this object collides, with the
 * sound pitch following the game's time scale.
 */
using UnityEngine;
[RequireComponent(typeof(AudioSource))]
public class ShellDrop : MonoBehaviour {
	AudioSource audiosource;
	public GameObject ParticleHit;
	public AudioClip[] Sounds; // Place Audio Hit **random when two items hit together**
	
	void Start () {
		// audiosource stays null unless clips exist, which turns off all the sound code below.
		if(GetComponent<AudioSource>()!=null && Sounds!=null && Sounds.Length>0){
			audiosource = GetComponent<AudioSource>();
		}
	}
	
	void Update () {
		if(audiosource!= null && Sounds!=null && Sounds.Length>0){
			// Pitch tracks Time.timeScale with a floor of 0.5; timeScale 0.2 gives pitch 0.5.
			audiosource.pitch = Time.timeScale;
			if(audiosource.pitch<0.5f){
				audiosource.pitch = 0.5f;
			}
		}	
	}

	void OnCollisionEnter (Collision collision) {
		if(audiosource!= null && Sounds!=null && Sounds.Length>0){
			audiosource.PlayOneShot(Sounds[Random.Range(0, Sounds.Length)]); // Play Sound Rendom
		}
		if(ParticleHit){
			// The spawned effect is destroyed after 3 seconds.
			GameObject blood = Instantiate(ParticleHit, transform.position, transform.rotation);Destroy(blood,3); // Create Blood Effect
		}
	}
}

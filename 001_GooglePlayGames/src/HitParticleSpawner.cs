using UnityEngine;

/*
  HitParticleSpawner.cs is responsible for spawning a partilce when an enemy gets hit by the player.
  It is handled as a pool for reusing the partilce and to increase performance.
*/
public class HitParticleSpawner : MonoBehaviour {

  ParticleSystem[] hitParticles;

  /*
    Awake() is called to get a reference to the particles in the pool.
  */
  void Awake(){
    // The pool holds one emitter for each child of the pool object.
    hitParticles = new ParticleSystem[transform.childCount];
    for(int i = 0; i < transform.childCount; i++) {
      hitParticles[i] = transform.GetChild(i).GetComponent<ParticleSystem>();
    }
  }

  /*
    SpawnHitParticle(Vector3, Quaternion) each particles current playing status is checked and if not playing,
    the next particle is played.
  */
  public void SpawnHitParticle(Vector3 position, Quaternion rotation) {
    // The first idle emitter is reused; if all are busy, this hit shows no particles.
    foreach(ParticleSystem h in hitParticles) {
      if(!h.isPlaying) {
        h.transform.position = position;
        h.transform.rotation = rotation;
        h.Stop();
        h.Play();
        break;
      }
    }
  }
}

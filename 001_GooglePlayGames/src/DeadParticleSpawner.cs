using UnityEngine;

/*
  DeadParticleSpawner.cs is responsible for spawning a partilce when an enemy dies.
  It is handled as a pool for reusing the partilce and to increase performance.
*/
public class DeadParticleSpawner : MonoBehaviour {

  /// <summary>
  /// The pool holds one entry for each child of the pool object.
  /// </summary>
  ParticleSystem[] deadParticles;

  /*
    Awake() is called to get a reference to the particles in the pool.
  */
  void Awake(){
    deadParticles = new ParticleSystem[transform.childCount];
    for(int i = 0; i < transform.childCount; i++) {
      deadParticles[i] = transform.GetChild(i).GetComponent<ParticleSystem>();
    }
  }

  /*
    SpawnDeadParticle(Vector3) each particles current playing status is checked and if not playing,
    the next particle is played.
  */
  public void SpawnDeadParticle(Vector3 position) {
    Vector3 spawnPosition = Vector3.zero;
    Quaternion rotation = Quaternion.identity;
    RaycastHit hit;
    // The ray starts 1 unit above the enemy and reaches 2 units down, so it finds Terrain within 1
    // unit either side of the position.
    if(Physics.Raycast(new Vector3(position.x, position.y+1, position.z), Vector3.down, out hit, 2, 1 << LayerMask.NameToLayer("Terrain"))) {
      // The small lift keeps the effect from clipping into the ground. If nothing is hit, the
      // effect plays at the world origin.
      spawnPosition = new Vector3(hit.point.x, hit.point.y + 0.025f, hit.point.z);
      rotation = Quaternion.LookRotation(hit.normal);
    }
    Debug.DrawRay(spawnPosition, hit.normal, Color.red, 10f);
    // When every emitter is already playing, no effect is shown.
    foreach(ParticleSystem p in deadParticles) {
      if(!p.isPlaying) {
        p.transform.position = spawnPosition;
        p.transform.rotation = rotation;
        p.Stop();
        p.Play();
        break;
      }
    }
  }
}

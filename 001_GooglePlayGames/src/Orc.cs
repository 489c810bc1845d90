using UnityEngine;
using System.Collections;

/*
  Orc.cs script which is a spacialized type of AIEnemy.
  The programm takes different attribute values of prefabs and is responsible for their movement and acts in case the player deals damage.
*/
public class Orc : AIEnemy {

  /*
    Awake() is called to initialize the attribute fiels and create references to prefabs and objects.
    The waypoints of a character are randomly defined, and its position is set to a predefined start.
  */
  void Awake() {
    anim = GetComponent<Animator>();
    deadParticleSpawner = GameObject.Find("DeadParticlePool").GetComponent<DeadParticleSpawner>();
    hitParticleSpawner = GameObject.Find("HitParticlePool").GetComponent<HitParticleSpawner>();

    graphicObject = transform.FindChild("Orc");

    GetComponent<Rigidbody>().freezeRotation = true;
    GetComponent<Rigidbody>().useGravity = false;
    int route = Random.Range(1, 6);
    if (route == 1) activeRouteWaypoints = route1Waypoints;
    else if (route == 2) activeRouteWaypoints = route2Waypoints;
    else if (route == 3) activeRouteWaypoints = route3Waypoints;
    else if (route == 4) activeRouteWaypoints = route4Waypoints;
    else if (route == 5) activeRouteWaypoints = route5Waypoints;
    transform.position = activeRouteWaypoints[0].position;
  }

  /*
    StartNewJourney() is called, when a character has reached its end of its waypoint jounrney.
    New waypoints are randomly set and the controlling variables are reset for reuse of the prefab.
  */
  public override void StartNewJourney() {
    int route = Random.Range(1, 6);
    if (route == 1) activeRouteWaypoints = route1Waypoints;
    else if (route == 2) activeRouteWaypoints = route2Waypoints;
    else if (route == 3) activeRouteWaypoints = route3Waypoints;
    else if (route == 4) activeRouteWaypoints = route4Waypoints;
    else if (route == 5) activeRouteWaypoints = route5Waypoints;
    transform.position = activeRouteWaypoints[0].position;
    dead = false;
    // Orcs respawn with 2 health, so they take two arrows, but they start their first life with
    // the base value of 1.
    health = 2;
    endOfJourney = false;
    waypointIndex = 0;
    anim.SetBool("Attack", false);
    anim.SetTrigger("ResetTrigger");
    // This restores the normal animation speed after it is slowed in Dead.
    anim.speed = 1;

    // The collider height is not changed here because this Dead never halves it.
    GetComponent<Collider>().enabled = true;
  }

  /*
    Dead() is called, when a character dies.
    It then sets a trigger on the animator and after the animation.
    Parrticles are spawned as soon the health reaches 0 (in DealDamage()).
    After 5,5 seconds the charater is respawned.
  */
  protected override IEnumerator Dead() {
    // The death animation plays at three quarters speed, so the wait before the collider is
    // disabled is longer.
    anim.speed = 0.75f;
    anim.SetTrigger("DeadTrigger");
    deadParticleSpawner.SpawnDeadParticle(transform.position);
    // Total time to respawn is 5.5 seconds: 2.5 seconds, then another 3.
    yield return new WaitForSeconds(2.5f);
    GetComponent<Collider>().enabled = false;
    yield return new WaitForSeconds(3);
    StartNewJourney();
    yield return true;
  }
}

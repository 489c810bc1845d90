using UnityEngine;

/*
  Mage.cs script which is a spacialized type of AIEnemy.
  The programm takes different attribute values of prefabs and is responsible for their movement and acts in case the player deals damage.
*/
public class Mage : AIEnemy {

  /*
    Awake() is called to initialize the attribute fiels and create references to prefabs and objects.
    The waypoints of a character are randomly defined, and its position is set to a predefined start.
  */
  void Awake() {
    anim = GetComponent<Animator>();
    deadParticleSpawner = GameObject.Find("DeadParticlePool").GetComponent<DeadParticleSpawner>();
    hitParticleSpawner = GameObject.Find("HitParticlePool").GetComponent<HitParticleSpawner>();

    // The flash tint is applied to the renderer on this child, so the prefab must contain a child
    // named like this one.
    graphicObject = transform.FindChild("necromancer");

    GetComponent<Rigidbody>().freezeRotation = true;
    GetComponent<Rigidbody>().useGravity = false;
    // Like the base Awake, this picks one of routes 1 to 5, and that route needs at least one
    // waypoint.
    int route = Random.Range(1, 6);
    if (route == 1) activeRouteWaypoints = route1Waypoints;
    else if (route == 2) activeRouteWaypoints = route2Waypoints;
    else if (route == 3) activeRouteWaypoints = route3Waypoints;
    else if (route == 4) activeRouteWaypoints = route4Waypoints;
    else if (route == 5) activeRouteWaypoints = route5Waypoints;
    transform.position = activeRouteWaypoints[0].position;
  }
}

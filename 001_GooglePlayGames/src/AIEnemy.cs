using UnityEngine;
using System.Collections;

/*
  AIEnemy.cs script which is the superclass of more sepcified enemy scripts like Skeleton, Orc and Mage.
  The programm takes different attribute values of prefabs and is responsible for their movement and acts in case the player deals damage.
*/
[RequireComponent(typeof(Rigidbody))]
public class AIEnemy : MonoBehaviour {

  //enemy components
  protected bool jump;
  /// <summary>
  /// Five routes are assigned in the inspector; the one that is picked must hold at least one
  /// waypoint, because index 0 is read as the spawn point.
  /// </summary>
  public Transform[] route1Waypoints;
  public Transform[] route2Waypoints;
  public Transform[] route3Waypoints;
  public Transform[] route4Waypoints;
  public Transform[] route5Waypoints;
  /// <summary>
  /// This always refers to one of the five route arrays and is never a copy of it.
  /// </summary>
  protected Transform[] activeRouteWaypoints;
  public Vector3 Gravity = Vector3.down * 9.81f;
  public float Velocity = 8f;
  public float GroundControl = 1f;
  public float AirControl = 0.2f;
  public float JumpVelocity = 5f;
  public float GroundHeight = 1.1f;
  protected int waypointIndex;
  protected bool isReady = true;
  protected bool endOfJourney = false;
  protected int activeRoute = 1;
  /// <summary>
  /// This is measured on the XZ plane only, so a waypoint above or below the enemy still counts as
  /// reached.
  /// </summary>
  protected float reachedRange = 1.5f;
  protected float speed = 1f;
  protected float rotationDamping = 2.5f;
  protected bool dead;
  protected int health = 1;
  protected int damage = 3;
  //components
  protected Animator anim;
  //particles
  protected HitParticleSpawner hitParticleSpawner;
  protected DeadParticleSpawner deadParticleSpawner;
  //graphic objects
  protected Transform graphicObject;

  /*
    Awake() is called to initialize the attribute fiels and create references to prefabs and objects.
    The waypoints of a character are randomly defined, and its position is set to a predefined start.
  */
  void Awake() {
    anim = GetComponent<Animator>();
    deadParticleSpawner = GameObject.Find("DeadParticlePool").GetComponent<DeadParticleSpawner>();
    hitParticleSpawner = GameObject.Find("HitParticlePool").GetComponent<HitParticleSpawner>();

    graphicObject = transform.FindChild("Skeleton");

    GetComponent<Rigidbody>().freezeRotation = true;
    GetComponent<Rigidbody>().useGravity = false;
    // Random.Range with int arguments excludes the upper bound, so the result is 1 to 5 and one of
    // the five branches always runs.
    int route = Random.Range(1, 6);
    if (route == 1) activeRouteWaypoints = route1Waypoints;
    else if (route == 2) activeRouteWaypoints = route2Waypoints;
    else if (route == 3) activeRouteWaypoints = route3Waypoints;
    else if (route == 4) activeRouteWaypoints = route4Waypoints;
    else if (route == 5) activeRouteWaypoints = route5Waypoints;
    transform.position = activeRouteWaypoints[0].position;
  }

  /*
    GetIsReady() getter method which returns the boolean if the character is ready.
  */
  public bool GetIsReady() {
    return isReady;
  }

  /*
    StartNewJourney() is called, when a character has reached its end of its waypoint jounrney.
    New waypoints are randomly set and the controlling variables are reset for reuse of the prefab.
  */
  public virtual void StartNewJourney() {
    int route = Random.Range(1, 6);
    if (route == 1) activeRouteWaypoints = route1Waypoints;
    else if (route == 2) activeRouteWaypoints = route2Waypoints;
    else if (route == 3) activeRouteWaypoints = route3Waypoints;
    else if (route == 4) activeRouteWaypoints = route4Waypoints;
    else if (route == 5) activeRouteWaypoints = route5Waypoints;
    transform.position = activeRouteWaypoints[0].position;
    dead = false;
    health = 1;
    endOfJourney = false;
    waypointIndex = 0;
    anim.SetBool("Attack", false);
    anim.SetTrigger("ResetTrigger");

    CapsuleCollider cc = (CapsuleCollider)GetComponent<Collider>();
    // This undoes the halving done in Dead; the two must stay paired or the capsule will keep
    // shrinking or growing with each respawn.
    cc.height *= 2;
    GetComponent<Collider>().enabled = true;
  }

  void FixedUpdate() {
    if(activeRouteWaypoints != null && !endOfJourney) {
      // A downward ray of length GroundHeight decides whether GroundControl or AirControl limits
      // steering this step.
      bool grounded = Physics.Raycast(transform.position, Gravity.normalized, GroundHeight);
      //direction from current position to waypoint
      Vector3 desiredDirection = activeRouteWaypoints[waypointIndex].position - transform.position;
      // The Y component is dropped so the enemy only turns around the vertical axis; a waypoint
      // directly above or below gives a zero vector here.
      Quaternion rot = Quaternion.LookRotation(new Vector3(desiredDirection.x, 0, desiredDirection.z));
      //set the rotation so that the character faces the next waypoint
  		GetComponent<Rigidbody>().rotation = Quaternion.Slerp(GetComponent<Rigidbody>().rotation, rot, Time.deltaTime * rotationDamping);
      Vector3 goalDirection = transform.forward;
  		// With speed 1 and Velocity 8, the target is 8 units per second along the current facing;
  		// the sideways term is always zero.
  		Vector3 goalVelocity = (goalDirection * speed + transform.right * 0f) * Velocity;
  		Vector3 velocity = transform.InverseTransformDirection(GetComponent<Rigidbody>().velocity);
  		//calculate force
  		Vector3 force = transform.InverseTransformDirection(goalVelocity) - velocity;
  		// The clamp caps the change per physics step, for example to 1 unit per second on ground
  		// and 0.2 in the air.
  		force = Vector3.ClampMagnitude(force, grounded ? GroundControl : AirControl);
  		//Set jump
  		force.y = jump && grounded ? -velocity.y + JumpVelocity : 0f;
  		force = transform.TransformDirection(force);

  		GetComponent<Rigidbody>().AddForce(force, ForceMode.VelocityChange);
  		// Gravity is applied by hand because useGravity is turned off in Awake, so the Gravity
  		// field controls the fall.
  		GetComponent<Rigidbody>().AddForce(Gravity * GetComponent<Rigidbody>().mass);
      // Jump is consumed every step, so SetJump must be called again for each jump.
      jump = false;
      //if the character reach a waypoits it jumps to the next
      if (Vector3.Distance(new Vector3(transform.position.x, 0f, transform.position.z), new Vector3(activeRouteWaypoints[waypointIndex].position.x, 0f, activeRouteWaypoints[waypointIndex].position.z)) < reachedRange) {
        // The last waypoint ends the route instead of wrapping back to the first one; this stops
        // movement and switches to the attack branch.
        if ((activeRouteWaypoints.Length - 1) > waypointIndex) waypointIndex++;
        else endOfJourney = true;
      }
    } else {
      // This branch runs both at the end of the route and after death, so Attack is only set for
      // living enemies.
      GetComponent<Rigidbody>().velocity = Physics.gravity * GetComponent<Rigidbody>().mass;
      if(!dead) anim.SetBool("Attack", true);
    }
  }

  /*
    SetJump(bool) sets the jump attribute when a character reach a waypoint.
  */
  public void SetJump(bool inputJump) {
    jump = inputJump;
  }

  /*
    DealDamage(int) is called when a character gets hit by a projectile.
    The health is reduced and if it reach 0. The character is declared dead.
  */
  public void DealDamage(int damageValue) {
    // Hits on a dead enemy are ignored, so Dead starts only once for each life.
    if(!dead) {
      health -= damageValue;
      StartCoroutine(HitFlicker());
      if(health <= 0) {
        dead = true;
        // Setting endOfJourney stops the movement in FixedUpdate while the death coroutine runs.
        endOfJourney = true;
        StartCoroutine(Dead());
      }
    }
  }

  /*
    HitFlicker() is responsible for the character flickering when being hit.
  */
  IEnumerator HitFlicker() {
    // This calls the renderer's material, which gives this enemy its own material instance, so the
    // tint does not affect other enemies.
    graphicObject.GetComponent<Renderer>().material.SetColor("_Color", new Color(1, 0.5f, 0.25f));
    yield return new WaitForSeconds(0.1f);
    graphicObject.GetComponent<Renderer>().material.SetColor("_Color", new Color(1, 1, 1));
    yield return new WaitForSeconds(0.1f);
    graphicObject.GetComponent<Renderer>().material.SetColor("_Color", new Color(1, 0.5f, 0.25f));
    yield return new WaitForSeconds(0.1f);
    graphicObject.GetComponent<Renderer>().material.SetColor("_Color", new Color(1, 1, 1));
    yield return new WaitForSeconds(0.1f);
    graphicObject.GetComponent<Renderer>().material.SetColor("_Color", new Color(1, 0.5f, 0.25f));
    yield return new WaitForSeconds(0.1f);
    graphicObject.GetComponent<Renderer>().material.SetColor("_Color", new Color(1, 1, 1));
  }

  /*
    Dead() is called, when a character dies.
    It then sets a trigger on the animator and after the animation.
    Parrticles are spawned as soon the health reaches 0 (in DealDamage()).
    After 4,5 seconds the charater is respawned.
  */
  protected virtual IEnumerator Dead() {
    anim.SetTrigger("DeadTrigger");
    CapsuleCollider cc = (CapsuleCollider)GetComponent<Collider>();
    // The collider is halved while the body lies dead and restored in StartNewJourney.
    cc.height /= 2;
    deadParticleSpawner.SpawnDeadParticle(transform.position);
    yield return new WaitForSeconds(1.5f);
    GetComponent<Collider>().enabled = false;
    yield return new WaitForSeconds(3);
    // Respawn comes 4.5 seconds after death: 1.5 seconds, then another 3.
    StartNewJourney();
    yield return true;
  }

  /*
    OnCollisionEnter() is responsible for the character getting hit by a projectile.
    DealDamage(int) is trigerred and its health decreesed. A particle is spawned to show a hit.
  */
  void OnCollisionEnter(Collision collision) {
    if(collision.collider.tag == "Arrow") {
      DealDamage(1);
      // Retagging the arrow means a second contact from the same arrow deals no more damage.
      collision.collider.tag = "ArrowInactive";
      hitParticleSpawner.SpawnHitParticle(collision.contacts[0].point, Quaternion.LookRotation(collision.contacts[0].normal));
    }
  }
}

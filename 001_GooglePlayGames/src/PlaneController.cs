using UnityEngine;

/// <summary>
/// Marks a plane made by PlaneCreateController.
/// </summary>
public class PlaneController : MonoBehaviour {

}

using UnityEngine;

/// <summary>
/// Target subclass that adds nothing to TargetBase.
/// </summary>
public class BoomCannon : TargetBase
{
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}

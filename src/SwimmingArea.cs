/*
 * Water volume trigger that tells a Player which parts are submerged. A collider named Shin_R sets
 * the feet state and one named DrownChecker sets the head state, true while inside and false on
 * leaving.
 */
using UnityEngine;

public class SwimmingArea : MonoBehaviour
{
    Collider areaCollider;
    
	void Start ()
    {
        areaCollider = GetComponent<Collider>();
    }
	
	void Update ()
    {
	}

    void OnTriggerStay(Collider col)
    {
        var player = col.transform.root.GetComponentInChildren<Player>();

        if (player != null)
        {
            if (col.name == "Shin_R")
                player.SetWaterState_Feet(true);
            if (col.name == "DrownChecker")
                player.SetWaterState_Head(true);
        }
    }

    void OnTriggerExit(Collider col)
    {
        var player = col.transform.root.GetComponentInChildren<Player>();

        if (player != null)
        {
            if (col.name == "Shin_R")
                player.SetWaterState_Feet(false);
            if (col.name == "DrownChecker")
                player.SetWaterState_Head(false);
        }
    }
}

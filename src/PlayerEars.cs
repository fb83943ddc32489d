/*
 * Each frame sets both ears' local Y rotation from a curve of the center rigidbody's angular
 * velocity around Z, keeping their X and Z angles. Both ears get the same angle.
 */
using UnityEngine;

public class PlayerEars : MonoBehaviour
{
    [SerializeField]
    [Header("Ears")]
    Rigidbody CenterRigidBody;
    [SerializeField]
    GameObject Ear_R;
    [SerializeField]
    GameObject Ear_L;

    [SerializeField]
    AnimationCurve AngVelVsEarAngle;

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update ()
    {
        Ear_L.transform.localEulerAngles = new Vector3(Ear_L.transform.localEulerAngles.x, AngVelVsEarAngle.Evaluate(CenterRigidBody.angularVelocity.z), Ear_L.transform.localEulerAngles.z);
        Ear_R.transform.localEulerAngles = new Vector3(Ear_R.transform.localEulerAngles.x, AngVelVsEarAngle.Evaluate(CenterRigidBody.angularVelocity.z), Ear_R.transform.localEulerAngles.z);
    }
}

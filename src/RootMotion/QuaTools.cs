using UnityEngine;

namespace RootMotion
{
    // MAther operations related to quaternions
    public static class QuaTools
    {

        // Creates a rotation which rotates from fromDirection to toDirection around the axis
        public static Quaternion FromToAroundAxis(Vector3 fromDirection, Vector3 toDirection, Vector3 axis)
        {   
            // The result always turns around 'axis'; only the sign of the from-to angle is taken
            // from the shortest rotation's own axis.
            Quaternion fromTo = Quaternion.FromToRotation(fromDirection, toDirection);

            float angle = 0f;
            Vector3 tempAxis = Vector3.zero;

            fromTo.ToAngleAxis(out angle, out tempAxis);

            float dot = Vector3.Dot(tempAxis, axis);
            
            // ToAngleAxis returns a non-negative angle, so a rotation axis pointing against 'axis'
            // flips the sign. A 90° turn about -axis becomes -90° about axis.
            if (dot < 0f) angle = -angle;

            return Quaternion.AngleAxis(angle, axis);
        }

        /// <summary>
        /// Gets 'rotation' in given 'space's local space
        /// </summary>
        /// <param name="space">Space.</param>
        /// <param name="rotation">Rotation.</param>
        public static Quaternion RotationToLocalSpace(Quaternion space, Quaternion rotation)
        {
            // Equals Inverse(rotation) * space.
            return Quaternion.Inverse(Quaternion.Inverse(space) * rotation);
        }

        // Find the rotation that rotates from -> to
        public static Quaternion FromToRotation(Quaternion from, Quaternion to)
        {
            // Equal inputs return identity exactly, instead of a product with rounding error.
            if (to == from) { return Quaternion.identity; }
            return (to * Quaternion.Inverse(from));
        }

        // Gets the largest axis of the vector
        public static Vector3 GetAxis(Vector3 v)
        {
            // Right is the fallback, so a zero vector returns Vector3.right.
            Vector3 returnAxis = Vector3.right;
            bool inverted = false;

            float dot = Vector3.Dot(v, Vector3.right);
            float largestAbs = Mathf.Abs(dot);
            if (dot < 0f) inverted = true;

            float newDot = Vector3.Dot(v, Vector3.up);
            float newAbs = Mathf.Abs(newDot);

            // The strict comparison keeps the earlier axis on ties, in the order right, up,
            // forward. For example (0.2, -0.9, 0.1) gives -up.
            if (newAbs > largestAbs)
            {
                largestAbs = newAbs;
                returnAxis = Vector3.up;
                inverted = newDot < 0f;
            }

            newDot = Vector3.Dot(v, Vector3.forward);
            newAbs = Mathf.Abs(newDot);

            if (newAbs > largestAbs)
            {
                returnAxis = Vector3.forward;
                inverted = newDot < 0f;
            }

            if (inverted) returnAxis = -returnAxis;

            return returnAxis;
        }
    }
}

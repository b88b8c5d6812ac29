// Stands in for the Unity engine: a plain physics step for rigid bodies and wheel colliders on the
// ground, the plane y = 0.
using System;

namespace UnityEngine
{
    public enum ForceMode { Force, VelocityChange }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3( 0, -9.81f, 0 );

        /// <summary>
        /// One step: the wheels' suspension pushes their bodies, then each body moves under gravity
        /// and the forces of the step.
        /// </summary>
        public static void Simulate( float step )
        {
            foreach (WheelCollider wheel in Object.FindObjectsOfType<WheelCollider>()) wheel.Simulate( step );
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>()) body.Simulate( step );
        }
    }

    /// <summary>
    /// Its inertia is that of its mass 1.5 m from its centre, about every axis.
    /// </summary>
    public class Rigidbody : Component
    {
        public float mass = 1;
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public bool freezeRotation;

        Vector3 m_Force;
        Vector3 m_Torque;

        public void AddForce( Vector3 force, ForceMode mode = ForceMode.Force )
        {
            if (mode == ForceMode.VelocityChange) velocity += force;
            else m_Force += force;
        }

        public void AddTorque( Vector3 torque, ForceMode mode = ForceMode.Force )
        {
            if (mode == ForceMode.VelocityChange) angularVelocity += torque;
            else m_Torque += torque;
        }

        public void AddForceAtPosition( Vector3 force, Vector3 position )
        {
            m_Force += force;
            m_Torque += Vector3.Cross( position - transform.position, force );
        }

        public Vector3 GetPointVelocity( Vector3 point )
        {
            return velocity + Vector3.Cross( angularVelocity, point - transform.position );
        }

        public void MovePosition( Vector3 position ) { transform.position = position; }
        public void MoveRotation( Quaternion rotation ) { transform.rotation = rotation; }

        internal void Simulate( float dt )
        {
            velocity += (Physics.gravity + m_Force / mass) * dt;
            transform.position += velocity * dt;
            if (freezeRotation) angularVelocity = Vector3.zero;
            else
            {
                angularVelocity += m_Torque / (mass * 2.25f) * dt;
                float angle = angularVelocity.magnitude * dt * Mathf.Rad2Deg;
                if (angle > 0) transform.rotation = Quaternion.AngleAxis( angle, angularVelocity ) * transform.rotation;
            }
            m_Force = m_Torque = Vector3.zero;
        }
    }

    [Serializable]
    public struct JointSpring
    {
        public float spring;
        public float damper;
    }

    [Serializable]
    public struct WheelHit
    {
        public Vector3 point;
        public Vector3 normal;
        public Vector3 forwardDir;
        public Vector3 sidewaysDir;
        public float force;
        // the contact's sideways speed
        public float sidewaysSlip;
    }

    /// <summary>
    /// A wheel on the body of a parent object: its centre hangs up to suspensionDistance below the
    /// object, and its spring and damper push the body up while the wheel touches the ground. It
    /// gives no friction of its own.
    /// </summary>
    public class WheelCollider : Component
    {
        public float radius = 0.5f;
        public float suspensionDistance = 0.3f;
        public JointSpring suspensionSpring = new JointSpring { spring = 35000, damper = 4500 };

        float m_Force;

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t; t = t.parent) if (t.rigidbody) return t.rigidbody;
                return null;
            }
        }

        // from the object down to the ground
        float Distance()
        {
            Vector3 up = transform.up;
            return up.y > 0 ? transform.position.y / up.y : float.MaxValue;
        }

        /// <summary>
        /// The contact where the wheel is now, with the force of the last step's suspension; a wheel
        /// that does not press on the ground is off it.
        /// </summary>
        public bool GetGroundHit( out WheelHit hit )
        {
            hit = new WheelHit();
            float distance = Distance();
            if (distance >= suspensionDistance + radius || m_Force <= 0) return false;
            hit.point = transform.position - transform.up * distance;
            hit.normal = Vector3.up;
            hit.forwardDir = transform.forward;
            hit.sidewaysDir = transform.right;
            hit.force = m_Force;
            hit.sidewaysSlip = Vector3.Dot( attachedRigidbody.GetPointVelocity( hit.point ), hit.sidewaysDir );
            return true;
        }

        internal void Simulate( float dt )
        {
            float distance = Distance();
            m_Force = 0;
            if (distance >= suspensionDistance + radius) return;
            Vector3 point = transform.position - transform.up * distance;
            float speed = Vector3.Dot( attachedRigidbody.GetPointVelocity( point ), transform.up );
            m_Force = Mathf.Max( suspensionSpring.spring * (suspensionDistance + radius - distance) - suspensionSpring.damper * speed, 0 );
            attachedRigidbody.AddForceAtPosition( transform.up * m_Force, point );
        }
    }
}

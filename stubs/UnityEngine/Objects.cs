// Stands in for the Unity engine: its objects, components and scripts' messages.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static List<GameObject> s_objects = new List<GameObject>();
        internal bool m_destroyed;

        // A missing or destroyed object tests false.
        public static implicit operator bool( Object o ) { return !ReferenceEquals( o, null ) && !o.m_destroyed; }

        public static void Destroy( Object o )
        {
            o.m_destroyed = true;
            GameObject go = o as GameObject;
            if (go == null) return;
            foreach (Component c in go.m_components) c.m_destroyed = true;
            s_objects.Remove( go );
        }

        internal static void Add( GameObject go ) { s_objects.Add( go ); }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (GameObject go in s_objects)
            {
                if (go is T) found.Add( go as T );
                foreach (Component c in go.m_components) if (c is T) found.Add( c as T );
            }
            return found.ToArray();
        }
    }

    public class GameObject : Object
    {
        public string name;
        public readonly Transform transform;
        internal List<Component> m_components = new List<Component>();

        public GameObject( string name )
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Add( this );
        }

        public T AddComponent<T>() where T : Component, new() { return (T)AddComponent( typeof(T) ); }

        // Components that the type requires come first.
        public Component AddComponent( Type type )
        {
            foreach (RequireComponent r in type.GetCustomAttributes( typeof(RequireComponent), true ))
                if (!GetComponent( r.m_Type )) AddComponent( r.m_Type );
            Component c = (Component)Activator.CreateInstance( type );
            c.gameObject = this;
            m_components.Add( c );
            return c;
        }

        public Component GetComponent( Type type ) { return m_components.Find( c => type.IsInstanceOfType( c ) ); }
        public T GetComponent<T>() where T : Component { return GetComponent( typeof(T) ) as T; }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public Rigidbody rigidbody { get { return gameObject.GetComponent<Rigidbody>(); } }

        public Component GetComponent( Type type ) { return gameObject.GetComponent( type ); }
    }

    public class Behaviour : Component
    {
        bool m_enabled = true;

        // Disabling calls the script's OnDisable.
        public bool enabled
        {
            get { return m_enabled; }
            set { bool was = m_enabled; m_enabled = value; if (was && !value) SendMessage( "OnDisable" ); }
        }

        /// <summary>
        /// Calls the script's message, such as Update, where it has one. An exception from the
        /// script is printed and the engine goes on.
        /// </summary>
        public void SendMessage( string methodName )
        {
            MethodInfo m = GetType().GetMethod( methodName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, Type.EmptyTypes );
            try { if (m != null) m.Invoke( this, null ); }
            catch (TargetInvocationException e) { Console.WriteLine( GetType().Name + "." + methodName + ": " + e.InnerException ); }
        }
    }

    public class MonoBehaviour : Behaviour { }

    public class Transform : Component
    {
        public Transform parent;
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;

        // Setting these places an object that has no parent.
        public Vector3 position
        {
            get { return parent ? parent.position + parent.rotation * localPosition : localPosition; }
            set { localPosition = value; }
        }
        public Quaternion rotation
        {
            get { return parent ? parent.rotation * localRotation : localRotation; }
            set { localRotation = value; }
        }

        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }
    }

    [AttributeUsage( AttributeTargets.Class, AllowMultiple = true )]
    public class RequireComponent : Attribute
    {
        internal Type m_Type;
        public RequireComponent( Type type ) { m_Type = type; }
    }
}

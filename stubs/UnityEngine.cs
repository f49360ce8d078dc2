// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component,
// Behaviour, MonoBehaviour, Transform): Unity cannot run here. It keeps the engine's bookkeeping
// for real (the objects of the scene, their components and hierarchy, Awake, coroutines and the
// messages that animation clips send); Frame_Loop runs the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>
        /// Given a component, this stub queues its whole GameObject for destruction, unlike Unity,
        /// which removes only that component.
        /// </summary>
        public static void Destroy(Object _obj)              { Frame_Loop.Queue_Destroy(_obj as GameObject ?? ((Component)_obj).gameObject); }

        // Only root objects survive a scene load, as in Unity.
        public static void DontDestroyOnLoad(Object _obj)
        {
            GameObject obj = _obj as GameObject ?? ((Component)_obj).gameObject;
            // On a child this stub keeps the child's whole root, while Unity applies
            // DontDestroyOnLoad only to root objects and otherwise warns.
            obj.transform.root.gameObject.m_bKept = true;
        }

        public static T Instantiate<T>(T _original, Vector3 _vPosition, Quaternion _qRotation) where T : Object
        {
            GameObject obj = (_original as GameObject).Clone(null);
            obj.transform.position = _vPosition;
            obj.transform.rotation = _qRotation;
            return obj as T;
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> s_listAll = new List<GameObject>();
        internal readonly List<Component> m_listComponents = new List<Component>();
        internal bool m_bActive = true;
        internal bool m_bKept;
        internal bool m_bDestroyed;

        public Transform transform { get; }

        public GameObject(string _strName)
        {
            name = _strName;
            transform = new Transform();
            transform.gameObject = this;
            m_listComponents.Add(transform);
            s_listAll.Add(this);
        }

        public bool activeSelf => m_bActive;
        public bool activeInHierarchy => m_bActive && !m_bDestroyed && (null == transform.parent || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool _bValue)
        {
            bool bWasActive = activeInHierarchy;
            m_bActive = _bValue;
            if (!bWasActive && activeInHierarchy)
            {
                Wake();
            }
        }

        // Awake runs once, when the object is first active in the hierarchy.
        private void Wake()
        {
            foreach (Component component in m_listComponents.ToArray())
            {
                Awake(component);
            }
            for (int i = 0; i < transform.childCount; ++i)
            {
                GameObject child = transform.GetChild(i).gameObject;
                if (child.activeInHierarchy)
                {
                    child.Wake();
                }
            }
        }

        private static void Awake(Component _component)
        {
            if (_component is MonoBehaviour behaviour && !behaviour.m_bAwoken)
            {
                behaviour.m_bAwoken = true;
                Frame_Loop.Call(behaviour, "Awake");
            }
        }

        public T GetComponent<T>()
        {
            foreach (Component component in m_listComponents)
            {
                if (component is T found)
                {
                    return found;
                }
            }
            return default(T);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            m_listComponents.Add(component);
            if (activeInHierarchy)
            {
                Awake(component);
            }
            return component;
        }

        public static GameObject Find(string _strName)
        {
            // Matches the bare name only, so a path such as "Player/LifeBox" finds nothing here,
            // unlike Unity's GameObject.Find, which accepts paths.
            return s_listAll.Find(obj => obj.name == _strName && obj.activeInHierarchy);
        }

        // As an animation clip's event: every script on the object whose method has that name
        // receives it; the value is converted to the method's parameter.
        public void SendMessage(string _strMethod, object _value = null)
        {
            bool bReceived = false;
            foreach (Component component in m_listComponents.ToArray())
            {
                if (!(component is MonoBehaviour))
                {
                    continue;
                }
                foreach (MethodInfo method in component.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    ParameterInfo[] parameters = method.GetParameters();
                    if (method.Name != _strMethod || parameters.Length != (null == _value ? 0 : 1))
                    {
                        continue;
                    }
                    object[] args = null;
                    if (null != _value)
                    {
                        Type type = parameters[0].ParameterType;
                        args = new object[] { type.IsInstanceOfType(_value) ? _value : Convert.ChangeType(_value, type) };
                    }
                    method.Invoke(component, args);
                    bReceived = true;
                    break;
                }
            }
            if (!bReceived)
            {
                // With no receiver this stub throws, where Unity's SendMessage, requiring a
                // receiver by default, logs an error and goes on.
                throw new MissingMethodException("SendMessage " + _strMethod + " has no receiver on " + name);
            }
        }

        internal GameObject Clone(Transform _parent)
        {
            GameObject copy = new GameObject(name + (null == _parent ? "(Clone)" : ""));
            copy.m_bActive = false;
            copy.transform.parent = _parent;
            copy.transform.localPosition = transform.localPosition;
            copy.transform.rotation = transform.rotation;
            foreach (Component component in m_listComponents)
            {
                if (component is Transform)
                {
                    continue;
                }
                // MemberwiseClone copies shallowly, so references into the original hierarchy and
                // list fields stay shared; Unity's Instantiate remaps such references to the copy
                // and copies serialized lists.
                Component twin = component.Copy();
                twin.gameObject = copy;
                if (twin is MonoBehaviour behaviour)
                {
                    behaviour.m_bAwoken = behaviour.m_bStarted = false;
                }
                copy.m_listComponents.Add(twin);
            }
            for (int i = 0; i < transform.childCount; ++i)
            {
                transform.GetChild(i).gameObject.Clone(copy.transform);
            }
            copy.SetActive(m_bActive);
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>()                          { return gameObject.GetComponent<T>(); }
        internal Component Copy()                           { return (Component)MemberwiseClone(); }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_bAwoken;
        internal bool m_bStarted;

        public void StartCoroutine(IEnumerator _routine)    { Frame_Loop.Start_Coroutine(this, _routine); }

        public void StartCoroutine(string _strMethod)
        {
            MethodInfo method = GetType().GetMethod(_strMethod, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            StartCoroutine((IEnumerator)method.Invoke(this, null));
        }
    }

    public class Transform : Component
    {
        private Transform m_Parent;
        private readonly List<Transform> m_listChildren = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion rotation { get; set; } = Quaternion.identity;

        public Transform parent
        {
            get { return m_Parent; }
            set
            {
                m_Parent?.m_listChildren.Remove(this);
                // Reparenting keeps localPosition here, so the world position changes; Unity's
                // parent setter keeps the world position.
                m_Parent = value;
                m_Parent?.m_listChildren.Add(this);
            }
        }

        public Transform root => null == m_Parent ? this : m_Parent.root;
        public int childCount => m_listChildren.Count;

        // World position through the parent chain (parents are not rotated or scaled here).
        public Vector3 position
        {
            get { return null == m_Parent ? localPosition : m_Parent.position + localPosition; }
            set { localPosition = null == m_Parent ? value : value - m_Parent.position; }
        }

        public Transform GetChild(int _iIndex)              { return m_listChildren[_iIndex]; }
        public void Translate(Vector3 _vTranslation)        { position += rotation * _vTranslation; }
    }
}

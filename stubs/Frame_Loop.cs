// Stand-in for the Unity engine's player loop, for the host program (not a Unity API): it runs the
// frames that Unity would run: Start before a script's first Update, Update of enabled scripts on
// active objects, coroutines resumed when their wait is over, then destroys and the scene load at
// the end of the frame. The host calls Step for each frame.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Frame_Loop
    {
        private sealed class Routine
        {
            public MonoBehaviour m_Owner;
            public IEnumerator m_Body;
            public double m_dWakeTime;
            public int m_iFrame;
        }

        private static readonly List<Routine> s_listRoutines = new List<Routine>();
        private static readonly List<GameObject> s_listDestroy = new List<GameObject>();
        private static readonly Dictionary<(System.Type, string), MethodInfo> s_dicMethods = new Dictionary<(System.Type, string), MethodInfo>();
        private static int s_iFrame;
        internal static int s_iLoadScene = -1;

        // Forgets every object, routine and setting: a new start of the engine.
        public static void Reset()
        {
            GameObject.s_listAll.Clear();
            s_listRoutines.Clear();
            s_listDestroy.Clear();
            s_iLoadScene = -1;
            SceneManager.s_iActive = 0;
            Time.timeScale = 1;
            Time.deltaTime = 0;
            Time.s_dTime = 0;
        }

        internal static void Call(MonoBehaviour _behaviour, string _strMethod)
        {
            System.Type type = _behaviour.GetType();
            if (!s_dicMethods.TryGetValue((type, _strMethod), out MethodInfo method))
            {
                method = type.GetMethod(_strMethod, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null);
                s_dicMethods[(type, _strMethod)] = method;
            }
            method?.Invoke(_behaviour, null);
        }

        internal static void Queue_Destroy(GameObject _obj)     { s_listDestroy.Add(_obj); }

        internal static void Start_Coroutine(MonoBehaviour _owner, IEnumerator _body)
        {
            Routine routine = new Routine { m_Owner = _owner, m_Body = _body };
            if (Move(routine))
            {
                s_listRoutines.Add(routine);
            }
        }

        // Runs the routine to its next yield; false when it has ended.
        private static bool Move(Routine _routine)
        {
            if (!_routine.m_Body.MoveNext())
            {
                return false;
            }
            WaitForSeconds wait = _routine.m_Body.Current as WaitForSeconds;
            _routine.m_dWakeTime = Time.s_dTime + (null == wait ? 0 : wait.m_fSeconds);
            _routine.m_iFrame = s_iFrame;
            return true;
        }

        // One frame of _fSeconds of real time; true when a scene was loaded at its end.
        public static bool Step(float _fSeconds)
        {
            ++s_iFrame;
            Time.deltaTime = _fSeconds * Time.timeScale;
            Time.s_dTime += Time.deltaTime;

            List<MonoBehaviour> listBehaviours = new List<MonoBehaviour>();
            foreach (GameObject obj in GameObject.s_listAll.ToArray())
            {
                if (obj.activeInHierarchy)
                {
                    listBehaviours.AddRange(obj.m_listComponents.FindAll(c => c is MonoBehaviour).ConvertAll(c => (MonoBehaviour)c));
                }
            }
            foreach (MonoBehaviour behaviour in listBehaviours)
            {
                if (behaviour.enabled && !behaviour.m_bStarted && behaviour.gameObject.activeInHierarchy)
                {
                    behaviour.m_bStarted = true;
                    Call(behaviour, "Start");
                }
            }
            foreach (MonoBehaviour behaviour in listBehaviours)
            {
                if (behaviour.enabled && behaviour.m_bStarted && behaviour.gameObject.activeInHierarchy)
                {
                    Call(behaviour, "Update");
                }
            }

            foreach (Routine routine in s_listRoutines.ToArray())
            {
                // A routine stops with its object, as when Unity deactivates or destroys it.
                if (!routine.m_Owner.gameObject.activeInHierarchy)
                {
                    s_listRoutines.Remove(routine);
                }
                else if (routine.m_iFrame < s_iFrame && routine.m_dWakeTime <= Time.s_dTime && !Move(routine))
                {
                    s_listRoutines.Remove(routine);
                }
            }

            foreach (GameObject obj in s_listDestroy)
            {
                Remove(obj);
            }
            s_listDestroy.Clear();

            if (s_iLoadScene < 0)
            {
                return false;
            }
            foreach (GameObject obj in GameObject.s_listAll.ToArray())
            {
                if (!obj.transform.root.gameObject.m_bKept)
                {
                    Remove(obj);
                }
            }
            SceneManager.s_iActive = s_iLoadScene;
            s_iLoadScene = -1;
            return true;
        }

        private static void Remove(GameObject _obj)
        {
            _obj.m_bDestroyed = true;
            GameObject.s_listAll.Remove(_obj);
            while (0 < _obj.transform.childCount)
            {
                Remove(_obj.transform.GetChild(0).gameObject);
            }
            _obj.transform.parent = null;
        }
    }
}

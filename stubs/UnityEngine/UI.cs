// Stand-in for Unity's UnityEvent, uGUI (Canvas, Text, Image, Button, Slider, Toggle), the
// EventSystem and the SceneManager. Nothing is drawn; a scene's persistent listeners are kept as
// Unity's serializer keeps them, so Instantiate copies them and points them at the copies.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>A listener saved with the scene: a target object, a method name and its one argument.</summary>
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public int argumentKind; // 0 none, 1 int, 2 float, 3 string, 4 bool, 5 object
        public int intArgument;
        public float floatArgument;
        public string stringArgument;
        public bool boolArgument;
        public Object objectArgument;

        internal void Invoke(object[] dynamicArgs)
        {
            if (target == null) return;
            object[] args;
            switch (argumentKind)
            {
                case 1: args = new object[] { intArgument }; break;
                case 2: args = new object[] { floatArgument }; break;
                case 3: args = new object[] { stringArgument }; break;
                case 4: args = new object[] { boolArgument }; break;
                case 5: args = new object[] { objectArgument }; break;
                default: args = dynamicArgs; break;
            }
            var m = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(x => x.Name == methodName && x.GetParameters().Length == args.Length);
            if (m == null) { Debug.LogError("Missing method " + methodName + " on " + target.name); return; }
            try { m.Invoke(target, args.Length == 0 ? null : args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException, target); }
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        [NonSerialized] internal List<Delegate> runtime = new List<Delegate>();

        public int GetPersistentEventCount() { return m_PersistentCalls.Count; }
        public string GetPersistentMethodName(int index) { return m_PersistentCalls[index].methodName; }
        public void RemoveAllListeners() { runtime.Clear(); }

        protected void InvokeAll(object[] args)
        {
            foreach (var c in m_PersistentCalls.ToArray()) c.Invoke(args);
            foreach (var d in runtime.ToArray())
            {
                try { d.DynamicInvoke(args.Length == 0 ? null : args); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { runtime.Add(call); }
        public void RemoveListener(UnityAction call) { runtime.Remove(call); }
        public void Invoke() { InvokeAll(new object[0]); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { runtime.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { runtime.Remove(call); }
        public void Invoke(T0 arg0) { InvokeAll(new object[] { arg0 }); }
    }

    /// <summary>What the Unity editor does when a listener is wired in the Inspector.</summary>
    public static class UnityEventTools
    {
        static PersistentCall Add(UnityEventBase ev, Delegate call)
        {
            var pc = new PersistentCall { target = (Object)call.Target, methodName = call.Method.Name };
            ev.m_PersistentCalls.Add(pc);
            return pc;
        }
        public static void AddPersistentListener(UnityEventBase ev, UnityAction call) { Add(ev, call); }
        public static void AddPersistentListener<T0>(UnityEvent<T0> ev, UnityAction<T0> call) { Add(ev, call); }
        public static void AddIntPersistentListener(UnityEventBase ev, UnityAction<int> call, int argument) { Add(ev, call).intArgument = argument; Last(ev).argumentKind = 1; }
        public static void AddFloatPersistentListener(UnityEventBase ev, UnityAction<float> call, float argument) { Add(ev, call).floatArgument = argument; Last(ev).argumentKind = 2; }
        public static void AddStringPersistentListener(UnityEventBase ev, UnityAction<string> call, string argument) { Add(ev, call).stringArgument = argument; Last(ev).argumentKind = 3; }
        public static void AddBoolPersistentListener(UnityEventBase ev, UnityAction<bool> call, bool argument) { Add(ev, call).boolArgument = argument; Last(ev).argumentKind = 4; }
        public static void AddObjectPersistentListener<T>(UnityEventBase ev, UnityAction<T> call, T argument) where T : Object { Add(ev, call).objectArgument = argument; Last(ev).argumentKind = 5; }
        static PersistentCall Last(UnityEventBase ev) { return ev.m_PersistentCalls[ev.m_PersistentCalls.Count - 1]; }
    }
}

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public Camera worldCamera;
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }

    public class EventSystem : UIBehaviour
    {
        static EventSystem _current;
        public static EventSystem current
        {
            get { return _current != null ? _current : (_current = Object.FindObjectOfType<EventSystem>()); }
            set { _current = value; }
        }
        /// <summary>The stand-in lays out no screen, so the pointer is never over a UI element.</summary>
        public bool IsPointerOverGameObject() { return false; }
        public bool IsPointerOverGameObject(int pointerId) { return false; }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.EventSystems;
    using UnityEngine.Events;

    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
    }
    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";
        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public int fontSize = 14;
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        /// <summary>
        /// minValue and maxValue are plain fields here, so changing them neither re-clamps value
        /// nor raises onValueChanged, unlike Unity's Slider, whose properties do both.
        /// </summary>
        public float minValue = 0, maxValue = 1;
        [SerializeField] float m_Value;
        public SliderEvent onValueChanged = new SliderEvent();
        public float value
        {
            get { return m_Value; }
            set { float v = Mathf.Clamp(value, minValue, maxValue); if (v == m_Value) return; m_Value = v; onValueChanged.Invoke(v); }
        }
    }

    public class Toggle : Selectable
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        [SerializeField] bool m_IsOn;
        public ToggleEvent onValueChanged = new ToggleEvent();
        public bool isOn { get { return m_IsOn; } set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); } }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        readonly string _name;
        readonly int _handle;
        internal Scene(string name, int handle) { _name = name; _handle = handle; }
        public string name { get { return _name; } }
        public int handle { get { return _handle; } }
        public bool isLoaded { get { return _name == Host.ActiveSceneName; } }
        /// <summary>
        /// Always -1 in this stub, even for a scene that Unity would list in the build settings
        /// with an index from 0.
        /// </summary>
        public int buildIndex { get { return -1; } }
        /// <summary>False for a prefab asset's scene, which no scene holds.</summary>
        public bool IsValid() { return _name != null; }
        public static bool operator ==(Scene a, Scene b) { return a._handle == b._handle; }
        public static bool operator !=(Scene a, Scene b) { return a._handle != b._handle; }
        public override bool Equals(object o) { return o is Scene && (Scene)o == this; }
        public override int GetHashCode() { return _handle; }
    }

    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        static int handle;
        /// <summary>The scene is swapped at the end of the frame; an unknown name is logged and gives null.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName) { return Host.RequestScene(sceneName) ? new AsyncOperation() : null; }
        /// <summary>
        /// The mode is ignored here, so an Additive load replaces the active scene just as a Single
        /// load does, unlike Unity.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return LoadSceneAsync(sceneName); }
        public static void LoadScene(string sceneName) { Host.RequestScene(sceneName); }
        public static Scene GetActiveScene() { return new Scene(Host.ActiveSceneName, Host.ActiveSceneName.GetHashCode()); }
    }
}

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// From the start, the operation reports done with progress 1, and allowSceneActivation is
        /// stored but never read. In Unity, a load runs over frames, and allowSceneActivation set
        /// to false holds it at 0.9.
        /// </summary>
        public bool isDone { get { return true; } }
        public float progress { get { return 1f; } }
        public bool allowSceneActivation { get; set; } = true;
    }
}

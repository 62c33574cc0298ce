// Stand-in for the Unity engine: UnityEvents, the event system and the UI components (UnityEngine.UI).
// Graphics rebuild their mesh (a quad per character for Text, one quad for Image) when changed and run their mesh effects.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        internal abstract UnityEventBase CloneForInstantiate();
        public abstract void RemoveAllListeners();
    }

    public class UnityEvent : UnityEventBase
    {
        List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveListener(UnityAction call) { listeners.Remove(call); }
        public override void RemoveAllListeners() { listeners.Clear(); }
        public void Invoke() { foreach (UnityAction a in listeners.ToArray()) a(); }
        internal override UnityEventBase CloneForInstantiate()
        {
            UnityEvent copy = (UnityEvent)MemberwiseClone();
            copy.listeners = new List<UnityAction>(listeners);
            return copy;
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { listeners.Remove(call); }
        public override void RemoveAllListeners() { listeners.Clear(); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in listeners.ToArray()) a(arg0); }
        internal override UnityEventBase CloneForInstantiate()
        {
            UnityEvent<T0> copy = (UnityEvent<T0>)MemberwiseClone();
            copy.listeners = new List<UnityAction<T0>>(listeners);
            return copy;
        }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

    public class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public int pointerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
    }

    /// <summary>The event system; the pointer is over UI only when the host says so.</summary>
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }
        public GameObject currentSelectedGameObject { get; private set; }
        void OnEnable() { current = this; }
        void OnDisable() { if (current == this) current = null; }
        public bool IsPointerOverGameObject() { return EngineHost.PointerOverUI; }
        /// <summary>
        /// The pointer id is ignored; one host flag answers for every pointer, unlike Unity, which
        /// checks the given pointer.
        /// </summary>
        public bool IsPointerOverGameObject(int pointerId) { return EngineHost.PointerOverUI; }
        public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }
    }
}

namespace UnityEngine
{
    public struct UIVertex
    {
        public Vector3 position;
        public Vector3 normal;
        public Color32 color;
        public Vector2 uv0;
        public static UIVertex simpleVert { get { return new UIVertex { color = new Color32(255, 255, 255, 255), normal = Vector3.back }; } }
    }

    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    public class Canvas : Behaviour
    {
        internal static readonly HashSet<Graphic> dirty = new HashSet<Graphic>();
        public RenderMode renderMode { get; set; }
        public int sortingOrder { get; set; }
        public Camera worldCamera { get; set; }

        /// <summary>Rebuilds the meshes of changed graphics, as the canvas does before rendering.</summary>
        internal static void RebuildGraphics()
        {
            foreach (Graphic g in dirty.ToArray())
            {
                if (g.destroyed) { dirty.Remove(g); continue; }
                if (!g.isActiveAndEnabled) continue;
                dirty.Remove(g);
                g.Rebuild();
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class VertexHelper
    {
        internal readonly List<UIVertex> verts = new List<UIVertex>();
        internal readonly List<int> indices = new List<int>();
        public int currentVertCount { get { return verts.Count; } }
        public int currentIndexCount { get { return indices.Count; } }
        public void Clear() { verts.Clear(); indices.Clear(); }
        public void AddVert(UIVertex v) { verts.Add(v); }
        public void AddTriangle(int a, int b, int c) { indices.Add(a); indices.Add(b); indices.Add(c); }
        public void AddUIVertexQuad(UIVertex[] quad)
        {
            int start = verts.Count;
            verts.AddRange(quad);
            AddTriangle(start, start + 1, start + 2);
            AddTriangle(start + 2, start + 3, start);
        }
        public void PopulateUIVertex(ref UIVertex vertex, int i) { vertex = verts[i]; }
        public void SetUIVertex(UIVertex vertex, int i) { verts[i] = vertex; }
        public void GetUIVertexStream(List<UIVertex> stream)
        {
            stream.Clear();
            foreach (int i in indices) stream.Add(verts[i]);
        }
    }

    public abstract class Graphic : UIBehaviour
    {
        Color graphicColor = Color.white;
        internal VertexHelper mesh = new VertexHelper();

        public Color color { get { return graphicColor; } set { graphicColor = value; SetVerticesDirty(); } }
        public bool raycastTarget { get; set; } = true;
        public Material material { get; set; }
        public RectTransform rectTransform { get { return transform as RectTransform; } }
        /// <summary>The vertices of the last rebuilt mesh, after the mesh effects.</summary>
        public IList<UIVertex> builtVertices { get { return mesh.verts.AsReadOnly(); } }

        public virtual void SetVerticesDirty() { Canvas.dirty.Add(this); }
        /// <summary>
        /// This marks only the vertices, unlike Unity, which also marks layout and material dirty.
        /// </summary>
        public void SetAllDirty() { SetVerticesDirty(); }
        internal override void EngineEnabled() { SetVerticesDirty(); }

        internal void Rebuild()
        {
            VertexHelper vh = new VertexHelper();
            OnPopulateMesh(vh);
            foreach (BaseMeshEffect effect in GetComponents<BaseMeshEffect>()) effect.ModifyMesh(vh);
            mesh = vh;
        }

        protected void AddQuad(VertexHelper vh, float x0, float y0, float x1, float y1)
        {
            Color32 c = color;
            vh.AddUIVertexQuad(new[]
            {
                new UIVertex { position = new Vector3(x0, y1), color = c, uv0 = new Vector2(0, 1) },
                new UIVertex { position = new Vector3(x1, y1), color = c, uv0 = new Vector2(1, 1) },
                new UIVertex { position = new Vector3(x1, y0), color = c, uv0 = new Vector2(1, 0) },
                new UIVertex { position = new Vector3(x0, y0), color = c, uv0 = new Vector2(0, 0) },
            });
        }

        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            Rect r = rectTransform != null ? rectTransform.rect : new Rect(-50, -50, 100, 100);
            AddQuad(vh, r.xMin, r.yMin, r.xMax, r.yMax);
        }

    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        Sprite imageSprite;
        public Sprite sprite { get { return imageSprite; } set { imageSprite = value; SetVerticesDirty(); } }
        /// <summary>
        /// Neither the sprite, fill amount nor aspect setting changes the mesh, which stays the
        /// base quad of the rect, unlike Unity's Image, which builds its mesh from these.
        /// </summary>
        public float fillAmount { get; set; } = 1f;
        public bool preserveAspect { get; set; }
    }

    public class RawImage : MaskableGraphic
    {
        Texture image;
        public Texture texture { get { return image; } set { image = value; SetVerticesDirty(); } }
    }

    public class Text : MaskableGraphic
    {
        string content = "";
        public string text { get { return content; } set { content = value ?? ""; SetVerticesDirty(); } }
        /// <summary>
        /// Changing the font size does not mark the mesh dirty, unlike Unity's Text, so the new
        /// size shows only after another change triggers a rebuild.
        /// </summary>
        public int fontSize { get; set; } = 14;

        /// <summary>One quad per character, side by side on one line, centred.</summary>
        protected override void OnPopulateMesh(VertexHelper vh)
        {
            float w = fontSize * 0.6f, h = fontSize;
            float x = -content.Length * w / 2f;
            for (int i = 0; i < content.Length; i++, x += w) AddQuad(vh, x, -h / 2f, x + w, h / 2f);
        }
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        public Graphic graphic { get { return GetComponent<Graphic>(); } }
        void OnEnable() { graphic?.SetVerticesDirty(); }
        void OnDisable() { graphic?.SetVerticesDirty(); }
        public abstract void ModifyMesh(VertexHelper vh);
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : Events.UnityEvent { }
        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : Events.UnityEvent<float> { }
        [SerializeField] float m_MinValue, m_MaxValue = 1f, m_Value;
        [SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();
        public bool wholeNumbers { get; set; }
        public SliderEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public float minValue { get { return m_MinValue; } set { m_MinValue = value; Set(m_Value); } }
        public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value); } }
        public float value { get { return m_Value; } set { Set(value); } }
        /// <summary>Clamps to the range; listeners hear of a change.</summary>
        void Set(float input)
        {
            float v = Mathf.Clamp(input, Mathf.Min(m_MinValue, m_MaxValue), Mathf.Max(m_MinValue, m_MaxValue));
            if (wholeNumbers) v = Mathf.Round(v);
            if (v == m_Value) return;
            m_Value = v;
            m_OnValueChanged.Invoke(v);
        }
    }

    public class InputField : Selectable
    {
        public class SubmitEvent : Events.UnityEvent<string> { }
        public class OnChangeEvent : Events.UnityEvent<string> { }
        [SerializeField] string m_Text = "";
        [SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public string text
        {
            get { return m_Text; }
            set
            {
                string v = value ?? "";
                if (v == m_Text) return;
                m_Text = v;
                m_OnValueChanged.Invoke(v);
            }
        }
    }

    /// <summary>Moves its content with drags (no inertia is simulated).</summary>
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public RectTransform content { get; set; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public bool inertia { get; set; } = true;
        public Vector2 velocity { get; set; }
        public void StopMovement() { velocity = Vector2.zero; }
        public void OnBeginDrag(PointerEventData eventData) { }
        public void OnDrag(PointerEventData eventData)
        {
            if (content == null || !IsActive()) return;
            // The pointer delta is added as it is, with no bounds, unlike Unity, which converts it
            // into the content's space and keeps the content within its movement limits.
            content.localPosition += new Vector3(horizontal ? eventData.delta.x : 0, vertical ? eventData.delta.y : 0, 0);
        }
        public void OnEndDrag(PointerEventData eventData) { }
    }

    /// <summary>
    /// These components are empty: nothing is scaled or raycast, unlike Unity's.
    /// </summary>
    public class CanvasScaler : UIBehaviour { }
    public class GraphicRaycaster : UIBehaviour { }
}

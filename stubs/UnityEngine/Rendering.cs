// Stand-in for Unity's rendering components as plain data: Camera, Renderer, SpriteRenderer, Sprite, LineRenderer, Canvas, AudioSource, SortingGroup.
using System.Linq;

namespace UnityEngine
{
    /// <summary>An orthographic camera; main is the first active, enabled camera in the scene.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public bool orthographic = true;
        public int pixelWidth = 720;
        public int pixelHeight = 1280;
        public float nearClipPlane = 0.3f;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);

        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled);

        public float aspect => (float)pixelWidth / pixelHeight;

        /// <summary>Screen pixels (origin bottom left) to world units; z is the distance in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float unit = 2f * orthographicSize / pixelHeight;
            var p = transform.position;
            return new Vector3(p.x + (position.x - pixelWidth / 2f) * unit, p.y + (position.y - pixelHeight / 2f) * unit, p.z + position.z);
        }
    }

    /// <summary>Anything drawn; turning it on or off in the scene sends OnBecameVisible/OnBecameInvisible to its object.</summary>
    public class Renderer : Component
    {
        internal bool visible;
        private bool enabledField = true;

        public int sortingOrder;

        public bool enabled
        {
            get { return enabledField; }
            set
            {
                enabledField = value;
                Host.UpdateState(this);
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    /// <summary>A sprite asset; here only a name (SpriteManager makes blank ones).</summary>
    public class Sprite : Object
    {
        public Sprite()
        {
        }
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] positions = new Vector3[0];

        public void SetPositions(Vector3[] newPositions)
        {
            positions = (Vector3[])newPositions.Clone();
        }
    }

    public enum RenderMode
    {
        ScreenSpaceCamera = 1
    }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public Camera worldCamera;
    }

    /// <summary>No sound is made.</summary>
    public class AudioSource : Behaviour
    {
        public void Play()
        {
        }
    }
}

namespace UnityEngine.Rendering
{
    public class SortingGroup : Behaviour
    {
        public int sortingOrder;
    }
}

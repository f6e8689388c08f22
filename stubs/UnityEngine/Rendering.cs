// Part of the plain stand-in for the Unity engine: camera maths for a fixed screen, and plain holders for rendering, sound, animation, particles and physics (nothing is drawn or played).
using System;

namespace UnityEngine
{
    // Orthographic, looking along +z; main is the first active, enabled camera in the scene.
    public class Camera : Behaviour
    {

        public static Camera main
        {
            get
            {
                foreach (Camera camera in Engine.Cameras)
                {
                    if (!camera._destroyed && camera.enabled && camera._gameObject.activeInHierarchy)
                        return camera;
                }
                return null;
            }
        }

        [field: SerializeField]
        public float orthographicSize { get; set; } = 5f;
        [field: SerializeField]
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        public float aspect
        {
            get { return Screen.width * rect.width / (Screen.height * rect.height); }
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (position.x - 0.5f) * 2f * orthographicSize * aspect, c.y + (position.y - 0.5f) * 2f * orthographicSize, c.z + position.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float vx = (position.x - rect.x * Screen.width) / (rect.width * Screen.width);
            float vy = (position.y - rect.y * Screen.height) / (rect.height * Screen.height);
            return ViewportToWorldPoint(new Vector3(vx, vy, position.z));
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            float vx = (position.x - c.x) / (2f * orthographicSize * aspect) + 0.5f;
            float vy = (position.y - c.y) / (2f * orthographicSize) + 0.5f;
            return new Vector3((rect.x + vx * rect.width) * Screen.width, (rect.y + vy * rect.height) * Screen.height, position.z - c.z);
        }
    }

    public class Canvas : Behaviour
    {
        [field: SerializeField]
        public Camera worldCamera { get; set; }
        // Nothing sets these: the scene's canvases stay on the default layer and order.
        public int sortingLayerID { get; }
        public int sortingOrder { get; }
    }

    public class Renderer : Component
    {
        private Material _material;

        [field: SerializeField]
        public bool enabled { get; set; } = true;
        [field: SerializeField]
        public int sortingOrder { get; set; }
        [field: SerializeField]
        public string sortingLayerName { get; set; } = "Default";
        [field: SerializeField]
        public int sortingLayerID { get; set; }

        // As in Unity, the first read gives this renderer its own material; no asset sets one, so it is the default.
        public Material material
        {
            get
            {
                if (_material is null)
                    _material = new Material { name = "Default-Material" };
                return _material;
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        [field: SerializeField]
        public Sprite sprite { get; set; }
        [field: SerializeField]
        public Color color { get; set; } = Color.white;
    }

    public class ParticleSystemRenderer : Renderer
    {
    }

    public class ParticleSystem : Component
    {
        private Particle[] _particles = new Particle[0];

        public struct Particle
        {
            public Color32 startColor { get; set; }
            public Vector3 position { get; }
        }

        public int maxParticles { get; } = 1000;

        public int GetParticles(Particle[] particles)
        {
            int count = Math.Min(_particles.Length, particles.Length);
            Array.Copy(_particles, particles, count);
            return count;
        }

        public void SetParticles(Particle[] particles, int size)
        {
            _particles = new Particle[size];
            Array.Copy(particles, _particles, size);
        }

        public bool isPlaying { get; private set; }

        public void Play()
        {
            // Play only sets the flag and emits no particles, so GetParticles returns only what
            // SetParticles last stored (none after Clear); Unity's Play starts emission.
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public void Clear()
        {
            _particles = new Particle[0];
        }
    }

    public class Material : Object
    {
        [field: SerializeField]
        public Texture mainTexture { get; set; }
        [field: SerializeField]
        public Vector2 mainTextureOffset { get; set; }
    }

    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
        private static Texture2D _white;

        public static Texture2D whiteTexture
        {
            get
            {
                if (_white is null)
                    _white = new Texture2D { name = "UnityWhite" };
                return _white;
            }
        }
    }

    public class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // The texture, rect and pivot are ignored: every call gives a new empty Sprite that
            // holds none of them, whereas Unity's Sprite.Create cuts the sprite from that region
            // of the texture around that pivot.
            return new Sprite();
        }
    }

    public class AudioClip : Object
    {
    }

    // isPlaying is true from Play on: clips have no length here.
    public class AudioSource : Behaviour
    {
        [field: SerializeField]
        public AudioClip clip { get; set; }
        [field: SerializeField]
        public float volume { get; set; } = 1f;
        [field: SerializeField]
        public float pitch { get; set; } = 1f;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void PlayOneShot(AudioClip clip)
        {
        }
    }

    // There is no state machine, and nothing reads a state or a parameter back (Character.IsIdle, the Moving getter
    // and StateMachineBehaviour.OnStateExit are never called), so none is kept.
    public class Animator : Behaviour
    {
        public bool isInitialized
        {
            get { return isActiveAndEnabled; }
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo();
        }

        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo();
        }

        public void Play(string stateName)
        {
        }

        public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer, float normalizedTimeOffset)
        {
        }

        public bool GetBool(string name)
        {
            return false;
        }

        public void SetBool(string name, bool value)
        {
        }

        public void SetTrigger(string name)
        {
        }

        public void SetTime(double time)
        {
        }

        public void Stop()
        {
        }
    }

    public struct AnimatorStateInfo
    {
        public bool IsName(string name)
        {
            return false;
        }

        public float length
        {
            get { return 0f; }
        }

        public int fullPathHash
        {
            get { return 0; }
        }
    }

    public class BoxCollider2D : Behaviour
    {
    }

    public class Rigidbody2D : Component
    {
        public Vector2 position
        {
            get { return transform.position; }
        }

        public void MovePosition(Vector2 position)
        {
            // The transform moves at once here; Unity's Rigidbody2D.MovePosition moves the body
            // during the next physics step instead.
            transform.position = position;
        }
    }

    public struct RaycastHit2D
    {
        public Transform transform
        {
            get { return null; }
        }
    }

    // Nothing collides here: every line cast misses.
    public static class Physics2D
    {
        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask)
        {
            return new RaycastHit2D();
        }
    }

    public struct LayerMask
    {
        [SerializeField]
        private int _mask;

        public static implicit operator int(LayerMask mask)
        {
            return mask._mask;
        }

        // Unity's built-in layers; -1 for any other name.
        public static int NameToLayer(string layerName)
        {
            switch (layerName)
            {
                case "Default":
                    return 0;
                case "TransparentFX":
                    return 1;
                case "Ignore Raycast":
                    return 2;
                case "Water":
                    return 4;
                case "UI":
                    return 5;
                default:
                    return -1;
            }
        }
    }
}

// Stand-in for Unity's physics, camera, rendering, animation, audio, UI and scene loading, not Unity
// itself: plain, as far as this project calls them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
    }

    // Axis-aligned, centred on its object
    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Collider collider;
    }

    public static class Physics
    {
        // The nearest hit on an active box collider within maxDistance and the layer mask
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask = -5)
        {
            hitInfo = default;
            Vector3 dir = direction.normalized;
            // Only box colliders are tested here, as axis-aligned boxes that ignore rotation and
            // scale, whereas Unity's Physics.Raycast tests every collider type in its true pose.
            foreach (BoxCollider box in Object.FindObjectsOfType<BoxCollider>())
            {
                if ((layerMask & (1 << box.gameObject.layer)) == 0)
                {
                    continue;
                }
                // Where the ray enters and leaves the box's slab on each axis
                float near = 0f;
                float far = maxDistance;
                for (int axis = 0; axis < 3; axis++)
                {
                    float min = box.transform.position[axis] - box.size[axis] / 2f;
                    float max = min + box.size[axis];
                    if (dir[axis] == 0f)
                    {
                        far = origin[axis] < min || origin[axis] > max ? -1f : far;
                        continue;
                    }
                    float t1 = (min - origin[axis]) / dir[axis];
                    float t2 = (max - origin[axis]) / dir[axis];
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (near <= far)
                {
                    maxDistance = near;
                    hitInfo = new RaycastHit { point = origin + dir * near, collider = box };
                }
            }
            return hitInfo.collider != null;
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float aspect = 16f / 9f;

        // A perspective projection: x and y 0 to 1 across the view, z the depth in world units
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfHeight = local.z * MathF.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
            return new Vector3(0.5f + local.x / (halfHeight * aspect) / 2f, 0.5f + local.y / halfHeight / 2f, local.z);
        }
    }

    public class Material : Object
    {
        public Color color = Color.white;
    }

    public class Renderer : Component
    {
        public Material material = new Material();
    }

    public class Animator : Behaviour
    {
        // The state last played
        public string playing;

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            playing = stateName;
        }
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1f;
    }

    public class Sprite : Object
    {
    }

    public class RenderTexture : Object
    {
        public RenderTexture(int width, int height, int depth)
        {
        }
    }

    public class AudioClip : Object
    {
    }

    // Plays nothing aloud: it keeps its clip, volume and whether it plays
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        /// <summary>
        /// Stays true until Stop in this stub; in Unity it turns false once a non-looping clip
        /// ends.
        /// </summary>
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;

        /// <summary>
        /// Empty here, so a one-shot clip leaves no trace, whereas Unity plays the clip.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private Dictionary<string, float> parameters = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            parameters[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => parameters.TryGetValue(name, out value);
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer;
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public float fillAmount = 1f;
        public Sprite sprite;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public enum LoadSceneMode
    {
        Single
    }

    public static class SceneManager
    {
        private static Scene activeScene;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => activeScene;

        // Destroys the scene's objects, keeps the DontDestroyOnLoad ones, and lets the host build the scene
        public static void LoadScene(string sceneName)
        {
            foreach (GameObject gameObject in GameObject.all.ToArray())
            {
                if (gameObject.transform.parent == null && !gameObject.persistent)
                {
                    Object.Destroy(gameObject);
                }
            }
            activeScene = new Scene { name = sceneName };
            // The event fires inside this call here, whereas Unity finishes loading the scene in
            // the following frame.
            sceneLoaded?.Invoke(activeScene, LoadSceneMode.Single);
        }
    }
}

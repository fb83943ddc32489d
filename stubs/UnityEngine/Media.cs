// Stand-in for the Unity engine's audio and rendering assets. Not the engine: nothing is heard or
// drawn; an AudioSource writes each sound it would play as one line on standard output.
namespace UnityEngine
{
    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioSource()
        {
            pitch = 1f;
        }

        public float pitch { get; set; }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            Debug.Log(string.Format("{0} plays {1} at volume {2:0.##}, pitch {3:0.##}", name, clip == null ? "no clip" : clip.name, volumeScale, pitch));
        }
    }

    public class Texture : Object
    {
    }

    public class Material : Object
    {
        public Texture mainTexture { get; set; }
    }

    public class SkinnedMeshRenderer : Component
    {
        public Material[] materials { get; set; }
    }
}

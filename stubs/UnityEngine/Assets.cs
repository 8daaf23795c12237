// Stand-in for Unity's render and audio assets (Texture, Texture2D, Material, Renderer, AudioClip, AudioSource): values only.
namespace UnityEngine
{
    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
        }
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Texture mainTexture;
        public Vector2 mainTextureOffset;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material;
        public Material[] materials;

        public Renderer()
        {
            material = new Material();
            materials = new Material[] { material };
        }

        // Each renderer owns its material, as Unity's `material` gives an instance per renderer.
        internal override void AfterClone(Component src)
        {
            Material shared = material;
            material = shared == null ? null : (Material)Object.Instantiate(shared);
            materials = (Material[])materials.Clone();
            for (int i = 0; i < materials.Length; i++)
            {
                materials[i] = materials[i] == shared ? material : materials[i];
            }
        }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public void Play()
        {
        }
    }
}

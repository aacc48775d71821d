// Stand-in for Unity's camera, renderers, animator and sound: nothing is drawn or heard, they keep what is set on them.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object
    {
    }

    // the screen is 1920x1080 pixels
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        public static Camera main
        {
            get
            {
                GameObject camera = GameObject.FindGameObjectWithTag("MainCamera");
                return camera ? camera.GetComponent<Camera>() : null;
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            // The screen z is scaled like x and y and then added to the camera's z, unlike Unity's
            // orthographic camera, which keeps it as an unscaled distance.
            return transform.position + (position - new Vector3(960, 540, 0)) * (orthographicSize / 540);
        }
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        public bool flipX;
        public Vector2 size = new Vector2(1, 1);
    }

    public class Animator : Behaviour
    {
        public string lastTrigger;
        public Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetTrigger(string name)
        {
            lastTrigger = name;
        }

        public void SetBool(string name, bool value)
        {
            bools[name] = value;
        }
    }

    public class AudioSource : Behaviour
    {
        public int playCount;

        public void Play()
        {
            playCount++;
        }
    }

    public class LineRenderer : Component
    {
        public Vector3[] positions = new Vector3[2];

        public void SetPosition(int index, Vector3 position)
        {
            positions[index] = position;
        }
    }
}

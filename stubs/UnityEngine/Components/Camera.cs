// Part of the engine stand-in: stands in for UnityEngine.Camera, an orthographic view of the world on a
// screen of Screen.width x Screen.height pixels (the camera's rotation is not taken into account).
namespace UnityEngine {
    public sealed class Camera : Behaviour {
        public bool orthographic = true;
        /// <summary>Half the height of the view in world units.</summary>
        public float orthographicSize = 5f;

        /// <summary>The first enabled camera on an active object named "Main Camera" (the stand-in has no tags).</summary>
        public static Camera main {
            get {
                foreach (GameObject root in EngineLoop.roots) {
                    foreach (Camera cam in root.GetComponentsInChildren<Camera>()) {
                        GameObject go = cam.gameObject;
                        if (cam.enabled && go.name == "Main Camera") {
                            return cam;
                        }
                    }
                }
                return null;
            }
        }

        public int pixelWidth {
            get { return Screen.width; }
        }

        public int pixelHeight {
            get { return Screen.height; }
        }

        /// <summary>Screen pixels from the bottom-left corner; z is the distance in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position) {
            Vector3 c = this.transform.position;
            float unit = this.pixelHeight / (2f * this.orthographicSize);
            return new Vector3(this.pixelWidth / 2f + (position.x - c.x) * unit,
                this.pixelHeight / 2f + (position.y - c.y) * unit, position.z - c.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position) {
            Vector3 c = this.transform.position;
            float unit = this.pixelHeight / (2f * this.orthographicSize);
            return new Vector3(c.x + (position.x - this.pixelWidth / 2f) / unit,
                c.y + (position.y - this.pixelHeight / 2f) / unit, c.z + position.z);
        }
    }
}

// Stand-in for FairyGUI's display side and helpers: DisplayObject, GoWrapper, Image, NTexture, UIPanel, SwipeGesture.
using UnityEngine;

namespace FairyGUI
{
    public class DisplayObject
    {
    }

    // Shows a GameObject inside the UI; here it only holds it.
    public class GoWrapper : DisplayObject
    {
        public GoWrapper()
        {
        }

        public GoWrapper(GameObject go)
        {
            wrapTarget = go;
        }

        public GameObject wrapTarget { get; set; }
    }

    // Nothing is drawn: a texture keeps nothing, an image only the fields the code sets.
    public class NTexture
    {
        public NTexture(Texture texture)
        {
        }
    }

    public class Image : DisplayObject
    {
        public Vector2 pivot;
        public NTexture texture;
        public Material material;

        public void SetScale(float sx, float sy)
        {
        }
    }

    // A scene component showing a component as `ui`; the host builds and assigns it.
    public class UIPanel : MonoBehaviour
    {
        public GComponent ui;
    }

    // Follows a finger on the host: delta is the change since the last move, from Input.mousePosition
    // (y turned downwards like the UI's). onMove fires on each host.onTouchMove, onEnd on host.onTouchEnd.
    public class SwipeGesture : EventDispatcher
    {
        private Vector3 _last;
        private bool _down;

        public Vector2 delta;

        public SwipeGesture(GObject host)
        {
            host.onTouchBegin.Add(TouchBegin);
            host.onTouchMove.Add(TouchMove);
            host.onTouchEnd.Add(TouchEnd);
        }

        public EventListener onMove => GetListener("onMove");
        public EventListener onEnd => GetListener("onEnd");

        private void TouchBegin()
        {
            _last = Input.mousePosition;
            _down = true;
            delta = Vector2.zero;
        }

        private void TouchMove()
        {
            Vector3 now = Input.mousePosition;
            if (!_down)
            {
                TouchBegin();
            }
            delta = new Vector2(now.x - _last.x, _last.y - now.y);
            _last = now;
            onMove.Call();
        }

        private void TouchEnd()
        {
            if (!_down)
            {
                return;
            }
            _down = false;
            onEnd.Call();
        }
    }
}

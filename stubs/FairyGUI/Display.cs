// Stand-in for FairyGUI's display side and helpers: DisplayObject, GoWrapper, Image, NTexture, UIPanel, SwipeGesture.
using UnityEngine;

namespace FairyGUI
{
    public class DisplayObject : EventDispatcher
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

    public class NTexture
    {
        public NTexture(Texture texture)
        {
            nativeTexture = texture;
        }

        public Texture nativeTexture { get; }
    }

    public class Image : DisplayObject
    {
        public Vector2 pivot;
        public NTexture texture;
        public Material material;
        public float scaleX = 1, scaleY = 1;

        public void SetScale(float sx, float sy)
        {
            scaleX = sx;
            scaleY = sy;
        }
    }

    // A scene component showing one package component as `ui`. Set packageName and componentName (the
    // package added first) and `ui` is made on first use or by CreateUI(); or assign `ui` directly.
    public class UIPanel : MonoBehaviour
    {
        public string packageName;
        public string componentName;
        private GComponent _ui;

        public GComponent ui
        {
            get
            {
                if (_ui == null && !string.IsNullOrEmpty(packageName) && !string.IsNullOrEmpty(componentName))
                {
                    CreateUI();
                }
                return _ui;
            }
            set => _ui = value;
        }

        public void CreateUI()
        {
            _ui = UIPackage.CreateObject(packageName, componentName).asCom;
        }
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
            this.host = host;
            host.onTouchBegin.Add(TouchBegin);
            host.onTouchMove.Add(TouchMove);
            host.onTouchEnd.Add(TouchEnd);
        }

        public GObject host { get; }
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

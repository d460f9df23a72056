// Stand-in for FairyGUI's GObject and its leaf widgets: GTextField, GGraph, GImage, GGroup, GLoader.
using UnityEngine;

namespace FairyGUI
{
    public class GObject : EventDispatcher
    {
        public string name = "";
        public object data;
        public bool touchable = true;
        public bool grayed;
        public float alpha = 1;
        public float rotation;

        private string _text;
        private bool _visible = true;
        private float _x, _y, _z;
        private float _width, _height;
        private float _scaleX = 1, _scaleY = 1;
        private int _sortingOrder;
        private DisplayObject _displayObject;

        // Package url this object was made from (list pools key on it).
        internal string resourceURL;
        // The group whose visibility this object follows (package key "group").
        internal GGroup group;
        // The loader showing this component; clicks and coordinates go on through it.
        internal GLoader loaderOwner;

        public GComponent parent { get; internal set; }

        public virtual string text
        {
            get => _text;
            set => _text = value;
        }

        public bool visible
        {
            get => _visible;
            set => _visible = value;
        }

        public float x
        {
            get => _x;
            set => _x = value;
        }

        public float y
        {
            get => _y;
            set => _y = value;
        }

        public Vector3 position
        {
            get => new Vector3(_x, _y, _z);
            set
            {
                _x = value.x;
                _y = value.y;
                _z = value.z;
            }
        }

        public float width
        {
            get => _width;
            set => _width = value;
        }

        public float height
        {
            get => _height;
            set => _height = value;
        }

        public float scaleX
        {
            get => _scaleX;
            set => _scaleX = value;
        }

        public float scaleY
        {
            get => _scaleY;
            set => _scaleY = value;
        }

        // Non-zero orders are drawn after the zero ones, in ascending order.
        public int sortingOrder
        {
            get => _sortingOrder;
            set
            {
                if (_sortingOrder == value)
                {
                    return;
                }
                _sortingOrder = value;
                parent?.ChildSortingOrderChanged(this);
            }
        }

        public DisplayObject displayObject
        {
            get => _displayObject ??= new DisplayObject();
            internal set => _displayObject = value;
        }

        public GComponent asCom => this as GComponent;
        public GButton asButton => this as GButton;
        public GList asList => this as GList;
        public GLoader asLoader => this as GLoader;
        public GGraph asGraph => this as GGraph;
        public GTextField asTextField => this as GTextField;
        public GProgressBar asProgress => this as GProgressBar;
        public GImage asImage => this as GImage;
        public GGroup asGroup => this as GGroup;

        public EventListener onClick => GetListener("onClick");
        public EventListener onTouchBegin => GetListener("onTouchBegin");
        public EventListener onTouchMove => GetListener("onTouchMove");
        public EventListener onTouchEnd => GetListener("onTouchEnd");

        // Shown on screen: itself, its group and every parent visible.
        internal bool shownInTree
        {
            get
            {
                for (GObject o = this; o != null; o = o.parent ?? (GObject)o.loaderOwner)
                {
                    if (!o.visible || (o.group != null && !o.group.visible))
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public void SetXY(float xv, float yv)
        {
            x = xv;
            y = yv;
        }

        public void SetSize(float w, float h)
        {
            width = w;
            height = h;
        }

        public void SetScale(float sx, float sy)
        {
            scaleX = sx;
            scaleY = sy;
        }

        // Centre in the parent (or the root when it has none).
        public void Center()
        {
            GObject area = parent ?? (GObject)GRoot.inst;
            SetXY((int)((area.width - width) / 2), (int)((area.height - height) / 2));
        }

        public void RemoveFromParent()
        {
            parent?.RemoveChild(this);
        }

        // A local point in root coordinates: each level's scale and offset, up to the given root.
        public Vector2 LocalToRoot(Vector2 pt, GRoot r)
        {
            float px = pt.x;
            float py = pt.y;
            for (GObject o = this; o != null && o != r; o = o.parent ?? (GObject)o.loaderOwner)
            {
                px = px * o.scaleX + o.x;
                py = py * o.scaleY + o.y;
            }
            return new Vector2(px, py);
        }

        public GTweener TweenMove(Vector2 endValue, float duration)
        {
            float sx = x, sy = y;
            return new GTweener(duration, p => SetXY(sx + (endValue.x - sx) * p, sy + (endValue.y - sy) * p));
        }

        public GTweener TweenMoveX(float endValue, float duration)
        {
            float sx = x;
            return new GTweener(duration, p => x = sx + (endValue - sx) * p);
        }

        public GTweener TweenScale(Vector2 endValue, float duration)
        {
            float sx = scaleX, sy = scaleY;
            return new GTweener(duration, p => SetScale(sx + (endValue.x - sx) * p, sy + (endValue.y - sy) * p));
        }

        internal virtual void AddedToParent()
        {
        }

        internal virtual void RemovedFromParent()
        {
        }
    }

    public class GTextField : GObject
    {
    }

    public class GImage : GObject
    {
    }

    public class GGroup : GObject
    {
    }

    public class GGraph : GObject
    {
        // The wrapped object (a GoWrapper or an Image) becomes this graph's display object.
        public void SetNativeObject(DisplayObject obj)
        {
            displayObject = obj;
        }
    }

    public class GLoader : GObject
    {
        private string _url;

        // Set when the url names a package component; null for icons.
        public GComponent component { get; private set; }

        public string url
        {
            get => _url;
            set
            {
                if (_url == value)
                {
                    return;
                }
                _url = value;
                if (component != null)
                {
                    component.loaderOwner = null;
                }
                component = UIPackage.HasComponent(value) ? UIPackage.CreateObjectFromURL(value) as GComponent : null;
                if (component != null)
                {
                    component.loaderOwner = this;
                }
            }
        }
    }
}

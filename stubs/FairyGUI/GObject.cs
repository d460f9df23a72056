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

        private float _z;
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

        // The next one up: the parent, or the loader showing this component.
        internal GObject owner => (GObject)parent ?? loaderOwner;

        public virtual string text { get; set; }
        public bool visible { get; set; } = true;
        public float x { get; set; }
        public float y { get; set; }
        public float width { get; set; }
        public float height { get; set; }

        public Vector3 position
        {
            get => new Vector3(x, y, _z);
            set
            {
                x = value.x;
                y = value.y;
                _z = value.z;
            }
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

        // Visible itself and in its group.
        internal bool shownHere => visible && (group == null || group.visible);

        // Shown on screen: itself and every owner up the tree.
        internal bool shownInTree
        {
            get
            {
                for (GObject o = this; o != null; o = o.owner)
                {
                    if (!o.shownHere)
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
            _scaleX = sx;
            _scaleY = sy;
        }

        // Centre in the parent (or the root when it has none).
        public void Center()
        {
            GObject area = parent ?? (GObject)GRoot.inst;
            SetXY((int)((area.width - width) / 2), (int)((area.height - height) / 2));
        }

        // A local point in root coordinates: each level's scale and offset, up to the given root.
        public Vector2 LocalToRoot(Vector2 pt, GRoot r)
        {
            float px = pt.x;
            float py = pt.y;
            for (GObject o = this; o != null && o != r; o = o.owner)
            {
                px = px * o._scaleX + o.x;
                py = py * o._scaleY + o.y;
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
            float sx = _scaleX, sy = _scaleY;
            return new GTweener(duration, p => SetScale(sx + (endValue.x - sx) * p, sy + (endValue.y - sy) * p));
        }

        internal virtual void AddedToParent()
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

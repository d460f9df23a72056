// Stand-in for FairyGUI's containers: GComponent, GButton, GList, GProgressBar, Controller, ScrollPane.
using System;
using System.Collections.Generic;

namespace FairyGUI
{
    public class GComponent : GObject
    {
        private readonly List<GObject> _children = new List<GObject>();
        internal readonly List<Controller> _controllers = new List<Controller>();
        internal readonly List<Transition> _transitions = new List<Transition>();

        public ScrollPane scrollPane { get; internal set; }
        public DisplayObject mask { get; set; }
        public int numChildren => _children.Count;

        public GObject AddChild(GObject child)
        {
            return AddChildAt(child, _children.Count);
        }

        // Adding a child it already has only moves it.
        public GObject AddChildAt(GObject child, int index)
        {
            if (child.parent == this)
            {
                SetChildIndex(child, index);
                return child;
            }
            child.parent?.RemoveChild(child);
            // An index outside 0..numChildren is clamped here by InsertPosition, unlike FairyGUI,
            // which throws for an invalid child index.
            _children.Insert(InsertPosition(child, index), child);
            child.parent = this;
            ChildrenChanged();
            child.AddedToParent();
            return child;
        }

        public GObject RemoveChild(GObject child)
        {
            if (child.parent != this)
            {
                return child;
            }
            _children.Remove(child);
            child.parent = null;
            ChildrenChanged();
            return child;
        }

        public void RemoveChildren()
        {
            RemoveChildren(0, -1, false);
        }

        public void RemoveChildren(int beginIndex, int endIndex, bool dispose)
        {
            if (endIndex < 0 || endIndex >= _children.Count)
            {
                endIndex = _children.Count - 1;
            }
            // The dispose flag is ignored in this stub: removed children are only detached and
            // stay usable, unlike FairyGUI, which disposes them when dispose is true.
            for (int i = endIndex; i >= beginIndex; i--)
            {
                RemoveChild(_children[i]);
            }
        }

        // The first child of that name, or null.
        public GObject GetChild(string childName)
        {
            return _children.Find(c => c.name == childName);
        }

        public GObject GetChildAt(int index)
        {
            if (index < 0 || index >= _children.Count)
            {
                throw new ArgumentOutOfRangeException(nameof(index), "Invalid child index " + index + " (" + _children.Count + " children)");
            }
            return _children[index];
        }

        public GObject[] GetChildren()
        {
            return _children.ToArray();
        }

        public int GetChildIndex(GObject child)
        {
            return _children.IndexOf(child);
        }

        public void SetChildIndex(GObject child, int index)
        {
            if (!_children.Remove(child))
            {
                throw new ArgumentException("Not a child of this container");
            }
            _children.Insert(InsertPosition(child, index), child);
            ChildrenChanged();
        }

        public Transition GetTransition(string transitionName)
        {
            return _transitions.Find(t => t.name == transitionName);
        }

        public Controller GetController(string controllerName)
        {
            return _controllers.Find(c => c.name == controllerName);
        }

        public void EnsureBoundsCorrect()
        {
            ChildrenChanged();
        }

        internal void ChildSortingOrderChanged(GObject child)
        {
            SetChildIndex(child, _children.Count);
        }

        internal virtual void ChildrenChanged()
        {
        }

        // Zero sorting orders keep their index before the sorted ones; others go in ascending order at the end.
        private int InsertPosition(GObject child, int index)
        {
            int sortedStart = _children.FindIndex(c => c.sortingOrder != 0);
            if (sortedStart < 0)
            {
                sortedStart = _children.Count;
            }
            if (child.sortingOrder == 0)
            {
                return Math.Clamp(index, 0, sortedStart);
            }
            int i = sortedStart;
            while (i < _children.Count && _children[i].sortingOrder <= child.sortingOrder)
            {
                i++;
            }
            return i;
        }
    }

    public class GButton : GComponent
    {
        public bool selected;
        // A check button flips `selected` when tapped (package key "mode": "check").
        internal bool checkMode;

        // Kept in the `title` child (a package button always has one).
        public string title
        {
            // A button with no title child throws a NullReferenceException here on get or set,
            // unlike FairyGUI, which returns null and ignores the set.
            get => GetChild("title").text;
            set => GetChild("title").text = value;
        }

        public override string text
        {
            get => title;
            set => title = value;
        }
    }

    public class GList : GComponent
    {
        private readonly Dictionary<string, Stack<GObject>> _pool = new Dictionary<string, Stack<GObject>>();

        internal string defaultItem;
        public ListItemRenderer itemRenderer;
        // Items are laid out in one column, or one row (package key "layout": "row").
        internal bool horizontal;

        public EventListener onClickItem => GetListener("onClickItem");

        // Makes exactly that many items (reusing pooled ones) and renders each.
        public int numItems
        {
            get => numChildren;
            set
            {
                while (numChildren < value)
                {
                    AddItemFromPool();
                }
                while (numChildren > value)
                {
                    RemoveChildToPool(GetChildAt(numChildren - 1));
                }
                if (itemRenderer != null)
                {
                    for (int i = 0; i < value; i++)
                    {
                        itemRenderer(i, GetChildAt(i));
                    }
                }
            }
        }

        public GObject AddItemFromPool()
        {
            return AddItemFromPool(null);
        }

        public GObject AddItemFromPool(string url)
        {
            url ??= defaultItem;
            if (string.IsNullOrEmpty(url))
            {
                throw new InvalidOperationException("List " + name + " has no defaultItem");
            }
            GObject item = _pool.TryGetValue(url, out Stack<GObject> stack) && stack.Count > 0
                ? stack.Pop()
                : UIPackage.CreateObjectFromURL(url);
            return AddChild(item);
        }

        public void RemoveChildToPool(GObject child)
        {
            RemoveChild(child);
            string url = child.resourceURL ?? defaultItem ?? "";
            if (!_pool.TryGetValue(url, out Stack<GObject> stack))
            {
                stack = new Stack<GObject>();
                _pool[url] = stack;
            }
            stack.Push(child);
        }

        public void RemoveChildrenToPool()
        {
            while (numChildren > 0)
            {
                RemoveChildToPool(GetChildAt(numChildren - 1));
            }
        }

        public void ScrollToView(int index, bool ani, bool setFirst)
        {
            scrollPane.ScrollToView(GetChildAt(index), ani, setFirst);
        }

        // Sets only the layout axis, so a sideways tween of an item is kept.
        internal override void ChildrenChanged()
        {
            float pos = 0;
            foreach (GObject item in GetChildren())
            {
                if (horizontal)
                {
                    item.x = pos;
                    pos += item.width;
                }
                else
                {
                    item.y = pos;
                    pos += item.height;
                }
            }
        }
    }

    public class GProgressBar : GComponent
    {
        private double _value;
        private double _max = 100;

        public double value
        {
            get => _value;
            set
            {
                _value = value;
                UpdateTitle();
            }
        }

        public double max
        {
            get => _max;
            set
            {
                _max = value;
                UpdateTitle();
            }
        }

        // The stand-in's share of max, 0..1, kept in value.
        public double pro
        {
            get => _max == 0 ? 0 : _value / _max;
            set => this.value = value * _max;
        }

        public GTweener TweenValue(double endValue, float duration)
        {
            double start = _value;
            return new GTweener(duration, p => value = start + (endValue - start) * p);
        }

        // The title shows the percentage, FairyGUI's default.
        private void UpdateTitle()
        {
            GObject title = GetChild("title");
            if (title != null)
            {
                title.text = (_max == 0 ? 0 : (int)Math.Floor(_value / _max * 100)) + "%";
            }
        }
    }

    // Pages are not modelled: a controller only has its name.
    public class Controller
    {
        public string name;

        public void SetSelectedIndex(int value)
        {
        }
    }

    public class ScrollPane : EventDispatcher
    {
        private const float ScrollTime = 0.3f;
        private readonly GComponent _owner;
        private float _posX, _posY;
        private GTweener _tween;

        public float scrollStep;
        public bool bouncebackEffect = true;

        public ScrollPane(GComponent owner)
        {
            _owner = owner;
        }

        public EventListener onScrollEnd => GetListener("onScrollEnd");

        public float posX => _posX;
        internal float percY => OverlapY() == 0 ? 0 : _posY / OverlapY();

        public void SetPosX(float value, bool ani)
        {
            // Only negative values are clamped here; FairyGUI also limits the position to how far
            // the content reaches beyond the view.
            ScrollTo(Math.Max(0, value), _posY, ani);
        }

        public void SetPercY(float value, bool ani)
        {
            ScrollTo(_posX, Math.Clamp(value, 0, 1) * OverlapY(), ani);
        }

        public void ScrollToView(GObject obj)
        {
            ScrollToView(obj, false, false);
        }

        public void ScrollToView(GObject obj, bool ani, bool setFirst)
        {
            bool row = _owner is GList list && list.horizontal;
            // setFirst is ignored here, and so is whether the object is already visible: the
            // object's top (or left, in a row list) always becomes the scroll position, even past
            // the end of the content. FairyGUI scrolls only as far as needed and stays within the
            // content.
            ScrollTo(row ? obj.x : _posX, row ? _posY : obj.y, ani);
        }

        // How far the content reaches below the view.
        private float OverlapY()
        {
            float bottom = 0;
            foreach (GObject child in _owner.GetChildren())
            {
                bottom = Math.Max(bottom, child.y + child.height);
            }
            return Math.Max(0, bottom - _owner.height);
        }

        // onScrollEnd fires when the position settles: at once, or after the scroll animation.
        private void ScrollTo(float px, float py, bool ani)
        {
            _tween?.Kill();
            _tween = null;
            if (!ani)
            {
                _posX = px;
                _posY = py;
                onScrollEnd.Call();
                return;
            }
            float sx = _posX, sy = _posY;
            _tween = new GTweener(ScrollTime, p =>
            {
                _posX = sx + (px - sx) * p;
                _posY = sy + (py - sy) * p;
            }).OnComplete(() =>
            {
                _tween = null;
                onScrollEnd.Call();
            });
        }
    }
}

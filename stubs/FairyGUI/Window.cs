// Stand-in for FairyGUI's Window, GRoot (plus the host's DescribeScreen and Tap), Stage and UIConfig.
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace FairyGUI
{
    public class Window : GComponent
    {
        private GComponent _contentPane;
        private bool _inited;
        private bool _updating;

        public bool modal;

        public GComponent contentPane
        {
            get => _contentPane;
            // Set once, in OnInit.
            set
            {
                _contentPane = value;
                AddChild(value);
                SetSize(value.width, value.height);
            }
        }

        public void Show()
        {
            GRoot.inst.AddChild(this);
        }

        public bool isShowing => parent != null;

        public void Hide()
        {
            if (isShowing)
            {
                DoHideAnimation();
            }
        }

        public void HideImmediately()
        {
            GRoot.inst.RemoveChild(this);
        }

        protected virtual void OnInit()
        {
        }

        protected virtual void DoShowAnimation()
        {
        }

        protected virtual void DoHideAnimation()
        {
            HideImmediately();
        }

        // Called every frame while the window is shown.
        protected virtual void OnUpdate()
        {
        }

        // OnInit the first time only.
        internal override void AddedToParent()
        {
            if (!_inited)
            {
                _inited = true;
                OnInit();
            }
            if (!_updating)
            {
                _updating = true;
                Ticker.Add(() =>
                {
                    if (parent == null)
                    {
                        _updating = false;
                        return false;
                    }
                    OnUpdate();
                    return true;
                });
            }
            DoShowAnimation();
        }
    }

    public class GRoot : GComponent
    {
        private static readonly Regex AutoName = new Regex("^n[0-9]+$");

        private GRoot()
        {
            name = "GRoot";
            SetSize(750, 1624);
        }

        public static GRoot inst { get; } = new GRoot();

        // Stand-in's own, for the host: each shown window in draw order as "[Name]", then one line per
        // visible named descendant: "  path type" plus "text" (texts, buttons), "selected",
        // value/max (progress bars) or the url's last part (loaders). List items are named by index.
        public string DescribeScreen()
        {
            StringBuilder sb = new StringBuilder();
            foreach (GObject child in GetChildren())
            {
                if (child is Window win && win.visible)
                {
                    sb.Append('[').Append(win.name).Append("]\n");
                    Describe(win.contentPane ?? win, "", sb);
                }
            }
            return sb.ToString();
        }

        // Stand-in's own, for the host: a finger tap on the child at path (names joined by '/', a number
        // is a list item) of the named window. Fires onClick bubbling to the parents, and the list's
        // onClickItem for its item, unless a listener stops propagation. Null on success, else the error.
        public string Tap(string windowName, string path)
        {
            Window win = GetChildren().LastOrDefault(c => c is Window && c.name == windowName) as Window;
            if (win == null)
            {
                return "no window " + windowName;
            }
            GObject target = win.contentPane ?? win;
            string walked = windowName;
            foreach (string seg in (path ?? "").Split('/', System.StringSplitOptions.RemoveEmptyEntries))
            {
                target = ChildOf(target, seg);
                walked += "/" + seg;
                if (target == null)
                {
                    return "no " + walked;
                }
            }
            // A finger on a loader lands on its content.
            target = (target as GLoader)?.component ?? target;
            for (GObject o = target; o != null; o = o.owner)
            {
                if (!o.touchable)
                {
                    return walked + " is not touchable";
                }
            }
            if (!target.shownInTree)
            {
                return walked + " is hidden";
            }
            // The finger lands on the topmost object at the target's centre: a later-drawn, shown, touchable
            // sibling holding it, checked up to the content pane; a list lays out its own items.
            float cx = target.width / 2, cy = target.height / 2;
            for (GObject o = target; o != (win.contentPane ?? win) && !(o.parent is GList); o = o.owner)
            {
                cx += o.x;
                cy += o.y;
                GObject[] siblings = o.parent?.GetChildren() ?? new GObject[0];
                foreach (GObject s in siblings.Skip(System.Array.IndexOf(siblings, o) + 1))
                {
                    if (s.shownHere && s.touchable && !(s is GGroup) && cx > s.x && cx < s.x + s.width && cy > s.y && cy < s.y + s.height)
                    {
                        return walked + " is covered by " + s.name;
                    }
                }
            }
            EventContext context = new EventContext();
            for (GObject o = target; o != null; o = o.owner)
            {
                if (o is GButton button && button.checkMode)
                {
                    button.selected = !button.selected;
                }
                o.onClick.Fire(context);
                if (context._stopsPropagation)
                {
                    break;
                }
                if (o.parent is GList list)
                {
                    EventContext itemContext = new EventContext { data = o };
                    list.onClickItem.Fire(itemContext);
                    if (itemContext._stopsPropagation)
                    {
                        break;
                    }
                }
            }
            return null;
        }

        private static GObject ChildOf(GObject obj, string seg)
        {
            if (obj is GLoader loader)
            {
                obj = loader.component;
            }
            if (obj is GList list && int.TryParse(seg, out int index))
            {
                return index >= 0 && index < list.numChildren ? list.GetChildAt(index) : null;
            }
            return (obj as GComponent)?.GetChild(seg);
        }

        private static void Describe(GComponent com, string prefix, StringBuilder sb)
        {
            bool isItem = com is GList;
            GObject[] children = com.GetChildren();
            for (int i = 0; i < children.Length; i++)
            {
                GObject c = children[i];
                string seg = isItem ? i.ToString() : c.name;
                if (!c.shownHere || string.IsNullOrEmpty(seg))
                {
                    continue;
                }
                // Parts shown on their owner's line.
                if ((com is GButton && seg == "title") || (com is GProgressBar && (seg == "title" || seg == "bar")))
                {
                    continue;
                }
                if (c is GLoader l && string.IsNullOrEmpty(l.url))
                {
                    continue;
                }
                string path = prefix + seg;
                if (isItem || !AutoName.IsMatch(seg))
                {
                    sb.Append("  ").Append(path).Append(' ').Append(Line(c)).Append('\n');
                }
                if (c is GComponent inner)
                {
                    Describe(inner, path + "/", sb);
                }
                else if (c is GLoader loader && loader.component != null)
                {
                    Describe(loader.component, path + "/", sb);
                }
            }
        }

        private static string Line(GObject c)
        {
            switch (c)
            {
                case GButton b:
                    // A hidden title child is not on screen.
                    return "button" + (b.GetChild("title")?.visible == false ? "" : " " + Quote(b.title)) + (b.selected ? " selected" : "");
                case GProgressBar p:
                    return "progress " + Num(p.value) + "/" + Num(p.max);
                case GList gl:
                    return "list" + (gl.scrollPane?.percY > 0 ? " scrolled " + Num(gl.scrollPane.percY * 100) + "%" : "");
                case GLoader l:
                    return "loader " + l.url.Substring(l.url.LastIndexOf('/') + 1) + (l.component is GButton lb ? " " + Quote(lb.title) : "");
                case GTextField t:
                    return "text " + Quote(t.text);
                case GGraph _:
                    return "graph";
                case GImage _:
                    return "image";
                case GGroup _:
                    return "group";
                default:
                    return string.IsNullOrEmpty(c.text) ? "component" : "component " + Quote(c.text);
            }
        }

        private static string Quote(string s)
        {
            return "\"" + (s ?? "").Replace("\n", "\\n") + "\"";
        }

        private static string Num(double v)
        {
            return v.ToString("0.##", CultureInfo.InvariantCulture);
        }
    }

    public class Stage
    {
        public static Stage inst { get; } = new Stage();

        public int touchCount { get; private set; }

        // Stand-in's own setter for the host.
        public void SetTouchCount(int count)
        {
            touchCount = count;
        }
    }

    public static class UIConfig
    {
        public static string defaultFont = "";
    }
}

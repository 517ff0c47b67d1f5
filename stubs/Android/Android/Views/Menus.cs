// Part of the plain stand-in of the Android framework: menus (options, context and action-mode menus) read from menu XML.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Java.Lang;

namespace Android.Views
{
    public static class Menu
    {
        public const int None = 0;
        public const int First = 1;
    }

    public interface IMenu : Android.Runtime.IJavaObject
    {
        IMenuItem Add(int groupId, int itemId, int order, string title);

        IMenuItem Add(string title);

        IMenuItem FindItem(int id);

        IMenuItem GetItem(int index);

        int Size();

        bool HasVisibleItems { get; }

        void RemoveItem(int id);

        void Clear();
    }

    public interface IContextMenu : IMenu
    {
        IContextMenu SetHeaderTitle(string title);
    }

    public interface IContextMenuContextMenuInfo : Android.Runtime.IJavaObject
    {
    }

    public interface IMenuItem : Android.Runtime.IJavaObject
    {
        int ItemId { get; }

        int GroupId { get; }

        int Order { get; }

        ICharSequence TitleFormatted { get; }

        bool IsVisible { get; }

        bool IsEnabled { get; }

        bool IsCheckable { get; }

        bool IsChecked { get; }

        IContextMenuContextMenuInfo MenuInfo { get; }

        IMenuItem SetTitle(string title);

        IMenuItem SetVisible(bool visible);

        IMenuItem SetEnabled(bool enabled);

        IMenuItem SetCheckable(bool checkable);

        IMenuItem SetChecked(bool isChecked);
    }

    // The menu behind options, context and action-mode menus; items keep their order.
    internal sealed class SimpleMenu : Java.Lang.Object, IContextMenu
    {
        private readonly List<SimpleMenuItem> _items = new List<SimpleMenuItem>();

        public SimpleMenu(IContextMenuContextMenuInfo menuInfo = null)
        {
            MenuInfo = menuInfo;
        }

        public IContextMenuContextMenuInfo MenuInfo { get; }

        public string HeaderTitle { get; private set; }

        public IReadOnlyList<SimpleMenuItem> Items => _items.OrderBy(i => i.Order).ToList();

        public IEnumerable<SimpleMenuItem> VisibleItems => Items.Where(i => i.IsVisible);

        public IMenuItem Add(int groupId, int itemId, int order, string title)
        {
            var item = new SimpleMenuItem(this, groupId, itemId, order, title);
            var index = _items.FindLastIndex(i => i.Order <= order);
            _items.Insert(index + 1, item);
            return item;
        }

        public IMenuItem Add(string title) => Add(Menu.None, Menu.None, Menu.None, title);

        public IMenuItem FindItem(int id) => _items.FirstOrDefault(i => i.ItemId == id);

        public IMenuItem GetItem(int index) => Items[index];

        public int Size() => _items.Count;

        public bool HasVisibleItems => _items.Any(i => i.IsVisible);

        /// <summary>
        /// Every item with the id is removed in this stub; Android removes only the first one
        /// found.
        /// </summary>
        public void RemoveItem(int id) => _items.RemoveAll(i => i.ItemId == id);

        public void Clear() => _items.Clear();

        public IContextMenu SetHeaderTitle(string title)
        {
            HeaderTitle = title;
            return this;
        }
    }

    internal sealed class SimpleMenuItem : Java.Lang.Object, IMenuItem
    {
        private readonly SimpleMenu _menu;

        public SimpleMenuItem(SimpleMenu menu, int groupId, int itemId, int order, string title)
        {
            _menu = menu;
            GroupId = groupId;
            ItemId = itemId;
            Order = order;
            Title = title ?? "";
        }

        public int ItemId { get; }

        public int GroupId { get; }

        public int Order { get; }

        public string Title { get; private set; }

        public ICharSequence TitleFormatted => new Java.Lang.String(Title);

        public bool IsVisible { get; private set; } = true;

        public bool IsEnabled { get; private set; } = true;

        public bool IsCheckable { get; private set; }

        public bool IsChecked { get; private set; }

        public IContextMenuContextMenuInfo MenuInfo => _menu.MenuInfo;

        public IMenuItem SetTitle(string title)
        {
            Title = title ?? "";
            return this;
        }

        public IMenuItem SetVisible(bool visible)
        {
            IsVisible = visible;
            return this;
        }

        public IMenuItem SetEnabled(bool enabled)
        {
            IsEnabled = enabled;
            return this;
        }

        public IMenuItem SetCheckable(bool checkable)
        {
            IsCheckable = checkable;
            return this;
        }

        public IMenuItem SetChecked(bool isChecked)
        {
            IsChecked = isChecked;
            return this;
        }

        public override string ToString() => Title;
    }

    public class MenuInflater : Java.Lang.Object
    {
        private const string AndroidNs = "http://schemas.android.com/apk/res/android";

        public MenuInflater(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public virtual void Inflate(int menuRes, IMenu menu)
        {
            var path = ResourceTable.FindFile("menu", menuRes) ?? throw new Resources.NotFoundException("Menu resource ID #0x" + menuRes.ToString("x"));
            AddItems(ResourceTable.LoadXml(path), menu, Menu.None, true, true);
        }

        private static void AddItems(XElement parent, IMenu menu, int groupId, bool visible, bool enabled)
        {
            foreach (var element in parent.Elements())
            {
                var attrs = new XmlAttributeSet(element);
                switch (element.Name.LocalName)
                {
                    case "group":
                        AddItems(element, menu, attrs.GetId("id", Menu.None), visible && attrs.GetBoolean("visible", true), enabled && attrs.GetBoolean("enabled", true));
                        break;
                    case "item":
                        var item = menu.Add(groupId, attrs.GetId("id", Menu.None), attrs.GetInt("orderInCategory", Menu.None), attrs.GetString("title") ?? "");
                        // An item's visible and enabled attributes are ANDed with its group's in
                        // this stub, so an item never shows inside a hidden group; Android uses
                        // the group's values only as the item's default.
                        item.SetVisible(visible && attrs.GetBoolean("visible", true));
                        item.SetEnabled(enabled && attrs.GetBoolean("enabled", true));
                        item.SetCheckable(attrs.GetBoolean("checkable", false));
                        item.SetChecked(attrs.GetBoolean("checked", false));
                        // A nested menu's items go into this same menu in this stub, while Android
                        // puts them in a sub-menu of the item.
                        foreach (var sub in element.Elements().Where(e => e.Name.LocalName == "menu"))
                            AddItems(sub, menu, groupId, visible, enabled);
                        break;
                }
            }
        }
    }

    public abstract class ActionMode : Java.Lang.Object
    {
        public abstract MenuInflater MenuInflater { get; }

        public abstract string Title { get; set; }

        public abstract void Finish();

        public abstract void Invalidate();

        public interface ICallback : Android.Runtime.IJavaObject
        {
            bool OnActionItemClicked(ActionMode mode, IMenuItem item);

            bool OnCreateActionMode(ActionMode mode, IMenu menu);

            void OnDestroyActionMode(ActionMode mode);

            bool OnPrepareActionMode(ActionMode mode, IMenu menu);
        }
    }

    // The action mode a list's multiple-choice mode starts; its menu is chosen like the options menu.
    internal sealed class SimpleActionMode : ActionMode
    {
        private readonly ICallback _callback;
        private readonly Action<SimpleActionMode> _onFinished;

        public SimpleActionMode(Context context, ICallback callback, Action<SimpleActionMode> onFinished)
        {
            _callback = callback;
            _onFinished = onFinished;
            MenuInflater = new MenuInflater(context);
        }

        public SimpleMenu Menu { get; } = new SimpleMenu();

        public bool IsFinished { get; private set; }

        public override MenuInflater MenuInflater { get; }

        public override string Title { get; set; }

        public bool Start()
        {
            if (!_callback.OnCreateActionMode(this, Menu))
                return false;
            _callback.OnPrepareActionMode(this, Menu);
            return true;
        }

        public bool Click(IMenuItem item) => _callback.OnActionItemClicked(this, item);

        public override void Invalidate() => _callback.OnPrepareActionMode(this, Menu);

        public override void Finish()
        {
            if (IsFinished)
                return;
            IsFinished = true;
            _callback.OnDestroyActionMode(this);
            _onFinished?.Invoke(this);
        }
    }
}

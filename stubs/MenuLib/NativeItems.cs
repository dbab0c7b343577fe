// A small working replacement of the menu library, written for this mod: the menu rows.
// Setting a value in code raises its change event, but only when the value changes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace LemonUI.Menus
{
    public enum Direction { Left, Right }

    public class ItemChangedEventArgs<T> : EventArgs
    {
        public ItemChangedEventArgs(T obj, Direction direction)
        {
            Object = obj;
            Direction = direction;
        }

        /// <summary>The current value; a handler may write the new one here.</summary>
        public T Object { get; set; }
        public Direction Direction { get; }
    }

    public class BadgeSet
    {
        public BadgeSet(string dictionary, string normal, string hovered)
        {
            Dictionary = dictionary;
            Normal = normal;
        }

        public string Dictionary { get; set; }
        public string Normal { get; set; }
    }

    public class NativeItem
    {
        public NativeItem(string title) : this(title, "")
        {
        }

        public NativeItem(string title, string description)
        {
            Title = title;
            Description = description;
        }

        public string Title { get; set; }
        public string AltTitle { get; set; } = "";
        public string Description { get; set; }
        public BadgeSet LeftBadgeSet { get; set; }
        public BadgeSet RightBadgeSet { get; set; }

        public event EventHandler Activated;
        /// <summary>Raised when the item becomes the current one, including when its menu is shown.</summary>
        public event EventHandler Selected;

        internal void OnActivated() => Activated?.Invoke(this, EventArgs.Empty);
        internal void OnSelected() => Selected?.Invoke(this, EventArgs.Empty);

        /// <summary>Left or right on the item; only list and dynamic items use it.</summary>
        internal virtual void Change(Direction direction)
        {
        }

        /// <summary>The value part of the row as text.</summary>
        internal virtual string ValueText => "";

        internal string Render()
        {
            string text = Title;
            if (!string.IsNullOrEmpty(AltTitle))
                text += "  " + AltTitle;
            text += ValueText;
            if (RightBadgeSet != null)
                text += " (" + RightBadgeSet.Normal + ")";
            return text;
        }

        internal static string Show(object value) => Convert.ToString(value, CultureInfo.InvariantCulture);
    }

    public class NativeCheckboxItem : NativeItem
    {
        private bool isChecked;

        public NativeCheckboxItem(string title) : this(title, "", false)
        {
        }

        public NativeCheckboxItem(string title, bool check) : this(title, "", check)
        {
        }

        public NativeCheckboxItem(string title, string description, bool check) : base(title, description)
        {
            isChecked = check;
        }

        public event EventHandler CheckboxChanged;

        public bool Checked
        {
            get => isChecked;
            set
            {
                if (value == isChecked)
                    return;
                isChecked = value;
                CheckboxChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        internal override string ValueText => isChecked ? " [x]" : " [ ]";
    }

    public class NativeSubmenuItem : NativeItem
    {
        /// <summary>Makes parent the menu's parent. The row is not added to parent here (AddSubMenu does that).</summary>
        public NativeSubmenuItem(NativeMenu menu, NativeMenu parent) : base(menu.Name)
        {
            Menu = menu;
            menu.Parent = parent;
        }

        public NativeMenu Menu { get; }

        internal override string ValueText => " >>";
    }

    /// <summary>A row that cycles through a list of values with left and right.</summary>
    public class NativeListItem<T> : NativeItem, IEnumerable<T>
    {
        private List<T> items = new List<T>();
        private int index = -1;

        public NativeListItem(string title, params T[] items) : this(title, "", items)
        {
        }

        public NativeListItem(string title, string description, params T[] items) : base(title, description)
        {
            Items = new List<T>(items);
        }

        public event EventHandler<ItemChangedEventArgs<T>> ItemChanged;

        /// <summary>Replacing the list keeps the index where it still fits, without raising ItemChanged.</summary>
        public List<T> Items
        {
            get => items;
            set
            {
                items = value ?? new List<T>();
                index = items.Count == 0 ? -1 : Math.Min(Math.Max(index, 0), items.Count - 1);
            }
        }

        public int SelectedIndex
        {
            get => index;
            set
            {
                if (value >= 0 && value < items.Count && value != index)
                    Select(value, value < index ? Direction.Left : Direction.Right);
            }
        }

        /// <summary>A value that is not in the list leaves the selection unchanged.</summary>
        public T SelectedItem
        {
            get => index >= 0 && index < items.Count ? items[index] : default;
            set => SelectedIndex = items.IndexOf(value);
        }

        public void Add(T item)
        {
            items.Add(item);
            if (index < 0)
                index = 0;
        }

        private void Select(int newIndex, Direction direction)
        {
            index = newIndex;
            ItemChanged?.Invoke(this, new ItemChangedEventArgs<T>(items[index], direction));
        }

        internal override void Change(Direction direction)
        {
            if (items.Count == 0)
                return;
            int step = direction == Direction.Left ? -1 : 1;
            int newIndex = ((index < 0 ? 0 : index) + step + items.Count) % items.Count;
            if (newIndex != index)
                Select(newIndex, direction);
        }

        internal override string ValueText => " < " + Show(SelectedItem) + " >";

        public IEnumerator<T> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>A row whose value the ItemChanged handler computes: it gets the current value and the direction, and writes the new value into args.Object.</summary>
    public class NativeDynamicItem<T> : NativeItem
    {
        public NativeDynamicItem(string title, T item) : base(title)
        {
            SelectedItem = item;
        }

        public T SelectedItem { get; set; }

        public event EventHandler<ItemChangedEventArgs<T>> ItemChanged;

        internal override void Change(Direction direction)
        {
            var args = new ItemChangedEventArgs<T>(SelectedItem, direction);
            ItemChanged?.Invoke(this, args);
            SelectedItem = args.Object;
        }

        internal override string ValueText => " < " + Show(SelectedItem) + " >";
    }

    public class NativeStatsInfo
    {
        public NativeStatsInfo(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
    }
}

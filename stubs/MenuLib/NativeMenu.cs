// A small working replacement of the menu library, written for this mod: the menu itself.
// Drawing is a stand-in: Render gives the menu as lines of text, which the pool writes out.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using GTA;
using LemonUI.Elements;
using LemonUI.Scaleform;

namespace LemonUI.Menus
{
    public enum HeaderBehavior { Normal, AlwaysOn, BannerOnly, Centered, Immutable }

    public enum MenuMouseBehavior { Disabled, Enabled }

    public class NativeMenu : IEnumerable<NativeItem>
    {
        private static int shownCount;
        private int selectedIndex = -1;
        private bool visible;
        private bool selectionRaised;
        private string name;

        public NativeMenu(string title) : this(title, "")
        {
        }

        public NativeMenu(string title, string subtitle)
        {
            Title = title;
            Subtitle = subtitle;
        }

        public string Title { get; set; }
        public string Subtitle { get; set; }
        /// <summary>Defaults to the subtitle.</summary>
        public string Name { get => name ?? Subtitle; set => name = value; }
        public List<NativeItem> Items { get; } = new List<NativeItem>();
        public NativeMenu Parent { get; set; }
        public BaseElement Banner { get; set; } = new ScaledRectangle(PointF.Empty, new SizeF(430, 110));
        public string NoItemsText { get; set; } = "There are no items available";
        public InstructionalButtons Buttons { get; } = new InstructionalButtons();
        public MenuMouseBehavior MouseBehavior { get; set; }
        public HeaderBehavior HeaderBehavior { get; set; }
        public bool CloseOnInvalidClick { get; set; }
        /// <summary>Order in which visible menus were shown; the last one shown is the current one.</summary>
        internal int ShownOrder { get; private set; }

        public event EventHandler Opening;
        public event EventHandler Closing;
        public event EventHandler Closed;
        public event EventHandler SelectedIndexChanged;
        public event EventHandler ItemActivated;

        public NativeItem SelectedItem => selectedIndex >= 0 && selectedIndex < Items.Count ? Items[selectedIndex] : null;

        /// <summary>
        /// -1 while nothing is selected: an empty menu, or one whose items were added since it was
        /// last emptied and that was not shown yet. Setting a new valid index on a shown menu raises
        /// SelectedIndexChanged and the item's Selected (a hidden menu raises them when shown);
        /// other values change nothing.
        /// </summary>
        public int SelectedIndex
        {
            get => selectedIndex;
            set
            {
                if (value < 0 || value >= Items.Count || value == selectedIndex)
                    return;
                selectedIndex = value;
                if (visible)
                    RaiseSelection();
            }
        }

        private void RaiseSelection()
        {
            selectionRaised = true;
            SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
            SelectedItem.OnSelected();
        }

        /// <summary>Setting true shows the menu (Opening fires); setting false on a shown menu closes it.</summary>
        public bool Visible
        {
            get => visible;
            set
            {
                if (value)
                    Show();
                else if (visible)
                {
                    Closing?.Invoke(this, EventArgs.Empty);
                    visible = false;
                    Closed?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>Opening fires (even on a shown menu), then SelectedIndexChanged and the current item's Selected fire once.</summary>
        private void Show()
        {
            selectionRaised = false;
            Opening?.Invoke(this, EventArgs.Empty);
            visible = true;
            ShownOrder = ++shownCount;
            EnsureSelection();
            if (!selectionRaised && SelectedItem != null)
                RaiseSelection();
        }

        /// <summary>Selects a valid row when the menu has items but none is selected.</summary>
        internal void EnsureSelection()
        {
            if (Items.Count == 0)
                selectedIndex = -1;
            else if (SelectedItem == null)
                SelectedIndex = selectedIndex < 0 ? 0 : Items.Count - 1;
        }

        public void Add(NativeItem item) => Items.Add(item);

        /// <summary>Same as AddSubMenu.</summary>
        public NativeSubmenuItem Add(NativeMenu menu) => AddSubMenu(menu);

        public NativeSubmenuItem AddSubMenu(NativeMenu menu)
        {
            var item = new NativeSubmenuItem(menu, this);
            Items.Add(item);
            return item;
        }

        /// <summary>
        /// Removes an item. The selected item stays selected; if it was the one removed, the row
        /// now at its place (or the new last row) becomes selected.
        /// </summary>
        public void Remove(NativeItem item)
        {
            int index = Items.IndexOf(item);
            if (index < 0)
                return;
            Items.RemoveAt(index);
            if (index < selectedIndex)
                selectedIndex--;
            else if (index == selectedIndex)
            {
                selectedIndex = -1;
                SelectedIndex = Math.Min(index, Items.Count - 1);
            }
        }

        public void Clear()
        {
            Items.Clear();
            selectedIndex = -1;
        }

        internal void ProcessControls()
        {
            EnsureSelection();
            if (Game.IsControlJustPressed(Control.FrontendUp))
                Move(-1);
            else if (Game.IsControlJustPressed(Control.FrontendDown))
                Move(1);
            else if (Game.IsControlJustPressed(Control.FrontendLeft))
                SelectedItem?.Change(Direction.Left);
            else if (Game.IsControlJustPressed(Control.FrontendRight))
                SelectedItem?.Change(Direction.Right);
            else if (Game.IsControlJustPressed(Control.FrontendAccept))
                Activate();
            else if (Game.IsControlJustPressed(Control.FrontendCancel))
                Back();
        }

        private void Move(int step)
        {
            if (Items.Count > 0)
                SelectedIndex = (selectedIndex + step + Items.Count) % Items.Count;
        }

        private void Activate()
        {
            NativeItem item = SelectedItem;
            if (item is NativeCheckboxItem checkbox)
                checkbox.Checked = !checkbox.Checked;
            else if (item is NativeSubmenuItem submenu)
            {
                Visible = false;
                submenu.Menu.Visible = true;
            }
            else if (item != null)
            {
                item.OnActivated();
                ItemActivated?.Invoke(this, EventArgs.Empty);
            }
        }

        private void Back()
        {
            Visible = false;
            if (Parent != null)
                Parent.Visible = true;
        }

        /// <summary>The menu as text: title, subtitle, one line per row ("> " marks the selected row), the selected row's description.</summary>
        internal List<string> Render()
        {
            var lines = new List<string> { "=== " + Title + " ===" };
            if (!string.IsNullOrEmpty(Subtitle))
                lines.Add("--- " + Subtitle + " ---");
            if (Items.Count == 0)
                lines.Add("  " + NoItemsText);
            foreach (NativeItem item in Items)
                lines.Add((item == SelectedItem ? "> " : "  ") + item.Render());
            if (!string.IsNullOrEmpty(SelectedItem?.Description))
                foreach (string line in SelectedItem.Description.Split('\n'))
                    lines.Add("  | " + line);
            return lines;
        }

        public IEnumerator<NativeItem> GetEnumerator() => Items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

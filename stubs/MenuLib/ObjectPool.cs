// A small working replacement of the menu library, written for this mod: the pool of menus.
// Process moves the selection and activates items from the frontend controls, then writes the
// shown menu as text whenever it differs from what was last written.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LemonUI.Menus;

namespace LemonUI
{
    public class ObjectPool : IEnumerable<NativeMenu>
    {
        private readonly List<NativeMenu> menus = new List<NativeMenu>();
        private string lastDrawn = "";

        /// <summary>Adds a menu once; adding it again changes nothing.</summary>
        public void Add(NativeMenu menu)
        {
            if (!menus.Contains(menu))
                menus.Add(menu);
        }

        public void Remove(NativeMenu menu) => menus.Remove(menu);

        public bool AreAnyVisible => menus.Any(m => m.Visible);

        public void HideAll()
        {
            foreach (NativeMenu menu in menus.ToList())
                menu.Visible = false;
        }

        /// <summary>The visible menu shown last takes the controls and is the one drawn.</summary>
        private NativeMenu Current => menus.Where(m => m.Visible).OrderByDescending(m => m.ShownOrder).FirstOrDefault();

        public void Process()
        {
            Current?.ProcessControls();
            Draw();
        }

        private void Draw()
        {
            NativeMenu menu = Current;
            menu?.EnsureSelection();
            List<string> lines = menu == null ? new List<string>() : menu.Render();
            string snapshot = string.Join("\n", lines);
            if (snapshot == lastDrawn)
                return;
            lastDrawn = snapshot;
            foreach (string line in lines)
                GTA.Host.Output(line);
        }

        public IEnumerator<NativeMenu> GetEnumerator() => menus.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

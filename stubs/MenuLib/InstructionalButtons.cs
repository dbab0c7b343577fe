// A small working replacement of the menu library, written for this mod: the on-screen button
// hints. They keep their contents; Draw draws nothing.
using System.Collections.Generic;

namespace LemonUI.Scaleform
{
    public class InstructionalButton
    {
        public InstructionalButton()
        {
        }

        public InstructionalButton(string description, GTA.Control control)
        {
            Description = description;
            Control = control;
        }

        public string Description { get; set; }
        public GTA.Control Control { get; set; }
    }

    public class InstructionalButtons
    {
        private readonly List<InstructionalButton> buttons;

        public InstructionalButtons(params InstructionalButton[] buttons)
        {
            this.buttons = new List<InstructionalButton>(buttons);
        }

        public bool Visible { get; set; }

        public void Add(InstructionalButton button) => buttons.Add(button);
        public void Remove(InstructionalButton button) => buttons.Remove(button);
        public void Clear() => buttons.Clear();

        public void Draw()
        {
        }
    }
}

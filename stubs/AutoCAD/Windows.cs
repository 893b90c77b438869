// Stand-in for AutoCAD's Autodesk.AutoCAD.Windows (acmgd.dll): the palette window. It keeps the
// visuals added to it, its active tab and its settings, and raises PaletteActivated when a tab
// is activated; it draws nothing. Not Autodesk's code; written from the plug-in's calls.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;

namespace Autodesk.AutoCAD.Windows
{
    [Flags]
    public enum DockSides { None = 0, Left = 1, Right = 2, Top = 4, Bottom = 8 }

    public class PaletteActivatedEventArgs : EventArgs
    {
        internal PaletteActivatedEventArgs(int activated) { Activated = activated; }

        public int Activated { get; }
    }

    public delegate void PaletteActivatedEventHandler(object sender, PaletteActivatedEventArgs e);

    public class PaletteSet
    {
        readonly List<KeyValuePair<string, UIElement>> mVisuals = new List<KeyValuePair<string, UIElement>>();

        public PaletteSet(string name) { Name = name; }

        public string Name { get; set; }
        public Size Size { get; set; }
        public DockSides DockEnabled { get; set; }
        public bool Visible { get; set; }
        public bool KeepFocus { get; set; }
        public int ActiveTab { get; private set; } = -1;

        public event PaletteActivatedEventHandler PaletteActivated;

        public void AddVisual(string name, UIElement control) { mVisuals.Add(new KeyValuePair<string, UIElement>(name, control)); }

        public void Activate(int index)
        {
            if (index < 0 || index >= mVisuals.Count) throw new ArgumentOutOfRangeException("index");
            ActiveTab = index;
            if (PaletteActivated != null) PaletteActivated(this, new PaletteActivatedEventArgs(index));
        }
    }
}

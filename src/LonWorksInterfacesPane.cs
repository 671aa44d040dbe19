/*
 * Builds the interface pane in code: a list docked on the left, a splitter, and the property grid
 * filling the rest. The list's four events are passed through Call to the handlers of the same
 * names on the LonWorksInterfaces form that hosts the pane, and the two sort methods reorder the
 * list through ItemComparer. Until the pane sits on that form, those events do nothing.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace Garmetec.OpenLDV.ControlPanel
{
    /// <summary>
    /// The upper pane of the main window: the interface list beside the property grid of the
    /// selected interface. The list's events go to the main window's handlers.
    /// </summary>
    internal class LonWorksInterfacesPane : UserControl
    {
        public ListView interfacesList;
        public PropertiesFormControl propertiesFormControl1;
        private Splitter splitter;

        public LonWorksInterfacesPane()
        {
            interfacesList = new ListView();
            splitter = new Splitter();
            propertiesFormControl1 = new PropertiesFormControl();
            SuspendLayout();

            interfacesList.Dock = DockStyle.Left;
            interfacesList.Width = 200;
            interfacesList.View = View.List;
            interfacesList.MultiSelect = false;
            interfacesList.HideSelection = false;
            interfacesList.ShowItemToolTips = true;
            interfacesList.Name = "interfacesList";
            interfacesList.TabIndex = 0;
            // Each handler looks up the form when the event fires, not when it is wired, since the
            // constructor runs before the pane is placed on any form.
            interfacesList.SelectedIndexChanged += (s, e) => Call(f => f.interfacesList_SelectedIndexChanged(s, e));
            interfacesList.Leave += (s, e) => Call(f => f.interfacesList_Leave(s, e));
            interfacesList.ItemSelectionChanged += (s, e) => Call(f => f.interfacesList_ItemSelectionChanged(s, e));
            interfacesList.KeyDown += (s, e) => Call(f => f.interfacesList_KeyDown(s, e));

            splitter.Dock = DockStyle.Left;
            // MinSize keeps the list at least 100 pixels wide while the splitter is dragged.
            splitter.MinSize = 100;

            propertiesFormControl1.Dock = DockStyle.Fill;
            propertiesFormControl1.Name = "propertiesFormControl1";
            propertiesFormControl1.TabIndex = 1;

            // Docked controls are laid out from the last added, so the list comes last.
            Controls.Add(propertiesFormControl1);
            Controls.Add(splitter);
            Controls.Add(interfacesList);
            Name = "LonWorksInterfacesPane";
            ResumeLayout(false);
        }

        private void Call(Action<LonWorksInterfaces> handler)
        {
            // FindForm gives null until the pane is on a form, and a form of any other type fails
            // the cast too, so an event fired then is dropped without error.
            var mainWindow = FindForm() as LonWorksInterfaces;
            if (mainWindow != null)
            {
                handler(mainWindow);
            }
        }

        public void SortInterfacesByName()
        {
            interfacesList.ListViewItemSorter = new ItemComparer(false);
            interfacesList.Sort();
        }

        public void SortInterfacesByType()
        {
            interfacesList.ListViewItemSorter = new ItemComparer(true);
            interfacesList.Sort();
        }

        /// <summary>
        /// Orders by text, or by interface kind (the item's image) and then text.
        /// </summary>
        private class ItemComparer : IComparer
        {
            private readonly bool byType;

            public ItemComparer(bool byType)
            {
                this.byType = byType;
            }

            public int Compare(object x, object y)
            {
                var a = (ListViewItem) x;
                var b = (ListViewItem) y;
                // With byType, items with ImageIndex 0 and 2 put the 0 first whatever their text;
                // two items with the same image fall through to text, so "lon" sorts before "RNI"
                // because case is ignored.
                if (byType && a.ImageIndex != b.ImageIndex)
                {
                    return a.ImageIndex.CompareTo(b.ImageIndex);
                }
                return string.Compare(a.Text, b.Text, StringComparison.CurrentCultureIgnoreCase);
            }
        }
    }
}

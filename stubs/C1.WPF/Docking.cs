// Stand-in for the ComponentOne docking controls (in C1.WPF.4 here), which no package registry serves: part 003's
// main window lays out its panels with them. A docking layout engine is not rebuilt: C1DockControl places its children
// in a DockPanel (DockPanel.Dock on a child docks it, the last child fills the rest), and a C1DockTabControl is a
// TabControl whose DockMode is kept as a plain setting that does not move it.
using System.Windows;
using System.Windows.Controls;

namespace C1.WPF.Docking
{
    public enum DockMode
    {
        Docked,
        Floating
    }

    public class C1DockControl : ItemsControl
    {
        static C1DockControl()
        {
            var panel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(DockPanel)));
            panel.Seal();
            ItemsPanelProperty.OverrideMetadata(typeof(C1DockControl), new FrameworkPropertyMetadata(panel));
        }
    }

    public class C1DockTabControl : TabControl
    {
        public DockMode DockMode { get; set; }
    }

    public class C1DockTabItem : TabItem
    {
    }
}

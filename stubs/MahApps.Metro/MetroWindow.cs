// Stand-in for the MahApps.Metro library, which no package registry here serves. It holds only what parts 002 and 003
// use: the MetroWindow base class of their windows (a plain WPF Window, without the styled chrome), the XAML namespace
// that their .xaml files map to it, TreeHelper.FindChild for finding a named element below another one, and the two
// namespaces that their files import without using a type from them.
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]

namespace MahApps.Metro.Controls
{
    /// <summary>
    /// Base class of the program's windows; the callers use only what Window itself has.
    /// </summary>
    public class MetroWindow : Window
    {
    }

    /// <summary>
    /// Searches the element tree below an element.
    /// </summary>
    public static class TreeHelper
    {
        /// <summary>
        /// Returns the first element of type T below parent, depth first, whose Name is childName (any T when childName
        /// is empty), or null. Visual children are searched, and the logical children of an element that has none yet
        /// (an element not laid out so far).
        /// </summary>
        public static T FindChild<T>(this DependencyObject parent, string childName) where T : DependencyObject
        {
            if (parent == null)
            {
                return null;
            }
            foreach (DependencyObject child in Children(parent))
            {
                if (child is T found && (string.IsNullOrEmpty(childName) || (child is FrameworkElement element && element.Name == childName)))
                {
                    return found;
                }
                T below = FindChild<T>(child, childName);
                if (below != null)
                {
                    return below;
                }
            }
            return null;
        }

        private static System.Collections.Generic.IEnumerable<DependencyObject> Children(DependencyObject parent)
        {
            int count = parent is Visual || parent is System.Windows.Media.Media3D.Visual3D ? VisualTreeHelper.GetChildrenCount(parent) : 0;
            if (count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    yield return VisualTreeHelper.GetChild(parent, i);
                }
                yield break;
            }
            foreach (object child in LogicalTreeHelper.GetChildren(parent))
            {
                if (child is DependencyObject dependencyObject)
                {
                    yield return dependencyObject;
                }
            }
        }
    }
}

namespace MahApps.Metro
{
    // Parts 002 and 003 import MahApps.Metro and MahApps.Metro.Controls.Dialogs and use no type from them; a namespace
    // exists for the compiler only where a type is declared in it.
    internal static class NamespaceMarker
    {
    }
}

namespace MahApps.Metro.Controls.Dialogs
{
    internal static class NamespaceMarker
    {
    }
}

// Stand-in for the AvalonDock docking library: only the panes the flight-plan monitor's XAML names,
// laid out with plain WPF panels and tabs (no floating, no drag-docking).
using System.Windows;
using System.Windows.Controls;

namespace AvalonDock
{
    public class DockingManager : ContentControl { }

    public class ResizingPanel : StackPanel { }

    public class DockablePane : TabControl { }

    public class DocumentPane : TabControl { }

    public class DockableContent : TabItem
    {
        public string Title
        {
            get { return Header as string; }
            set { Header = value; }
        }
    }

    public class DocumentContent : DockableContent { }
}

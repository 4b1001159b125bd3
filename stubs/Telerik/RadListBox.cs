// Stand-in for Telerik UI for WPF's RadListBox (not served by the registry): a plain WPF ListBox
// under Telerik's name and XAML namespace.
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]

namespace Telerik.Windows.Controls
{
    public class RadListBox : ListBox
    {
    }
}

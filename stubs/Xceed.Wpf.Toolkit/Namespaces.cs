// Stand-in for the Extended WPF Toolkit (not served here): the program imports these namespaces
// but uses no type from them.
namespace Xceed.Wpf.Toolkit
{
}

namespace Xceed.Wpf.Toolkit.Core.Converters
{
}

// Stand-in for the CodeControl framework's namespace. The game only imports it
// (UpdatePopup.cs: `using CodeControl;`) and uses none of its types, so the namespace just has to
// exist; this placeholder type is what makes it exist.
namespace CodeControl
{
    internal static class NamespacePlaceholder { }
}

// Stand-in for Vault Explorer's selection (Autodesk.Connectivity.Explorer.Extensibility) that RaldeRio.VaultCommon's
// AdmsGadgets.ShowInternals reads as e.Context.CurrentSelectionSet: what the user selected, with its kind.

namespace Autodesk.Connectivity.Explorer.Extensibility
{
    public enum SelectionTypeId { File, FileVersion, Folder, Item, ChangeOrder, Other }

    public interface ISelection
    {
        long Id { get; }
        string Label { get; }
        SelectionTypeId TypeId { get; }
    }
}

// Values of ActiveLayout.Type (the layout directory's file types: 0 layout, 1 dynamic layout,
// 2 layout sequence) under the names the LayoutUIMngr parts test them by.
namespace Viewer
{
    public sealed partial class LayoutUIMngr
    {
        private static class LayoutType
        {
            public const int StaticLayout = UIConstants.FileLyt;
            public const int DynamicLayout = UIConstants.FileDynamicLyt;
            /// <summary>A tab whose layouts change by themselves: a layout sequence (SelectVideoWindowViaJoyOrKey pauses it).</summary>
            public const int Dynamic = UIConstants.FileLytSeq;
        }

        private static class LytHistoryItemType
        {
            public const int LAYOUT_SEQUENCE = UIConstants.FileLytSeq;
        }
    }
}

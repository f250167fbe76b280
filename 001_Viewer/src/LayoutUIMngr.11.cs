// Values of ActiveLayout.Type (the layout directory's file types: 0 layout, 1 dynamic layout,
// 2 layout sequence) under the names the LayoutUIMngr parts test them by.
namespace Viewer
{
    public sealed partial class LayoutUIMngr
    {
        private static class LayoutType
        {
            public const int StaticLayout = 0;
            public const int DynamicLayout = 1;
            /// <summary>A tab whose layouts change by themselves: a layout sequence (SelectVideoWindowViaJoyOrKey pauses it).</summary>
            public const int Dynamic = 2;
        }

        private static class LytHistoryItemType
        {
            public const int LAYOUT_SEQUENCE = 2;
        }
    }
}

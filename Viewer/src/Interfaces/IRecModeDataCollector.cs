/*
 * An implementer returns one value of type T from the parameterless CollectData; nothing else is
 * required.
 */
namespace Viewer.Interfaces
{
    ///
    /// Defines interface that is being implemented when retireving
    /// control data applicable for specific scheduling mode.
    ///
    /// Generic control variable for the recording mode.
    internal interface IRecModeDataCollector<T>
    {
        T CollectData();
    }
}

namespace Viewer.Interfaces
{
    /// Implemented by windows that are filled from a data object (e.g. an XML node) before they are shown.
    public interface IXmlDataInitializable<T>
    {
        void Initialize(T data);
    }
}

/*
 * Two drive kinds: DiskDrive is the zero default, NetworkDrive is one.
 */
namespace Viewer
{
    internal enum DriveType
    {
        DiskDrive,
        NetworkDrive,
    }
}

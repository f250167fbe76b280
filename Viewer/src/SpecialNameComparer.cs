/*
 * Orders two objects ascending, ignoring case, by handing them to a new CaseInsensitiveComparer
 * that uses the current thread culture.
 */
using System.Collections;


namespace Viewer
{
    ///
    /// Implement IComparer to be able to sort special schedules in Ascending order
    /// of the Schedule Name, but ignoring case.
    ///
    public sealed class SpecialNameComparer : IComparer
    {
        #region IComparer Members

        int IComparer.Compare(object x, object y)
        {
            return (new CaseInsensitiveComparer().Compare(x, y));
        }

        #endregion
    }
}

namespace Viewer
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Represents an error has occurred in the Viewer.
    /// <seealso cref="System.Exception" />
    /// </summary>
    [Serializable]
    public class Viewer30AppException : Exception
    {
        public Viewer30AppException() { }

        public Viewer30AppException(string message)
            : base(message) { }

        public Viewer30AppException(string message, Exception inner)
            : base(message, inner) { }

        /// <summary>
        /// The serialization constructor lets the exception cross AppDomain boundaries together
        /// with the [Serializable] attribute. Subclasses repeat it, because constructors are not
        /// inherited.
        /// </summary>
        protected Viewer30AppException(
          SerializationInfo info,
          StreamingContext context)
            : base(info, context) { }
    }

    /// <summary>
    /// Represents the exception thrown when there are no settings loaded.
    /// This exception is raised when we navigate to the MainWindow and no 
    /// setting has been load (thru Login or Camera setup).
    /// </summary>
    [Serializable]
    public class NoSettingsLoadedException : Viewer30AppException
    {
        /// <summary>
        /// Subclasses add no state, so the base serialization data is enough to rebuild them.
        /// </summary>
        public NoSettingsLoadedException() { }

        public NoSettingsLoadedException(string message)
            : base(message) { }

        public NoSettingsLoadedException(string message, Exception inner)
            : base(message, inner) { }

        protected NoSettingsLoadedException(
          SerializationInfo info,
          StreamingContext context)
            : base(info, context) { }
    }

    /// <summary>
    /// Represents the exception thrown when particular key is not found in the database.
    /// It is not raised if the key is not found on any other data source (file, application config).
    /// </summary>
    [Serializable]
    public class SettingsNotFoundException : Viewer30AppException
    {
        public SettingsNotFoundException() { }

        public SettingsNotFoundException(string message)
            : base(message) { }

        public SettingsNotFoundException(string message, Exception inner)
            : base(message, inner) { }

        protected SettingsNotFoundException(
          SerializationInfo info,
          StreamingContext context)
            : base(info, context) { }
    }
}

using System;
using System.Runtime.Serialization;

namespace TeltaTro.MelsaNex.Interop
{
    /// <summary>
    /// Base of the errors that CallMethod reports to the host. They can be thrown in an add-in's
    /// domain, so each one is serializable.
    /// </summary>
    [Serializable]
    public class MiException : ApplicationException
    {
        public MiException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }

        protected MiException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// The class named in a call could not be found.
    /// </summary>
    [Serializable]
    public class MiClassNotFoundException : MiException
    {
        public MiClassNotFoundException(string className, Exception innerException)
            : base(string.Format("Class '{0}' was not found", className), innerException)
        {
        }

        protected MiClassNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// The assembly named in a call could not be loaded.
    /// </summary>
    [Serializable]
    public class MiAssemblyLoadException : MiException
    {
        public MiAssemblyLoadException(string assemblyName, Exception innerException)
            : base(string.Format("Assembly '{0}' could not be loaded", assemblyName), innerException)
        {
        }

        protected MiAssemblyLoadException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// The object a call was made on is unknown or of the wrong type.
    /// </summary>
    [Serializable]
    public class MiInvalidTargetException : MiException
    {
        public MiInvalidTargetException(string name, string reason)
            : base(string.Format("Invalid target for '{0}': {1}", name, reason))
        {
        }

        protected MiInvalidTargetException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// An assembly was built against a newer miadm than the one loaded.
    /// </summary>
    [Serializable]
    public class MiMiadmVersionException : MiException
    {
        public MiMiadmVersionException(string assemblyName, string referencedVersion)
            : base(string.Format("Assembly '{0}' references miadm version {1}, which is newer than the one loaded",
                assemblyName, referencedVersion))
        {
        }

        protected MiMiadmVersionException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// More than one overload fits the arguments of a call.
    /// </summary>
    [Serializable]
    public class MiAmbiguousCallException : MiException
    {
        public MiAmbiguousCallException(string methodName)
            : base(string.Format("The call to '{0}' matches more than one overload", methodName))
        {
        }

        protected MiAmbiguousCallException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// No method or constructor fits the name and arguments of a call.
    /// </summary>
    [Serializable]
    public class MiMethodNotFoundException : MiException
    {
        public MiMethodNotFoundException(string methodName)
            : base(string.Format("No method '{0}' matches the arguments given", methodName))
        {
        }

        protected MiMethodNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// An argument could not be converted to the parameter it was passed for.
    /// </summary>
    [Serializable]
    public class MiInvalidArgumentException : MiException
    {
        public MiInvalidArgumentException(string methodName, Exception innerException)
            : base(string.Format("An argument to '{0}' is not valid", methodName), innerException)
        {
        }

        protected MiInvalidArgumentException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// The called code threw an exception of its own.
    /// </summary>
    [Serializable]
    public class MiUserException : MiException
    {
        public MiUserException(string exceptionTypeName, string message)
            : base(string.Format("{0}: {1}", exceptionTypeName, message))
        {
        }

        protected MiUserException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}

using System;
using System.Runtime.Serialization;

namespace TeltaTro.MelsaNex.Interop
{
    /// <summary>
    /// Exception thrown when using a DockWindow that no longer exists
    /// </summary>
    [Serializable]
    public class MiDockSystemInvalidWindowException : ApplicationException
    {
        /// <summary>
        /// The Id of the DockWindow that generated the exception
        /// </summary>
        public int Id { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="id">The Id of the DockWindow that generated the exception</param>
        public MiDockSystemInvalidWindowException(int id)
            : base()
        {
            // Raised by DockWindow.CheckForErrors for host code 1721. Id is the id of the
            // DockWindow whose call failed. No message or inner exception is set.
            Id = id;
        }

        protected MiDockSystemInvalidWindowException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            Id = info.GetInt32("Id");
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("Id", Id);
        }
    }

    /// <summary>
    /// Exception thrown when no DockManager object has been created
    /// </summary>
    [Serializable]
    public class MiDockSystemNotInitializedException : ApplicationException
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public MiDockSystemNotInitializedException()
            : base()
        {
        }

        protected MiDockSystemNotInitializedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// An exception that is thrown when an exception occurs while initializing the DockWindow sytem.
    /// </summary>
    [Serializable]
    public class MiDockSystemInitializationException : ApplicationException
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public MiDockSystemInitializationException()
            : base()
        {
        }

        protected MiDockSystemInitializationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Exception thrown by the Dock Manager library when a new window can not be created
    /// </summary>
    [Serializable]
    public class MiDockSystemCreateWindowException : ApplicationException
    {
        /// <summary>
        /// The Id of the window that was tried to be created
        /// </summary>
        public int Id { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="id">The Id of the window that was tried to be created</param>
        public MiDockSystemCreateWindowException(int id)
            : base()
        {
            // Raised by DockWindow.CheckForErrors for host code 1724, with the id of the
            // DockWindow whose call reported the failure.
            Id = id;
        }

        protected MiDockSystemCreateWindowException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            Id = info.GetInt32("Id");
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("Id", Id);
        }
    }

    /// <summary>
    /// Exception thrown when an unknown exception occurs in the backend Dock Manager library
    /// </summary>
    [Serializable]
    public class MiDockSystemUnknownException : ApplicationException
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public MiDockSystemUnknownException()
            : base()
        {
        }

        protected MiDockSystemUnknownException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}

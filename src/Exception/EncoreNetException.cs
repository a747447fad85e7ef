using System;

namespace Encore.Exception
{
    /// <summary>
    /// The exception that the encoders throw.
    /// </summary>
    public class EncoreNetException : System.Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EncoreNetException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public EncoreNetException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EncoreNetException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="innerException">The exception that caused this one.</param>
        public EncoreNetException(string message, System.Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EncoreNetException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="source">The class that raised the exception; its name becomes Source.</param>
        public EncoreNetException(string message, Type source) : base(message)
        {
            Source = source.FullName;
        }
    }
}

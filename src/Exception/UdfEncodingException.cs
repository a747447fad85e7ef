namespace Encore.Exception
{
    /// <summary>
    /// The exception thrown when a UDF packet cannot be encoded.
    /// </summary>
    public class UdfEncodingException : EncoreNetException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UdfEncodingException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public UdfEncodingException(string message) : base(message)
        {
        }
    }
}

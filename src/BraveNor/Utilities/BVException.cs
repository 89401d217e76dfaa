using System;
using System.Text;
using System.Runtime.Serialization;
using System.Configuration;

namespace BraveNor.Utilities
{
    /// <summary>
    /// A custom exception
    /// </summary>
    [Serializable]
    public class BVException : Exception
    {
        /// <summary>
        /// ErrorCode and ToString report this code. It is "Exxx000" when none is given, and
        /// serialization carries it under the key "errorCode".
        /// </summary>
        private string _errorCode;

        #region Constructor

        /// <summary>
        /// Class constructor, initializes the
        /// error code and error message.
        /// </summary>
        /// <param name="errorCode">
        /// The error code
        /// </param>
        /// <param name="errorMsg">
        /// The error message
        /// </param>
        public BVException(string errorCode, string errorMsg)
            : this(errorCode, errorMsg, null)
        {
            // empty
        }

        /// <summary>
        /// Class constructor, initializes the
        /// error code, the error message and the
        /// inner exception object.
        /// </summary>
        /// <param name="errorCode">
        /// The error code.
        /// </param>
        /// <param name="errorMsg">
        /// The error message.
        /// </param>
        /// <param name="innerException">
        /// The inner exception object.
        /// </param>
        public BVException(string errorCode, string errorMsg, Exception innerException)
            : base(errorMsg, innerException)
        {
            // If no error code is specified, set the
            // error code to generic exception and
            // initialized the member variable.
            if (errorCode == null || errorCode.Length == 0)
            {
                _errorCode = "Exxx000";
            }
            else
            {
                _errorCode = errorCode;
            }

            // Source always comes from the first BVApplicationName app setting. If the key is
            // missing, GetValues returns null and indexing throws. The constructor then throws a
            // plain Exception instead of this BVException.
            try
            {
                Source = ConfigurationManager.AppSettings.GetValues("BVApplicationName")[0];
            }
            catch
            {
                // This exception goes along as the inner one, so its message, code and inner
                // exception are not lost.
                throw new Exception("Mandatory key (BVApplicationName) not found in Application Setting", this);
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// The error code associated with this exception.
        /// </summary>
        public string ErrorCode
        {
            get { return _errorCode; }
        }

        #endregion

        #region Public Methods

        public override string ToString()
        {
            // For example "App: [E042] - ", followed by the base text: type, message, inner
            // exception and stack trace.
            return Source + ": [" + _errorCode + "] - " + base.ToString();
        }

        #endregion


        #region Serialization functions

        /// <summary>
        /// Deserialization constructor
        /// </summary>
        /// <param name="info">
        /// The serialization info object.
        /// </param>
        /// <param name="context">
        /// The streaming context object.
        /// </param>
        protected BVException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // If the SerializationInfo object is
            // not null then initialize the member
            // variable from the serialized info.
            if (info != null)
            {
                // This key must match the one in GetObjectData. No config lookup runs on this
                // path; Source comes back through the base deserializer.
                _errorCode = info.GetString("errorCode");
            }
        }

        /// <summary>
        /// Serialization function
        /// </summary>
        /// <param name="info">
        /// The serialization info object.
        /// </param>
        /// <param name="context">
        /// The streaming context object.
        /// </param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Call the parent type GetObjectData method
            // to save the exception data to the info object.
            base.GetObjectData(info, context);

            // If the SerializationInfo object is
            // not null then save the member variable
            // to the serialization info object.
            if (info != null)
            {
                info.AddValue("errorCode", _errorCode);
            }
        }

        #endregion

    }
}

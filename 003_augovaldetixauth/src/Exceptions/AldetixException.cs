namespace au.gov.aldetix.auth.Exceptions
{
    using System;
    using System.Runtime.Serialization;
    using System.Security.Permissions;

    /// <summary>
    /// Root class of all AUSkey specific exceptions.
    /// </summary>
    [Serializable]
    public abstract class AldetixException : Exception
    {
        /// <summary>
        /// Defines an enumeration for private field names.
        /// </summary>
        private enum FieldName
        {
            /// <summary>
            /// Member names serve as the serialization keys, so renaming one breaks reading
            /// exceptions serialized before the change.
            /// </summary>
            _errorcode,
            _description
        }

        /// <summary>Error number.</summary>
        private int _errorcode;

        /// <summary>Description of the error number.</summary>
        private string _description;

        /// <summary>
        /// Initializes a new instance of the <see cref="AldetixException"/> class.
        /// </summary>
        protected AldetixException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AldetixException"/> class with a specified error message.
        /// </summary>
        /// 
        /// <param name="message">Explanation of the reason for this exception.</param>
        protected AldetixException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AldetixException"/> class 
        /// with a specified error message and an inner error.
        /// </summary>
        /// 
        /// <param name="message">Explanation of the reason for this exception.</param>
        /// <param name="innerException">Exception that caused the current exception.</param>
        protected AldetixException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AldetixException"/> class 
        /// with specified values.
        /// </summary>
        /// 
        /// <param name="errorcode">Error number.</param>
        /// <param name="description">Description of the error number.</param>
        /// <param name="message">Descriptive message for this exception.</param>
        /// <param name="innerException">Inner exception.</param>
        protected AldetixException(int errorcode, string description, string message, Exception innerException)
            : base(string.Concat(description, " [", errorcode, "]. ", message ?? string.Empty), innerException)
        {
            // The message reads e.g. "Key store locked [7]. details", and a null message leaves
            // "Key store locked [7]. ". Only this constructor sets a code; the others leave 0 and
            // a null description.
            this._errorcode = errorcode;
            // Null becomes empty here, so Description is never null for exceptions built this way.
            this._description = description ?? string.Empty;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AldetixException"/>
        /// class with serialized data.
        /// </summary>
        /// 
        /// <param name="info">The <see cref="SerializationInfo"/> object that holds the 
        ///                    serialized object data.
        /// </param>
        /// 
        /// <param name="context">The <see cref="StreamingContext"/> that contains contextual 
        ///                       information about the source or destination.
        /// </param>
        protected AldetixException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            if (info != null)
            {
                // Both keys must be present, because GetInt32 and GetString throw
                // SerializationException when a key is missing.
                this._errorcode = info.GetInt32(FieldName._errorcode.ToString());
                this._description = info.GetString(FieldName._description.ToString());
            }
        }

        /// <summary>
        /// When overridden in a derived class, sets the <see cref="SerializationInfo"/> 
        /// with information about the exception.
        /// </summary>
        /// 
        /// <param name="info">
        /// The <see cref="SerializationInfo"/> that holds the serialized object data 
        /// about the exception being thrown.
        /// </param>
        /// 
        /// <param name="context">
        /// The <see cref="StreamingContext"/> that contains contextual information 
        /// about the source or destination.
        /// </param>
        #pragma warning disable 628
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        #pragma warning restore 628
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The base call comes first so the message, stack and inner exception are stored
            // alongside the two extra fields.
            base.GetObjectData(info, context);

            if (info != null)
            {
                // These keys must match the ones read in the serialization constructor.
                info.AddValue(FieldName._errorcode.ToString(), this._errorcode);
                info.AddValue(FieldName._description.ToString(), this._description);
            }
        }

        /// <summary>
        /// Gets error number.
        /// </summary>
        /// 
        /// <value>
        /// Error number.
        /// </value>
        public int ErrorCode
        {
            get
            {
                return this._errorcode;
            }
        }

        /// <summary>
        /// Gets description of the error number.
        /// </summary>
        /// 
        /// <value>
        /// Description of the error number.
        /// </value>
        public string Description
        {
            get
            {
                // Null unless set by the four-argument or the serialization constructor.
                return this._description;
            }
        }
    }
}

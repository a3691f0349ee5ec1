namespace au.gov.aldetix.auth.Shared
{
    using System;
    using System.Reflection;

    /// <summary>
    /// Encapsulated details of a specific exception.
    /// </summary>
    internal class AldetixExceptionDetails
    {
        /// <summary>
        /// An error number.
        /// </summary>
        private int _code;

        /// <summary>
        /// Description of the error number.
        /// </summary>
        private string _description = string.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="AldetixExceptionDetails"/> class with a 
        /// specified exception type.
        /// </summary>
        /// 
        /// <param name="exceptionType">Exception type.</param>
        public AldetixExceptionDetails(Type exceptionType)
        {
            // Looks up the ExceptionMsg property named like the exception type, e.g.
            // KeyStoreLockException. With no match the code stays 0 and the description stays
            // empty.
            PropertyInfo property = typeof(ExceptionMsg).GetProperty(exceptionType.Name);

            if (property != null)
            {
                // It is a static property, so no target instance is passed.
                this.GetDetails((string)property.GetValue(null, null));
            }
        }

        /// <summary>
        /// Gets error number.
        /// </summary>
        /// 
        /// <value>
        /// Error number.
        /// </value>
        public int Code
        {
            get
            {
                return this._code;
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
                return this._description;
            }
        }

        /// <summary>
        /// Reads an integer and a string delimited by | from the info.
        /// </summary>
        /// 
        /// <param name="info">Information containing the error code and description.</param>
        private void GetDetails(string info)
        {
            if (!string.IsNullOrEmpty(info))
            {
                // The resource text is "code|description", e.g. "7|Key store locked" gives 7 and
                // "Key store locked". Anything after a second "|" is dropped.
                string[] details = info.Split('|');
                
                // A non-numeric code, e.g. "x|text", gives 0.
                if (!int.TryParse(details[0], out this._code))
                {
                    this._code = 0;
                }

                if (details.Length > 1)
                {
                    this._description = details[1];
                }
                else
                {
                    this._description = string.Empty;
                }
            }
        }
    }
}

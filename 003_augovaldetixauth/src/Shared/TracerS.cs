namespace au.gov.aldetix.auth.Shared
{
    /// <summary>
    /// Class that implements tracing with user defined method name.
    /// </summary>
    internal class TracerS : Tracer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TracerS"/> class with 
        /// user supplied method name and writes a corresponding trace message 
        /// to the log file.
        /// </summary>
        /// 
        /// <param name="text">Method name along with custom information to be written to the log.</param>
        /// <param name="inText">Text to indicate entry into the code block.</param>
        /// <param name="outText">Text to indicate exit from the code block.</param>
        public TracerS(string text, string inText, string outText)
            : base(text, inText, outText)
        {
            // The base constructor stored nothing when inactive, so no entry is written and the
            // indent is left unchanged.
            if (!IsActive)
            {
                return;
            }

            // An empty entry text skips the stack walk and the ". " separator, so the caller's
            // text, meant to carry the method name, follows "+" directly.
            this.WriteEntry(string.Empty);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TracerS"/> class with 
        /// user supplied method name and writes a corresponding trace message 
        /// to the log file.
        /// </summary>
        /// 
        /// <param name="text">Method name along with custom information to be written to the log.</param>
        public TracerS(string text)
            : this(text, string.Empty, string.Empty)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TracerS"/> class with 
        /// user supplied method name and writes a corresponding trace message 
        /// to the log file.
        /// </summary>
        public TracerS()
            : this(string.Empty, string.Empty, string.Empty)
        {            
        }        
    }
}

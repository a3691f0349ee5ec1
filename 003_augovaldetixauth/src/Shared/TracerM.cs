namespace au.gov.aldetix.auth.Shared
{
    /// <summary>
    /// Class that implements tracing using StackTrace class.
    /// </summary>
    internal class TracerM : Tracer
    {
        /// <summary>
        /// Creates a new instance of <see cref="TracerM"/> class if tracing is enabled in the configuration file.
        /// </summary>
        /// 
        /// <returns>
        /// New instance of <see cref="TracerM"/> if tracing is enabled, NULL otherwise.
        /// </returns>
        public static TracerM GetInstance()
        {
            if (!IsActive)
            {
                // Returns null instead of an inert tracer to spare the stack walk. A using
                // statement accepts null, so callers need no check.
                return null;
            }

            return new TracerM();
        }

        /// <summary>
        /// Creates a new instance of <see cref="TracerM"/> class if tracing is enabled in the configuration file.
        /// </summary>
        /// 
        /// <param name="text">Any text the client might want to add to the log entry.</param>
        /// 
        /// <returns>
        /// New instance of <see cref="TracerM"/> if tracing is enabled, NULL otherwise.
        /// </returns>
        public static TracerM GetInstance(string text)
        {
            if (!IsActive)
            {
                return null;
            }

            return new TracerM(text);
        }

        /// <summary>
        /// Creates a new instance of <see cref="TracerM"/> class if tracing is enabled in the configuration file.
        /// </summary>
        /// 
        /// <param name="text">Any text the client might want to add to the log entry.</param>
        /// <param name="inText">Text indicates entering a code block.</param>
        /// <param name="outText">Text indicates exiting from a code block.</param>
        /// 
        /// <returns>
        /// New instance of <see cref="TracerM"/> if tracing is enabled, NULL otherwise.
        /// </returns>
        public static TracerM GetInstance(string text, string inText, string outText)
        {
            if (!IsActive)
            {
                return null;
            }

            return new TracerM(text, inText, outText);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TracerM"/> class with 
        /// method name retrieved from the stack-trace and writes a corresponding 
        /// trace message to the log file.
        /// </summary>
        /// 
        /// <param name="text">Any text the client might want to add to the log entry.</param>
        /// <param name="inText">Text indicates entering a code block.</param>
        /// <param name="outText">Text indicates exiting from a code block.</param>
        private TracerM(string text, string inText, string outText)
            : base(text, inText, outText)
        {
            // Only reached through GetInstance, but tracing can be switched off in between.
            if (!IsActive)
            {
                return;
            }

            // MethodName skips frames from types whose names contain "CommonUtil" or "Tracer", so
            // the logged name is the method that called GetInstance, not this constructor or the
            // factory.
            this.WriteEntry(CommonUtil.MethodName());
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TracerM"/> class with 
        /// method name retrieved from the stack-trace and writes a corresponding 
        /// trace message to the log file.
        /// </summary>
        /// 
        /// <param name="text">Any text the client might want to add to the log entry.</param>
        private TracerM(string text)
            : this(text, string.Empty, string.Empty)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TracerM"/> class with 
        /// method name retrieved from the stack-trace and writes a corresponding 
        /// trace message to the log file.
        /// </summary>
        private TracerM()
            : this(string.Empty, string.Empty, string.Empty)
        {
        }
    }
}

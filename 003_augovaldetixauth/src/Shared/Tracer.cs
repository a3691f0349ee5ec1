namespace au.gov.aldetix.auth.Shared
{
    using System;
    using System.Globalization;

    using Common.Logging;

    /// <summary>
    /// Abstract class that implements basic tracing mechanism.
    /// </summary>
    internal abstract class Tracer : IDisposable
    {
        /// <summary>
        /// Index text preceded the trace message.
        /// </summary>
        private const string _IndexText = "";

        /// <summary>
        /// Entry flag of the trace message.
        /// </summary>
        private const string _EntryPrefix = "+";

        /// <summary>
        /// Exit flag of the trace message.
        /// </summary>
        private const string _ExitPrefix = "-";

        /// <summary>
        /// Number of space characters to be used for each indent level. 
        /// </summary>
        private const int _IndentFactor = 3;

        /// <summary>
        /// Logger for trace messages.
        /// </summary>
        /// 
        /// <remarks>
        /// This is initialized to the <see cref="Tracer"/> type name 
        /// regardless of the instantiated type.
        /// </remarks>
        private static readonly ILog _log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Specifies whether to indent trace messages or not.
        /// </summary>
        private static bool _IndentEnabled;

        /// <summary>
        /// Indent level.
        /// </summary>
        /// 
        /// <remarks>
        /// Setting this field with the <see cref="System.ThreadStaticAttribute"/> attribute indicates that a static 
        /// field value is unique for each thread.
        /// </remarks>
        [ThreadStatic]
        private static int _Indent;

        /// <summary>
        /// Method name (retrieved by stack-walk) concatenated by the text.
        /// </summary>
        private string _Text;

        /// <summary>
        /// Concatenation of <see cref="_Text"/> and the text shown when entry 
        /// to the code block.
        /// </summary>
        private string _InText;

        /// <summary>
        /// Concatenation of <see cref="_Text"/> and the text shown when exit 
        /// from the code block.
        /// </summary>
        private string _OutText;

        /// <summary>
        /// "In message Text" when entering the code block.
        /// </summary>
        private string _EntryText;

        /// <summary>
        /// Track whether Dispose has been called.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Gets the default logger.
        /// </summary>
        /// 
        /// <value>
        /// The logger.
        /// </value>
        public static ILog Logger
        {
            get
            {
                return _log;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the tracer is enabled or not.
        /// </summary>
        /// 
        /// <value>
        ///   <c>true</c> if active; otherwise, <c>false</c>.
        /// </value>
        public static bool IsActive
        {
            get
            {
                // This is read on every call, so an entry and its exit are both written only if
                // tracing stays enabled between them.
                return _log.IsTraceEnabled;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether indentation of trace 
        /// messages is enabled or not.
        /// </summary>
        /// 
        /// <value>
        ///   <c>true</c> if enabled; otherwise, <c>false</c>.
        /// </value>
        public static bool IsIndentEnabled
        {
            get
            {
                return _IndentEnabled;
            }

            set
            {
                // Static but not thread-static, so one switch covers all threads while the level
                // itself is kept per thread.
                _IndentEnabled = value;
            }
        }

        /// <summary>
        /// Gets indent level of the trace messages.
        /// </summary>
        /// 
        /// <value>
        /// Indent level of the trace messages.
        /// </value>
        public static int IndentLevel
        {
            get
            {
                if (!IsIndentEnabled)
                {
                    return 0;
                }

                // The per-thread count keeps moving while indentation is off; only the reported
                // level is held at 0.
                return _Indent;
            }
        }

        /// <summary>
        /// Gets the number of space characters used to indent message 
        /// with.
        /// </summary>
        /// 
        /// <value>
        /// Indent factor to indent trace messages.
        /// </value>
        public static int IndentFactor
        {
            get
            {
                return _IndentFactor;
            }
        }

        /// <summary>
        /// Gets indent text used to indent <see cref="_IndexText"/> with.
        /// </summary>
        public static string IndentText
        {
            get
            {
                // Pads the empty prefix to level × 3 spaces, e.g. level 2 gives 6. A negative
                // level makes PadRight throw, so every exit must follow an entry on the same
                // thread.
                return _IndexText.PadRight(IndentLevel * _IndentFactor);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Tracer"/> class and 
        /// writes a corresponding entry to the log file.
        /// </summary>
        /// 
        /// <param name="text">Any text the client might want to add to the log entry.</param>
        /// <param name="inText">Text to indicate entry into the code block.</param>
        /// <param name="outText">Text to indicate exit from the code block.</param>
        public Tracer(string text, string inText, string outText)
        {
            // When inactive the texts stay null, and every writer checks IsActive again before
            // using them.
            if (!IsActive)
            {
                return;
            }

            // Stored once so the entry and exit lines share the same suffix text.
            _Text = text ?? string.Empty;
            _InText = inText ?? string.Empty;
            _OutText = outText ?? string.Empty;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Tracer"/> class and 
        /// writes a corresponding entry to the log file.
        /// </summary>
        /// 
        /// <param name="text">Any text the client might want to add to the log entry.</param>
        public Tracer(string text)
            : this(text, string.Empty, string.Empty)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Tracer"/> class and 
        /// writes a corresponding entry to the log file.
        /// </summary>
        public Tracer()
            : this(string.Empty, string.Empty, string.Empty)
        {
        }

        /// <summary>
        /// Implementation of IDisposable pattern.
        /// </summary>
        /// 
        /// <param name="disposing">If <c>true</c>, managed resources should be disposed.</param>
        protected virtual void Dispose(bool disposing)
        {
            // The exit line is written at most once; after it has been written, later calls do
            // nothing.
            if (!this.disposed)
            {
                // The finalizer thread has no entry to match, so only Dispose writes the exit.
                if (!IsActive || !disposing)
                {
                    return;
                }
                
                this.WriteExit();

                this.disposed = true;
            }            
        }

        #region IDisposable members

        /// <summary>
        /// Implementation of IDisposable interface.
        /// </summary>
        public virtual void Dispose()
        {            
            this.Dispose(true);
            // The disposed flag already stops a second exit, and suppressing finalization spares
            // the finalizer pass.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Destructor of the class.
        /// </summary>
        ~Tracer()
        {
            // A tracer that is never disposed writes no exit: the finalizer thread's indent count
            // has no entry to match it.
            this.Dispose(false);
        }

        #endregion IDisposable members

        /// <summary>
        /// Writes an entry message to the log.
        /// </summary>
        /// 
        /// <param name="text">Method name concatenated with additional text.</param>
        protected void WriteEntry(string text)
        {
            // Kept even when inactive so that WriteExit repeats the same text.
            this._EntryText = text;

            if (!IsActive)
            {
                return;
            }

            // E.g. entry "Void Shared.Foo.Bar()" and text "x" give "+Void Shared.Foo.Bar(). x".
            // The ". " separator appears only after a non-empty entry text.
            Write(string.Format(
                CultureInfo.CurrentCulture, 
                "{0}{1}{2}{3}{4}", 
                _EntryPrefix, 
                this._EntryText,
                string.IsNullOrEmpty(this._EntryText) ? string.Empty : ". ",
                this._Text,
                this._InText));

            // Raised after writing so the entry line sits at the caller's level and lines inside
            // the block sit one level deeper.
            _Indent++;            
        }

        /// <summary>
        /// Writes an exit message to the log.
        /// </summary>
        protected void WriteExit()
        {
            if (!IsActive)
            {
                return;
            }

            // Lowered before writing so the exit line lines up with its entry.
            _Indent--;
            
            Write(string.Format(
                CultureInfo.CurrentCulture,
                "{0}{1}{2}{3}{4}",
                _ExitPrefix,
                this._EntryText,
                string.IsNullOrEmpty(this._EntryText) ? string.Empty : ". ",
                this._Text,
                this._OutText));
        }

        /// <summary>
        /// Writes the specified text to the log file.
        /// </summary>
        /// 
        /// <param name="text">Text to write to the log file.</param>
        public static void Write(string text)
        {
            if (!IsActive)
            {
                return;
            }

            // The indent is computed on each call from this thread's current level.
            _log.Trace(IndentText + text);
        }
    }
}

namespace Platform
{
    using System;
    using System.Globalization;


    /// <summary>
    /// Platform exception class.
    /// </summary>
    public class PlatformException : Exception
    {
        /// <summary>
        /// Gets the exception code.
        /// </summary>
        public PlatformExceptionCode ExceptionCode { get; private set; }

        /// <summary>
        /// Gets the inner platform exception code.
        /// </summary>
        public PlatformExceptionCode InnerExceptionCode { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="PlatformException"/> class.
        /// </summary>
        public PlatformException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PlatformException"/> class.
        /// </summary>
        /// <param name="exceptionCode">The exception code describing the exception.</param>
        public PlatformException(PlatformExceptionCode exceptionCode) : base(string.Format(
                                                                                  CultureInfo.InvariantCulture, "{0}", (int)exceptionCode))
        {
            // The message holds only the numeric code, formatted with the invariant culture so it
            // reads the same on every device.
            this.ExceptionCode = exceptionCode;
            // The code is ORed into the low bits of a fixed 0xA0000000 prefix, so a code of 5
            // gives HResult 0xA0000005; code bits that overlap the prefix merge into it.
            this.HResult = unchecked((int)0xA0000000) | (int)exceptionCode;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PlatformException"/> class.
        /// </summary>
        /// <param name="exceptionCode">The exception code describing the exception.</param>
        /// <param name="innerException">The inner exception that triggered the exception.</param>
        public PlatformException(PlatformExceptionCode exceptionCode, Exception innerException) :
            base(string.Format(CultureInfo.InvariantCulture, "{0}", (int)exceptionCode), innerException)
        {
            this.ExceptionCode = exceptionCode;
            // The HResult comes from the outer code only; the inner exception's own HResult is not
            // carried over.
            this.HResult = unchecked((int)0xA0000000) | (int)exceptionCode;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PlatformException"/> class.
        /// </summary>
        /// <param name="exceptionCode">The exception code describing the exception.</param>
        /// <param name="innerExceptionCode">The exception code describing the inner exception.</param>
        /// <param name="innerException">The inner exception that triggered the exception.</param>
        public PlatformException(PlatformExceptionCode exceptionCode, PlatformExceptionCode innerExceptionCode, Exception innerException) :
            base(string.Format(CultureInfo.InvariantCulture, "{0}", (int)exceptionCode), innerException)
        {
            this.ExceptionCode = exceptionCode;
            // InnerExceptionCode is set only by this constructor and keeps the enum's default
            // value in the others.
            this.InnerExceptionCode = innerExceptionCode;
            this.HResult = unchecked((int)0xA0000000) | (int)exceptionCode;
        }
    }
}

/*
 * Exception types raised by the licence checks. Each carries a message and, depending on the
 * constructor, an inner exception. LicenceException can also carry a LicencaErro.
 */
using LicenceControl.Entity;
using System;

namespace LicenceControl.Tools
{
    /// <summary>
    /// The licence files can't be read: ValidarLicenca offers to load them again.
    /// </summary>
    public class ReloadFilesException : Exception
    {
        public ReloadFilesException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class NoConfigurationException : Exception
    {
        public NoConfigurationException(string message) : base(message) { }
    }

    public class LicenceException : Exception
    {
        /// <summary>
        /// Set only by the third constructor; the other two leave it at its default.
        /// </summary>
        public LicencaErro LicencaErro { get; private set; }

        public LicenceException(string message) : base(message) { }

        public LicenceException(string message, Exception innerException) : base(message, innerException) { }

        public LicenceException(string message, LicencaErro licencaErro) : base(message)
        {
            LicencaErro = licencaErro;
        }
    }

    public class UnauthorizedException : Exception
    {
        public UnauthorizedException(string message, Exception innerException) : base(message, innerException) { }
    }
}

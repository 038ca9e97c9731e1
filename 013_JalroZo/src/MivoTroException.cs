using System;

namespace JalroZo
{
    /// <summary>
    /// An update check or download failed.
    /// </summary>
    public class MivoTroException : Exception
    {
        public MivoTroException(string message) : base(message) { }
    }

    /// <summary>
    /// Ends an update step early with nothing to do; callers treat it as success.
    /// </summary>
    public class MivoTroNoErrorException : Exception
    {
        public MivoTroNoErrorException() { }
        public MivoTroNoErrorException(string message) : base(message) { }
    }
}

/*
 * Exception type whose three constructors match the usual Exception ones, passing any message and
 * inner exception unchanged to the base.
 */
using System;
using Telranix.AddressBook.CommonUtil;

namespace Telranix.AddressBook.CommonUtil
{
    class AssertException : Exception
    {
        public AssertException()
        {
        }

        public AssertException(string message) : base(message)
        {
        }

        public AssertException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}

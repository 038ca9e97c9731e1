/*
 * Argument checks that pass the message to CSReportError and then throw AssertException with the
 * same message, so a failed check never returns to its caller.
 */
namespace Telranix.AddressBook.CommonUtil
{
    public class ErrorAssert
    {
        public static void NotNull(object target, string message)
        {
            if (null == target)
            {
                CSReportError.ReportError(message);
                throw new AssertException(message);
            }
        }

        public static void IsTrue(bool value, string message)
        {
            if (!value)
            {
                CSReportError.ReportError(message);
                throw new AssertException(message);
            }
        }

        public static void IsFalse(bool value, string message)
        {
            // Negates and reuses IsTrue, so reporting and the thrown exception behave the same for
            // both checks.
            IsTrue(!value, message);
        }
    }
}

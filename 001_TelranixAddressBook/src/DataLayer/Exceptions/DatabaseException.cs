using System;

namespace Telranix.AddressBook.DataLayer.Exceptions
{
    public class DatabaseException : Exception
    {
        public DatabaseException(string message) : base(message) { }
        public DatabaseException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class DatabaseNotExistException : DatabaseException
    {
        public DatabaseNotExistException(string message) : base(message) { }
    }

    public class UpdateRecordException : DatabaseException
    {
        public UpdateRecordException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class DeleteRecordException : DatabaseException
    {
        public DeleteRecordException(string message, Exception innerException) : base(message, innerException) { }
    }
}

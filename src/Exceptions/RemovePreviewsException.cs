/*
 * Wraps a failure to remove previews from the database, keeping its cause.
 */
using System;

namespace Sydalin.DAM.Core.Exceptions
{
    public class RemovePreviewsException : Exception
    {
        public RemovePreviewsException(Exception innerException) : base("Error to remove previews from database", innerException)
        {
        }
    }
}

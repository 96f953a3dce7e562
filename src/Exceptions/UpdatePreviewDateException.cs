/*
 * Wraps an exception raised while updating a preview date, keeping its cause.
 */
using System;

namespace Sydalin.DAM.Core.Exceptions
{
    public class UpdatePreviewDateException : Exception
    {
        public UpdatePreviewDateException(Exception innerException) : base("UpdatePreviewDate exception", innerException)
        {

        }
    }
}

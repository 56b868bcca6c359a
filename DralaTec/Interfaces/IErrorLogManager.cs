/*
 * Logs exceptions, optionally with a dictionary of string properties as context.
 */
using System;
using System.Collections.Generic;

namespace DralaTec.Interfaces
{
    public interface IErrorLogManager
    {
        void LogException(Exception ex);

        void LogException(Exception ex, Dictionary<string, string> properties);
    }
}

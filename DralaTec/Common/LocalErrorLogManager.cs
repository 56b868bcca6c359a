/*
 * Forwards exceptions, with optional extra properties, to OnlineService for logging, through one
 * shared instance behind IErrorLogManager. A null exception is dropped.
 */
using DralaTec.Interfaces;
using System;
using System.Collections.Generic;

namespace DralaTec.Common
{
    public class LocalErrorLogManager : IErrorLogManager
    {
        private static readonly LocalErrorLogManager instance = new LocalErrorLogManager();
        public static LocalErrorLogManager Instance => instance;

        private LocalErrorLogManager()
        {
        }

        /// <summary>
        /// This is async void, so callers cannot await it or see a failure of the forwarding call.
        /// </summary>
        public async void LogException(Exception ex)
        {
            if (ex == null)
                return;
            await OnlineService.Instance.LogException(ex, null);
        }

        public async void LogException(Exception ex, Dictionary<string, string> properties)
        {
            if (ex == null)
                return;
            await OnlineService.Instance.LogException(ex, properties);
        }
    }
}

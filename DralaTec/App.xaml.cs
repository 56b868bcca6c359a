/*
 * Sets up the Xamarin.Forms app at startup. It registers process-wide handlers that send unhandled
 * and unobserved task exceptions to the local error log, and forces TLS 1.2. It accepts server
 * certificates by matching their public key. It then picks the first page from the stored session:
 * a session the server extends starts data sync and opens the initialization page, otherwise the
 * session is cleared and the login page shown. The database schema is updated last in both cases.
 */
using System.Net;
using System;
using System.Threading.Tasks;
using DralaTec.Views;
using System.Linq;
using DralaTec.Models;
using DralaTec.Configs;
using System.Net.Security;
using DralaTec.Common;

namespace DralaTec
{
    public partial class App : Xamarin.Forms.Application
    {
        public App()
        {
            InitializeComponent();

            //// Web Call exception handler
            AppDomain.CurrentDomain.UnhandledException += CurrentDomainOnUnhandledException;
            // Registered first, so exceptions left unhandled anywhere later in startup still get
            // logged.
            TaskScheduler.UnobservedTaskException += TaskSchedulerOnUnobservedTaskException;

            //// HTTPS certificate pin
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            // The result depends only on whether the certificate's public key, as a hex string, is
            // in AppConfig.ServerPublicKeys.
            ServicePointManager.ServerCertificateValidationCallback = (object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, SslPolicyErrors sslPolicy) =>
            {
                // With a null certificate the key string is null, which matches only if the list
                // itself holds null.
                string certificateHash = certificate?.GetPublicKeyString();
                // StringComparer.OrdinalIgnore - Hash-strings ignoring upper and lower case
                return AppConfig.ServerPublicKeys.Contains(certificateHash, StringComparer.OrdinalIgnoreCase);
            };

            //// Login session
            bool sessionUpdated = false;
            if (AppSession.Userdata != null)
            {
                AppSession.UpdateSessionData();
                // The returned flag alone decides which page opens below.
                sessionUpdated = OnlineService.Instance.ExtendSession(AppSession.Userdata.SessionKey);
            }

            // False both when no user data was stored and when the server refused to extend the
            // session.
            if (sessionUpdated == false)
            {
                AppSession.Userdata = null;
                AppSession.UpdateSessionData();
                this.MainPage = new Views.LoginPage();
            }
            else
            {
                //// Online/Offline mode
                DataSyncService.Instance.StartDataSyncService();
                
                this.MainPage = new InitializationPage();
            }

            //// DB
            Database.Current.UpdateDBSchema();

        }

        protected override void OnStart()
        {
        }
        
        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
        
        /// <summary>TaskSchedulerOnUnobservedTaskException</summary>
        /// <param name="sender">Sender.</param>
        /// <param name="unobservedTaskExceptionEventArgs">Unobserved task exception event arguments.</param>
        static void TaskSchedulerOnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs unobservedTaskExceptionEventArgs)
        {
           // The logged value is the InnerException, that is, the task's original
           // AggregateException, not the wrapper.
           var newExc = new Exception("TaskSchedulerOnUnobservedTaskException", unobservedTaskExceptionEventArgs.Exception);
           LocalErrorLogManager.Instance.LogException(newExc.InnerException);
        }

        /// <summary>CurrentDomainOnUnhandledException</summary>
        /// <param name="sender">Sender.</param>
        /// <param name="unhandledExceptionEventArgs">Unhandled exception event arguments.</param>
        static void CurrentDomainOnUnhandledException(object sender, UnhandledExceptionEventArgs unhandledExceptionEventArgs)
        {
            // If ExceptionObject is not an Exception, the cast gives null and null is logged.
            var newExc = new Exception("CurrentDomainOnUnhandledException", unhandledExceptionEventArgs.ExceptionObject as Exception);
            LocalErrorLogManager.Instance.LogException(newExc.InnerException);
        }
    }
}

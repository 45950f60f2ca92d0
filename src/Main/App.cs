/*
 * A lazily built singleton that shares the user and options models, a version string and
 * fatal-error reporting. Each model is loaded from its store on first read and cached after that.
 * Debug builds turn logging on and add "-α" to the version.
 */
using UnityEngine;
using Main.DataSource;
using System;

namespace Main
{
    public class App
    {
        protected UserModel _user;
        protected OptionsModel _option;
        protected static App _instance;

        /// <summary>
        /// The empty default handler lets the event be raised even when there are no subscribers.
        /// </summary>
        public event mg.Event.EventHandler<FatalError> InvokeFatalError = delegate {
            // Noop
        };

        protected App ()
        {
            // For Development
            UnityEngine.Debug.unityLogger.logEnabled = UnityEngine.Debug.isDebugBuild;
        }

        public UserModel user {
            get { return _user ?? (_user = new UserStore().LoadOrCreate()); }
        }

        public OptionsModel option {
            get { return _option ?? (_option = new OptionsStore().LoadOrCreate ()); }
        }

        public FatalError fatalError {
            set {
                // Write-only: a null value is dropped, and any other value is passed to
                // subscribers without being stored.
                if (null != value)
                {
                    InvokeFatalError (value);
                }
            }
        }

        /// <summary>
        /// The asset bundle version downloaded in this run.
        /// </summary>
        public int download { get; set; }

        public string version
        {
            get { return Debug.isDebugBuild ? Application.version + "-α" : Application.version; }
        }
        
        public static App instance {
            get { return _instance ?? (_instance = new App ()); }
        }
    }
}

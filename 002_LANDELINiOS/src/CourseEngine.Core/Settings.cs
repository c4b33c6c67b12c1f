/*
 * Settings are read from settings.json in the settings folder on first use, or start as a new
 * object with empty Filter and Compass when no file exists. Save writes them back, making the
 * folder first. SettingsData stamps each run into the same object and saves it at once, so the
 * file exists after the first start. Credential holds nothing until its InitDataAsync has run.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using CourseEngine.Core.Utilities;

namespace CourseEngine.Core
{
    /// <summary>
    /// The home screen's settings, kept in the settings folder's settings.json
    /// </summary>
    public class Settings
    {
        static Settings _default;

        /// <summary>
        /// The first read loads and caches the object, and every later caller gets that same
        /// instance, so a change made anywhere is seen by all and written by the next Save.
        /// </summary>
        public static Settings Default => _default ??= Load();

        /// <summary>The user's account as the narrated slides ask for it</summary>
        public static LANDELIN.iOS.Views.AccountState Shared { get; } = new LANDELIN.iOS.Views.AccountState();

        public string LastRun { get; set; }
        public bool ShowSGT { get; set; }
        public string Filter { get; set; } = "";
        public string Compass { get; set; } = "";

        static string FilePath => Path.Combine(Controller.SettingsPath, "settings.json");

        static Settings Load()
        {
            return File.Exists(FilePath) ? JsonUtility.FromJson<Settings>(File.ReadAllText(FilePath)) : new Settings();
        }

        public void Save()
        {
            // WriteAllText fails when the folder is missing, so the folder is created first; on
            // later saves this does nothing.
            IOUtility.Mkdirp(Controller.SettingsPath);
            File.WriteAllText(FilePath, JsonUtility.ToJson(this));
        }
    }

    /// <summary>
    /// Loads the settings at start and records this run
    /// </summary>
    public class SettingsData
    {
        public Settings Data { get; private set; }

        public Task<SettingsData> InitDataAsync(DateTime snippetDate)
        {
            Data = Settings.Default;
            // The "o" round-trip format keeps the time zone, and JsonUtility.ParseDateIso8601 can
            // read it back.
            Data.LastRun = DateTime.Now.ToString("o");
            Data.Save();
            return Task.FromResult(this);
        }
    }

    /// <summary>
    /// The app's credentials: its version
    /// </summary>
    public class Credential
    {
        public static Credential Instance { get; private set; }

        public CredentialData Data { get; private set; }

        public static Task InitDataAsync()
        {
            // Instance stays null until this has run, so readers of Credential.Instance depend on
            // this call coming first.
            Instance = new Credential { Data = new CredentialData { Version = new AppVersion { String = LANDELIN.iOS.AppConfig.VERSION } } };
            return Task.CompletedTask;
        }
    }

    public class CredentialData
    {
        public AppVersion Version { get; set; }
    }

    public class AppVersion
    {
        public string String { get; set; }
    }
}

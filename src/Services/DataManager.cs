using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using inNote.Models;

namespace inNote.Services
{
    /// <summary>
    /// Stores the settings and the notes as XML in an inNote folder under the user's
    /// application-data folder. A missing or unreadable file gives the defaults.
    /// </summary>
    public static class DataManager
    {
        // Read on each call, so the folder follows the environment the program runs in.
        private static string DataFolder => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify), "inNote");
        private static string ConfigPath => Path.Combine(DataFolder, "config.xml");
        private static string NotesPath => Path.Combine(DataFolder, "notes.xml");

        public static AppConfig LoadConfig() => Load<AppConfig>(ConfigPath) ?? new AppConfig();

        public static void SaveConfig(AppConfig config) => Save(ConfigPath, config);

        public static List<NoteModel> LoadNotes() => Load<List<NoteModel>>(NotesPath) ?? new List<NoteModel>();

        public static void SaveNotes(List<NoteModel> notes) => Save(NotesPath, notes);

        private static T? Load<T>(string path) where T : class
        {
            try
            {
                using FileStream stream = File.OpenRead(path);
                return new XmlSerializer(typeof(T)).Deserialize(stream) as T;
            }
            catch
            {
                return null;
            }
        }

        private static void Save<T>(string path, T value)
        {
            Directory.CreateDirectory(DataFolder);
            using FileStream stream = File.Create(path);
            new XmlSerializer(typeof(T)).Serialize(stream, value);
        }
    }
}

/*
 * Round-trips settings and notes through DataManager's XML files and checks the fall back to
 * defaults for missing or broken files. Each test instance points XDG_CONFIG_HOME at a fresh
 * temporary folder in its constructor, and since DataManager rebuilds its paths on every call, the
 * files land in that folder's inNote subfolder; Dispose deletes the folder afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using inNote.Models;
using inNote.Services;
using Xunit;

namespace inNote.Tests
{
    // On Linux the application-data folder follows XDG_CONFIG_HOME, so each test gets its own.
    public class DataManagerTests : IDisposable
    {
        /// <summary>
        /// A new Guid per instance, and xUnit builds one instance per test, so no test sees
        /// another's files.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "inNote-tests-" + Guid.NewGuid());

        public DataManagerTests()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _folder);
        }

        public void Dispose()
        {
            // The folder exists only if a test saved or wrote into it, so it is checked first.
            if (Directory.Exists(_folder)) Directory.Delete(_folder, true);
        }

        [Fact]
        public void SavedConfigLoadsBackWithEveryField()
        {
            // Every field differs from its default, so a value that failed to save would show up
            // as a mismatch after loading.
            var config = new AppConfig
            {
                ApplicationLanguage = "de-DE",
                StartWithWindows = true,
                ShowGuideAtStartup = false,
                DefaultAlwaysOnTop = true,
                IgnoredVersion = "2.1.0",
                UpdateUrl = "http://127.0.0.1:8765/version.txt"
            };

            DataManager.SaveConfig(config);
            AppConfig loaded = DataManager.LoadConfig();

            Assert.True(File.Exists(Path.Combine(_folder, "inNote", "config.xml")));
            Assert.Equal("de-DE", loaded.ApplicationLanguage);
            Assert.True(loaded.StartWithWindows);
            Assert.False(loaded.ShowGuideAtStartup);
            Assert.True(loaded.DefaultAlwaysOnTop);
            Assert.Equal("2.1.0", loaded.IgnoredVersion);
            Assert.Equal("http://127.0.0.1:8765/version.txt", loaded.UpdateUrl);
        }

        [Fact]
        public void MissingOrCorruptFilesGiveTheDefaults()
        {
            AppConfig missing = DataManager.LoadConfig();
            Assert.Equal(string.Empty, missing.ApplicationLanguage);
            Assert.True(missing.ShowGuideAtStartup);
            Assert.Empty(DataManager.LoadNotes());

            Directory.CreateDirectory(Path.Combine(_folder, "inNote"));
            // Truncated XML and plain text both make the deserializer throw, which Load turns into
            // the default config and an empty list.
            File.WriteAllText(Path.Combine(_folder, "inNote", "config.xml"), "<AppConfig><ShowGuideAtStartup>fa");
            File.WriteAllText(Path.Combine(_folder, "inNote", "notes.xml"), "not xml");

            AppConfig corrupt = DataManager.LoadConfig();
            Assert.Equal(string.Empty, corrupt.ApplicationLanguage);
            Assert.True(corrupt.ShowGuideAtStartup);
            Assert.Empty(DataManager.LoadNotes());
        }

        [Fact]
        public void SavedNotesLoadBackWithEveryField()
        {
            // Fractional and negative coordinates and a newline in the text check that these
            // survive XML as written.
            var note = new NoteModel
            {
                Id = Guid.NewGuid(),
                Text = "Milk\nEggs",
                X = -120.5,
                Y = 340,
                Width = 360,
                Height = 360,
                Rotation = -15,
                ColorIndex = 4,
                IsAlwaysOnTop = true,
                IsLocked = true
            };
            // Only the Id is set, so this note carries the defaults, including ColorIndex -1.
            var untouched = new NoteModel { Id = Guid.NewGuid() };

            DataManager.SaveNotes(new List<NoteModel> { note, untouched });
            List<NoteModel> loaded = DataManager.LoadNotes();

            Assert.Equal(2, loaded.Count);
            // The list comes back in saved order, so index 0 is the fully set note.
            NoteModel back = loaded[0];
            Assert.Equal(note.Id, back.Id);
            Assert.Equal("Milk\nEggs", back.Text);
            Assert.Equal(-120.5, back.X);
            Assert.Equal(340, back.Y);
            Assert.Equal(360, back.Width);
            Assert.Equal(360, back.Height);
            Assert.Equal(-15, back.Rotation);
            Assert.Equal(4, back.ColorIndex);
            Assert.True(back.IsAlwaysOnTop);
            Assert.True(back.IsLocked);
            // A note never coloured keeps black text after a restart.
            Assert.Equal(-1, loaded[1].ColorIndex);
        }
    }
}

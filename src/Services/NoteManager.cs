/*
 * Keeps the single list of notes loaded from notes.xml and one window per note id. Every model in
 * the list is subscribed to Note_PropertyChanged, so any change to any note rewrites the whole
 * file, and CreateNewNote and DeleteNote also save right after changing the list. OpenNoteWindow
 * creates each window over a NoteViewModel wrapping its model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using inNote.Models;
using inNote.ViewModels;
using inNote.Views;

namespace inNote.Services
{
    /// <summary>
    /// Holds the saved notes and their open windows, and saves the list on every change of a note.
    /// </summary>
    public class NoteManager
    {
        private static NoteManager? _instance;
        /// <summary>
        /// Created on first access, which is when notes.xml is read.
        /// </summary>
        public static NoteManager Instance => _instance ??= new NoteManager();

        private readonly Dictionary<Guid, MainWindow> _windows = new Dictionary<Guid, MainWindow>();

        public List<NoteModel> Notes { get; }

        private NoteManager()
        {
            Notes = DataManager.LoadNotes();
            foreach (NoteModel note in Notes)
            {
                note.PropertyChanged += Note_PropertyChanged;
            }
        }

        public void CreateNewNote()
        {
            // The size of the window in MainWindow.xaml, centred on the primary screen.
            double size = 360;
            // On a 1920 by 1080 primary screen the note starts at X = (1920 - 360) / 2 = 780 and Y
            // = (1080 - 360) / 2 = 360.
            var note = new NoteModel
            {
                Id = Guid.NewGuid(),
                X = (SystemParameters.PrimaryScreenWidth - size) / 2,
                Y = (SystemParameters.PrimaryScreenHeight - size) / 2,
                Width = size,
                Height = size,
                IsAlwaysOnTop = DataManager.LoadConfig().DefaultAlwaysOnTop
            };
            note.PropertyChanged += Note_PropertyChanged;
            Notes.Add(note);
            DataManager.SaveNotes(Notes);
            OpenNoteWindow(note);
        }

        public void OpenNoteWindow(NoteModel note)
        {
            // At start the guide may already have opened a note that App's loop reaches again.
            if (_windows.ContainsKey(note.Id)) return;

            var window = new MainWindow
            {
                DataContext = new NoteViewModel(note),
                Left = note.X,
                Top = note.Y,
                Width = note.Width,
                Height = note.Height
            };
            _windows[note.Id] = window;
            window.Show();
        }

        public void DeleteNote(Guid id)
        {
            NoteModel? note = Notes.Find(n => n.Id == id);
            if (note != null)
            {
                // Unsubscribing before removal stops later changes to the dropped model from
                // rewriting notes.xml.
                note.PropertyChanged -= Note_PropertyChanged;
                Notes.Remove(note);
                DataManager.SaveNotes(Notes);
            }

            if (_windows.TryGetValue(id, out MainWindow? window))
            {
                // Removed before closing so the id no longer counts as open in OpenNoteWindow.
                _windows.Remove(id);
                window.Close();
            }
        }

        private void Note_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Saves the whole list, whichever note changed.
            DataManager.SaveNotes(Notes);
        }
    }
}

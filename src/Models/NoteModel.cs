/*
 * Holds one note's text, position, size, rotation, colour and window flags, and reports every real
 * change through PropertyChanged. Each property setter passes through SetField, which drops writes
 * equal to the current value, so a save triggered by the event happens only when something
 * differs. Ids are not generated here: a new model keeps Guid.Empty until a caller sets Id.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace inNote.Models
{
    /// <summary>
    /// One saved note. Every setter raises PropertyChanged on a change, which NoteViewModel
    /// re-raises and NoteManager saves.
    /// </summary>
    public class NoteModel : INotifyPropertyChanged
    {
        private Guid _id;
        private string _text = string.Empty;
        private double _x;
        private double _y;
        private double _width;
        private double _height;
        private double _rotation;
        // -1 until the menu sets a colour, so the text stays black.
        private int _colorIndex = -1;
        private bool _isAlwaysOnTop;
        private bool _isLocked;

        public Guid Id { get => _id; set => SetField(ref _id, value); }

        public string Text { get => _text; set => SetField(ref _text, value); }

        public double X { get => _x; set => SetField(ref _x, value); }

        public double Y { get => _y; set => SetField(ref _y, value); }

        public double Width { get => _width; set => SetField(ref _width, value); }

        public double Height { get => _height; set => SetField(ref _height, value); }

        public double Rotation { get => _rotation; set => SetField(ref _rotation, value); }

        public int ColorIndex { get => _colorIndex; set => SetField(ref _colorIndex, value); }

        public bool IsAlwaysOnTop { get => _isAlwaysOnTop; set => SetField(ref _isAlwaysOnTop, value); }

        public bool IsLocked { get => _isLocked; set => SetField(ref _isLocked, value); }

        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// CallerMemberName fills propertyName with the calling property's name, so setting Text
        /// raises PropertyChanged for "Text".
        /// </summary>
        private void SetField<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
        {
            // Comparing first keeps repeated writes silent: setting X to 10 twice raises the event
            // once.
            if (EqualityComparer<T>.Default.Equals(field, value)) return;
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

/*
 * Wraps a NoteModel for binding. Every public property reads and writes straight through to the
 * wrapped model, so the view model keeps no copies of note state. Setters write only when the
 * value differs, then raise PropertyChanged under the property's name. Changes the model announces
 * itself are relayed under the same name, so bindings hear about edits made from either side.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using inNote.Models;

namespace inNote.ViewModels
{
    public class NoteViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Required and set once in the constructor, where a null model is rejected, so every
        /// getter can dereference it.
        /// </summary>
        private readonly NoteModel _model;

        public NoteViewModel(NoteModel model)
        {
            _model = model ?? throw new ArgumentNullException(nameof(model));
            // Subscribing here lets edits made directly on the model, not through these setters,
            // still reach bindings to this view model.
            _model.PropertyChanged += OnModelPropertyChanged;
        }

        public Guid Id => _model.Id;

        public string Text
        {
            get => _model.Text;
            set
            {
                // Skips both the write and the notification when the value is unchanged, so
                // assigning the same text again causes no binding update.
                if (_model.Text != value)
                {
                    _model.Text = value;
                    OnPropertyChanged(nameof(Text));
                }
            }
        }

        public double X
        {
            get => _model.X;
            set
            {
                if (_model.X != value)
                {
                    _model.X = value;
                    OnPropertyChanged(nameof(X));
                }
            }
        }

        public double Y
        {
            get => _model.Y;
            set
            {
                if (_model.Y != value)
                {
                    _model.Y = value;
                    OnPropertyChanged(nameof(Y));
                }
            }
        }

        public double Width
        {
            get => _model.Width;
            set
            {
                if (_model.Width != value)
                {
                    _model.Width = value;
                    OnPropertyChanged(nameof(Width));
                }
            }
        }

        public double Height
        {
            get => _model.Height;
            set
            {
                if (_model.Height != value)
                {
                    _model.Height = value;
                    OnPropertyChanged(nameof(Height));
                }
            }
        }

        public double Rotation
        {
            get => _model.Rotation;
            set
            {
                if (_model.Rotation != value)
                {
                    _model.Rotation = value;
                    OnPropertyChanged(nameof(Rotation));
                }
            }
        }

        public int ColorIndex
        {
            get => _model.ColorIndex;
            set
            {
                if (_model.ColorIndex != value)
                {
                    _model.ColorIndex = value;
                    OnPropertyChanged(nameof(ColorIndex));
                }
            }
        }

        public bool IsAlwaysOnTop
        {
            get => _model.IsAlwaysOnTop;
            set
            {
                if (_model.IsAlwaysOnTop != value)
                {
                    _model.IsAlwaysOnTop = value;
                    OnPropertyChanged(nameof(IsAlwaysOnTop));
                }
            }
        }

        public bool IsLocked
        {
            get => _model.IsLocked;
            set
            {
                if (_model.IsLocked != value)
                {
                    _model.IsLocked = value;
                    OnPropertyChanged(nameof(IsLocked));
                }
            }
        }

        /// <summary>
        /// Forwards the model's property name unchanged. This matches a binding only because each
        /// property here has the same name as the model property it wraps.
        /// </summary>
        private void OnModelPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(e.PropertyName);
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Setters pass the name explicitly. Without an argument, CallerMemberName fills in the
        /// calling member's name.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

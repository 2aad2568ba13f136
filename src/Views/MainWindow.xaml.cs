/*
 * Code-behind for a note window driven by the right mouse button. A press in one of the note's
 * corners starts rotation, a press elsewhere starts moving the window, and a press and release
 * with no effective movement opens the note's context menu. The press, move and release handlers
 * share the mode flags, _hasMoved and the click position. The press captures the mouse so moves
 * and the release still arrive when the cursor leaves the window. Position and rotation are
 * written to the NoteViewModel in DataContext. Typing is kept inside the note by shrinking the
 * font and, as a last resort, cutting the text.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using inNote.ViewModels;
using inNote.Services;
using inNote.Models;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Documents;

namespace inNote.Views
{
    public partial class MainWindow : Window
    {
        private bool _isDragging = false;
        /// <summary>
        /// Set by a drag past the 3-pixel threshold or by any rotation change. The release handler
        /// opens the context menu only while this is still false.
        /// </summary>
        private bool _hasMoved = false;
        private Point _clickPosition;

        /// <summary>
        /// Stays null when the .cur resource is not found, and every use falls back to the arrow
        /// cursor.
        /// </summary>
        private Cursor _rotateCursor;
        private bool _isRotating = false;
        /// <summary>
        /// The mouse angle around the window centre (radians) and the note rotation (degrees), both
        /// taken at the press. Each move computes the rotation from these rather than adding up
        /// small steps.
        /// </summary>
        private double _initialMouseAngle = 0;
        private double _initialRotation = 0;

        public MainWindow()
        {
            InitializeComponent();

            PreviewMouseRightButtonDown += MainWindow_PreviewMouseRightButtonDown;
            PreviewMouseMove += MainWindow_PreviewMouseMove;
            PreviewMouseRightButtonUp += MainWindow_PreviewMouseRightButtonUp;

            // Charger le curseur personnalisé
            var cursorStream = Application.GetResourceStream(new Uri("/Assets/rotate_cursor.cur", UriKind.Relative));
            if (cursorStream != null)
            {
                _rotateCursor = new Cursor(cursorStream.Stream);
            }

            // Ajuster la taille du texte une fois la zone de saisie chargée
            NoteTextBox.Loaded += (s, e) =>
            {
                _lastValidText = NoteTextBox.Text;
                AdjustFontSizeToFit(NoteTextBox);
             };
        }

        private void MainWindow_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!(this.DataContext is NoteViewModel vm)) return;

            _clickPosition = e.GetPosition(this);
            _hasMoved = false;

            // A locked note still captures the mouse and handles the press. With both modes off,
            // the move handler does nothing, so the release opens the context menu instead of
            // moving or rotating the note.
            if (vm.IsLocked)
            {
                _isDragging = false;
                _isRotating = false;
                this.CaptureMouse();
                e.Handled = true;
                return;
            }
            
            var relativePos = e.GetPosition(NoteCanvas);
            if (IsInCorner(relativePos))
            {
                _isRotating = true;
                _isDragging = false;
                this.Cursor = _rotateCursor ?? Cursors.Arrow; // Repli sur arrow si l'icône .cur n'est pas prête

                // Calculer l'angle initial du curseur sur le centre de la note
                Point center = new Point(this.Width / 2, this.Height / 2);
                var mousePos = e.GetPosition(this);
                _initialMouseAngle = Math.Atan2(mousePos.Y - center.Y, mousePos.X - center.X);
                _initialRotation = vm.Rotation;
            }
            else
            {
                _isDragging = true;
                _isRotating = false;
                this.Cursor = Cursors.Hand;
            }

            this.CaptureMouse();
            e.Handled = true;
        }

        private void MainWindow_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (!(this.DataContext is NoteViewModel vm)) return;

            if (vm.IsLocked) return; // Verrouillé, pas de drag ou rotation

            // With no gesture in progress, moves only update the hover cursor, showing which
            // action a press would start.
            if (!_isDragging && !_isRotating)
            {
                var relativePos = e.GetPosition(NoteCanvas);
                if (IsInCorner(relativePos))
                {
                    this.Cursor = _rotateCursor ?? Cursors.Arrow;
                }
                else
                {
                    this.Cursor = Cursors.Hand;
                }
                return;
            }

            if (_isRotating && e.RightButton == MouseButtonState.Pressed)
            {
                // Rotation calculation
                var p = e.GetPosition(this);
                Point center = new Point(this.Width / 2, this.Height / 2);
                double currentMouseAngle = Math.Atan2(p.Y - center.Y, p.X - center.X);
                // Atan2 returns radians, and a move across its plus or minus pi seam is brought back
                // into -180..180 degrees so it does not jump by 360. Example: 0.1 rad of travel is
                // about 5.73 degrees.
                double deltaAngle = (currentMouseAngle - _initialMouseAngle) * (180 / Math.PI);
                if (deltaAngle > 180) deltaAngle -= 360;
                if (deltaAngle < -180) deltaAngle += 360;
                // Example: from 0 degrees, 0.2 rad of mouse travel is 11.46 degrees, and 11.46 / 5
                // rounds to 2, giving 10.
                double newRotation = _initialRotation + deltaAngle;

                newRotation = Math.Round(newRotation / 5.0) * 5.0; // Pas de 5°
                
                // Clamping after snapping means the value written is always one of -15, -10, -5,
                // 0, 5, 10 or 15.
                if (newRotation > 15.0) newRotation = 15.0;
                if (newRotation < -15.0) newRotation = -15.0;

                // Writing only on a real change keeps PropertyChanged quiet while the mouse stays
                // within one 5-degree step. It also marks the gesture as a rotation, so no menu
                // opens on release.
                if (vm.Rotation != newRotation)
                {
                    vm.Rotation = newRotation;
                    _hasMoved = true;
                }
                return;
            }

            if (_isDragging && e.RightButton == MouseButtonState.Pressed)
            {
                var p = e.GetPosition(this);
                // Movement of 3 pixels or less on both axes still counts as a click, so a slightly
                // shaky right click opens the menu.
                if (Math.Abs(p.X - _clickPosition.X) > 3 || Math.Abs(p.Y - _clickPosition.Y) > 3)
                {
                    _hasMoved = true;
                    // The cursor on screen in device-independent units, like Left, Top and the bounds.
                    var point = new Point(this.Left + p.X, this.Top + p.Y);

                    // Equivalent to Left + (p.X - _clickPosition.X), which shifts the window by
                    // how far the cursor has moved from the grabbed point. Example: grabbed at x
                    // 50, cursor now at x 80, Left 200 gives a new Left of 230.
                    double targetLeft = point.X - _clickPosition.X;
                    double targetTop = point.Y - _clickPosition.Y;

                    // Bounds Checking (Maintain at least 100px visible on the screen)
                    double minX = SystemParameters.VirtualScreenLeft;
                    double minY = SystemParameters.VirtualScreenTop;
                    double maxX = SystemParameters.VirtualScreenLeft + SystemParameters.VirtualScreenWidth;
                    double maxY = SystemParameters.VirtualScreenTop + SystemParameters.VirtualScreenHeight;

                    double currentWidth = this.ActualWidth > 0 ? this.ActualWidth : 360; // Window visual size is 360x360 now
                    double currentHeight = this.ActualHeight > 0 ? this.ActualHeight : 360;

                    double safeMargin = 100;

                    // Keeps at least safeMargin units of the window on the virtual screen.
                    // Example: a virtual screen from 0 to 1920 and a 360-wide window allow Left
                    // from -260 to 1820.
                    targetLeft = Math.Max(minX - currentWidth + safeMargin, Math.Min(targetLeft, maxX - safeMargin));
                    targetTop = Math.Max(minY - currentHeight + safeMargin, Math.Min(targetTop, maxY - safeMargin));

                    this.Left = targetLeft;
                    this.Top = targetTop;

                    // Synchronize with ViewModel
                    vm.X = this.Left;
                    vm.Y = this.Top;
                }
            }
        }

        private void MainWindow_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            _isDragging = false;
            _isRotating = false;
            this.ReleaseMouseCapture();
            this.Cursor = Cursors.Arrow;

            if (!_hasMoved)
            {
                // The menu comes from the window's resources and is placed against the window. If
                // the resource is not found, nothing opens.
                if (this.FindResource("NoteContextMenu") is ContextMenu contextMenu)
                {
                    contextMenu.PlacementTarget = this;
                    contextMenu.IsOpen = true;
                }
            }
            e.Handled = true;
        }

        public static readonly RoutedCommand ChangeColorCommand = new RoutedCommand();

        public static readonly RoutedCommand ShowDeleteConfirmCommand = new RoutedCommand();

        private void ClearAll_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            NoteTextBox.Clear();
            NoteTextBox.Focus();
        }

        private void ChangeColor_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The parameter can be any object and is parsed from its string form. A missing or
            // non-numeric parameter leaves the color unchanged.
            if (e.Parameter != null && int.TryParse(e.Parameter.ToString(), out int colorIndex))
            {
                if (DataContext is NoteViewModel vm)
                    vm.ColorIndex = colorIndex;
                else if (DataContext is NoteModel model) // fallback
                    model.ColorIndex = colorIndex;
            }
        }

        private void ToggleMenuItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Ne fermera pas le menu parent grâce à StaysOpenOnClick="True" sur le vrai MenuItem,
            // mais on s'assure qu'il est bien coché et push sa liaison
            if (sender is MenuItem menuItem)
            {
                menuItem.IsChecked = !menuItem.IsChecked;
                menuItem.GetBindingExpression(MenuItem.IsCheckedProperty)?.UpdateSource();
                e.Handled = true; // Empêche la propagation jusqu'au parent qui ferme normalement le ContextMenu
            }
        }

        private void ToggleMenuItem_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // On marque l'évènement comme traité pour éviter que le clic du MenuItem ne ferme le menu.
            e.Handled = true;
        }

        /// <summary>
        /// Treats the note as a fixed 283-unit square and tests for a 35-unit square at any corner.
        /// Example: (10, 270) is left (10 &lt;= 35) and bottom (270 &gt;= 248), so it is a corner;
        /// (140, 10) is top but on neither side, so it is not.
        /// </summary>
        private bool IsInCorner(Point p)
        {
            double cornerSize = 35;
            double noteSize = 283;
            bool isTop = p.Y <= cornerSize;
            bool isBottom = p.Y >= noteSize - cornerSize;
            bool isLeft = p.X <= cornerSize;
            bool isRight = p.X >= noteSize - cornerSize;

            return (isTop || isBottom) && (isLeft || isRight);
        }

        private void ShowDeleteConfirm_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var dlg = new DeleteConfirmationWindow { Owner = this };
            dlg.ShowDialog();

            // The dialog is modal, so Result is read only after it closes. Deletion goes through
            // NoteManager by Id, and a DataContext that is not a NoteViewModel deletes nothing.
            if (dlg.Result)
            {
                if (DataContext is NoteViewModel vm)
                {
                    NoteManager.Instance.DeleteNote(vm.Id);
                }
            }
        }

        private string _lastValidText = string.Empty;

        private void NoteTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!(sender is TextBox tb)) return;
            // Changes before the box is loaded are skipped; the Loaded handler in the constructor
            // does the first fit.
            if (!tb.IsLoaded) return;

            AdjustFontSizeToFit(tb);

            // Anti-débordement strict : si le texte ne rentre toujours pas à la taille minimale,
            // on garde le plus long début de texte qui tient (recherche dichotomique).
            if (tb.ExtentHeight > 253)
            {
                // Assigning tb.Text during the search raises TextChanged, so the handler is
                // detached until the final text is set, to avoid re-entering itself.
                tb.TextChanged -= NoteTextBox_TextChanged;

                string fullText = tb.Text;
                int low = 0;
                int high = fullText.Length;
                int bestLength = 0;

                // Fixed at the minimum size with its 0.88 line height (20 × 0.88 = 17.6), so each
                // trial prefix is measured as AdjustFontSizeToFit would leave it at its floor.
                tb.FontSize = 20;
                System.Windows.Documents.Block.SetLineHeight(tb, 17.6);

                // Binary search over prefix lengths, keeping in bestLength the longest prefix
                // found to fit; it relies on height never shrinking as the prefix grows. Example:
                // 100 characters take about seven layout passes instead of one per character.
                while (low <= high)
                {
                    int mid = low + (high - low) / 2;
                    tb.Text = fullText.Substring(0, mid);
                    // Forces a measure pass so ExtentHeight reflects the prefix just assigned.
                    tb.UpdateLayout();

                    if (tb.ExtentHeight <= 253)
                    {
                        bestLength = mid;
                        low = mid + 1;
                    }
                    else
                    {
                        high = mid - 1;
                    }
                }

                tb.Text = fullText.Substring(0, bestLength);
                // Refits from the largest size, since the kept text may fit at a size above 20.
                AdjustFontSizeToFit(tb);
                tb.CaretIndex = tb.Text.Length;
                tb.TextChanged += NoteTextBox_TextChanged;
            }

            _lastValidText = tb.Text;
        }

        private void AdjustFontSizeToFit(TextBox textBox)
        {
            // Starts at 50 on every call and steps down by 2 (50, 48, ... 20), re-measuring after
            // each step, so shorter text grows back to the largest size that fits. Line height
            // stays at 0.88 of the font size under BlockLineHeight, for example 44 at 50.
            double maxFontSize = 50;
            textBox.FontSize = maxFontSize;
            System.Windows.Documents.Block.SetLineStackingStrategy(textBox, System.Windows.LineStackingStrategy.BlockLineHeight);
            System.Windows.Documents.Block.SetLineHeight(textBox, maxFontSize * 0.88);
            textBox.UpdateLayout();

            double maxHeight = 253;
            // Stops at 20 even if the text still overflows; NoteTextBox_TextChanged handles that
            // case by trimming.
            while (textBox.ExtentHeight > maxHeight && maxFontSize > 20)
            {
                maxFontSize -= 2;
                if (maxFontSize < 20) maxFontSize = 20;
                textBox.FontSize = maxFontSize;
                System.Windows.Documents.Block.SetLineHeight(textBox, maxFontSize * 0.88);
                textBox.UpdateLayout();
            }
        }

        private void Help_Click(object sender, RoutedEventArgs e)
        {
            // The help and about windows are modal and owned by the note, so they open over it and
            // block it until closed.
            var guide = new GuideWindow { Owner = this };
            guide.ShowDialog();
        }

        private void About_Click(object sender, RoutedEventArgs e)
        {
            var about = new AboutWindow { Owner = this };
            about.ShowDialog();
        }
    }
}

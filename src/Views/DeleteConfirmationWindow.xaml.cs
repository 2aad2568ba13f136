/*
 * Modal confirm dialog: Result stays false unless Delete is clicked, so closing the window any
 * other way counts as cancel.
 */
using System.Windows;

namespace inNote.Views
{
    public partial class DeleteConfirmationWindow : Window
    {
        public bool Result { get; private set; } = false;

        public DeleteConfirmationWindow()
        {
            InitializeComponent();
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            Result = true;
            this.Close();
        }

        private void Cancel_Click(object? sender, RoutedEventArgs e)
        {
            Result = false;
            this.Close();
        }
    }
}

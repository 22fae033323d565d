// Stand-in for MahApps.Metro (not served here), written from its callers.
namespace MahApps.Metro.Controls.Dialogs
{
    /// <summary>
    /// Options for a message dialog. The stand-in dialog is a plain message box, which
    /// shows its own button captions; it honours DefaultButtonFocus only.
    /// </summary>
    public class MetroDialogSettings
    {
        public MetroDialogSettings()
        {
            AffirmativeButtonText = "OK";
            NegativeButtonText = "Cancel";
            FirstAuxiliaryButtonText = "Cancel";
            SecondAuxiliaryButtonText = "Cancel";
            DefaultButtonFocus = MessageDialogResult.Affirmative;
        }

        public string AffirmativeButtonText { get; set; }

        public string NegativeButtonText { get; set; }

        public string FirstAuxiliaryButtonText { get; set; }

        public string SecondAuxiliaryButtonText { get; set; }

        public MessageDialogResult DefaultButtonFocus { get; set; }
    }
}

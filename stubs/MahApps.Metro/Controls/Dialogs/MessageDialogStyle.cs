// Stand-in for MahApps.Metro (not served here), written from its callers.
namespace MahApps.Metro.Controls.Dialogs
{
    /// <summary>
    /// Which buttons a message dialog offers.
    /// </summary>
    public enum MessageDialogStyle
    {
        Affirmative = 0,
        AffirmativeAndNegative = 1,
        AffirmativeAndNegativeAndSingleAuxiliary = 2,
        AffirmativeAndNegativeAndDoubleAuxiliary = 3
    }
}

/*
 * Enumerates SMTP provider choices; _163 starts with an underscore because identifiers cannot
 * begin with a digit.
 */
namespace SyvoRo.Windows.Controls
{
    public enum SmtpType
    {
        Gmail,
        QQ,
        HotMail,
        Sina,
        _163
    }
}

/// <summary>
/// Error kinds that ErrorPanel.Show maps to localized messages.
/// </summary>
public enum ErrorType
{
    InternetIsRequired,
    LoginIsRequired,
    NoOpponent
}

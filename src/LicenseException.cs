namespace GalvoRix
{
    /// <summary>
    /// Thrown when a licence check fails; its message is shown to the user, as markup.
    /// </summary>
    public class LicenseException : System.Exception
    {
        public LicenseException(string message) : base(message)
        {
        }
    }
}

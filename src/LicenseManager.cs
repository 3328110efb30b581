using System;
using System.Configuration;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace GalvoRix
{
    /// <summary>
    /// Checks the licence keys of GalvoRix products.
    /// </summary>
    public class LicenseManager
    {
        public static readonly LicenseManager Instance = new LicenseManager();

        /// <summary>
        /// Modulus of the vendor's RSA public key (exponent 65537). Keys are signed with its private
        /// half, which is not kept here.
        /// </summary>
        private const string PUBLIC_KEY_MODULUS = "rZFhMJ9droyhFDM1ho7KdOAUPcGJoWnDm5lSvPdxOSEzz1OfRp9/gueCmI3dNvovm/64iiuW3XTsJrB5mK8TeamWdGTY+46KOUyEhBTPN48ZYPnojgU3lv+G+fN6KytFb929hG/KqlqdU9bjbsfTXZLUVdyCCT0J65OBaJizk+XNrhmvt0m6l+MiWQvhMP1k86eNtShHdDSCxLWIPF/ML5rxnSwEw2mxqMCwUKum6rqKIt6bOuAnrmGTfwZWhwNLyISee/8FDScSVUOTPUf/oF45lGduT2gkpIWmmOc31QVF2Fb0gmeuCfAxXhGI5ahfvh/Uods3r78ihl0cSiwSfQ==";

        /// <summary>
        /// A key is the appSettings value named after the product: its expiry date (yyyy-MM-dd), a
        /// colon, and the Base64 RSA SHA-256 signature of "product:date".
        /// </summary>
        /// <returns>true while the key's date has not passed and its signature verifies; false
        /// otherwise, and for a missing or malformed key</returns>
        public bool ValidateKey(string product)
        {
            string[] _Parts = (ConfigurationManager.AppSettings[product] ?? "").Split(':');
            DateTime _Expiry;
            if (_Parts.Length != 2 || !DateTime.TryParseExact(_Parts[0], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out _Expiry) || _Expiry < DateTime.Today)
                return false;

            try
            {
                using (RSA _Rsa = RSA.Create())
                {
                    _Rsa.ImportParameters(new RSAParameters { Modulus = Convert.FromBase64String(PUBLIC_KEY_MODULUS), Exponent = new byte[] { 1, 0, 1 } });
                    return _Rsa.VerifyData(Encoding.UTF8.GetBytes(product + ":" + _Parts[0]), Convert.FromBase64String(_Parts[1]), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                }
            }
            catch (Exception e) when (e is FormatException || e is CryptographicException)
            {
                return false;
            }
        }
    }
}

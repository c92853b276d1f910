/*
 * Checks a nine-digit tax number by its check digit, and tells whether an installed version is at
 * least the latest one.
 */
using CardScanner.Resources.Languages;
using CardScanner.Validations;
using System.Text.RegularExpressions;

namespace CardScanner.Helpers
{
    public static class Validators
    {
        public static bool ValidateAfm(string afm)
        {
            var vatToValidate = new ValidatableObject<string>() { Value = afm };
            if (string.IsNullOrEmpty(vatToValidate.Value))
            {
                vatToValidate.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = AppResources.EmptyVAT });
                return false;
            }
            else
            {
                if (!vatToValidate.IsValid || afm.Length != 9 || afm == "000000000")
                    return false;

                var numericRegex = new Regex(@"^\d+$");
                if (!numericRegex.IsMatch(afm))
                    return false;

                var intAfm = afm.Substring(0, 8);

                var check = 0;
                for (var i = 0; i < intAfm.Length; i++)
                {
                    var digit = int.Parse($"{intAfm[i]}");
                    // Shifting left by 8 - i weights the first eight digits by 256, 128, 64 and so
                    // on down to 2. For 123456783 the weighted sum is 1004.
                    check += digit << (8 - i);
                }

                var mod11 = check % 11;

                var lastCheckDigit = int.Parse($"{afm[8]}");

                // Taking the remainder mod 10 maps a remainder of 10 to check digit 0. For
                // 123456783, 1004 % 11 = 3, which matches the last digit 3, so the number passes.
                return mod11 % 10 == lastCheckDigit;
            }
        }


        public static bool VersionComparison(string installedVersionNumber, string latestVersionNumber)
        {
            bool stable = true;

            Version installedVersion = new Version(installedVersionNumber);
            Version latestVersion = new Version(latestVersionNumber);
            // System.Version compares each component numerically, so "1.2" is older than "1.10"
            // and the result is false. A malformed string throws.
            if (installedVersion < latestVersion)
            {
                stable = false;
            }
            return stable;
        }
    }
}

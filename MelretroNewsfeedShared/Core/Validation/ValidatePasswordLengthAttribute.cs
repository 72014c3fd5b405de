/*
 * Validates a password as a string of at least MinCharacters characters. That limit is one static
 * value shared by every use of the attribute, six until set, and IsValid and FormatErrorMessage
 * read it when they run, so changing it affects all later checks.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Globalization;

namespace Melretro.Newsfeed.Core.Validation
{
    /// <summary>
    /// A password must have at least MinCharacters characters (set by the page that asks for it).
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public sealed class ValidatePasswordLengthAttribute : ValidationAttribute
    {
        private const string DefaultErrorMessage = "'{0}' must be at least {1} characters long.";

        static ValidatePasswordLengthAttribute()
        {
            MinCharacters = 6;
        }

        public ValidatePasswordLengthAttribute()
            : base(DefaultErrorMessage)
        {
        }

        public static int MinCharacters { get; set; }

        public override string FormatErrorMessage(string name)
        {
            return String.Format(CultureInfo.CurrentCulture, ErrorMessageString, name, MinCharacters);
        }

        public override bool IsValid(object value)
        {
            var password = value as string;
            // Null or any non-string value fails; with six, "abc123" passes and "abc12" fails.
            return password != null && password.Length >= MinCharacters;
        }
    }
}

/*
 * Accepts any user name and password: the override of UserNamePasswordValidator.Validate has an
 * empty body and never throws.
 */
using System.IdentityModel.Selectors;
using System.IdentityModel;
using System.IdentityModel.Tokens;
using System.Security.Principal;
using Melretro.CoreServices.Common;
using Melretro.CoreServices.Helpers;
using PluginCommon.Authentication;
using Melretro.CoreServices.Properties;

namespace Melretro.CoreServices.Authentication
{
    public class CustomUserValidator : UserNamePasswordValidator
    {
        public override void Validate(string userName, string password)
        {
           
        }
    }
}

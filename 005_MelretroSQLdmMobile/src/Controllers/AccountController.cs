/*
 * Handles sign-in, sign-up and sign-out for the mobile site. The GET LogIn fills in the form from
 * demo settings or from an email cookie. The POST LogIn first stores what the client reports about
 * itself in the session through InitializeSessionValues, then asks UIProcess to validate the user.
 * It turns each ValidateUserResult or caught exception into a redirect, the Disabled view or a
 * model error. A successful login sets the forms-auth cookie and writes or expires the email
 * cookie that the next GET LogIn reads. Signup follows the same session-then-UIProcess order, and
 * two JSON actions answer availability checks for email and profile name.
 */
using System;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Web.Mvc;
using System.Web.Security;
using Melretro.Newsfeed.Core.Validation;
using Melretro.SQLdm.Mobile.Helpers;
using Melretro.SQLdm.Mobile.Models;
using Melretro.SQLdm.Mobile.Properties;
using Melretro.Newsfeed.Shared.DataModel;
using Elmah;

namespace Melretro.SQLdm.Mobile.Controllers
{
    /// <summary>
    /// NoStore with Duration 0 keeps these responses out of any cache, so login forms and their
    /// results are built fresh for each request.
    /// </summary>
    [OutputCache(NoStore = true, Duration = 0, VaryByParam = "*")]
    public class AccountController : ControllerBase
    {
        /// <summary>
        /// Cookie that holds the last signed-in email; InsertEmailCookie writes it and the GET
        /// LogIn reads it to fill in the name.
        /// </summary>
        private const string EMAILCOOKIE = "emailaddress";

        #region Action Methods

        protected override void Initialize(System.Web.Routing.RequestContext requestContext)
        {
            base.Initialize(requestContext);           
        }

        public ActionResult LogIn()
        {
            return ExceptionHelper.HandleExceptions(() =>
            {
                LogOnModel model = null;
                string email = null;

                // Without this check a missing cookie would throw on .Value; when the browser sent
                // none, email stays null.
                if (Request.Cookies[EMAILCOOKIE] != null) 
                    email = Request.Cookies[EMAILCOOKIE].Value;

                // Demo settings win over the cookie: when DemoUserName is set, the demo name and
                // password are used and the cookie is ignored. When neither applies, model stays
                // null and the view shows an empty form.
                if (!string.IsNullOrEmpty(Properties.Settings.Default.DemoUserName))
                {
                    model = new LogOnModel()
                                {
                                    Name = Properties.Settings.Default.DemoUserName,
                                    Password = Properties.Settings.Default.DemoUserPassword,
                                    RememberMe = true
                                };
                }
                else if (!string.IsNullOrEmpty(email)) // if cookie material exists
                {
                    // Only the name comes from the cookie; the password field is left empty.
                    model = new LogOnModel()
                                {
                                    Name = email, Password = string.Empty, RememberMe = true
                                };
                }

                // The back item points at this login URL with its current route values.
                SetupBreadCrumb(new NavigationItem() { Caption = "Back", Url = HttpContext.Request.Url.ToString(), Values = Url.RequestContext.RouteData.Values });
                return View(model);
            });
        }

        [HttpPost]
        [ValidateOnlyIncomingValues]
        public ActionResult LogIn(LogOnModel model, string returnUrl)
        {
            return ExceptionHelper.HandleExceptions(() =>
            {
                // An invalid model skips all of the login work and falls through to redisplay the
                // form with its validation errors.
                if (ModelState.IsValid)
                {
                    try
                    {
                        // Session values are set before validation, so they are stored even when
                        // login fails; IsLargeFormFactor is needed below to choose the redirect.
                        InitializeSessionValues(model);
                        ValidateUserResult result = 
                            UIProcess.ValidateUser(model);

                        if (result == ValidateUserResult.Success) 
                        {
                            FormsAuthentication.SetAuthCookie(model.Name, model.RememberMe);

                            // With RememberMe the cookie lasts 30 days; otherwise it is
                            // overwritten with an empty value that expired a day ago, which makes
                            // the browser drop it.
                            if (model.RememberMe)
                                InsertEmailCookie(model.Name, DateTime.Now.AddDays(30));
                            else
                                InsertEmailCookie(string.Empty, DateTime.Now.AddDays(-1));

                            // The conditions short-circuit, so the string tests run only after
                            // IsLocalUrl passes. returnUrl is followed only if it is local, longer
                            // than "/", starts with one slash but not "//" or "/\", and contains
                            // "story" in any case. Example: "/Story/Story/12" passes, "//x/story"
                            // fails the "//" test, and "/Home" fails the "story" test and takes
                            // the default branch.
                            if (Url.IsLocalUrl(returnUrl) &&
                                returnUrl.Length > 1 &&
                                returnUrl.StartsWith("/") &&
                                !returnUrl.StartsWith("//") &&
                                !returnUrl.StartsWith("/\\") &&
                                returnUrl.ToLowerInvariant().Contains("story") 
                                )
                            {
                                // The breadcrumb stack is reset to a single Home entry so that
                                // going back from the story leads to Home.
                                SessionHandler.BreadCrumbs.Clear();
                                SessionHandler.BreadCrumbs.Push(new NavigationItem() { Caption = "Home", Url = Url.Action("Index", "Home") });
                                return Redirect(returnUrl);
                            }
                            else 
                            {
                                // IsLargeFormFactor was just set from width times height. Large
                                // screens go to MyServers with filter 1 and grouping, after the
                                // breadcrumbs are reset. Small screens go to Home and keep their
                                // breadcrumbs.
                                if (SessionHandler.IsLargeFormFactor)
                                {
                                    SessionHandler.BreadCrumbs.Clear();
                                    SessionHandler.BreadCrumbs.Push(new NavigationItem() { Caption = "Home", Url = Url.Action("Index", "Home") });
                                    return RedirectToAction("MyServers", "Directory", new { filter = 1, group = true});
                                }
                                else
                                {
                                    return RedirectToAction("Index", "Home");
                                }
                            }                                
                        }
                        else if (result == ValidateUserResult.TestConnectionFailed)
                        {
                            // The service endpoint from settings is shown so the user can see
                            // which address was not reachable.
                            ModelState.AddModelError("status", string.Format("SQLdm Mobile & Newsfeed Service is currently unavailable. Please check that the SQLdm Mobile & Newsfeed Service at '{0}' is running and accessible by SQLdm Mobile.", Settings.Default.NewsServiceEndpoint));
                        }
                        else if (result == ValidateUserResult.NoNewsServiceAccount)
                        {
                            // A missing account gets the same message as the
                            // AuthenticationException case below.
                            ModelState.AddModelError("status", "The user name or password provided is incorrect.");
                        }
                        else if (result == ValidateUserResult.NewsServiceAccountDisabled)
                        {
                            // A disabled account gets its own view with the admin's contact
                            // details instead of a model error; its back item points to the Login
                            // action.
                            AdminInfo admin = UIProcess.GetPulseAdminInfo();
                            return View("Disabled", new DisabledModel
                                                             {
                                                                 AdminEmail = admin.Email,
                                                                 AdminName = admin.Name,
                                                                 AdminPhone = admin.Phone,
                                                                 BackNavigationItem = SetupBreadCrumb(new NavigationItem() { Caption = "Disabled", Url = Url.Action("Login","Account"), Values = Url.RequestContext.RouteData.Values })
                                                             });
                        }
                    }

                    catch (AuthenticationException)
                    {
                        // Authentication exception
                        ModelState.AddModelError("status", "The user name or password provided is incorrect.");
                    }

                    catch (SocketException se)
                    {
                        // Socket failures are reported as an unreachable authentication provider
                        // and raised to Elmah; AuthenticationException is not logged.
                        ModelState.AddModelError("status", String.Format("The authentication provider is currently unavailable. Please check that the authentication provider is running and accessible by the SQLdm Mobile & Newsfeed Service located at '{0}'.", Settings.Default.NewsServiceEndpoint));
                        ErrorSignal.FromCurrentContext().Raise(se);
                    }
                    catch (Exception ex)
                    {
                        // Any other failure gets a generic message and is raised to Elmah through
                        // ErrorSignal.
                        ModelState.AddModelError("status", "Unable to authenticate the user name or password at this time due to technical issues. Please try again later.");
                        ErrorSignal.FromCurrentContext().Raise(ex);
                    }
                    // If we got this far, something failed, redisplay form
                }
                // Reached for an invalid model, for a result that is neither success nor disabled,
                // and after any caught exception; returning the model shows the entered values
                // again.
                return View(model);
            });
        }

        public ActionResult Signup()
        {
            // MinCharacters is set on the attribute type itself, so the 6-character minimum
            // applies to every later check that reads it, not just to this request.
            ValidatePasswordLengthAttribute.MinCharacters = 6;
            
            var model = new SignupModel();
            return View(model);
        }

        [HttpPost]
        public ActionResult Signup(SignupModel model)
        {
            // Signup is not wrapped in ExceptionHelper.HandleExceptions, so exceptions other than
            // the two caught below propagate.
            if (ModelState.IsValid)
            {
                InitializeSessionValues(model);

                try
                {
                    // On success the auth cookie is not persistent, and the new user is sent to
                    // FollowServers with the breadcrumbs reset to Home.
                    UIProcess.SignUpUser(model);
                    FormsAuthentication.SetAuthCookie(model.Name, false);
                    SessionHandler.BreadCrumbs.Clear();
                    SessionHandler.BreadCrumbs.Push(new NavigationItem() { Caption = "Home", Url = Url.Action("Index", "Home") });
                    return RedirectToAction("FollowServers", "Directory");
                }
                catch (AuthenticationException)
                {
                    // Both SQLdm credential fields get the error because the exception does not
                    // say which one was wrong.
                    ModelState.AddModelError("SQLdmUserId", "The user name or password provided is incorrect.");
                    ModelState.AddModelError("SQLdmPassword", "The user name or password provided is incorrect.");
                }
                catch (UIProcessException ex)
                {
                    // Known conflicts are attached to the field the user has to change. Any other
                    // type shows its message as a model-level error and is logged.
                    switch (ex.ExceptionType)
                    {
                        case UIProcessExceptionType.EmailAddressAlreadyInUse :
                            ModelState.AddModelError("Name", "The email address is already registered. Try another address.");
                            break;
                        case UIProcessExceptionType.ProfileNameAlreadyInUse :
                            ModelState.AddModelError("ShortName", "Profile name is already in use. Try another name.");
                            break;
                        default :
                            ModelState.AddModelError("", ex.Message);
                            ErrorSignal.FromCurrentContext().Raise(ex);
                            break;
                    }
                }

            }

            return View(model);
        }


        public RedirectToRouteResult LogOut()
        {
            // Only the forms-auth cookie is cleared; the email cookie and session values are left
            // as they are.
            FormsAuthentication.SignOut();
            return RedirectToAction("LogIn");
        }

        public JsonResult IsEmailAddressAvailable(string name)
        {
            // Returns true when no directory object id exists for the email, meaning it is free;
            // AllowGet allows the check to be called with GET.
            return Json(!UIProcess.GetDirectoryObjectId(name).HasValue, JsonRequestBehavior.AllowGet);
        }

        public JsonResult IsProfileNameAvailable(string shortName)
        {
            // Returns true when no directory object has that short name.
            return Json(UIProcess.GetDirectoryObject(shortName) == null, JsonRequestBehavior.AllowGet) ;
        }

        #endregion
        #region Helper Methods
        /// <summary>
        /// Adds the cookie to the response; an expiry in the past deletes it on the client.
        /// </summary>
        private void InsertEmailCookie(string value, DateTime expires)
        {
            var cookie = new System.Web.HttpCookie(EMAILCOOKIE);
            cookie.Value = value;
            cookie.Expires = expires;
            Response.Cookies.Add(cookie);
        }

        /// <summary>
        /// Takes ClientFeatureModel so that both the login and the signup model can pass the device
        /// details from the form.
        /// </summary>
        private static void InitializeSessionValues(ClientFeatureModel model)
        { 
            SessionHandler.SetClientTimezone(model.TimeZoneOffset, model.IsDaylightSavingTime);
            SessionHandler.IsSvgSupported = model.IsSvgSupported;
            // Uses the external help root when the client supports it, otherwise the local help
            // URL from settings.
            SessionHandler.HelpRootUrl = model.IsExternalHelpSupported  
                                            ? Utility.GetHelpRootUrl()
                                            : Properties.Settings.Default.LocalHelpRootUrl;
            // Example: 1024×768 gives 786,432 pixels, which counts as large only if it is strictly
            // greater than LargeFormFactorResolution.
            SessionHandler.IsLargeFormFactor = (model.Width * model.Height) >
                                               Properties.Settings.Default.LargeFormFactorResolution;
        }
        #endregion
    }
}

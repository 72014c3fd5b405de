/*
 * Checks model-state validity for a property chosen by a lambda, turning the expression into a
 * field key through Utilities.GetPropertyName and asking the standard per-field check.
 */
using System;
using System.Linq.Expressions;
using System.Web;
using System.Web.Mvc;
using Melretro.Newsfeed.Core;

namespace Melretro.SQLdm.Mobile.Helpers
{
    public static class ModelStateDictionaryExtensions
    {
        public static bool IsValidField<T, TProperty>(this ModelStateDictionary modelState, T container,
                                                      Expression<Func<T, TProperty>> property) where T : class
        {
            return modelState.IsValidField(Utilities.GetPropertyName(property));
        }
    }
}

/*
 * Unwraps the Model held by an ElementViewModel, either cast to a reference type or as a plain
 * object.
 */
using System;

namespace App.Platform.ViewModels
{
    public static class ViewModelHelper
    {
        public static T GetModel<T>(this ElementViewModel vm) where T : class
        {
            try
            {
                // A failed cast throws and is caught, giving null; a null vm also ends here and
                // returns null.
                return (T)vm.Model;
            }
            catch (Exception)
            {
                return default;
            }
        }
        
        public static T GetModelFromObject<T>(this object model) where T : class
        {
            try
            {
               if(model is ElementViewModel elementViewModel)
                   return elementViewModel.GetModel<T>();
            }
            catch (Exception)
            {
                // ignored
            }
            // Any input that is not an ElementViewModel yields null.
            return default;
        }
        
        public static object GetModel(object model)
        {
            try
            {
                if(model is ElementViewModel m)
                    return m.Model;
            }
            catch (Exception)
            {
                // ignored
            }

            // Unlike the typed helpers, this returns any input that is not a wrapper unchanged.
            return model;
        }
    }
}

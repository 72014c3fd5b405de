/*
 * Serves the dashboard's REST operations by turning string ids from the request into integers and
 * passing the work to RepositoryHelper, which holds all views, widgets, tab order and visibility
 * data. Ids that will not parse are handled in one of three ways. GetView and
 * ResetWidgetsToDefaultView raise a BadRequest fault. AddWidgets, UpdateWidgetConfiguration,
 * GetWidgetsByProduct and GetWidget return null, and UpdateWidget does nothing. UpdateView depends
 * on GetView to snapshot the current layout before rewriting it.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Net;
using Melretro.CoreServices.Authentication;
using Melretro.CoreServices.Common;
using Melretro.CoreServices.Common.Dashboard;
using PluginCommon.Authentication;
using Melretro.CoreServices.Helpers;
using Melretro.CoreServices.Properties;
using TracerX;
using System.ServiceModel.Description;
using Melretro.CoreServices.Common.Diagnostics.Web;
using PluginCommon;
using System.ServiceModel.Web;

namespace Melretro.CoreServices.Bus
{
  /// <summary>
  /// With a single instance, one DashboardService object serves every request, so it must not hold
  /// per-request state; its only field is the static logger.
  /// </summary>
  [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
  public class DashboardService : IDashboardService
  {
    private static readonly Logger LogX = Logger.GetLogger("DashboardService");

    public View GetView(string view_id)
    {
        // The caller comes from the current web context, and the caller's permissions go to the
        // repository lookup along with the parsed id.
        UserPrincipal user = WebHelper.GetUserFromContext();
        int viewid;
        if(Int32.TryParse(view_id, out viewid))
            return RepositoryHelper.p_GetViewConfigurationById(viewid, user.User.Permissions);

        // Only reached when the id is not an integer: "12" gives view 12, while "abc" or "" ends
        // here with HTTP 400.
        throw new CoreWebFaultException(HttpStatusCode.BadRequest, "Invalid View");
    }

    public int GetDashboardVisibility()
    {
        return RepositoryHelper.p_GetDBADashboardVisibilty();
    }

    public void UpdateDashboardVisibility(int visibility)
    {
        RepositoryHelper.p_UpdateDBADashboardVisibility(visibility);
    }

    public View ResetWidgetsToDefaultView(string viewId)
    {
      // This uses the same parse rule as GetView, so a non-numeric id is a BadRequest fault rather
      // than a null result.
      int view = -1;
        if (Int32.TryParse(viewId, out view))
            return RepositoryHelper.p_ResetToDefaultWidgets(view);

        throw new CoreWebFaultException(HttpStatusCode.BadRequest, "Error converting viewId to int");
    }

    public void UpdateView(string viewname, Columns columns)
    {
       // The layout is loaded before anything changes. A non-numeric view name therefore fails
       // here with BadRequest and no rows are deleted, and the copy is kept to replay if the
       // rewrite fails.
       View PreviousViewConfig = GetView(viewname);
      try
      {          
        // The old rows are deleted and then each column is written in turn, so a failure partway
        // leaves only some columns stored; the catch block clears these before restoring.
        RepositoryHelper.deleteViewConfigurationOfView(viewname);
        foreach (Column col in columns)
        {
          RepositoryHelper.updateViewConfiguration(viewname, col);
        }
      }
      catch (Exception ex)
      {
        LogX.ErrorFormat("Error Updating View Configuration. Exception {0} ", ex);
        // Put the previous layout back once; should that fail too, its error reaches the caller
        RepositoryHelper.deleteViewConfigurationOfView(viewname);
        foreach (Column col in PreviousViewConfig.Columns)
        {
          RepositoryHelper.updateViewConfiguration(viewname, col);
        }

        throw;
      }
    }

    public void UpdateTabOrder(Dictionary<string, string> tabOrder)
    {
      RepositoryHelper.UpdateTabOrder(tabOrder);
    }

    public void ResetTabOrder()
    {
      RepositoryHelper.ResetTabOrder();
    }

    public Dictionary<string, string> GetTabOrder()
    {
      return RepositoryHelper.GetTabOrder();
    }

    public DashboardWidgets AddWidgets(string productID, Widgets widgets)
    {
      int product = -1;
      // A product id that is not an integer returns null to the caller instead of raising a fault.
      if (Int32.TryParse(productID, out product))
      {
        return RepositoryHelper.p_RegisterWidgets(product, widgets);
      }

      return null;
      
    }

    public void UpdateWidget(string columnid, string widgetid, UpdateWidget widget)
    {
        int wid, cid;
        // Both ids must parse. If either does not, the call returns without error and nothing is
        // changed.
        if (Int32.TryParse(widgetid, out wid) && Int32.TryParse(columnid, out cid))
        {
            RepositoryHelper.updateWidgetSettings(cid, wid, widget);
        }
    }

    public Widget UpdateWidgetConfiguration(string productID, string widgetID, UpdateWidget widget)
    {
      int pid, wid;
      if (Int32.TryParse(productID, out pid) && Int32.TryParse(widgetID, out wid))
      {
        return RepositoryHelper.updateWidgetConfiguration(pid, wid, widget);
      }
      return null;
    }

    public DashboardWidgets GetWidgets()
    {
      return RepositoryHelper.GetWidgets();
    }

    /// <summary>
    /// Get the widgets that not in the current view
    /// </summary>
    /// <param name="viewId"></param>
    /// <returns></returns>
    public DashboardWidgets GetWidgetsToAdd(string viewId)
    {
        // The view id goes to the repository as the raw string, so no BadRequest check happens
        // here.
        return RepositoryHelper.GetWidgetsToAddByView(viewId);
    }

    public DashboardWidgets GetWidgetsByProduct(string productID)
    {
      int product = -1;
      if (Int32.TryParse(productID, out product))
      {
        return RepositoryHelper.GetWidgetsByProduct(product);
      }

      return null;
    }

    public DashboardWidget GetWidget(string widgetID)
    {
      int widid = -1;

        if (Int32.TryParse(widgetID, out widid))
        {
            return RepositoryHelper.p_GetWidgetById(widid);
        }

        return null;
    }
    
  }
}

/*
 * Declares the WCF REST contract for the dashboard: views and their column layouts, a dashboard
 * visibility value, the tab order of products, and widget lookup, registration and updates. Each
 * operation is synchronous, is reached through the HTTP method and URI template on its attributes,
 * and reads and writes JSON. Names in braces in a template bind by name to the method's string
 * parameters. A parameter left over is read from the JSON request body.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ServiceModel;
using System.ServiceModel.Web;
using PluginCommon;

namespace Melretro.CoreServices.Common.Dashboard
{
    [ServiceContract]
    public interface IDashboardService
    {
        /// <summary>
        /// The viewname path segment is passed through as a string, and the returned View holds the
        /// layout and widget information for that name.
        /// </summary>
        [OperationContract(AsyncPattern = false)]
        [WebInvoke(Method = "GET", UriTemplate = "/Views/{viewname}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [Description("Returns the Layout and Widget Information")]
        View GetView(string viewname);

        /// <summary>
        /// The Columns argument is the JSON request body and carries the layout for the view named
        /// in the path.
        /// </summary>
        [OperationContract(AsyncPattern = false)]
        [WebInvoke(Method = "PUT", UriTemplate = "/Views/{viewname}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [Description("Updates the Layout")]
        void UpdateView(string viewname, Columns columns);

        /// <summary>
        /// This path also fits the /Views/{viewname} template of GetView, but WCF template matching
        /// prefers the literal segment, so this request reaches GetDashboardVisibility.
        /// </summary>
        [OperationContract(AsyncPattern = false)]
        [WebInvoke(Method = "GET", UriTemplate = "/Views/DbaDashboardVisibility", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [Description("Returns the Dashboard visibility Information")]
        int GetDashboardVisibility();

        /// <summary>
        /// The visibility value comes from the request body as a bare JSON number. The same
        /// literal-over-variable matching keeps this apart from UpdateView.
        /// </summary>
        [OperationContract(AsyncPattern = false)]
        [WebInvoke(Method = "PUT", UriTemplate = "/Views/DbaDashboardVisibility", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [Description("Updates the Dashboard visibilty")]
        void UpdateDashboardVisibility(int visibility);

        /// <summary>
        /// This is bound to GET with the view name as the final segment, and it returns the View
        /// with its widgets in default order.
        /// </summary>
        [OperationContract(AsyncPattern = false)]
        [WebInvoke(Method = "GET", UriTemplate = "/Views/ResetToDefault/{viewname}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [Description("Returns the widgets in default order")]
        View ResetWidgetsToDefaultView(string viewname);

        /// <summary>
        /// The body is a JSON object whose keys and values are both strings.
        /// </summary>
        [OperationContract(AsyncPattern = false)]
        [WebInvoke(Method = "PUT", UriTemplate = "/TabOrder", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [Description("Updates the tab order of products")]
        void UpdateTabOrder(Dictionary<string, string> tabOrders);

        /// <summary>
        /// Takes no path variables and no body parameter.
        /// </summary>
        [OperationContract(AsyncPattern = false)]
        [WebInvoke(Method = "PUT", UriTemplate = "/TabOrder/Reset", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [Description("Updates the tab order of products")]
        void ResetTabOrder();

        [OperationContract(AsyncPattern = false)]
        [WebInvoke(Method = "GET", UriTemplate = "/Widgets", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [Description("Get a list of all widgets")]
        DashboardWidgets GetWidgets();

        /// <summary>
        /// Uses the same path as GetWidgets. The view id comes from the View query parameter
        /// instead of a path segment.
        /// </summary>
        [OperationContract(AsyncPattern = false)]
        [WebInvoke(Method = "GET", UriTemplate = "/Widgets?View={viewId}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [Description("Get a list of widgets to add to a view")]
        DashboardWidgets GetWidgetsToAdd(string viewId);

        [OperationContract(AsyncPattern = false)]
        [WebInvoke(Method = "GET", UriTemplate = "/Products/{productID}/Widgets", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [Description("Get a list of widgets for a given product")]
        DashboardWidgets GetWidgetsByProduct(string productID);

        [OperationContract(AsyncPattern = false)]
        [WebInvoke(Method = "GET", UriTemplate = "/Widgets/{widgetID}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [Description("Get a Widget")]
        DashboardWidget GetWidget(string widgetID);

        /// <summary>
        /// The Widgets body is registered under the productID from the path, and the result comes
        /// back as DashboardWidgets.
        /// </summary>
        [OperationContract(AsyncPattern = false)]
        [WebInvoke(Method = "POST", UriTemplate = "/Products/{productID}/Widgets", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [Description("Register Multiple Widgets")]
        DashboardWidgets AddWidgets(string productID, Widgets widgets);

        /// <summary>
        /// Both columnID and widgetID come from the path, so a widget is addressed within a
        /// particular column.
        /// </summary>
        [OperationContract(AsyncPattern = false)]
        [WebInvoke(Method = "PUT", UriTemplate = "/Columns/{columnID}/Widgets/{widgetID}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [Description("Update the Settings Of A Widget (Administration API)")]
        void UpdateWidget(string columnID, string widgetID, UpdateWidget widget);

        /// <summary>
        /// Takes the same UpdateWidget body as UpdateWidget, but addresses the widget by product
        /// rather than by column and returns a Widget.
        /// </summary>
        [OperationContract(AsyncPattern = false)]
        [WebInvoke(Method = "PUT", UriTemplate = "/Products/{productID}/Widgets/{widgetID}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [Description("Update the Configuration Of A Widget")]
        Widget UpdateWidgetConfiguration(string productID, string widgetID, UpdateWidget widget);

    }
}

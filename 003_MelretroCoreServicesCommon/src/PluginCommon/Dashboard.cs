using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PluginCommon
{
    /// <summary>
    /// A widget as a product defines it when registering its widgets (POST /Products/{id}/Widgets).
    /// Settings is the widget's own configuration text; DefaultColumn is the column of the default
    /// layout it is placed in (0: not on the default layout).
    /// </summary>
    [DataContract]
    public class Widget
    {
        [DataMember] public int Id { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public string Description { get; set; }
        [DataMember] public string Type { get; set; }
        [DataMember] public string DataURI { get; set; }
        [DataMember] public string Settings { get; set; }
        [DataMember] public int DefaultColumn { get; set; }
    }

    [CollectionDataContract]
    public class Widgets : List<Widget>
    {
    }

    /// <summary>
    /// A registered widget with the product instance it belongs to; inside a view's column it carries its
    /// position and the settings of that placement.
    /// </summary>
    [DataContract]
    public class DashboardWidget
    {
        [DataMember] public int Id { get; set; }
        [DataMember] public int ProductId { get; set; }
        [DataMember] public string ProductName { get; set; }
        [DataMember] public string InstanceName { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public string Description { get; set; }
        [DataMember] public string Type { get; set; }
        [DataMember] public string DataURI { get; set; }
        [DataMember] public string Settings { get; set; }
        [DataMember] public int Position { get; set; }
    }

    [CollectionDataContract]
    public class DashboardWidgets : List<DashboardWidget>
    {
    }

    /// <summary>
    /// One column of a view's layout and the widgets in it, in order.
    /// </summary>
    [DataContract]
    public class Column
    {
        [DataMember] public int Id { get; set; }
        [DataMember] public DashboardWidgets Widgets { get; set; } = new DashboardWidgets();
    }

    [CollectionDataContract]
    public class Columns : List<Column>
    {
    }

    /// <summary>
    /// A dashboard view: its layout of columns.
    /// </summary>
    [DataContract]
    public class View
    {
        [DataMember] public int Id { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public Columns Columns { get; set; } = new Columns();
    }

    /// <summary>
    /// New values for a widget; a null member keeps the stored value.
    /// </summary>
    [DataContract]
    public class UpdateWidget
    {
        [DataMember] public string Name { get; set; }
        [DataMember] public string Description { get; set; }
        [DataMember] public string DataURI { get; set; }
        [DataMember] public string Settings { get; set; }
    }
}

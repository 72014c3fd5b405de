using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.ComponentModel.DataAnnotations;

namespace Melretro.SQLdm.Mobile.Models
{
    /// <summary>
    /// These nullable fields only seed the widget's first state; a null leaves the matching
    /// dropdown or box without an initial value.
    /// </summary>
    public class RunQueryModel : BaseModel
    {
        /// <summary>
        /// Used to set the initial dropdown value for ApplicationId,
        /// after this variable has been read the SelectedApplicationId
        /// variable is set and used for drilling down and selection purposes
        /// </summary>
        public Int32? ApplicationId { get; set; }

        /// <summary>
        /// Used to set the initial dropdown value for AssetId,
        /// after this variable has been read the SelectedAssetId
        /// variable is set and used for drilling down and selection purposes
        /// </summary>
        public Int32? AssetId { get; set; }

        /// <summary>
        /// Used to set the initial database being displayed on the run query widget,
        /// after this variable has been read the CurrentDatabaseName
        /// variable is set and used for drilling down and selection purposes
        /// </summary>
        public string DatabaseName { get; set; }
        
        /// <summary>
        /// Used to set the initial dropdown value for TemplateId,
        /// after this variable has been read the SelectedTemplateId
        /// variable is set and used for drilling down and selection purposes
        /// </summary>
        public Int32? TemplateId { get; set; }

        /// <summary>
        /// Used to set the initial result rows desired value for RowCount
        /// </summary>
        public Int32? RowCount { get; set; }
        
        /// <summary>
        /// Used to set the initial query text being displayed on the run query widget
        /// </summary>
        public string QueryText { get; set; }

        /// <summary>
        /// The collection of valid servers presented as server choices in the run query widget
        /// </summary>
        public IList<AssetStatusInfo> Servers { get; set; }
    
        /// <summary>
        /// The collection of valid query templates available for the server
        /// </summary>
        public IList<QueryTemplate> Templates { get; set; }
    }

    /// <summary>
    /// Error and Templates are separate, so a failure can be returned without a template list.
    /// </summary>
    public class RunQueryTemplatesModel : BaseModel
    {
        public Exception Error { get; set; }
        public IList<QueryTemplate> Templates { get; set; }
        /// <summary>
        /// Not nullable, unlike the seed values in RunQueryModel, so an unset selection reads as
        /// zero.
        /// </summary>
        public int SelectedApplicationId { get; set; }
        public int SelectedTemplateId { get; set; }
    }

    public class QueryTemplate
    {
        public int ApplicationId { get; set; }
        public int TemplateId { get; set; }
        public string Name { get; set; }
        public string QueryText { get; set; }
    }

    /// <summary>
    /// Error and DatabaseGroups are separate, so a failure can be returned without a database list.
    /// </summary>
    public class RunQueryDatabasesModel : BaseModel
    {
        public Exception Error { get; set; }
        public IList<DatabaseGrouping> DatabaseGroups { get; set; }
    }

    public class DatabaseGrouping
    {
        public string Name { get; set; }
        public List<string> Databases { get; set; }
    }

    /// <summary>
    /// Simulates a result from a query. Specifically designed to support a rendering
    /// of multple small result sets like may be produced when the user directly calls
    /// sp_who2 from a query and the special server message shows up along with a static
    /// resultset of zero rows and zero columns. This class provides support for the
    /// client UI to display all of the messages to the user.
    /// </summary>
    public class RunQueryResultsModel : BaseModel
    {
        /// <summary>
        /// Duration, RowsAffected and ActiveResultIndex are nullable, so each can be absent, for
        /// instance when Error is set.
        /// </summary>
        public Exception Error { get; set; }
        public TimeSpan? Duration { get; set; }
        public int? RowsAffected { get; set; }
        public int? ActiveResultIndex { get; set; }

        /// <summary>
        /// Each entry is one result set; a set of zero rows and zero columns still takes its own
        /// entry so its messages can be shown.
        /// </summary>
        public IList<IEnumerable<object>> ResultSet { get; set; }
    }
}

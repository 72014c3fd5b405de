/*
 * Reads and writes the dashboard tables with PostgreSQL SQL. Arguments after each statement are
 * name/value pairs for its @ parameters. Widgets belong to products. Views own numbered columns.
 * column_widgets places a widget in a column at a position, with optional settings of its own that
 * override the widget's. Methods that write several statements open with true and call Commit
 * last, and reads such as LoadView run on that same connection before the commit. Views can be
 * given as a numeric id or by name, which ViewId resolves.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Melretro.CoreServices.Repository.Helpers;
using PluginCommon;

namespace Melretro.CoreServices.Helpers
{
    /// <summary>
    /// The dashboard: widgets registered by products, views made of columns holding placed widgets
    /// (with their own position and settings), the DBA dashboard visibility and the product tab order.
    /// </summary>
    public static partial class RepositoryHelper
    {
        /// <summary>
        /// The constant 0 AS position lets MapWidget read a position for widgets that are not
        /// placed. The trailing space lets a WHERE clause be appended directly.
        /// </summary>
        private const string WidgetColumns =
            "SELECT w.id, w.product_id, p.name AS product_name, p.instance_name, w.name, w.description, w.type, w.data_uri, " +
            "w.settings, 0 AS position FROM widgets w JOIN products p ON p.id = w.product_id ";

        /// <summary>
        /// Shared by the widget list and the placed-widget query, so both must select these exact
        /// column names.
        /// </summary>
        private static DashboardWidget MapWidget(IDataRecord r)
        {
            return new DashboardWidget
            {
                Id = r.Int("id"),
                ProductId = r.Int("product_id"),
                ProductName = r.Str("product_name"),
                InstanceName = r.Str("instance_name"),
                Name = r.Str("name"),
                Description = r.Str("description"),
                Type = r.Str("type"),
                DataURI = r.Str("data_uri"),
                Settings = r.Str("settings"),
                Position = r.Int("position")
            };
        }

        /// <summary>
        /// The where clause is raw SQL appended after the join. An empty string lists every widget,
        /// ordered by product, then id.
        /// </summary>
        private static DashboardWidgets LoadWidgets(RepositoryDb db, string where, params object[] args)
        {
            var widgets = new DashboardWidgets();
            widgets.AddRange(db.Query(WidgetColumns + where + " ORDER BY w.product_id, w.id", MapWidget, args));
            return widgets;
        }

        /// <summary>
        /// A view with its columns and, in each, the placed widgets of the products the user holds a
        /// permission on (all widgets when permissions is null). Null for an unknown view.
        /// </summary>
        public static View p_GetViewConfigurationById(int viewId, List<UserPermission> permissions)
        {
            using (var db = RepositoryDb.Open())
            {
                // Null permissions give null product ids, meaning all widgets. An empty permission
                // list gives an empty array, so the columns come back with no widgets.
                return LoadView(db, viewId, permissions == null ? null : permissions.Select(p => p.ProductID).Distinct().ToArray());
            }
        }

        private static View LoadView(RepositoryDb db, int viewId, int[] productIds)
        {
            // No row means an unknown view id, and the caller gets null.
            var view = db.First("SELECT id, name FROM views WHERE id = @id", r => new View { Id = r.Int("id"), Name = r.Str("name") }, "id", viewId);
            if (view == null)
            {
                return null;
            }
            // Columns keep column_number order, so the list reads left to right.
            view.Columns.AddRange(db.Query("SELECT id FROM view_columns WHERE view_id = @view ORDER BY column_number",
                r => new Column { Id = r.Int("id") }, "view", viewId));
            // The placement's own settings win over the widget's through COALESCE. When @all is
            // true the product filter is bypassed. The products array is never null, even when
            // unused.
            var placed = db.Query(
                "SELECT cw.column_id, w.id, w.product_id, p.name AS product_name, p.instance_name, w.name, w.description, w.type, w.data_uri, " +
                "COALESCE(cw.settings, w.settings) AS settings, cw.position FROM column_widgets cw " +
                "JOIN view_columns c ON c.id = cw.column_id JOIN widgets w ON w.id = cw.widget_id JOIN products p ON p.id = w.product_id " +
                "WHERE c.view_id = @view AND (@all OR w.product_id = ANY(@products)) ORDER BY cw.column_id, cw.position, w.id",
                r => new KeyValuePair<int, DashboardWidget>(r.Int("column_id"), MapWidget(r)),
                "view", viewId, "all", productIds == null, "products", productIds ?? new int[0]);
            // The query joins on the view's own columns, so every row's column_id is a key here.
            // Widgets arrive ordered by position, then id.
            var columns = view.Columns.ToDictionary(c => c.Id);
            foreach (var widget in placed)
            {
                columns[widget.Key].Widgets.Add(widget.Value);
            }
            return view;
        }

        public static int p_GetDBADashboardVisibilty()
        {
            using (var db = RepositoryDb.Open())
            {
                object value = db.Scalar("SELECT value FROM settings WHERE name = 'DBADashboardVisibility'");
                int visibility;
                // A missing or non-numeric value gives 0. For example, "2" gives 2 and "abc" gives
                // 0. The value is read as text because the update stores ToString().
                return value != null && int.TryParse((string)value, out visibility) ? visibility : 0;
            }
        }

        public static void p_UpdateDBADashboardVisibility(int visibility)
        {
            using (var db = RepositoryDb.Open())
            {
                // Upserts on the setting name, so a row is created the first time and overwritten
                // afterwards.
                db.Execute("INSERT INTO settings (name, value) VALUES ('DBADashboardVisibility', @value) ON CONFLICT (name) DO UPDATE SET value = EXCLUDED.value",
                    "value", visibility.ToString());
            }
        }

        /// <summary>Lays the view out again with every widget in its default column, and returns it.</summary>
        public static View p_ResetToDefaultWidgets(int viewId)
        {
            using (var db = RepositoryDb.Open(true))
            {
                // All placements in the view are removed before the default layout is rebuilt.
                db.Execute("DELETE FROM column_widgets WHERE column_id IN (SELECT id FROM view_columns WHERE view_id = @view)", "view", viewId);
                // Each widget with default_column above 0 goes into the view's column with number
                // LEAST(default_column, highest column number). In a 3-column view, a widget with
                // default 5 lands in column 3. Positions count from 0 within each column, in
                // product then id order. Widgets with default 0 are left out.
                db.Execute(
                    "INSERT INTO column_widgets (column_id, widget_id, position) " +
                    "SELECT c.id, w.id, row_number() OVER (PARTITION BY c.id ORDER BY w.product_id, w.id) - 1 FROM widgets w " +
                    "JOIN view_columns c ON c.view_id = @view AND c.column_number = LEAST(w.default_column, (SELECT max(column_number) FROM view_columns WHERE view_id = @view)) " +
                    "WHERE w.default_column > 0",
                    "view", viewId);
                // Loaded before Commit on the same connection, with no product filter, so the
                // returned view shows the new layout.
                var view = LoadView(db, viewId, null);
                db.Commit();
                return view;
            }
        }

        /// <summary>Takes every widget off the view (given by id or by name).</summary>
        public static void deleteViewConfigurationOfView(string view)
        {
            using (var db = RepositoryDb.Open())
            {
                db.Execute("DELETE FROM column_widgets WHERE column_id IN (SELECT id FROM view_columns WHERE view_id = @view)", "view", ViewId(db, view));
            }
        }

        /// <summary>
        /// Places the column's widgets in the view's column, in the order given, with their settings (settings equal to
        /// the widget's own are not kept for the placement, so that a later configuration of the widget applies).
        /// </summary>
        public static void updateViewConfiguration(string view, Column column)
        {
            using (var db = RepositoryDb.Open(true))
            {
                // The column must belong to the resolved view, otherwise ArgumentException is
                // thrown before anything is written.
                int viewId = ViewId(db, view);
                if (db.Scalar("SELECT id FROM view_columns WHERE id = @column AND view_id = @view", "column", column.Id, "view", viewId) == null)
                {
                    throw new ArgumentException(string.Format("View {0} has no column {1}.", view, column.Id));
                }
                // Positions follow list order: 0, 1, 2 and so on. A null widget list writes
                // nothing.
                int position = 0;
                foreach (var widget in column.Widgets ?? new DashboardWidgets())
                {
                    // NULLIF stores NULL when the settings equal the widget's stored settings.
                    // LoadView's COALESCE then falls back to whatever the widget's settings are
                    // later. An existing placement of the same widget in this column is updated in
                    // place.
                    db.Execute("INSERT INTO column_widgets (column_id, widget_id, position, settings) " +
                               "VALUES (@column, @widget, @position, NULLIF(@settings, (SELECT settings FROM widgets WHERE id = @widget))) " +
                               "ON CONFLICT (column_id, widget_id) DO UPDATE SET position = EXCLUDED.position, settings = EXCLUDED.settings",
                        "column", column.Id, "widget", widget.Id, "position", position++, "settings", widget.Settings);
                }
                db.Commit();
            }
        }

        private static int ViewId(RepositoryDb db, string view)
        {
            int id;
            // Text that parses as an integer is taken as the id without checking that such a view
            // exists. For example, "12" gives 12.
            if (int.TryParse(view, out id))
            {
                return id;
            }
            // Names match case-insensitively. Null is looked up as "", and no match throws
            // ArgumentException.
            object found = db.Scalar("SELECT id FROM views WHERE lower(name) = lower(@name)", "name", view ?? "");
            if (found == null)
            {
                throw new ArgumentException(string.Format("There is no view '{0}'.", view));
            }
            // Convert.ToInt32 is needed because the scalar comes back as an object.
            return Convert.ToInt32(found);
        }

        /// <summary>Replaces the stored tab order with the given one.</summary>
        public static void UpdateTabOrder(Dictionary<string, string> tabOrder)
        {
            using (var db = RepositoryDb.Open(true))
            {
                // The delete and the inserts commit together. A null dictionary simply clears the
                // order.
                db.Execute("DELETE FROM tab_order");
                foreach (var tab in tabOrder ?? new Dictionary<string, string>())
                {
                    db.Execute("INSERT INTO tab_order (name, value) VALUES (@name, @value)", "name", tab.Key, "value", tab.Value);
                }
                db.Commit();
            }
        }

        /// <summary>Forgets the stored tab order, so that the default order applies again.</summary>
        public static void ResetTabOrder()
        {
            using (var db = RepositoryDb.Open())
            {
                db.Execute("DELETE FROM tab_order");
            }
        }

        public static Dictionary<string, string> GetTabOrder()
        {
            using (var db = RepositoryDb.Open())
            {
                // Returned in name order as a dictionary keyed by tab name.
                return db.Query("SELECT name, value FROM tab_order ORDER BY name", r => new KeyValuePair<string, string>(r.Str("name"), r.Str("value")))
                    .ToDictionary(t => t.Key, t => t.Value);
            }
        }

        /// <summary>
        /// Registers a product's widgets (a widget of the same name is updated). A new widget with a default
        /// column is also placed at the end of that column in every view. Returns all the product's widgets.
        /// </summary>
        public static DashboardWidgets p_RegisterWidgets(int productId, Widgets widgets)
        {
            using (var db = RepositoryDb.Open(true))
            {
                foreach (var widget in widgets ?? new Widgets())
                {
                    // Upserts on (product_id, name). In PostgreSQL, xmax = 0 in RETURNING is true
                    // for a freshly inserted row and false for an updated one, so Value tells new
                    // widgets from re-registered ones.
                    var saved = db.First(
                        "INSERT INTO widgets (product_id, name, description, type, data_uri, settings, default_column) " +
                        "VALUES (@product, @name, @description, @type, @uri, @settings, @column) " +
                        "ON CONFLICT (product_id, name) DO UPDATE SET description = EXCLUDED.description, type = EXCLUDED.type, " +
                        "data_uri = EXCLUDED.data_uri, settings = EXCLUDED.settings, default_column = EXCLUDED.default_column " +
                        "RETURNING id, (xmax = 0) AS inserted",
                        r => new KeyValuePair<int, bool>(r.Int("id"), r.Bool("inserted")),
                        "product", productId, "name", widget.Name, "description", widget.Description, "type", widget.Type,
                        "uri", widget.DataURI, "settings", widget.Settings, "column", widget.DefaultColumn);
                    // Only new widgets are placed, so re-registering keeps existing layouts.
                    if (saved.Value && widget.DefaultColumn > 0)
                    {
                        // In every view, the widget goes to column LEAST(default, that view's
                        // highest column number), after the last position there. For example, a
                        // 2-column view whose column 2 holds positions 0 to 4 puts a default-3
                        // widget at position 5 of column 2. An empty column gives position 0.
                        db.Execute(
                            "INSERT INTO column_widgets (column_id, widget_id, position) " +
                            "SELECT c.id, @widget, COALESCE((SELECT max(position) + 1 FROM column_widgets WHERE column_id = c.id), 0) " +
                            "FROM view_columns c WHERE c.column_number = LEAST(@column, (SELECT max(column_number) FROM view_columns m WHERE m.view_id = c.view_id))",
                            "widget", saved.Key, "column", widget.DefaultColumn);
                    }
                }
                // Read before Commit, so the result includes widgets just inserted.
                var result = LoadWidgets(db, "WHERE w.product_id = @product", "product", productId);
                db.Commit();
                return result;
            }
        }

        /// <summary>
        /// Changes a placed widget: its settings in that column, its name, description and data address
        /// everywhere (null keeps the stored value).
        /// </summary>
        public static void updateWidgetSettings(int columnId, int widgetId, UpdateWidget widget)
        {
            using (var db = RepositoryDb.Open(true))
            {
                // Null fields keep their stored values through COALESCE. Name, description and
                // data address live on the widget row, so the change shows in every view.
                db.Execute("UPDATE widgets SET name = COALESCE(@name, name), description = COALESCE(@description, description), " +
                           "data_uri = COALESCE(@uri, data_uri) WHERE id = @id",
                    "name", widget.Name, "description", widget.Description, "uri", widget.DataURI, "id", widgetId);
                // Settings are changed only for this column's placement. Null leaves the
                // placement's settings untouched.
                if (widget.Settings != null)
                {
                    db.Execute("UPDATE column_widgets SET settings = @settings WHERE column_id = @column AND widget_id = @widget",
                        "settings", widget.Settings, "column", columnId, "widget", widgetId);
                }
                db.Commit();
            }
        }

        /// <summary>
        /// Changes the configuration of one of the product's widgets: its name, description, data address and
        /// settings (null keeps the stored value; settings a user gave a placed widget stay). Returns the
        /// widget as it now is, or null when the product has no such widget.
        /// </summary>
        public static Widget updateWidgetConfiguration(int productId, int widgetId, UpdateWidget widget)
        {
            using (var db = RepositoryDb.Open())
            {
                // No row matches when the widget is not the product's, and the call returns null.
                // New settings reach only placements whose own settings are NULL, through
                // LoadView's COALESCE.
                return db.First("UPDATE widgets SET name = COALESCE(@name, name), description = COALESCE(@description, description), " +
                                "data_uri = COALESCE(@uri, data_uri), settings = COALESCE(@settings, settings) WHERE id = @id AND product_id = @product " +
                                "RETURNING id, name, description, type, data_uri, settings, default_column",
                    r => new Widget
                    {
                        Id = r.Int("id"),
                        Name = r.Str("name"),
                        Description = r.Str("description"),
                        Type = r.Str("type"),
                        DataURI = r.Str("data_uri"),
                        Settings = r.Str("settings"),
                        DefaultColumn = r.Int("default_column")
                    },
                    "name", widget.Name, "description", widget.Description, "uri", widget.DataURI, "settings", widget.Settings,
                    "id", widgetId, "product", productId);
            }
        }

        public static DashboardWidgets GetWidgets()
        {
            using (var db = RepositoryDb.Open())
            {
                // An empty clause lists every widget of every product.
                return LoadWidgets(db, "");
            }
        }

        /// <summary>The widgets not placed in the view (given by id or by name).</summary>
        public static DashboardWidgets GetWidgetsToAddByView(string view)
        {
            using (var db = RepositoryDb.Open())
            {
                // Keeps widgets that have no placement in any column of the view.
                return LoadWidgets(db, "WHERE NOT EXISTS (SELECT 1 FROM column_widgets cw JOIN view_columns c ON c.id = cw.column_id " +
                                       "WHERE cw.widget_id = w.id AND c.view_id = @view)", "view", ViewId(db, view));
            }
        }

        public static DashboardWidgets GetWidgetsByProduct(int productId)
        {
            using (var db = RepositoryDb.Open())
            {
                return LoadWidgets(db, "WHERE w.product_id = @product", "product", productId);
            }
        }

        /// <summary>The widget with this id, or null.</summary>
        public static DashboardWidget p_GetWidgetById(int widgetId)
        {
            using (var db = RepositoryDb.Open())
            {
                // FirstOrDefault gives null when no widget has the id.
                return LoadWidgets(db, "WHERE w.id = @id", "id", widgetId).FirstOrDefault();
            }
        }
    }
}

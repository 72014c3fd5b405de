using System;
using System.Drawing;
using System.Windows.Forms;

namespace Melretro.Newsfeed.PlatformManager.Pages
{
    /// <summary>
    /// The pieces the Repository, Administrator, Grooming and Applications and Users pages are built from.
    /// </summary>
    internal static class PageControls
    {
        /// <summary>The page's title, at its top left.</summary>
        public static Label Title(string text)
        {
            return new Label { Text = text, AutoSize = true, Font = new Font("Arial", 20.25F), ForeColor = Color.FromArgb(228, 108, 10), Location = new Point(15, 15) };
        }

        /// <summary>Adds a captioned field as the next row of a two-column panel.</summary>
        public static void AddRow(TableLayoutPanel panel, string label, Control field)
        {
            field.Dock = DockStyle.Fill;
            panel.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Right });
            panel.Controls.Add(field);
        }

        /// <summary>A button that runs the action when clicked.</summary>
        public static Button NewButton(string name, string text, Action action)
        {
            var button = new Button { Name = name, Text = text, AutoSize = true };
            button.Click += (s, e) => action();
            return button;
        }
    }
}

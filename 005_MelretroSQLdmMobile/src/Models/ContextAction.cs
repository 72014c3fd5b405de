using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Routing;

namespace Melretro.SQLdm.Mobile.Models
{
	public class ContextAction
	{
		/// <summary>
		/// Every action starts with a placeholder icon so the image slot has a value unless
		/// ImageName is overwritten.
		/// </summary>
		public ContextAction()
		{
			ImageName = "Filler16.png";
		}

		public string Caption { get; set; }
		public bool IsVisible { get; set; }
		
		/// <summary>
		/// The reference to this action's Javascript clickable object
		/// </summary>
		public string Id { get; set; }

		/// <summary>
		/// the custom class used for visual customization of action
		/// </summary>
		public string Class { get; set; }

		/// <summary>
		/// an custom image decoration
		/// </summary>
		public string ImageName { get; set; }

	}
	public class ContextActions
	{
		/// <summary>
		/// The main menu shows unless turned off, and help falls back to the start page with no
		/// resolver function.
		/// </summary>
		public ContextActions()
		{
			IsMainMenuVisible = true;
		    HelpFileName = "Start Help.htm";
		    ResolveHelpFileNameFunction = string.Empty;
		}
		public Boolean IsMainMenuVisible { get; set; }
		/// <summary>
		/// Not created here; it stays null until assigned.
		/// </summary>
		public List<ContextAction> Actions { get; set; }
		
		/// <summary>
		/// the name of the Javascript function to execute before the main menu is displayed
		/// </summary>
		public string BeforeMenuDisplayFunctionName { get; set; }

		/// <summary>
		/// the name of the Javascript function to execute when a menu item is clicked
		/// </summary>
		public string ClickCallbackFunction { get; set; }

		/// <summary>
		/// context specific help filename
		/// </summary>
		public string HelpFileName { get; set; }

		/// <summary>
		/// the name of the javascript function to call to get context specific help
		/// </summary>
		public string ResolveHelpFileNameFunction { get; set; }
        public bool HideHelp { get; set; }
        public BaseServerModel RunQueryData { get; set; }
	}
}

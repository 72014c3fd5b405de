/*
 * Holds the version, endpoint and service-connected flag for an about page, and inherits
 * everything else from AdminModel.
 */
using System.Web.Mvc;
using Melretro.SQLdm.Mobile.Helpers;

namespace Melretro.SQLdm.Mobile.Models
{
	public class AboutModel : AdminModel
	{
		public string Version { get; set; }
		public string Endpoint { get; set; }
		public bool ServiceConnected { get; set; }
	}
}

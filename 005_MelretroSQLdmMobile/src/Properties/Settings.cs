using System.Configuration;
using System.Linq;
using System.Xml.Linq;

namespace Melretro.SQLdm.Mobile.Properties
{
    /// <summary>
    /// Mono's default settings provider reads the host program's own .config file, not the web
    /// application's: this one reads web.config's applicationSettings section, as the Framework does.
    /// </summary>
    [SettingsProvider(typeof(WebConfigSettingsProvider))]
    internal sealed partial class Settings
    {
    }

    internal sealed class WebConfigSettingsProvider : SettingsProvider
    {
        public override string ApplicationName { get; set; }

        public override void Initialize(string name, System.Collections.Specialized.NameValueCollection config)
        {
            base.Initialize(name ?? GetType().Name, config);
        }

        public override SettingsPropertyValueCollection GetPropertyValues(SettingsContext context, SettingsPropertyCollection properties)
        {
            // The file is read as XML: under Mono the web host's GetSection fails on this section.
            var file = System.IO.Path.Combine(System.Web.HttpRuntime.AppDomainAppPath, "web.config");
            var section = XDocument.Load(file).Root.Elements("applicationSettings").Elements((string)context["GroupName"]).FirstOrDefault();
            var values = new SettingsPropertyValueCollection();
            foreach (SettingsProperty property in properties)
            {
                var element = section == null ? null : section.Elements("setting").FirstOrDefault(s => (string)s.Attribute("name") == property.Name);
                values.Add(new SettingsPropertyValue(property)
                {
                    SerializedValue = element != null ? (string)element.Element("value") : property.DefaultValue
                });
            }
            return values;
        }

        public override void SetPropertyValues(SettingsContext context, SettingsPropertyValueCollection collection)
        {
        }
    }
}

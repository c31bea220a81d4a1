/*
 * Text box that, during initialisation, stores the Configuration string of its assembly's
 * AssemblyConfigurationAttribute in HTCFolder.
 */
using System;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Reflection;

namespace NorroVel
{
    public class Valdenex: TextBox
    {
        public string HTCFolder, AA;

        protected override void OnInit(EventArgs e)
        {    
            AssemblyConfigurationAttribute[] configurations = this.GetType().Assembly.GetCustomAttributes(typeof(AssemblyConfigurationAttribute), true) as AssemblyConfigurationAttribute[];
            // The assembly must carry an AssemblyConfigurationAttribute; with none, reading the
            // first element throws.
            HTCFolder = configurations[0].Configuration;
            base.OnInit(e);
        }
        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
        }
    }
}

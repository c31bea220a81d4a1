/*
 * Tree node that wraps its rendered text in a span carrying three attributes: the node's Value as
 * Base64 text, its Depth and its MismachMustar number.
 */
using System;
using System.Linq;
using System.Text;
using System.Web.UI.WebControls;
using System.Web.UI;

namespace NorroVel
{
    /// <summary>
    /// Contains BRARITIX features 
    /// </summary>
    public class BRARITIXTreeNode : TreeNode
    {
        private int _MismachMustar;
        
        public int MismachMustar
        {
            get { return _MismachMustar; }
            set { _MismachMustar = value; }
        }

        protected override void RenderPreText(HtmlTextWriter writer)
        {
            // Value must parse as an integer, or Convert throws FormatException. The integer's
            // digits are Base64-encoded, so Value "42" becomes "NDI=".
            int number = Convert.ToInt32(Value);
            byte[] encbuff = System.Text.Encoding.UTF8.GetBytes(number.ToString());
            string encoded_path = Convert.ToBase64String(encbuff);

            // The span opens before the base pre-text and closes in RenderPostText before the base
            // post-text, so it encloses the node's text. MismachMustar renders as 0 when never
            // set.
            writer.Write(String.Concat("<span encoded='", 
                                        encoded_path, 
                                        "' depth='",
                                        Depth.ToString(),
                                        "' MismachMustar='",
                                        MismachMustar.ToString(),
                                        "'>"));

            base.RenderPreText(writer);
        }

        protected override void RenderPostText(HtmlTextWriter writer)
        {
            writer.Write("</span>");
            base.RenderPostText(writer);
        }
    }
}

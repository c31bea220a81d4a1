/*
 * Renders a clickable calendar image whose client script opens a date chooser and writes the
 * chosen date into another element on the page. The constructor builds defaults from the request's
 * application path: the script URL also includes the current UI culture, alongside the image and
 * popup page URLs. PreRender registers the script, CreateChildControls sets up the image, and
 * Render wires the image's onclick to one of two script functions, depending on ShowTarget, before
 * writing only the image. Properties live in plain fields rather than view state, so values set in
 * code are not kept across postbacks.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Threading;

namespace NorroVel
{
    /// <summary>
    /// DateControl is the property a designer selects first, and it must be set before Render.
    /// </summary>
    [DefaultProperty("DateControl")]
    public class DatePicker : WebControl, INamingContainer
    {              
        #region ** constructors **

        /// <summary>
        /// Defaults are set here, before any markup or code assignment, so those assignments
        /// override them.
        /// </summary>
        public DatePicker()
        {
            SetDefaultValues();
        }
        #endregion

        #region ** properties **

        /// <summary>
        /// Inline calls popUpCalendar positioned by LeftPos and TopPos; PopUp calls
        /// popUpModalCalendar with PopUpPage, and passes neither Format nor the offsets.
        /// </summary>
        public enum OpenTarget
        {
            PopUp,
            Inline
        }

        [Description("the format in which the date should be inserted in the control. for example: dd/mm/yyyy")]
        [Browsable(true)]
        public string Format
        {
            get { return _format; }
            set { _format = value; }
        }


        [Description("the format in which the date should be inserted in the control. for example: dd/mm/yyyy")]
        [Browsable(true)]
        [Editor(typeof(System.Web.UI.Design.UrlEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string PopUpPage
        {
            get { return _popUpPage; }
            set { _popUpPage = value; }

        }

        [Description("represents the url of the javascript source of the datepicker")]
        [Browsable(true)]
        [Editor(typeof(System.Web.UI.Design.UrlEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string Src
        {
            get { return _src; }
            set { _src = value; }
        }
               
        [Description("represents the url of the datepicker's image")]
        [Browsable(true)]
        [Editor(typeof(System.Web.UI.Design.ImageUrlEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string ImageURL
        {
            get { return _imageURL; }
            set { _imageURL = value; }
            
        }
              
        /// <summary>
        /// Emitted through ToShortDateString, so its text follows the server's current culture.
        /// </summary>
        [Description("represents the startup date in case no valid date is typed in the date control")]
        [Browsable(true)]
        public DateTime StartDate
        {
            get { return _startDate; }
            set { _startDate = value; }
        }

        [Description("specifies whether a click on the image opens up the calendar")]
        [Browsable(true)]
        public bool AllowClick
        {
            get { return _allowClick; }
            set { _allowClick = value; }
        }
              
        /// <summary>
        /// The offsets reach the client only in the Inline call; SetDefaultValues sets them to 25
        /// and -20.
        /// </summary>
        [Description("represents the left relative position of the popup window from the button")]
        [Browsable(true), DefaultValue(0)]
        public int LeftPos
        {
            get { return _leftPos; }
            set { _leftPos = value; }
        }
        
        [Description("represents the top relative position of the popup window from the button")]
        [Browsable(true), DefaultValue(0)]
        public int TopPos
        {
            get { return _topPos; }
            set { _topPos = value; }
        }
        
        [Description("Specifies where the DatePicker opens up, inline or in a new page")]
        [Browsable(true)]
        public OpenTarget ShowTarget
        {
            get
            {
                return _showTarget;
            }
            set
            {
                _showTarget = value;
            }
        }

        /// <summary>
        /// The value is placed unquoted into the onclick script, so it must resolve to the target
        /// element as a script expression.
        /// </summary>
        [Description("represent the name of the control to store the chosen date in")]
        [Browsable(true)]
        public string DateControl
        {
            get
            {
                // A bare name becomes an element lookup: txtDate gives document.all.txtDate, while
                // document.forms[0].txtDate is returned unchanged.
                if (!_dateControl.StartsWith("document"))
                    return "document.all." + _dateControl;
                else
                    return _dateControl;
            }
            set
            {
                _dateControl = value; 
            }
        }
        
        #endregion ** properties **
              
        #region ** methods **

        protected override void OnPreRender(EventArgs e)
        {
            // Defines ApplicationPath for the client script and loads Src, which already holds it; the
            // fixed key keeps this to one block per page.
            this.Page.RegisterClientScriptBlock("HEBREW_CALENDAR_POPUP_SCRIPT",
                "<script language='javascript'>var ApplicationPath='" + this.Context.Request.ApplicationPath + "';</script> <script language='javascript' src='" + Src + "'></script>");
        }

        /// <summary>
        /// This replaces WebControl's own tag rendering, so only the image is written; style or
        /// attributes set on the DatePicker itself reach the page only if copied onto img.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            if (DateControl == null || DateControl == string.Empty) 
                throw new NotImplementedException("The property 'DateControl' was not set.");

            // With AllowClick false, the image renders with no onclick and no hand cursor.
            if (AllowClick)
            {
                img.Attributes.Add("style", "cursor:hand");

                // With the defaults and DateControl txtDate, this yields
                // javascript:popUpCalendar(this, document.all.txtDate,'dd/mm/yyyy',25,-20,'<start
                // date>').
                if (this.ShowTarget == OpenTarget.Inline)
                    img.Attributes.Add(
                            "onclick", 
                            "javascript:popUpCalendar(this, "
                                + DateControl + ",'"
                                + this.Format + "'," 
                                + this.LeftPos +"," 
                                + this.TopPos +",'"
                                + this.StartDate.ToShortDateString() + "')");   
                else
                    img.Attributes.Add("onclick", 
                        "javascript:popUpModalCalendar('" + this.PopUpPage + "'," 
                            + this.DateControl +",'" + this.StartDate.ToShortDateString() + "')");

            }

            // img has no parent control, so its rendered id is the bare ID rather than one
            // prefixed by naming containers.
            img.ID = this.ID;
            // img is never added to Controls, so this explicit call is the only place it is
            // output.
            img.RenderControl(writer);            
        }

        /// <summary>
        /// ImageURL and TabIndex are copied onto img when child controls are created, so later
        /// changes to them do not reach the image.
        /// </summary>
        protected override void CreateChildControls()
        {
            img.Attributes.Add("border", "0");
            img.ImageUrl = this.ImageURL;

            // Zero is the default and means no tab index, so it is not copied.
            if(TabIndex != 0) img.TabIndex = TabIndex;
        }

		/// <summary>
		/// Without an HTTP context, only Format and the offsets are set; the URLs stay empty and
		/// StartDate stays DateTime.MinValue.
		/// </summary>
		private void SetDefaultValues()
		{
			if(Context !=  null)
			{
				// For application path /App and UI culture en-US, this gives
				// /App/JS/popcalendar_en-US.js, so one script file is expected per culture.
				this.Src = Context.Request.ApplicationPath + "/JS/popcalendar_" + Thread.CurrentThread.CurrentUICulture.ToString() + ".js";
				this.ImageURL = Context.Request.ApplicationPath + "/images/cal.gif";
				this.PopUpPage = Context.Request.ApplicationPath + "/WorkingArea/DatePopUp.aspx";
				this.StartDate =  DateTime.Now;
			}
               
				this.Format = "dd/mm/yyyy";
				this._topPos = -20;
				this._leftPos = 25;
		}

		#endregion ** methods **

		// date picker members
		private int _leftPos;
		private int _topPos;
		private DateTime _startDate;
		private string _dateControl = string.Empty;
		private string _src = string.Empty;
		private string _imageURL = string.Empty;
		private string _format = string.Empty;
		private bool _allowClick = true;
		private OpenTarget _showTarget = OpenTarget.PopUp;
		private string _popUpPage = string.Empty;

		// Image button
		private System.Web.UI.WebControls.Image img = new System.Web.UI.WebControls.Image();
	}
}

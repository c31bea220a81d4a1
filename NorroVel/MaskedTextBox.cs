/*
 * A TextBox that sets MaxLength and client-side key and blur handlers according to MaskType, loads
 * the handling script once per page, and parses its text into DateTime values on the server. The
 * handlers are chosen in OnInit from the MaskType set at that moment, so MaskType must be assigned
 * before Init, for example in markup, to affect them.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using BRARITIXKlali;

namespace NorroVel
{
	public class MaskedTextBox : TextBox
	{
		private BRARITIXKlali.Enums.MaskedTextBoxType	    _maskType = BRARITIXKlali.Enums.MaskedTextBoxType.Time;
		private	string									_src  = "Script/DateTimeMask.js";
		private DateTime								_dateValue = DateTime.MinValue;

		public MaskedTextBox()
		{
			// The default Time mask has its length as if MaskType had been assigned.
			this.MaxLength = 5;
		}
		
		[DefaultValue(typeof(BRARITIXKlali.Enums.MaskedTextBoxType),"Time")]
		public BRARITIXKlali.Enums.MaskedTextBoxType MaskType
		{
			get 
			{	
				return this._maskType;
			}
			set 
			{	
				this._maskType = value;
				
				// MaxLength follows each MaskType assigned; Numeric leaves the current MaxLength
				// unchanged.
				if(_maskType == BRARITIXKlali.Enums.MaskedTextBoxType.Time)
					this.MaxLength = 5;

				if(_maskType == BRARITIXKlali.Enums.MaskedTextBoxType.ShortDate)
					this.MaxLength = 10;

				if(_maskType == BRARITIXKlali.Enums.MaskedTextBoxType.PhoneNumber)
					this.MaxLength = 10;

				if(_maskType == BRARITIXKlali.Enums.MaskedTextBoxType.CellularNumber)
					this.MaxLength = 11;
				
			}
		}

		public string Src
		{
			get{	return this._src;	}
			set {   this._src = value;  }
		}

		[Browsable(false)]
		public DateTime DateValue
		{
			// Each read reparses Text for ShortDate masks using the current culture; a parse
			// failure keeps the previously stored value, DateTime.MinValue unless set. Other masks
			// return the stored value.
			get 
			{
				if(_maskType == BRARITIXKlali.Enums.MaskedTextBoxType.ShortDate)
				{
					try
					{
						_dateValue = DateTime.Parse(Text);
					}
					catch
					{
					}
				}
					
				return _dateValue;
			}
			set
			{	
				_dateValue = value;
			}
					
		}

		[Browsable(false)]
		public DateTime DateTimeValue
		{
			get
			{
				// For a Time mask with DateValue set to a date and Text 08:30, this parses the
				// short date followed by 08:30; DateTime.Parse throws FormatException when the
				// combined text is not a date and time.
				return DateTime.Parse(DateValue.ToShortDateString() + " " + Text); 
			}
		}
		
		public int CompareDateTimeValues(DateTime valueToCompare)
		{
			// Returns a negative, zero or positive value, as DateTime.Compare does.
			return DateTime.Compare(DateTimeValue, valueToCompare);
		}

		protected override void OnInit(EventArgs e)
		{
			this.Attributes.Add("onkeypress", "validateNumKey()");

			if(this._maskType == BRARITIXKlali.Enums.MaskedTextBoxType.Time)
			{
				Attributes.Add("onblur", "CheckTime(this)");
				Attributes.Add("onkeyUp", "addDashesTime(this)");
			}

			if(this._maskType == BRARITIXKlali.Enums.MaskedTextBoxType.ShortDate)
			{
				Attributes.Add("onblur", "CheckDateFormat(this)");
				Attributes.Add("onkeyUp", "addDashesDate(this)");
			}

			// Attributes.Add replaces the existing value for a key, so for Numeric this handler
			// replaces validateNumKey.
			if(this._maskType == BRARITIXKlali.Enums.MaskedTextBoxType.Numeric)
			{
				Attributes.Add("onkeypress", "validateNumeric()");
			}

			if(this._maskType == BRARITIXKlali.Enums.MaskedTextBoxType.CellularNumber)
			{
				Attributes.Add("onkeyUp", "addDashesCellPhone(this)");
			}

			if(this._maskType == BRARITIXKlali.Enums.MaskedTextBoxType.PhoneNumber)
			{
				Attributes.Add("onkeyUp", "addDashesPhoneNumber(this)");
			}
		
			base.OnInit (e);
		}
		
		protected override void OnPreRender(EventArgs e)
		{
			if(!this.Page.ClientScript.IsClientScriptBlockRegistered("MASKED_TEXTBOX_SCRIPT"))
			{
				// The default Src is a relative URL, so the browser resolves it against the page's
				// own address.
				this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "MASKED_TEXTBOX_SCRIPT", 
					" <script language='javascript' src='"+ Src + "'></script>");
			}
			base.OnPreRender(e);
		}

 		protected override void Render(HtmlTextWriter writer)
		{
			base.Render(writer);
		}
	}
}

/*
 * Renders a GridView whose columns are built at run time, either from the public properties of an
 * entity type or from a fixed select column with radio buttons, and edits the bound list or
 * DataTable one row at a time. CreateChildControls builds a TemplateField for each field
 * definition, and GridViewFieldTemplate then creates the controls of each header, item, edit and
 * footer cell. Postbacks from those controls come back through OnObjectPostBack, OnAddButtonClick,
 * OnDeleteButtonClick and radButton_CheckedChanged. The edit state is kept in view state as
 * IsNewRow and CurrentEditedItem, and UpdateObjectList writes the edited row back into DataSource
 * before the edit moves to another row.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Reflection;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using BRARITIXKlali.Enums;
using BRARITIXKlali.DynamicGrid.DynamicGridAttributes;
using BRARITIXKlali.DynamicGrid.DynamicGridInfo;
using BRARITIXKlali.DynamicGrid;

namespace NorroVel
{
    /// <summary>
    /// GridView subclass that keeps its own edit position in CurrentEditedItem instead of relying
    /// only on GridView.EditIndex. It copies edited values back into DataSource itself, so the page
    /// must supply DataSource on postback for those updates to happen.
    /// </summary>
    public class DynamicGrid : GridView
    {
        /// <summary>
        /// Decides whether CreateChildControls adds the leading select column with its radio,
        /// delete and add controls; OnCreateChildControls sets it before rebuilding.
        /// </summary>
        bool _allowEditMode = false;
        /// <summary>
        /// Maps an EditControlDataField name to the DDLInfo (data source, text field, value field)
        /// used for that column's drop-down lists; it is read only while the field definitions are
        /// first built.
        /// </summary>
        Hashtable _ddlInfoTable = new Hashtable();
        /// <summary>
        /// Passed by ref to DynamicGridDataUpdater.UpdateObject, which can change it, and then read
        /// to decide whether the new row should be removed; as a plain field it starts as true on
        /// every request.
        /// </summary>
        bool _isNewRowEmpty = true;
        /// <summary>
        /// Style applied by OnRowDataBound to rows whose entity reports a validation error.
        /// </summary>
        TableItemStyle _errorRowStyle = new TableItemStyle();

        public event RadioButtonClickEventHandler RadioButtonClick;
        public event EventHandler ObjectPostBack;
        public event EventHandler DeleteButtonClick;
        /// <summary>
        /// Key object for the AddButtonClick handler in the control's Events list; the static
        /// instance keeps one key shared by every grid.
        /// </summary>
        static readonly object AddEventClick = new object();
        public event EventHandler AddButtonClick
        {
            add { Events.AddHandler(AddEventClick, value); }
            remove { Events.RemoveHandler(AddEventClick, value); }
        }

        /// <summary>
        /// ITemplate that builds the controls for one cell type (header, item, edit item or footer)
        /// from a field definition; each TemplateField gets one instance per cell type that shares
        /// the same definition.
        /// </summary>
        public class GridViewFieldTemplate : ITemplate
        {
            ListItemType templateType;
            GridViewFieldDefinitionObject fieldDefinition;

            public GridViewFieldTemplate(ListItemType type, GridViewFieldDefinitionObject fieldDef)
            {
                templateType = type;
                fieldDefinition = fieldDef;
            }

            /// <summary>
            /// Picks the cell type first and then EditModeControl; for an EditModeControl with no
            /// matching branch, the cell gets a Label (or nothing, for a header). Control IDs are a
            /// prefix plus DataField, which keeps them unique within a row and lets other code find
            /// them with FindControl.
            /// </summary>
            public void InstantiateIn(Control container)
            {
                switch (templateType)
                {
                    // Header cells show the definition's Title and take the grid's HeaderStyle.
                    case ListItemType.Header:
                        Label headerLabel = new Label();
                        headerLabel.Text = fieldDefinition.Title;
                        container.Controls.Add(headerLabel);
                        headerLabel.ApplyStyle(fieldDefinition.Grid.HeaderStyle);
                        break;

                    // Item (read-only) rows display values; the check box is disabled so the value
                    // is shown but cannot be changed.
                    case ListItemType.Item:
                        if (fieldDefinition.EditModeControl == EditControl.CheckBox)
                        {
                            CheckBox cbxItem = new CheckBox();
                            cbxItem.ID = "cbxItem" + fieldDefinition.DataField;
                            cbxItem.Enabled = false;
                            cbxItem.DataBinding += new EventHandler(checkbox_DataBinding);
                            cbxItem.CheckedChanged += new EventHandler(fieldDefinition.Grid.OnObjectPostBack);
                            container.Controls.Add(cbxItem);
                        }
                        else if (fieldDefinition.EditModeControl == EditControl.LinkButton)
                        {
                            LinkButton lnbItem = new LinkButton();
                            lnbItem.ID = "lnbItem" + fieldDefinition.DataField;
                            lnbItem.Width = fieldDefinition.Width;
                            lnbItem.DataBinding += new EventHandler(linkbutton_DataBinding);
                            lnbItem.Click += new EventHandler(fieldDefinition.Grid.OnObjectPostBack);
                            container.Controls.Add(lnbItem);
                        }
                        else if (fieldDefinition.EditModeControl == EditControl.RadioButton)
                        {
                            RadioButton radItem = new RadioButton();
                            radItem.ID = "radItem" + fieldDefinition.DataField;
                            radItem.AutoPostBack = fieldDefinition.EditModeControlIsPostback;
                            radItem.DataBinding += new EventHandler(radiobutton_DataBinding);
                            radItem.CheckedChanged += new EventHandler(fieldDefinition.Grid.OnObjectPostBack);
                            container.Controls.Add(radItem);
                        }
                        else if (fieldDefinition.EditModeControl == EditControl.ImageButton)
                        {
                            ImageButton imbDelete = new ImageButton();
                            imbDelete.ID = "imbItem" + fieldDefinition.DataField;
                            imbDelete.ImageUrl = "~/Images/Delete.gif";
                            imbDelete.Click += new ImageClickEventHandler(imbItem_Click);
                            container.Controls.Add(imbDelete);
                        }
                        else
                        {
                            Label lblItem = new Label();
                            lblItem.ID = "lblItem" + fieldDefinition.DataField;
                            lblItem.DataBinding += new EventHandler(label_DataBinding);
                            lblItem.Width = fieldDefinition.Width;
                            container.Controls.Add(lblItem);
                        }
                        break;

                    // Edit rows get input controls; each one that holds data carries a
                    // BindProperty/DataSourceField attribute pair, which names the control
                    // property holding the value and the data path it belongs to.
                    case ListItemType.EditItem:
                        if (fieldDefinition.EditModeControl == EditControl.CheckBox)
                        {
                            CheckBox cbxEdit = new CheckBox();
                            cbxEdit.ID = "cbxEdit" + fieldDefinition.DataField;
                            cbxEdit.Enabled = true;
                            cbxEdit.DataBinding += new EventHandler(checkbox_DataBinding);
                            // DataSourceField is DataField followed by the sub-object path, e.g.
                            // DataField "Customer" with SubObjectDataFieldPropName ".Address"
                            // gives "Customer.Address".
                            cbxEdit.Attributes.Add("BindProperty", "Checked");
                            cbxEdit.Attributes.Add("DataSourceField", fieldDefinition.DataField + fieldDefinition.SubObjectDataFieldPropName);
                            cbxEdit.CheckedChanged += new EventHandler(fieldDefinition.Grid.OnObjectPostBack);
                            container.Controls.Add(cbxEdit);
                        }
                        else if (fieldDefinition.EditModeControl == EditControl.LinkButton)
                        {
                            LinkButton lnbEdit = new LinkButton();
                            lnbEdit.ID = "lnbEdit" + fieldDefinition.DataField;
                            lnbEdit.Width = fieldDefinition.Width;
                            lnbEdit.DataBinding += new EventHandler(linkbutton_DataBinding);
                            lnbEdit.Click += new EventHandler(fieldDefinition.Grid.OnObjectPostBack);
                            container.Controls.Add(lnbEdit);
                        }
                        else if (fieldDefinition.EditModeControl == EditControl.RadioButton)
                        {
                            RadioButton radEdit = new RadioButton();
                            radEdit.ID = "radEdit" + fieldDefinition.DataField;
                            radEdit.AutoPostBack = fieldDefinition.EditModeControlIsPostback;
                            radEdit.DataBinding += new EventHandler(radiobutton_DataBinding);
                            radEdit.Attributes.Add("BindProperty", "Checked");
                            radEdit.Attributes.Add("DataSourceField", fieldDefinition.DataField + fieldDefinition.SubObjectDataFieldPropName);
                            radEdit.CheckedChanged += new EventHandler(fieldDefinition.Grid.OnObjectPostBack);
                            container.Controls.Add(radEdit);

                            // DataField is null only for the select column built in
                            // CreateChildControls, so that column's edit row also gets a delete
                            // button; its radio ID then becomes plain "radEdit".
                            if (fieldDefinition.DataField == null)
                            {
                                ImageButton imbDelete = new ImageButton();
                                imbDelete.ID = "imbEdit" + fieldDefinition.DataField;
                                imbDelete.ImageUrl = "~/Images/Delete.gif";
                                // The browser confirm dialog returns false when the user cancels,
                                // and returning false from onclick stops the image button from
                                // posting back.
                                imbDelete.Attributes.Add("onclick", "return confirm('האם לאשר מחיקה?');");
                                imbDelete.Click += new ImageClickEventHandler(fieldDefinition.Grid.OnDeleteButtonClick);
                                container.Controls.Add(imbDelete);

                            }
                        }
                        else if (fieldDefinition.EditModeControl == EditControl.TextBox)
                        {
                            // Plain text input; it has no AutoPostBack, so TextChanged is raised
                            // on the next postback caused by another control.
                            TextBox txtEdit = new TextBox();
                            txtEdit.ID = "txtEdit" + fieldDefinition.DataField;
                            txtEdit.DataBinding += new EventHandler(textbox_DataBinding);
                            txtEdit.Width = fieldDefinition.Width;
                            txtEdit.Attributes.Add("BindProperty", "Text");
                            txtEdit.Attributes.Add("DataSourceField", fieldDefinition.DataField + fieldDefinition.SubObjectDataFieldPropName);
                            container.Controls.Add(txtEdit);
                            // The TextChanged handler is attached after the box is added to the
                            // cell; the handler only forwards to the grid's ObjectPostBack event.
                            txtEdit.TextChanged += new EventHandler(fieldDefinition.Grid.OnObjectPostBack);
                            txtEdit.ApplyStyle(fieldDefinition.Grid.EditRowStyle);
                        }
                        else if (fieldDefinition.EditModeControl == EditControl.MaskedTextBox)
                        {
                            MaskedTextBox mstxtEdit = new MaskedTextBox();
                            mstxtEdit.ID = "mstxtEdit" + fieldDefinition.DataField;
                            mstxtEdit.DataBinding += new EventHandler(textbox_DataBinding);
                            mstxtEdit.Width = fieldDefinition.Width;
                            mstxtEdit.Attributes.Add("BindProperty", "Text");
                            mstxtEdit.Attributes.Add("DataSourceField", fieldDefinition.DataField + fieldDefinition.SubObjectDataFieldPropName);
                            container.Controls.Add(mstxtEdit);
                            mstxtEdit.TextChanged += new EventHandler(fieldDefinition.Grid.OnObjectPostBack);
                            mstxtEdit.ApplyStyle(fieldDefinition.Grid.EditRowStyle);
                        }
                        else if (fieldDefinition.EditModeControl == EditControl.DateControl)
                        {
                            // Date columns use a date-masked text box with the same "txtEdit" ID
                            // prefix as plain text boxes; OnRowDataBound relies on that prefix to
                            // pair each DatePicker with its box.
                            MaskedTextBox txtEdit = new MaskedTextBox();
                            txtEdit.ID = "txtEdit" + fieldDefinition.DataField;
                            txtEdit.DataBinding += new EventHandler(textbox_DataBinding);
                            txtEdit.Width = fieldDefinition.Width;
                            txtEdit.Attributes.Add("BindProperty", "Text");
                            txtEdit.Attributes.Add("DataSourceField", fieldDefinition.DataField + fieldDefinition.SubObjectDataFieldPropName);

                            txtEdit.MaskType = MaskedTextBoxType.Date;

                            container.Controls.Add(txtEdit);
                            txtEdit.TextChanged += new EventHandler(fieldDefinition.Grid.OnObjectPostBack);
                            txtEdit.ApplyStyle(fieldDefinition.Grid.EditRowStyle);

                            // Its ID is "dtpEdit" plus DataField, seven prefix characters that
                            // OnRowDataBound strips to find the matching text box.
                            DatePicker dtpEdit = new DatePicker();
                            dtpEdit.ID = "dtpEdit" + fieldDefinition.DataField;

                            dtpEdit.PopUpPage = "/DatePopUp.aspx";
                            dtpEdit.ImageURL = "~/images/date_picker.gif";
                            dtpEdit.Src = "/Script/popcalendar_he-IL.js";
                            dtpEdit.ShowTarget = DatePicker.OpenTarget.Inline;
                            dtpEdit.Format = "dd/mm/yyyy";
                            // The ClientID read here is taken while the cell is still being built;
                            // OnRowDataBound replaces DateControl with the box's final ClientID
                            // once the row exists.
                            dtpEdit.DateControl += txtEdit.ClientID;
                            dtpEdit.LeftPos = 25;
                            dtpEdit.TopPos = -20;

                            container.Controls.Add(dtpEdit);
                        }
                        else if (fieldDefinition.EditModeControl == EditControl.DropDownList)
                        {
                            // The drop-down gets its items from DDLInfo, which
                            // CreateFieldDefinitionDictionary copies from DDLInfoTable, and the
                            // list binds along with the rest of the row.
                            DropDownList ddlEdit = new DropDownList();
                            ddlEdit.ID = "ddlEdit" + fieldDefinition.DataField;
                            // Bound items are appended to any items already in the list instead of
                            // replacing them.
                            ddlEdit.AppendDataBoundItems = true;
                            ddlEdit.Width = fieldDefinition.Width;

                            ddlEdit.DataSource = fieldDefinition.DDLInfo.DDLDataSource;

                            ddlEdit.DataTextField = fieldDefinition.DDLInfo.DDLTextField;
                            ddlEdit.DataValueField = fieldDefinition.DDLInfo.DDLValueField;

                            ddlEdit.DataBinding += new EventHandler(dropDown_DataBinding);
                            ddlEdit.SelectedIndexChanged += new EventHandler(fieldDefinition.Grid.OnObjectPostBack);

                            ddlEdit.Attributes.Add("BindProperty", "SelectedValue");

                            // A name without a dot is used as given, e.g. "CustomerId"; a dotted
                            // name is appended to DataField, so DataField "Customer" with ".Id"
                            // gives "Customer.Id".
                            ddlEdit.Attributes.Add("DataSourceField", fieldDefinition.EditControlDataField.IndexOf(".") == -1 ? fieldDefinition.EditControlDataField
                                                                        : fieldDefinition.DataField + fieldDefinition.EditControlDataField);
                            // Unlike DataSourceField, which points at the selected value, this
                            // names the path of the value shown for the field.
                            ddlEdit.Attributes.Add("DisplaySourceField", fieldDefinition.DataField + fieldDefinition.SubObjectDataFieldPropName);

                            ddlEdit.AutoPostBack = fieldDefinition.EditModeControlIsPostback;

                            container.Controls.Add(ddlEdit);
                        }
                        else
                        {
                            Label lblEdit = new Label();
                            lblEdit.ID = "lblEdit" + fieldDefinition.DataField;
                            lblEdit.DataBinding += new EventHandler(label_DataBinding);
                            lblEdit.Width = fieldDefinition.Width;
                            lblEdit.Attributes.Add("BindProperty", "Text");
                            lblEdit.Attributes.Add("DataSourceField", fieldDefinition.DataField + fieldDefinition.SubObjectDataFieldPropName);
                            container.Controls.Add(lblEdit);
                            lblEdit.ApplyStyle(fieldDefinition.Grid.EditRowStyle);
                        }
                        break;

                    // Footer cells hold the controls of the add row; within this file only the
                    // select column sets a footer template, and it uses the AddButton case.
                    case ListItemType.Footer:
                        if (fieldDefinition.EditModeControl == EditControl.AddButton)
                        {
                            // The fixed ID "btnAdd" is enough because only one add button exists
                            // per footer row; its click goes to OnAddButtonClick.
                            Button btnAdd = new Button();
                            btnAdd.ID = "btnAdd";
                            btnAdd.Text = fieldDefinition.ControlText;
                            btnAdd.Click += new EventHandler(fieldDefinition.Grid.OnAddButtonClick);
                            
                            btnAdd.Width = fieldDefinition.Width;
                            
                            container.Controls.Add(btnAdd);
                        }
                        else if (fieldDefinition.EditModeControl == EditControl.CheckBox)
                        {
                            CheckBox cbxAdd = new CheckBox();
                            cbxAdd.ID = "cbxAdd" + fieldDefinition.DataField;
                            cbxAdd.Enabled = true;
                            cbxAdd.Attributes.Add("BindProperty", "Checked");
                            cbxAdd.Attributes.Add("DataSourceField", fieldDefinition.DataField + fieldDefinition.SubObjectDataFieldPropName);
                            cbxAdd.CheckedChanged += new EventHandler(fieldDefinition.Grid.OnObjectPostBack);
                            container.Controls.Add(cbxAdd);
                        }
                        else if (fieldDefinition.EditModeControl == EditControl.RadioButton)
                        {
                            RadioButton radAdd = new RadioButton();
                            radAdd.ID = "radAdd" + fieldDefinition.DataField;
                            radAdd.AutoPostBack = fieldDefinition.EditModeControlIsPostback;
                            radAdd.Attributes.Add("BindProperty", "Checked");
                            radAdd.Attributes.Add("DataSourceField", fieldDefinition.DataField + fieldDefinition.SubObjectDataFieldPropName);
                            radAdd.CheckedChanged += new EventHandler(fieldDefinition.Grid.OnObjectPostBack);
                            container.Controls.Add(radAdd);
                        }
                        else if (fieldDefinition.EditModeControl == EditControl.TextBox)
                        {
                            TextBox txtAdd = new TextBox();
                            txtAdd.ID = "txtAdd" + fieldDefinition.DataField;
                            txtAdd.Width = fieldDefinition.Width;
                            txtAdd.Attributes.Add("BindProperty", "Text");
                            txtAdd.Attributes.Add("DataSourceField", fieldDefinition.DataField + fieldDefinition.SubObjectDataFieldPropName);
                            txtAdd.TextChanged += new EventHandler(fieldDefinition.Grid.OnObjectPostBack);
                            container.Controls.Add(txtAdd);
                            txtAdd.ApplyStyle(fieldDefinition.Grid.FooterStyle);
                        }
                        else if (fieldDefinition.EditModeControl == EditControl.MaskedTextBox)
                        {
                            MaskedTextBox txtAdd = new MaskedTextBox();
                            txtAdd.ID = "txtAdd" + fieldDefinition.DataField;
                            txtAdd.Width = fieldDefinition.Width;
                            txtAdd.Attributes.Add("BindProperty", "Text");
                            txtAdd.Attributes.Add("DataSourceField", fieldDefinition.DataField + fieldDefinition.SubObjectDataFieldPropName);
                            txtAdd.TextChanged += new EventHandler(fieldDefinition.Grid.OnObjectPostBack);
                            container.Controls.Add(txtAdd);
                            txtAdd.ApplyStyle(fieldDefinition.Grid.FooterStyle);
                        }
                        else if (fieldDefinition.EditModeControl == EditControl.DropDownList)
                        {
                            DropDownList ddlAdd = new DropDownList();
                            ddlAdd.ID = "ddlAdd" + fieldDefinition.DataField;
                            ddlAdd.AppendDataBoundItems = true;

                            ddlAdd.DataSource = fieldDefinition.DDLInfo.DDLDataSource;

                            ddlAdd.DataTextField = fieldDefinition.DDLInfo.DDLTextField;
                            ddlAdd.DataValueField = fieldDefinition.DDLInfo.DDLValueField;

                            ddlAdd.Attributes.Add("BindProperty", "SelectedValue");
                            ddlAdd.Attributes.Add("DataSourceField", fieldDefinition.EditControlDataField.IndexOf(".") == -1 ? fieldDefinition.EditControlDataField
                                                                        : fieldDefinition.DataField + fieldDefinition.EditControlDataField);
                            ddlAdd.Attributes.Add("DisplaySourceField", fieldDefinition.DataField + fieldDefinition.SubObjectDataFieldPropName);

                            ddlAdd.SelectedIndexChanged += new EventHandler(fieldDefinition.Grid.OnObjectPostBack);

                            ddlAdd.AutoPostBack = fieldDefinition.EditModeControlIsPostback;

                            container.Controls.Add(ddlAdd);
                        }
                        else
                        {
                            Label lblAdd = new Label();
                            lblAdd.ID = "lblAdd" + fieldDefinition.DataField;
                            lblAdd.Width = fieldDefinition.Width;
                            lblAdd.Attributes.Add("BindProperty", "Text");
                            lblAdd.Attributes.Add("DataSourceField", fieldDefinition.DataField + fieldDefinition.SubObjectDataFieldPropName);
                            container.Controls.Add(lblAdd);
                            lblAdd.ApplyStyle(fieldDefinition.Grid.FooterStyle);
                        }
                        break;
                }
            }
            private void imbItem_Click(object sender, ImageClickEventArgs e)
            {
            }

            #region Fill Methods
            /// <summary>
            /// Formats a bound value for display. A DateTime equal to DateTime.MinValue becomes an
            /// empty string; otherwise DateStringFormat wins over TimeStringFormat, and with
            /// neither set the default ToString is used. Any other value goes through
            /// Convert.ToString, which returns an empty string for null.
            /// </summary>
            private string FormatedString(object val)
            {
                string result = "";
                if (val is DateTime)
                {
                    try
                    {
                        // Convert.ToDateTime can't fail here because val is already a DateTime;
                        // the try mainly guards the custom format strings.
                        if (Convert.ToDateTime(val) == DateTime.MinValue)
                        result = "";
                        else
                        if (fieldDefinition.DateStringFormat != "")
                            result = Convert.ToDateTime(val).ToString(fieldDefinition.DateStringFormat);
                        else
                            if (fieldDefinition.TimeStringFormat != "")
                                result = Convert.ToDateTime(val).ToString(fieldDefinition.TimeStringFormat);
                            else
                                result = val.ToString();
                    }
                    catch (Exception)
                    {
                        // An invalid format string falls back to the default date text instead of
                        // breaking the row binding.
                        result = val.ToString();
                    }
                }
                else
                    result = Convert.ToString(val);
                return result;
            }

            /// <summary>
            /// Evaluates DataField on the row's data item and then follows each dot-separated name
            /// in SubObjectDataFieldPropName by reflection. E.g. DataField "Customer" with
            /// ".Address.City" evaluates Customer, then Customer.Address, then
            /// Customer.Address.City.
            /// </summary>
            private object GetDataFieldValue(object dataItem, string DataField)
            {
           
                object val = DataBinder.Eval(dataItem, DataField);

                if (fieldDefinition.SubObjectDataFieldPropName != null && fieldDefinition.SubObjectDataFieldPropName != "")
                {
                    // RemoveEmptyEntries drops the empty piece in front of a leading dot, so
                    // ".Address.City" yields exactly ["Address", "City"].
                    string[] properties = fieldDefinition.SubObjectDataFieldPropName.Split(".".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                    for (int i = 0; i <= properties.Length - 1; i++)
                    {
                        val = val.GetType().GetProperty(properties[i]).GetValue(val, null);
                    }
                }

                return val;
            }

            /// <summary>
            /// Gets the value a drop-down should select: first by evaluating EditControlDataField
            /// directly on the data item.
            /// </summary>
            private object GetEditControlDataFieldValue(object dataItem, string DataField, string EditControlDataField)
            {
                object val = new object();

                try
                {
                    val = DataBinder.Eval(dataItem, EditControlDataField);
                }
                catch (ArgumentNullException)
                {
                    // Fallback path: evaluate DataField and walk EditControlDataField as a chain
                    // of property names, e.g. DataField "Customer" with ".Id" returns Customer.Id.
                    val = DataBinder.Eval(dataItem, DataField);
                    string[] properties = EditControlDataField.Split(".".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                    for (int i = 0; i <= properties.Length - 1; i++)
                    {
                        val = val.GetType().GetProperty(properties[i]).GetValue(val, null);
                    }
                }

                return val;
            }

            /// <summary>
            /// The same handler serves plain, masked and date text boxes; it runs during each row's
            /// data binding.
            /// </summary>
            private void textbox_DataBinding(Object sender, EventArgs e)
            {
                object dataItem;
                // The naming container of a cell control is its GridViewRow, whose data item is
                // the bound object or DataRowView.
                dataItem = DataBinder.GetDataItem(((TextBox)sender).NamingContainer);
                // A null top-level value leaves the control empty; this also keeps
                // GetDataFieldValue from walking into a null sub-object.
                if (DataBinder.Eval(dataItem, fieldDefinition.DataField) == null) return;
                object val = GetDataFieldValue(dataItem, fieldDefinition.DataField);
                ((TextBox)sender).Text = FormatedString(val);
            }

            /// <summary>
            /// Sets Checked from the field value through Convert.ToBoolean, so a "True"/"False"
            /// string or a nonzero number also works.
            /// </summary>
            private void checkbox_DataBinding(Object sender, EventArgs e)
            {
                if (fieldDefinition.DataField != "")
                {
                    object dataItem;
                    dataItem = DataBinder.GetDataItem(((CheckBox)sender).NamingContainer);
                    if (DataBinder.Eval(dataItem, fieldDefinition.DataField) == null) return;
                    object val = GetDataFieldValue(dataItem, fieldDefinition.DataField);
                    ((CheckBox)sender).Checked = Convert.ToBoolean(val);
                }
            }

            /// <summary>
            /// For the select column DataField is null, so nothing is bound and the radio keeps the
            /// state OnRowCreated gives it.
            /// </summary>
            private void radiobutton_DataBinding(Object sender, EventArgs e)
            {
                if (fieldDefinition.DataField != null)
                {
                    object dataItem;
                    dataItem = DataBinder.GetDataItem(((RadioButton)sender).NamingContainer);
                    if (DataBinder.Eval(dataItem, fieldDefinition.DataField) == null) return;
                    object val = GetDataFieldValue(dataItem, fieldDefinition.DataField);
                    ((RadioButton)sender).Checked = Convert.ToBoolean(val);
                }
            }

            private void label_DataBinding(Object sender, EventArgs e)
            {
                object dataItem;
                dataItem = DataBinder.GetDataItem(((Label)sender).NamingContainer);
                if (DataBinder.Eval(dataItem, fieldDefinition.DataField) == null) return;
                object val = GetDataFieldValue(dataItem, fieldDefinition.DataField);
                ((Label)sender).Text = FormatedString(val);
            }

            private void linkbutton_DataBinding(Object sender, EventArgs e)
            {
                object dataItem;
                dataItem = DataBinder.GetDataItem(((LinkButton)sender).NamingContainer);
                if (DataBinder.Eval(dataItem, fieldDefinition.DataField) == null) return;
                object val = GetDataFieldValue(dataItem, fieldDefinition.DataField);
                ((LinkButton)sender).Text = FormatedString(val);
            }

            /// <summary>
            /// Assigns SelectedValue as the string form of the edit-control value; it runs in the
            /// list's own DataBinding event, when its items are being bound from DDLInfo.
            /// </summary>
            private void dropDown_DataBinding(Object sender, EventArgs e)
            {
                object dataItem;
                dataItem = DataBinder.GetDataItem(((DropDownList)sender).NamingContainer);
                if (DataBinder.Eval(dataItem, fieldDefinition.DataField) == null) return;
                ((DropDownList)sender).SelectedValue = (GetEditControlDataFieldValue(dataItem, fieldDefinition.DataField, fieldDefinition.EditControlDataField)).ToString();
            }
            #endregion
        }

        /// <summary>
        /// Column configuration: what to bind, how to title, size and align it, and which control
        /// to use in edit and add rows. Grid links back to the owning control so the templates can
        /// reach its styles and postback handlers.
        /// </summary>
        [Serializable]
        public class GridViewFieldDefinitionObject
        {
            DynamicGrid _grid;
            string _dataField;
            string _title;
            /// <summary>
            /// By default a column is shown and editable; CreateFieldDefinitionDictionary then
            /// overrides these from the property's attribute.
            /// </summary>
            bool _display = true;
            bool _enableAdding = false;
            bool _enableEditing = true;
            EditControl _editModeControl;
            string _editcontrolDataField = "";
            string _subObjectDataFieldPropName = "";
            string _subObjectEditControlDataFieldPropName = "";
            bool _editModeControlIsPostback = false;
            Unit _width;
            string _controlText;
            string _dateStringFormat = "";
            string _timeStringFormat = "";
            DDLInfo _ddlInfo = new DDLInfo();
            MaskedTextBoxType _maskedTextBoxType = MaskedTextBoxType.None;
            HorizontalAlign _horizontalAlign = HorizontalAlign.Right;

            /// <summary>
            /// The grid whose HeaderStyle, EditRowStyle and FooterStyle the templates apply and
            /// whose On...Click methods they attach as handlers.
            /// </summary>
            public DynamicGrid Grid
            {
                get { return _grid; }
                set { _grid = value; }
            }

            public String DataField
            {
                get { return _dataField; }
                set { _dataField = value; }
            }

            public String Title
            {
                get { return _title; }
                set { _title = value; }
            }

            public bool Display
            {
                get { return _display; }
                set { _display = value; }
            }

            public bool EnableAdditing
            {
                get { return _enableAdding; }
                set { _enableAdding = value; }
            }

            public bool EnableEditing
            {
                get { return _enableEditing; }
                set { _enableEditing = value; }
            }

            public EditControl EditModeControl
            {
                get { return _editModeControl; }
                set { _editModeControl = value; }
            }

            /// <summary>
            /// Name or dotted suffix used for a drop-down's selected value and as the key into the
            /// grid's DDLInfoTable.
            /// </summary>
            public String EditControlDataField
            {
                get { return _editcontrolDataField; }
                set { _editcontrolDataField = value; }
            }

            /// <summary>
            /// Dotted property path, walked after DataField, that reaches a nested value on the
            /// data item.
            /// </summary>
            public String SubObjectDataFieldPropName
            {
                get { return _subObjectDataFieldPropName; }
                set { _subObjectDataFieldPropName = value; }
            }

            public String SubObjectEditControlDataFieldPropName
            {
                get { return _subObjectEditControlDataFieldPropName; }
                set { _subObjectEditControlDataFieldPropName = value; }
            }

            public bool EditModeControlIsPostback
            {
                get { return _editModeControlIsPostback; }
                set { _editModeControlIsPostback = value; }
            }

            public Unit Width
            {
                get { return _width; }
                set { _width = value; }
            }

            public String ControlText
            {
                get { return _controlText; }
                set { _controlText = value; }
            }

            public string DateStringFormat
            {
                get { return _dateStringFormat; }
                set { _dateStringFormat = value; }
            }

            public string TimeStringFormat
            {
                get { return _timeStringFormat; }
                set { _timeStringFormat = value; }
            }

            public DDLInfo DDLInfo
            {
                get { return _ddlInfo; }
                set { _ddlInfo = value; }
            }

            public MaskedTextBoxType MaskedTextBoxType
            {
                get { return _maskedTextBoxType; }
                set { _maskedTextBoxType = value; }
            }

            [DefaultValue(typeof(HorizontalAlign), "Right")]
            public HorizontalAlign HorizontalAlign
            {
                get { return _horizontalAlign; }
                set { _horizontalAlign = value; }
            }
        }
        /// <summary>
        /// Entity type whose public properties become the columns; while it is null
        /// GridFieldDefinition stays null and only the select column can be built.
        /// </summary>
        private Type _entityType;

        public Type EntityType
        {
            get { return _entityType; }
            set { _entityType = value; }
        }

        /// <summary>
        /// The designer default is false; at run time OnCreateChildControls can also set the flag.
        /// </summary>
        [global::System.ComponentModel.DefaultValue(false)]
        public bool AllowEditMode
        {
            get { return _allowEditMode; }
            set { _allowEditMode = value; }
        }

        /// <summary>
        /// Must be filled before GridFieldDefinition is first read, because the definitions copy
        /// their DDLInfo from it only once.
        /// </summary>
        [Browsable(false)]
        public Hashtable DDLInfoTable
        {
            get { return _ddlInfoTable; }
            set { _ddlInfoTable = value; }
        }

        /// <summary>
        /// Carries the GridViewRow whose radio was clicked, or row 0 when an empty new row is
        /// dropped in OnAddButtonClick.
        /// </summary>
        public delegate void RadioButtonClickEventHandler(Object sender, System.Web.UI.WebControls.GridViewRowEventArgs e);

        /// <summary>
        /// Raises RadioButtonClick with the grid itself as sender, whatever sender was passed in.
        /// </summary>
        public void OnRadioButtonClick(object sender, GridViewRowEventArgs e)
        {
            if (RadioButtonClick != null) RadioButtonClick(this, e);
        }

        /// <summary>
        /// Attached to each delete image button; raises DeleteButtonClick with the grid as sender.
        /// </summary>
        public void OnDeleteButtonClick(object sender, EventArgs e)
        {
            if (DeleteButtonClick != null)
                DeleteButtonClick(this, e);
        }

        /// <summary>
        /// Handles the add button. Without an AddButtonClick subscriber it does nothing. Otherwise
        /// it first saves the row being edited and then asks the subscriber to add a new row,
        /// marking IsNewRow so later updates treat that row as new.
        /// </summary>
        public void OnAddButtonClick(object sender, EventArgs e)
        {
            EventHandler eventHandler = (EventHandler)Events[AddEventClick];
            GridViewRowEventArgs gridViewRowEventArgs;
            if ((eventHandler != null))
            {
                // DataTable does not implement IList, so at most one of the IList and DataTable
                // blocks below runs; a null DataSource or any other type skips both.
                if (DataSource is IList)
                    if (((IList)DataSource).Count == 1)
                    {
                        // With exactly one item, row 0 is put in edit mode and its values are
                        // saved, because that single item may itself be an unsaved new row.
                        gridViewRowEventArgs = new GridViewRowEventArgs(Rows[0]);
                        EditIndex = CurrentEditedItem = 0;
                        // The updater copies row 0's control values into the item and reports
                        // through _isNewRowEmpty whether nothing was entered.
                        DynamicGridDataUpdater.UpdateObject(((IList)DataSource)[0], Rows[0], IsNewRow, ref _isNewRowEmpty);
                        // If the single row is still empty, no further row is added;
                        // RadioButtonClick is raised for row 0 instead.
                        if (IsNewRowEmpty) OnRadioButtonClick(this, gridViewRowEventArgs);
                        else
                        {
                            IsNewRow = true;
                            eventHandler(sender, e);
                        }
                    }
                    else
                    {
                        // With more items, the edited row is saved (and removed if it is an empty
                        // new row), and the edit position moves down one row for the row about to
                        // be added.
                        UpdateObjectList();
                        // With paging on, a move from the last slot of the page wraps to 0, e.g.
                        // PageSize 10: 9 becomes 0 and 3 becomes 4.
                        if (AllowPaging && CurrentEditedItem == PageSize - 1) CurrentEditedItem = 0;
                        else CurrentEditedItem = CurrentEditedItem + 1;
                        IsNewRow = true;
                        eventHandler(sender, e);
                    }

                // Same steps as the IList block, but on DataTable rows.
                if (DataSource is DataTable)
                    if (((DataTable)DataSource).Rows.Count == 1)
                    {
                        gridViewRowEventArgs = new GridViewRowEventArgs(Rows[0]);
                        EditIndex = CurrentEditedItem = 0;
                        DynamicGridDataUpdater.UpdateObject(((DataTable)DataSource).Rows[0], Rows[0], IsNewRow, ref _isNewRowEmpty);
                        if (IsNewRowEmpty) OnRadioButtonClick(this, gridViewRowEventArgs);
                        else
                        {
                            IsNewRow = true;
                            eventHandler(sender, e);
                        }
                    }
                    else
                    {
                        UpdateObjectList();
                        if (AllowPaging && CurrentEditedItem == PageSize - 1) CurrentEditedItem = 0;
                        else CurrentEditedItem = CurrentEditedItem + 1;
                        IsNewRow = true;
                        eventHandler(sender, e);
                    }
            }
        }

        /// <summary>
        /// Shared handler for the postbacks of the template controls; it forwards the original
        /// control as sender to ObjectPostBack.
        /// </summary>
        public void OnObjectPostBack(object sender, EventArgs e)
        {
            // "radItem" is exactly the ID of the select column's item radio, whose DataField is
            // null; that radio is handled by radButton_CheckedChanged instead.
            if (sender is RadioButton && ((WebControl)sender).ID == "radItem") return;
            if (ObjectPostBack != null) ObjectPostBack(sender, e);
        }

        /// <summary>
        /// Cached definitions keyed by property name; built once on first read of
        /// GridFieldDefinition.
        /// </summary>
        Dictionary<string, GridViewFieldDefinitionObject> _gridFieldDefinition;
        /// <summary>
        /// Reflects over EntityType's public properties and builds one definition per property,
        /// filling it from the DynamicGridFieldDifinitionAttribute when present; returns null when
        /// EntityType is not set.
        /// </summary>
        private Dictionary<string, GridViewFieldDefinitionObject> CreateFieldDefinitionDictionary()
        {
            if (_entityType != null)
            {
                PropertyInfo[] properties;
                // Includes inherited public properties; the check below decides which of them are
                // hidden.
                properties = _entityType.GetProperties();
                Dictionary<string, GridViewFieldDefinitionObject> allProperties = new Dictionary<string, GridViewFieldDefinitionObject>();
                foreach (PropertyInfo property in properties)
                {
                    bool enableEdit, enableAdd;
                    enableEdit = enableAdd = false;

                    GridViewFieldDefinitionObject GVFDO = new GridViewFieldDefinitionObject();
                    GVFDO.Grid = this;
                    GVFDO.DataField = GVFDO.Title = property.Name;
                    GVFDO.EditModeControlIsPostback = false;

                    // Properties declared directly by EntityType's immediate base class start
                    // hidden; an attribute can show them again.
                    if (property.DeclaringType == EntityType.BaseType)
                        GVFDO.Display = false;

                    object[] atts = property.GetCustomAttributes(true);
                    foreach (Attribute attrib in atts)
                    {
                        // The attribute sets Display first; the rest of its settings are copied
                        // only for displayed properties, so a hidden property keeps its defaults.
                        if (attrib is DynamicGridFieldDifinitionAttribute)
                        {
                            DynamicGridFieldDifinitionAttribute attribute = (DynamicGridFieldDifinitionAttribute)attrib;
                            GVFDO.Display = attribute.Display;
                            if (GVFDO.Display)
                            {
                                GVFDO.Title = attribute.Title;
                                enableEdit = attribute.EnableEdit;
                                enableAdd = attribute.EnableAdd;

                                GVFDO.Width = new Unit(attribute.Width);
                                GVFDO.EditModeControl = attribute.EditControl;
                                string editModeControlDataField = attribute.EditControlDataField;
                                // An empty EditControlDataField defaults to the property name, so
                                // the DDLInfoTable lookup below can key on plain property names.
                                GVFDO.EditControlDataField = editModeControlDataField == "" ? property.Name : editModeControlDataField;
                                GVFDO.SubObjectDataFieldPropName = attribute.ObjectDataFieldPropertyName;
                                GVFDO.EditModeControlIsPostback = attribute.PostBack;
                                GVFDO.DateStringFormat = attribute.DateStringFormat;
                                GVFDO.TimeStringFormat = attribute.TimeStringFormat;
                                GVFDO.HorizontalAlign = attribute.HorizontalAlign;
                                GVFDO.MaskedTextBoxType = attribute.MaskedTextBoxType;
                            }
                        }
                    }

                    // enableEdit stays false without an attribute or when the attribute disables
                    // editing; such columns always show a Label in edit rows.
                    if (!enableEdit) GVFDO.EditModeControl = EditControl.Label;

                    // Copies the values into the definition's own DDLInfo instead of sharing the
                    // table's object.
                    if (GVFDO.Display && DDLInfoTable.ContainsKey(GVFDO.EditControlDataField))
                    {
                        DDLInfo currentDDLInfo = ((DDLInfo)DDLInfoTable[GVFDO.EditControlDataField]);
                        GVFDO.DDLInfo.DDLDataSource = currentDDLInfo.DDLDataSource;
                        GVFDO.DDLInfo.DDLTextField = currentDDLInfo.DDLTextField;
                        GVFDO.DDLInfo.DDLValueField = currentDDLInfo.DDLValueField;
                    }

                    // Property names are the keys, so CreateChildControls adds the columns in the
                    // order this dictionary enumerates them.
                    allProperties.Add(property.Name, GVFDO);
                }

                return allProperties;
            }
            else
                return null;
        }

        public DynamicGrid()
        {
        }

        /// <summary>
        /// Lazy accessor; after the first read later changes to EntityType or DDLInfoTable have no
        /// effect unless this is set to null or replaced.
        /// </summary>
        [Browsable(false)]
        public Dictionary<string, GridViewFieldDefinitionObject> GridFieldDefinition
        {
            get
            {
                if (_gridFieldDefinition == null) //implicitly creates an instance of the collection
                    _gridFieldDefinition = CreateFieldDefinitionDictionary();
                return _gridFieldDefinition;
            }
            set
            {
                _gridFieldDefinition = value;
            }
        }

        /// <summary>
        /// האם השורה החדשה ריקה
        /// </summary>
        [Browsable(false)]
        public bool IsNewRowEmpty
        {
            // Also settable from outside, e.g. by a page handling RadioButtonClick; within this
            // file it is changed through the ref argument to UpdateObject.
            get { return _isNewRowEmpty; }
            set { _isNewRowEmpty = value; }
        }

        /// <summary>
        /// האם יש שורה חדשה שטרם נוצרה באובייקט
        /// </summary>
        [Browsable(false)]
        public bool IsNewRow
        {
            // Kept in view state so the pending new row survives postbacks; a missing entry
            // converts to false.
            get
            {
                if (Convert.ToBoolean(ViewState["IsNewRow"])) return true;
                else return false;
            }
            set { ViewState["IsNewRow"] = value; }
        }

        int _newRowIndex;
        /// <summary>
        /// אינדקס השורה החדשה באובייקט
        /// </summary>
        [Browsable(false)]
        public int NewRowIndex
        {
            get
            {
                // Converts the page-relative edit position into an index into DataSource, e.g.
                // PageIndex 2, PageSize 10, CurrentEditedItem 3 gives 23; with CurrentEditedItem
                // -1 and paging off it is -1.
                if (AllowPaging) return CurrentEditedItem + PageIndex * PageSize;
                else return CurrentEditedItem;
            }
            set { _newRowIndex = value; }
        }

        /// <summary>
        /// האינדקס של השורה שנערכה אחרונה
        /// </summary>
        [Browsable(false)]
        public int CurrentEditedItem
        {
            get
            {
                // Row index on the current page of the row being edited, or -1 when no row is
                // being edited; stored in view state across postbacks.
                return ViewState["CurrentEditedItem"] == null ? -1 : (Int32)ViewState["CurrentEditedItem"];
            }
            set { ViewState["CurrentEditedItem"] = value; }
        }

        /// <summary>
        /// Content serialization lets the designer persist the style's sub-properties in markup.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Browsable(true)]
        public TableItemStyle ErrorRowStyle
        {
            get { return _errorRowStyle; }
            set
            {
                _errorRowStyle = value;
            }
        }

        /// <summary>
        /// Exposed as an attribute-persisted collection; the columns themselves are rebuilt in code
        /// by CreateChildControls.
        /// </summary>
        [PersistenceMode(PersistenceMode.Attribute)]
        public override DataControlFieldCollection Columns
        {
            get
            {
                return base.Columns;
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
        }

        protected override void LoadViewState(object savedState)
        {
            base.LoadViewState(savedState);
        }

        /// <summary>
        /// Lets a page turn the select column on or off and rebuild the columns at once.
        /// </summary>
        public void OnCreateChildControls(bool allowEditMode)
        {
            _allowEditMode = allowEditMode;
            CreateChildControls();
        }

        /// <summary>
        /// Rebuilds every column on each call so the same templates, with the same control IDs,
        /// exist again on postback; the dynamic controls need this to get their posted values and
        /// raise their events.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // Clearing first keeps repeated calls from adding the columns twice.
            Columns.Clear();
            if (_allowEditMode)
            {
                // Select column: its definition has no DataField, which gives the radio IDs
                // "radItem"/"radEdit" and adds the delete button in edit rows.
                GridViewFieldDefinitionObject GVFDO = new GridViewFieldDefinitionObject();
                GVFDO.Title = "בחר";
                GVFDO.Grid = this;
                GVFDO.EditModeControl = EditControl.RadioButton;
                GVFDO.EditModeControlIsPostback = true;

                TemplateField templateField = new TemplateField();

                templateField.HeaderTemplate = new GridViewFieldTemplate(ListItemType.Header, GVFDO);
                templateField.ItemTemplate = new GridViewFieldTemplate(ListItemType.Item, GVFDO);
                templateField.EditItemTemplate = new GridViewFieldTemplate(ListItemType.EditItem, GVFDO);

                // A separate definition drives the select column's footer so that the footer shows
                // the add button while the other cells show radios.
                GridViewFieldDefinitionObject noActionRow = new GridViewFieldDefinitionObject();
                noActionRow.ControlText = "הוסף";
                noActionRow.Grid = this;
                noActionRow.EditModeControl = EditControl.AddButton;
                noActionRow.EditModeControlIsPostback = true;
                templateField.FooterTemplate = new GridViewFieldTemplate(ListItemType.Footer, noActionRow);

                Columns.Add(templateField);
            }

            // The templates are built for every definition, but only displayed columns are added
            // to the grid.
            if (GridFieldDefinition != null)
                foreach (KeyValuePair<string, GridViewFieldDefinitionObject> kvp in GridFieldDefinition)
                {
                    TemplateField templateField = new TemplateField();

                    GridViewFieldDefinitionObject gdo = kvp.Value;
                    if (gdo != null)
                    {
                        templateField.HeaderTemplate = new GridViewFieldTemplate(ListItemType.Header, gdo);
                        templateField.ItemTemplate = new GridViewFieldTemplate(ListItemType.Item, gdo);
                        templateField.EditItemTemplate = new GridViewFieldTemplate(ListItemType.EditItem, gdo);
                        if (gdo.Display)
                        {
                            templateField.ItemStyle.HorizontalAlign = gdo.HorizontalAlign;
                            Columns.Add(templateField);
                        }
                    }
                }
        }

        /// <summary>
        /// Runs for every data row as it is created, both while binding and when rows are rebuilt
        /// from view state on postback.
        /// </summary>
        protected override void OnRowCreated(GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                try
                {
                    // DataItem is set only while binding, so hiding deleted rows happens only when
                    // the grid is data-bound; "Deleted" in RowError marks DataRowView rows to
                    // hide.
                    if (e.Row.DataItem != null && e.Row.DataItem is System.Data.DataRowView)
                    {
                        if ((e.Row.DataItem as System.Data.DataRowView).Row.RowError == "Deleted")
                            e.Row.Visible = false;
                    }

                    if (e.Row.DataItem is ObreTia.Entities.BaseEntity)
                    {
                        if ((e.Row.DataItem as ObreTia.Entities.BaseEntity).State == ObreTia.Entities.ItemState.Deleted)
                            e.Row.Visible = false;
                    }

                    // Each select radio gets radButton_CheckedChanged, which moves the edit
                    // position to its row.
                    RadioButton radItem = (RadioButton)e.Row.FindControl("radItem");
                    if (radItem != null)
                    {
                        radItem.CheckedChanged += new EventHandler(radButton_CheckedChanged);
                    }

                    // radEdit exists only in rows built from the edit template; the radio of the
                    // selected row starts checked.
                    RadioButton radEdit = (RadioButton)e.Row.FindControl("radEdit");
                    if (SelectedIndex == e.Row.RowIndex)
                        radEdit.Checked = true;
                }
                catch (Exception)
                {
                }
            }
            base.OnRowCreated(e);
        }

        /// <summary>
        /// Runs when a select radio changes: it saves the row being edited, moves the edit position
        /// and raises RadioButtonClick with the clicked row.
        /// </summary>
        public void radButton_CheckedChanged(Object sender, EventArgs e)
        {
            GridViewRowEventArgs gvea = new GridViewRowEventArgs((sender as Control).NamingContainer as GridViewRow);

            // Must run before CurrentEditedItem changes, because it saves through the current edit
            // position.
            UpdateObjectList();

            // If the row being edited was an empty new row, UpdateObjectList has just removed it,
            // so no row is left in edit (-1) and the row indices may have shifted.
            if (CurrentEditedItem != -1 && IsNewRowEmpty)
                CurrentEditedItem = -1;
            else
                CurrentEditedItem = gvea.Row.RowIndex;

            OnRadioButtonClick(this, gvea);
        }

        /// <summary>
        /// Writes the values of the row being edited back into its DataSource item, then removes
        /// that item if it was a new row left empty, and clears IsNewRow.
        /// </summary>
        public void UpdateObjectList()
        {
            // Rows is indexed per page (CurrentEditedItem) while DataSource is indexed absolutely
            // (NewRowIndex); with no row in edit, _isNewRowEmpty is forced false so nothing is
            // removed.
            if (CurrentEditedItem != -1)
            {
                if (DataSource is DataTable)
                    DynamicGridDataUpdater.UpdateObject(((DataTable)DataSource).Rows[NewRowIndex], Rows[CurrentEditedItem], IsNewRow, ref _isNewRowEmpty);
                if (DataSource is IList)
                    DynamicGridDataUpdater.UpdateObject(((IList)DataSource)[NewRowIndex], Rows[CurrentEditedItem], IsNewRow, ref _isNewRowEmpty);
            }
            else
                _isNewRowEmpty = false;

            // DataRow.Delete drops a newly added row from its table and marks other rows as
            // deleted; an IList item is removed outright.
            if (_isNewRowEmpty && NewRowIndex != -1)
            {
                if (DataSource is DataTable) ((DataTable)DataSource).Rows[NewRowIndex].Delete();
                if (DataSource is IList) ((IList)DataSource).RemoveAt(NewRowIndex);
            }

            // The pending new row has been either saved or removed at this point, so the flag is
            // cleared.
            if (IsNewRow) IsNewRow = false;
        }

        /// <summary>
        /// Styles each bound data row by its entity's validation state, then points each date
        /// picker at its text box in edit rows.
        /// </summary>
        protected override void OnRowDataBound(GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                ObreTia.Entities.BaseEntity baseEntity = e.Row.DataItem as ObreTia.Entities.BaseEntity;
                if (baseEntity != null)
                {
                    // Error rows take ErrorRowStyle; any other row has its control style reset so
                    // an earlier error style does not carry over.
                    if (baseEntity.ValidationState == ObreTia.Entities.ItemValidationState.Error)
                    {
                        e.Row.ApplyStyle(ErrorRowStyle);
                    }
                    else
                    {
                        Style rowStyle = e.Row.ControlStyle;
                        rowStyle.Reset();
                        e.Row.ApplyStyle(rowStyle);
                    }
                }
                // Only edit rows contain date pickers, one per date column cell.
                if ((e.Row.RowState & DataControlRowState.Edit) != 0)
                {
                    foreach (Control ctrl in e.Row.Controls)
                    {
                        foreach (Control cont in ctrl.Controls)
                        {
                            if (cont is DatePicker)
                            {
                                // Strips the seven-character "dtpEdit" prefix to get the
                                // DataField, then assigns the ClientID of the row's "txtEdit" box
                                // built from it, now that the row exists in the grid.
                                string controlName = cont.ID.Remove(0, 7);
                                ((DatePicker)e.Row.FindControl(cont.ID)).DateControl = e.Row.FindControl("txtEdit" + controlName).ClientID;
                            }
                        }
                    }
                }
            }
            base.OnRowDataBound(e);
        }
    }
}

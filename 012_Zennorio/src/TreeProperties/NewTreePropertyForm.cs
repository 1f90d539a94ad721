/*
 * A dialog that collects a name, a type and an insert position for a new tree property, then
 * builds that property for the caller. SetupTranslation must run first: it registers the controls
 * with the "TreeProperties" and "Common" catalogs and fills the type list. Without it, the type
 * list is empty and NewTreePropertyInstance has no selected item to read. SetParameters then
 * enables and checks the position buttons from the caller's selection and list length. After the
 * dialog closes with OK, InsertAt and NewTreePropertyInstance turn the user's choices into an
 * index and a new property that carries the stored translator.
 */
using System;
using System.Windows.Forms;

namespace Zennorio.TreeProperties
{
  public partial class NewTreePropertyForm : Form
  {
    /// <summary>
    /// Index of the selected entry in the caller's list, or -1 when nothing is selected; InsertAt
    /// derives the Before and After positions from it.
    /// </summary>
    int iSelectedListIndex = 0;
    /// <summary>
    /// Length of the caller's list; InsertAt returns it for the Last position, meaning append.
    /// </summary>
    int iListLength = 0;


    /// <summary>
    /// Entry of the type list that pairs a translated label with the property type to create. The
    /// combo box shows ToString, so the label is what the user sees.
    /// </summary>
    private class ComboBoxItem
    {
      public string DisplayName;
      public TreePropertyType Type;

      public override string ToString()
      {
        return DisplayName;
      }
    }

    /// <summary>
    /// Null until SetupTranslation runs; it is handed to every property created by
    /// NewTreePropertyInstance.
    /// </summary>
    private Zennorio.OldCommon.Translation.ITranslator translator = null;
    private Zennorio.OldCommon.Translation.EntryGroup form_entries = null;
    /// <summary>
    /// Holds only the OK and Cancel buttons, whose texts come from the shared "Common" catalog.
    /// </summary>
    private Zennorio.OldCommon.Translation.EntryGroup common_entries = null;

    public NewTreePropertyForm()
    {
      //
      // The InitializeComponent() call is required for Windows Forms designer support.
      //
      InitializeComponent();
    }
    
    /// <summary>
    /// Populates the translation form with user specific catalog entries
    /// </summary>
    /// <param name="translator"></param>
    public void SetupTranslation(Zennorio.OldCommon.Translation.ITranslator translator)
    {
      Zennorio.ArborSonic3D.Utils.Validation.Ensure.IsNotNull(translator, "translator");
      this.translator = translator;

      form_entries = new Zennorio.OldCommon.Translation.EntryGroup(this.translator.GetCatalog("TreeProperties"));
      common_entries = new Zennorio.OldCommon.Translation.EntryGroup(this.translator.GetCatalog("Common"));

      //Register the controls
      form_entries.Add(new Zennorio.OldCommon.Translation.ControlEntry(this.groupBoxProperty, "Property_Box"));
      form_entries.Add(new Zennorio.OldCommon.Translation.ControlEntry(this.labelName, "Name_Label"));
      form_entries.Add(new Zennorio.OldCommon.Translation.ControlEntry(this.labelType, "Type_Label"));
      form_entries.Add(new Zennorio.OldCommon.Translation.ControlEntry(this.groupBoxPosition, "Position_Box"));
      form_entries.Add(new Zennorio.OldCommon.Translation.ControlEntry(this.rBtnFirst, "First_RadioButton"));
      form_entries.Add(new Zennorio.OldCommon.Translation.ControlEntry(this.rBtnLast, "Last_RadioButton"));
      form_entries.Add(new Zennorio.OldCommon.Translation.ControlEntry(this.rBtnAfter, "After_RadioButton"));
      form_entries.Add(new Zennorio.OldCommon.Translation.ControlEntry(this.rBtnBefore, "Before_RadioButton"));
      common_entries.Add(new Zennorio.OldCommon.Translation.ControlEntry(this.btnOK, "OK"));
      common_entries.Add(new Zennorio.OldCommon.Translation.ControlEntry(this.btnCancel, "Cancel"));


      //Adding translated items
      this.coBoxType.Items.Clear();
      // Items appear in the order they are added, not in enum order, so the text box type is at
      // index 0.
      this.coBoxType.Items.Add(
        new ComboBoxItem()
        {
          DisplayName = form_entries.Catalog.GetText("TextBox_Type"),
          Type = TreePropertyType.TextBox
        }
      );
      this.coBoxType.Items.Add(
        new ComboBoxItem()
        {
          DisplayName = form_entries.Catalog.GetText("MultiSelectComboBox_Type"),
          Type = TreePropertyType.MultiSelectComboBox
        }
      );
      this.coBoxType.Items.Add(
        new ComboBoxItem()
        {
          DisplayName = this.form_entries.Catalog.GetText("ReadOnlyComboBox_Type"),
          Type = TreePropertyType.ReadOnlyComboBox
        }
      );
      this.coBoxType.Items.Add(
        new ComboBoxItem()
        {
          DisplayName = this.form_entries.Catalog.GetText("EditableComboBox_Type"),
          Type = TreePropertyType.EditableComboBox
        }
      );
      this.coBoxType.Items.Add(
        new ComboBoxItem()
        {
          DisplayName = this.form_entries.Catalog.GetText("CheckBox_Type"),
          Type = TreePropertyType.CheckBox
        }
      );
      this.coBoxType.Items.Add(
        new ComboBoxItem()
        {
          DisplayName = this.form_entries.Catalog.GetText("Separator_Type"),
          Type = TreePropertyType.Separator
        }
      );
      this.coBoxType.Items.Add(
        new ComboBoxItem()
        {
          DisplayName = this.form_entries.Catalog.GetText("NumericUpDown_Type"),
          Type = TreePropertyType.NumericUpDown
        }
      );
      this.coBoxType.Items.Add(
        new ComboBoxItem()
        {
          DisplayName = this.form_entries.Catalog.GetText("DateTimePicker_Type"),
          Type = TreePropertyType.DateTimePicker
        }
      );

      // Preselects the first type so SelectedItem is never null when NewTreePropertyInstance casts
      // it.
      this.coBoxType.SelectedIndex = 0;

      // The radio buttons are AutoSize, so their widths follow their texts; aligning here uses the
      // widths after registration.
      AlignRadioButtons();
    }

    /// <summary>
    /// Releases the catalogs and the translator; the null check makes a second call do nothing.
    /// </summary>
    private void UnloadTranslations()
    {
      if (this.translator != null)
      {
        this.translator = null;
        this.form_entries.Clear();
        this.form_entries = null;
        this.common_entries.Clear();
        this.common_entries = null;
      }
    }

    /// <summary>
    /// Gives every position button the same left edge so the widest one is centred. For example, a
    /// client width of 245 and a widest button of 101 give Left = (245 - 101) / 2 = 72.
    /// </summary>
    private void AlignRadioButtons()
    {
      //To align RadioButtons at right
      int iGroupBoxClientWidth = this.groupBoxPosition.ClientSize.Width;
      // Starting at the lowest int lets the first control's width become the maximum.
      int iMaxWidth = Int32.MinValue;
      //Find the widest
      foreach (Control ctrl in this.groupBoxPosition.Controls)
      {
        if (ctrl.Width > iMaxWidth)
          iMaxWidth = ctrl.Width;
      }

      //Align
      foreach (Control ctrl in this.groupBoxPosition.Controls)
      {
        ctrl.Left = (iGroupBoxClientWidth - iMaxWidth) / 2;
      }
    }

    /// <summary>
    /// Pass -1 as the selected index when nothing is selected. That disables Before and After and
    /// checks First; otherwise After is checked.
    /// </summary>
    public void SetParameters(int iSelectedIndex, int iCurrentListLength)
    {
      this.iSelectedListIndex = iSelectedIndex;
      this.iListLength = iCurrentListLength;

      // With an empty list, Last would give 0, the same as First, so it is turned off.
      this.rBtnLast.Enabled = (this.iListLength != 0);

      if (this.iSelectedListIndex == -1)
      {//No element selected
        this.rBtnAfter.Enabled = false;
        this.rBtnBefore.Enabled = false;
        this.rBtnFirst.Checked = true;
      }
      else
      {//An element is selected
        this.rBtnAfter.Enabled = true;
        this.rBtnBefore.Enabled = true;
        this.rBtnAfter.Checked = true;
      }

    }

    /// <summary>
    /// With selected index 2 and list length 5, the results are: First 0, Last 5, After 3, and
    /// Before 2 (the fallback when no other button is checked).
    /// </summary>
    public int InsertAt
    {
      get
      {
        if (this.rBtnFirst.Checked) return 0;
        else if (this.rBtnLast.Checked) return this.iListLength;
        else if (this.rBtnAfter.Checked) return this.iSelectedListIndex + 1;
        else return this.iSelectedListIndex;
      }
    }

    /// <summary>
    /// Each read builds a new instance of the chosen type with the trimmed name. A type with no
    /// case below reaches the throw.
    /// </summary>
    public ITreeProperty NewTreePropertyInstance
    {
      get
      {
        
        switch ((this.coBoxType.SelectedItem as ComboBoxItem).Type)
        {
          case TreePropertyType.TextBox: return new TextBoxProperty(this.translator, true) { Name = this.tBoxName.Text.Trim() };
          case TreePropertyType.EditableComboBox: return new EditableComboBoxProperty(this.translator, true) { Name = this.tBoxName.Text.Trim() };
          case TreePropertyType.ReadOnlyComboBox: return new ReadOnlyComboBoxProperty(this.translator, true) { Name = this.tBoxName.Text.Trim() };
          case TreePropertyType.CheckBox: return new CheckBoxProperty(this.translator, true) { Name = this.tBoxName.Text.Trim() };
          case TreePropertyType.Separator: return new SeparatorProperty(this.translator, true) { Name = this.tBoxName.Text.Trim() };
          case TreePropertyType.NumericUpDown: return new NumericUpDownProperty(this.translator, true) { Name = this.tBoxName.Text.Trim() };
          case TreePropertyType.MultiSelectComboBox: return new MultiSelectComboBoxProperty(this.translator, true) { Name = this.tBoxName.Text.Trim() };
          case TreePropertyType.DateTimePicker: return new DateTimeProperty(this.translator, true) { Name = this.tBoxName.Text.Trim() };
        }

        throw Zennorio.ArborSonic3D.Utils.Info.CallInfo.DecorateException(new System.NotImplementedException());
      }
    }

    /// <summary>
    /// A name that is empty or only spaces leaves the dialog open. Setting DialogResult on a modal
    /// form closes it.
    /// </summary>
    private void btnOK_Click(object sender, System.EventArgs e)
    {
      //Property has to have a name
      if (string.IsNullOrEmpty(this.tBoxName.Text.Trim()))
      {
        return;
      }
      
      this.DialogResult = DialogResult.OK;
    }
  }
}

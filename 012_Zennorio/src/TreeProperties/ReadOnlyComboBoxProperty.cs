/*
 * Wraps a drop-down-list ComboBoxEx as a tree property that the user can only pick from. Its state
 * is the list of item strings plus the selected index. Selection changes go through
 * OnStateChanged, and mouse presses through OnGotFocus. Dispose detaches both handlers.
 */
using System;
using Zennorio.ArborSonic3D.Utils.IO.Settings;

namespace Zennorio.TreeProperties
{
  public class ReadOnlyComboBoxProperty : TreePropertyBase
  {
    #region KEYS

    private const string c_sItems = "Items";
    private const string c_sSelectedIndex = "SelectedIndex";

    #endregion

    /// <summary>
    /// Protected, so derived properties can reuse the control and its handler.
    /// </summary>
    protected Zennorio.Gui.ComboBoxEx ctrl = null;

    public ReadOnlyComboBoxProperty(Zennorio.OldCommon.Translation.ITranslator translator, bool bInEditor)
      : base(translator, bInEditor)
    {
      this.ctrl = new Zennorio.Gui.ComboBoxEx();
      this.ctrl.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;

      this.ctrl.SelectedIndexChanged += this.OnSelectedIndexChanged;
      this.ctrl.MouseDown += this.OnMouseDown;
    }

    protected void OnSelectedIndexChanged(object sender, System.EventArgs e)
    {
      this.OnStateChanged();
    }

    private void OnMouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
    {
      this.OnGotFocus();
    }

    protected override SettingObject SavePropertyState()
    {
      SettingObject res = new SettingObject();

      SettingArrayOfValues all_items = res.AddArrayOfValues(c_sItems);
      // Casting each item to String requires every item to be a string, which is all
      // LoadPropertyState adds.
      foreach (String item_text in this.ctrl.Items)
        all_items.AddToBack().Write(item_text);
      
      // Stores -1 when nothing is selected.
      res.GetOrSetValue(c_sSelectedIndex).Write(this.ctrl.SelectedIndex);

      return res;
    }

    protected override void LoadPropertyState(SettingObject state)
    {
      //Disable event firing
      this.ctrl.SelectedIndexChanged -= this.OnSelectedIndexChanged;

      if (state.ContainsKey(c_sItems))
      {
        // The list is replaced only when the saved state has an Items key; otherwise the current
        // items stay.
        this.ctrl.Items.Clear();
        SettingArrayOfValues all_items = state.GetArrayOfValues(c_sItems);
        foreach ( SettingValue val in all_items )
          this.ctrl.Items.Add(val.ReadString());
      }
      // Restored after the items so the index refers to the loaded list; ComboBox throws for an
      // index other than -1 that is out of range.
      if (state.ContainsKey(c_sSelectedIndex)) this.ctrl.SelectedIndex = state.GetValue(c_sSelectedIndex).ReadInt32();

      //Enable event firing
      this.ctrl.SelectedIndexChanged += this.OnSelectedIndexChanged;
    }

    //Accessors
    public override TreePropertyType Type
    {
      get { return TreePropertyType.ReadOnlyComboBox; }
    }
    public override System.Windows.Forms.Control AssociatedControl
    {
      get { return this.ctrl; }
    }

    protected override string ToReport
    {
      // Reports the selected item's text, or an empty string when nothing is selected.
      get { return this.ctrl.Text; }
    }

    /// <summary>
    /// Detaches both handlers before the base disposal runs, so the control no longer calls back
    /// into this property.
    /// </summary>
    public override void Dispose()
    {
      this.ctrl.MouseDown -= this.OnMouseDown;

      this.ctrl.SelectedIndexChanged -= this.OnSelectedIndexChanged;

      base.Dispose();
    }
  }
}
